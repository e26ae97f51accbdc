/*
 * Settings asset that adds itself, on enable, to a static dictionary keyed by its asset name,
 * where a later asset with the same name replaces the earlier one; it holds integer settings and
 * reward lists that pair a Vector2 range with an amount.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TorneoInfo : ScriptableObject
{
	public static Dictionary<string, TorneoInfo> registro = new Dictionary<string, TorneoInfo>();
	public int chapasInscripcion, jugadoresPorMesa, inscripcionesMaximas;
	public List<PremioChapas> chapasPorPuesto;
	public List<PremioTrofeos> trofeosPorPuesto;

	void OnEnable()
	{
		registro[name] = this;
	}

	[Serializable]
	public class PremioChapas
	{
		public Vector2 rango;
		public int chapas;
	}

	[Serializable]
	public class PremioTrofeos
	{
		public Vector2 rango;
		public int trofeos;
	}
}
