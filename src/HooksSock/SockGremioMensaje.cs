/*
 * One guild message row. It plays the Show animation, fills sender, rank and text, and keeps an
 * elapsed-time label counting up every frame from the age it was given. An empty sender name also
 * blanks the rank, and an empty sender ID disables the profile lookup.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace HooksSock
{
	public class SockGremioMensaje : MonoBehaviour
	{
		Animator anim;
		public Text tPlayerName;
		public Text tRango;
		public Text tMensaje;
		public Text tTiempo;
		string playerID;

		public void RecibirMensaje(string _playerID, string name, string mensaje, string rango, float tiempo)
		{
			anim = GetComponent<Animator>();
			anim.SetTrigger("Show");
			tPlayerName.text = name;
			tRango.text = name == string.Empty ? string.Empty : rango;
			tMensaje.text = mensaje;
			playerID = _playerID;
			StartCoroutine(MostrarTiempo(tiempo));
		}

		IEnumerator MostrarTiempo(float segundos)
		{
			while (true)
			{
				segundos += Time.deltaTime;

				// E.g. 90000 seconds shows "1d 1h"; under a minute the label stays empty.
				if (segundos > 86400)
					tTiempo.text = Math.Floor(segundos / 86400) + "d " + Math.Floor((segundos % 86400) / 3600) + "h";
				else if (segundos > 3600)
					tTiempo.text = Math.Floor(segundos / 3600) + "h " + Math.Floor((segundos % 3600) / 60) + "m";
				else if (segundos > 60)
					tTiempo.text = Math.Floor(segundos / 60) + "m";
				else
					tTiempo.text = string.Empty;

				yield return null;
			}
		}

		public void VerPerfilJugador()
		{
			if (playerID != string.Empty)
				Interfaz.ins.PedirPerfil(playerID);
		}
	}
}
