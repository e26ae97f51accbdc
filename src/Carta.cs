/*
 * Holds a card's number, suit and sprite; Nombre and the seat views look cards up by these fields.
 */
using UnityEngine;

public class Carta
{
	public int valor;
	public Pinta pinta;
	public Sprite sprite;

	public Carta(int valor, Pinta pinta, Sprite sprite)
	{
		this.valor = valor;
		this.pinta = pinta;
		this.sprite = sprite;
	}

	public enum Pinta
	{
		Espada, Basto, Oro, Copa
	}
}
