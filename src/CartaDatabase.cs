/*
 * Builds a static list of 40 cards once per run: for each of four suits, values 1 to 7 then 10 to
 * 12, taking sprites from cartaImg in that same order. Slots 40 and 41 give the back and hidden
 * cards.
 */
using System.Collections.Generic;

using UnityEngine;


public class CartaDatabase : MonoBehaviour
{

    private static CartaDatabase instance = null;
    public static Carta reverso;
    public static Carta oculta;

    public static List<Carta> carta = new List<Carta>();

    public Sprite[] cartaImg;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // A second copy, for example from reloading a scene, is removed before it can add
            // cards again.
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);

        int valor = 1;
        int pinta = 0;
        for (int i = 0; i < 40; i++)
        {
            carta.Add(new Carta(valor, (Carta.Pinta)pinta, cartaImg[i]));
            valor++;
            // The value skips 8 and 9, so each suit holds ten cards.
            if (valor == 8) valor = 10;
            else if (valor == 13)
            {
                valor = 1;
                pinta++;
            }
        }

        reverso = new Carta(20, Carta.Pinta.Espada, cartaImg[40]);

        oculta = new Carta(21, Carta.Pinta.Espada, cartaImg[41]);
    }
}
