/*
 * Drives one seat at the table: the profile text and picture, the seat's canto, phrase, count and
 * cards text, and card flights to and from the table. Interfaz finds seats by position and calls
 * these methods, and Limpiar resets a seat by hiding its table cards, canto, cards text and count.
 * The timed hides and flights are coroutines on this component, so they stop when its object is
 * deactivated.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Hooks
{
	public class JugadorHook : MonoBehaviour
	{
		public Text tProfile;
		public Image imagenPerfil;
		public Sprite imagenDefault;
		public GameObject[] cartasEnMesa;
		public GameObject cartaRepartida;
		public Text tCanto;
		public Text tConteo;
		public Text tCartas;
		public Text tFrase;
		/// <summary>
		/// Set by GiveData and read by VerPerfil; null until GiveData runs.
		/// </summary>
		string playerId;

		public void GiveData(string info, int pos, string _playerId)
		{
			tProfile.text = info;
			playerId = _playerId;
		}

		public void VerPerfil()
		{
			Interfaz.ins.PedirPerfil(playerId);
		}

		public void GetImageByUrl(string url)
		{
			// The default picture shows first and is replaced only after a successful download. An
			// empty url or a disabled setting keeps the default.
			imagenPerfil.sprite = imagenDefault;
			if (DiskData.Instance.mostrarImagenPerfil && url != string.Empty)
			{
				StartCoroutine(CorouImagen(url));
			}
		}

		IEnumerator CorouImagen(string url)
		{
			WWW www = new WWW(url);
			yield return www;
			if (string.IsNullOrEmpty(www.error))
			{
				Texture2D tex = www.texture;
				imagenPerfil.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
			}
		}

		/// <summary>
		/// The slot's card flies from the seat to its place on the table.
		/// </summary>
		public void LanzarCarta(int slot)
		{
			// The card's own resting position is the destination, and its flight starts at the
			// seat.
			StartCoroutine(Mover(cartasEnMesa[slot], transform.position, cartasEnMesa[slot].transform.position, true));
		}

		/// <summary>
		/// A dealt card flies from desde to the seat and hides on arrival.
		/// </summary>
		public void RecibirCarta(Vector3 desde)
		{
			StartCoroutine(Mover(cartaRepartida, desde, cartaRepartida.transform.position, false));
		}

		IEnumerator Mover(GameObject carta, Vector3 desde, Vector3 hasta, bool queda)
		{
			carta.SetActive(true);
			// t rises by four times the frame time, so a flight lasts about a quarter second,
			// roughly 15 frames at 60 fps.
			for (float t = 0; t < 1; t += Time.deltaTime * 4)
			{
				carta.transform.position = Vector3.Lerp(desde, hasta, t);
				yield return null;
			}
			// Snaps to the exact end, since the loop stops before t reaches 1.
			carta.transform.position = hasta;
			carta.SetActive(queda);
		}

		public void NuevoCanto(string cifrado, bool fast)
		{
			Mostrar(tCanto, Lang.Tradu(cifrado), fast);
		}

		public void MostrarFraseEstrategica(int index)
		{
			tFrase.color = StrategicInfo.Instance.mensajes[index].color;
			Mostrar(tFrase, Lang.Tradu(StrategicInfo.Instance.mensajes[index].value), true);
		}

		void Mostrar(Text texto, string valor, bool fast)
		{
			texto.text = valor;
			texto.gameObject.SetActive(true);
			if (fast)
			{
				StartCoroutine(Ocultar(texto, valor));
			}
		}

		/// <summary>
		/// Hides the text after a moment unless it shows something else by then.
		/// </summary>
		IEnumerator Ocultar(Text texto, string valor)
		{
			yield return new WaitForSeconds(2);
			// Comparing texts keeps an older timer from hiding a newer text shown during the two
			// seconds.
			if (texto.text == valor)
			{
				texto.gameObject.SetActive(false);
			}
		}

		public void OcultarCanto()
		{
			tCanto.gameObject.SetActive(false);
		}

		public void MostrarConteo(int value, bool isBank)
		{
			tConteo.text = value.ToString();
			tConteo.color = isBank ? Color.yellow : Color.white;
			tConteo.gameObject.SetActive(true);
		}

		/// <summary>
		/// cartas holds card ids (0 to 39) joined by "_".
		/// </summary>
		public void MostrarCartas(string cartas, string value)
		{
			string texto = string.Empty;
			// For "3_17", cards 3 and 17 are read from CartaDatabase.carta and listed as "number
			// suit", followed by the value in parentheses.
			foreach (string id in cartas.Split(char.Parse("_")))
			{
				Carta carta = CartaDatabase.carta[int.Parse(id)];
				texto += carta.valor + " " + Lang.Tradu(carta.pinta.ToString()) + "  ";
			}
			tCartas.text = texto + "(" + value + ")";
			tCartas.gameObject.SetActive(true);
		}

		public void AnimarEsperaDeEnvido()
		{
			tCartas.text = "...";
			tCartas.gameObject.SetActive(true);
		}

		public void OcultarCartas()
		{
			tCartas.gameObject.SetActive(false);
		}

		public void Limpiar()
		{
			foreach (GameObject carta in cartasEnMesa)
			{
				carta.SetActive(false);
			}
			OcultarCanto();
			OcultarCartas();
			tConteo.gameObject.SetActive(false);
		}
	}
}
