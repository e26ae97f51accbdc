/*
 * One tournament row. Its Info payload travels as an underscore-joined string, and the tournament
 * name keys the static TorneoInfo registry for cost, table size and capacity. Daily tournaments
 * (type 0) show registrations against capacity and run a countdown that destroys the row at zero;
 * other types show capacity only.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Hooks
{
	public class EslabonTorneoHook : MonoBehaviour
	{
		[Serializable]
		public class Info
		{
			public int torneoID;
			public string nombreTorneo;
			public int registradosActual;
			public int tiempo;

			public Info(int _torneoId, string _nombre, int _regisActual, int _tiempo)
			{
				torneoID = _torneoId;
				nombreTorneo = _nombre;
				registradosActual = _regisActual;
				tiempo = _tiempo;
			}

			public string ToNet()
			{
				return torneoID + "_" + nombreTorneo + "_" + registradosActual + "_" + tiempo;
			}

			public static Info FromNet(string info)
			{
				// Expects exactly the four-part order written by ToNet, e.g. "12_Copa_5_3600"
				// gives ID 12, name Copa, 5 registered and 3600 seconds.
				string[] tmp = info.Split(char.Parse("_"));
				return new Info(int.Parse(tmp[0]), tmp[1], int.Parse(tmp[2]), int.Parse(tmp[3]));
			}
		}

		private int mTorneoID;

		public Image bodyImg;
		public Text tCostoInscripcion;
		public Text tTamañoMesa;
		public Text tRegistrados;
		public Text tTiempo;

		static Color colorPar = new Color32(38, 38, 38, 255);
		static Color colorImpar = new Color32(43, 43, 43, 255);
		static Color colorTorneoInscrito = new Color32(48, 64, 40, 255);

		public void SetInfo(int numero, Info info, int tipoDeTorneo)
		{
			// The tournament the player is registered in gets its own color, which overrides the
			// odd-row shading.
			if (info.torneoID == Hooks.TorneosHook.torneoInscrito)
				bodyImg.color = colorTorneoInscrito;
			else if (numero % 2 != 0)
				bodyImg.color = colorImpar;

			TorneoInfo tInfo = TorneoInfo.registro[info.nombreTorneo];

			mTorneoID = info.torneoID;
			tCostoInscripcion.text = tInfo.chapasInscripcion.ToString();
			// Players per table are split into two teams, e.g. 4 gives "2 vs 2".
			tTamañoMesa.text = (tInfo.jugadoresPorMesa / 2) + " vs " + (tInfo.jugadoresPorMesa / 2);

			if (tipoDeTorneo == 0)  // Diario
			{
				tRegistrados.text = info.registradosActual + " / " + tInfo.inscripcionesMaximas;
				StartCoroutine(Tiempo(info.tiempo));
			}
			else
			{
				tRegistrados.text = tInfo.inscripcionesMaximas.ToString();
				tTiempo.text = "---";
			}
		}

		IEnumerator Tiempo(int segundos)
		{
			float tiempo = segundos;

			while (tiempo > 0)
			{
				tiempo -= Time.deltaTime;

				// E.g. 3725 seconds shows "1h 2m", 125 shows "2m" and 42 shows "42s"; the text is
				// rewritten every frame.
				if (tiempo > 3600)
					tTiempo.text = Math.Floor(tiempo / 3600) + "h " + Math.Floor((tiempo % 3600) / 60) + "m";
				else if (tiempo > 60)
					tTiempo.text = Math.Floor(tiempo / 60) + "m";
				else
					tTiempo.text = (int)tiempo + "s";
				yield return null;
			}
			Destroy(gameObject);
			yield return null;
		}

		public void BuscarTorneo()
		{
			Interfaz.ins.mClient.BuscarTorneoPorID(mTorneoID);
		}
	}
}
