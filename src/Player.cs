/*
 * Keeps a player's profile in public fields; experience stays private, only AddExp changes it, and
 * it is read back as Level.
 */
using System;

public class Player
{
	public string nombre;
	public string publicId;
	public int chapas, copasSolitario, copasEquipo, trofeosDeGloria;
	public DateTime lastFreeChapas;
	/// <summary>
	/// Created along with each Player, so gremioInfo is never null at first: it starts with
	/// gremioID "none" and rango 0.
	/// </summary>
	public GremioInfo gremioInfo = new GremioInfo();
	private int experiencia;

	// Level 1 below 1000 experience, then one more level per 1000.
	public int Level { get { return 1 + experiencia / 1000; } }

	public Player(string nombre)
	{
		this.nombre = nombre;
	}

	public void AddExp(int exp)
	{
		experiencia += exp;
	}

	[Serializable]
	public class GremioInfo
	{
		public string gremioID = "none";
		public int rango;
	}
}
