/*
 * One guild ranking row that shows position, name, member count out of 30 and trophies, and opens
 * that guild's details through the guild hook.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HooksSock
{
	public class SockGremio : MonoBehaviour
	{
		public Text tPosition;
		public Text tGremioName;
		public Text tIntegrantes;
		public Text tTrofeos;
		public Image etiqueta;
		public Sprite[] etiquetas;

		string gremioID;

		public void SetData(int position, string _gremioID, string gremioName, string integrantes, string trofeos)
		{
			// Only places 1 to 3 get a badge sprite from etiquetas; any other place hides the
			// badge image.
			if (position == 1)
				etiqueta.sprite = etiquetas[0];
			else if (position == 2)
				etiqueta.sprite = etiquetas[1];
			else if (position == 3)
				etiqueta.sprite = etiquetas[2];
			else
				etiqueta.enabled = false;

			gremioID = _gremioID;
			tPosition.text = position + ".";
			tGremioName.text = gremioName;
			tIntegrantes.text = integrantes + " / 30";
			tTrofeos.text = trofeos;
		}

		public void VerGremio()
		{
			Interfaz.ins.gremioHook.BuscarGremioByID(gremioID);
		}
	}
}
