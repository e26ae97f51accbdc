/*
 * Asset holding a list of colored text messages; the most recently enabled instance is exposed as
 * Instance.
 */
using System;
using UnityEngine;

public class StrategicInfo : ScriptableObject
{
	public static StrategicInfo Instance;
	public Mensaje[] mensajes;

	void OnEnable()
	{
		Instance = this;
	}

	[Serializable]
	public class Mensaje
	{
		public string value;
		public Color color;
	}
}
