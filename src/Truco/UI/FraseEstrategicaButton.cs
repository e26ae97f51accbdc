/*
 * A button for one preset strategy phrase. It labels its first child from StrategicInfo by index,
 * shows "[ none ]" when the index is past the list, and on click steps back the panels before
 * sending that index.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Truco.UI
{
	public class FraseEstrategicaButton : MonoBehaviour
	{
		public int fraseIndex;
		Text tMensaje;

		void Start()
		{
			tMensaje = transform.GetChild(0).GetComponent<Text>();
			if (fraseIndex < StrategicInfo.Instance.mensajes.Length)
			{
				StrategicInfo.Mensaje m = StrategicInfo.Instance.mensajes[fraseIndex];
				tMensaje.text = Lang.Tradu(m.value);
				tMensaje.color = m.color;
			}
			else
			{
				tMensaje.text = "[ none ]";
			}
		}

		public void EnviarMensaje()
		{
			Interfaz.ins.RetrocederPaneles();
			Interfaz.ins.mClient.EnviarMensajeEstrategico(fraseIndex);
		}
	}
}
