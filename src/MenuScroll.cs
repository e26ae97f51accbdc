/*
 * Snaps a horizontal ScrollRect to fixed pages and highlights the button of the current page.
 * Start maps each button to a normalized position. Pointer release, pointer exit and
 * CambiarPantalla call AjustarScroll, which moves one page of 0.25 past a small dead zone, or
 * otherwise snaps back. currentSelectScrollLimit holds the current page's position and is shared
 * by every method.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class MenuScroll : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
{
    public ScrollRect mScroll;
    public float currentSelectScrollLimit;

    public Button[] botones;

    /// <summary>
    /// Maps a normalized horizontal position to its button. Start fills it.
    /// </summary>
    Dictionary<float, Button> buttonWithLayout = new Dictionary<float, Button>();

    Color selectedColor = new Color32(173, 173, 173, 255);

    void Start()
    {
        currentSelectScrollLimit = 0.5f;

        // Spreads the buttons evenly over 0..1. With five buttons the step is 0.25, giving keys 0,
        // 0.25, 0.5, 0.75 and 1, the same values AjustarScroll reaches in steps of 0.25.
        float buttonStepWidth = 1.0f / (botones.Length - 1);
        float totalWidth = 0.0f;

        for (int i = 0; i < botones.Length; i++)
        {
            buttonWithLayout[totalWidth] = botones[i];
            totalWidth += buttonStepWidth;
        }
    }

    public void OnPointerUp(PointerEventData mEvent)
    {
        AjustarScroll();
    }

    public void OnPointerDown(PointerEventData mEvent)
    {
    }

    public void OnPointerEnter(PointerEventData mEvent)
    {
    }

    public void OnPointerExit(PointerEventData mEvent)
    {
        AjustarScroll();
    }

    public void CambiarPantalla()
    {
        AjustarScroll();
    }

    void AjustarScroll()
    {
        // 0.05 is a dead zone. At 0.5, position 0.56 pages to 0.75, while 0.52 snaps back to 0.5.
        // The bound checks stop paging past either end.
        if (mScroll.horizontalNormalizedPosition > currentSelectScrollLimit + 0.05f && currentSelectScrollLimit < 1f)
        {
            SeleccionarMenuNuevo(currentSelectScrollLimit + 0.25f);
        }
        else if (mScroll.horizontalNormalizedPosition < currentSelectScrollLimit - 0.05f && currentSelectScrollLimit > 0f)
        {
            SeleccionarMenuNuevo(currentSelectScrollLimit - 0.25f);
        }
        else
        {
            mScroll.horizontalNormalizedPosition = currentSelectScrollLimit;
        }
    }

    public void SeleccionarMenuNuevo(float factor)
    {
        // Same page: there is nothing to recolor, move or toggle.
        if (factor == currentSelectScrollLimit)
        {
            return;
        }
        // Buttons are recolored only when factor is a key; the previous page's button goes back to
        // white.
        if (buttonWithLayout.ContainsKey(factor))
        {
            buttonWithLayout[factor].image.color = selectedColor;
            buttonWithLayout[currentSelectScrollLimit].image.color = Color.white;
        }
        mScroll.horizontalNormalizedPosition = factor;
        currentSelectScrollLimit = factor;
        // Pages from 0.75 up hide menuSuperior and enable the gremioHook buttons; earlier pages do
        // the reverse.
        if (factor >= 0.75f)
        {
            Interfaz.ins.menuSuperior.SetActive(false);
            Interfaz.ins.gremioHook.ActivarDesactivarBotones(true);
        }
        else
        {
            Interfaz.ins.menuSuperior.SetActive(true);
            Interfaz.ins.gremioHook.ActivarDesactivarBotones(false);
        }
    }
    void ScrollMenu()
    {
    }

    /// <summary>
    /// Jumps straight to page 1 to 5 without recoloring or toggling. Any other id changes nothing.
    /// </summary>
    public void SeleccionarMenu(int menuId)
    {
        Debug.Log("Seleccionando menu");
        if (menuId == 1)
        {
            mScroll.horizontalNormalizedPosition = 0;
            currentSelectScrollLimit = 0;
        }
        else if (menuId == 2)
        {
            mScroll.horizontalNormalizedPosition = 0.25f;
            currentSelectScrollLimit = 0.25f;
        }
        else if (menuId == 3)
        {
            mScroll.horizontalNormalizedPosition = 0.5f;
            currentSelectScrollLimit = 0.5f;
        }
        else if (menuId == 4)
        {
            mScroll.horizontalNormalizedPosition = 0.75f;
            currentSelectScrollLimit = 0.75f;
        }
        else if (menuId == 5)
        {
            mScroll.horizontalNormalizedPosition = 1;
            currentSelectScrollLimit = 1;
        }
    }
}
