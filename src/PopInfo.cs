/*
 * Shows one modal pop-up at a time through the single instance stored in Awake, so the static
 * calls need Awake to have run first. Mostrar queues a request while the panel is open. Aceptar
 * closes the panel, runs the callback and then opens the next queued request. MostrarSolo empties
 * the queue and shows its message at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopInfo : MonoBehaviour
{
	private static PopInfo ins;
	public GameObject panel;
	public Text tTitulo;
	public Text tTexto;
	private UnityAction alAceptar;
	private Queue<(string, string, UnityAction)> cola = new Queue<(string, string, UnityAction)>();

	void Awake()
	{
		ins = this;
	}

	public static void Mostrar(string titulo, string texto, UnityAction alAceptar)
	{
		if (ins.panel.activeSelf)
			ins.cola.Enqueue((titulo, texto, alAceptar));
		else
			ins.Abrir(titulo, texto, alAceptar);
	}

	public static void MostrarSolo(string titulo, string texto, UnityAction alAceptar)
	{
		ins.cola.Clear();
		ins.Abrir(titulo, texto, alAceptar);
	}

	public void Aceptar()
	{
		panel.SetActive(false);
		// The callback is cleared before it runs, so a pop-up that it opens keeps its own callback
		// instead of having it wiped afterwards.
		UnityAction accion = alAceptar;
		alAceptar = null;
		if (accion != null)
			accion();
		// The action may have opened another pop-up; the queue then waits behind it.
		if (!panel.activeSelf && cola.Count > 0)
		{
			var (titulo, texto, siguiente) = cola.Dequeue();
			Abrir(titulo, texto, siguiente);
		}
	}

	private void Abrir(string titulo, string texto, UnityAction accion)
	{
		Debug.Log("PopInfo: " + titulo + " - " + texto);
		tTitulo.text = titulo;
		tTexto.text = texto;
		alAceptar = accion;
		panel.SetActive(true);
	}
}
