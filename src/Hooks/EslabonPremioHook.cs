/*
 * Fills one prize row for a rank range with its chapas and trophies, and shades odd row numbers.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Hooks
{
	public class EslabonPremioHook : MonoBehaviour
	{
		public Image bodyImg;
		public Text tRango;
		public Text tChapas;
		public Text tTrofeos;

		static Color colorImpar = new Color32(43, 43, 43, 255);

		public void SetInfo(int numero, int rangoInferior, int rangoSuperior, int chapas, int trofeos)
		{
			if (numero % 2 != 0)
				bodyImg.color = colorImpar;

			// A single-place range shows as "3.", a wider one as "4 - 10"; zero or negative
			// trophies show "---".
			if (rangoInferior == rangoSuperior)
				tRango.text = rangoInferior + ".";
			else
				tRango.text = rangoInferior + " - " + rangoSuperior;
			tChapas.text = chapas.ToString();
			tTrofeos.text = trofeos > 0 ? trofeos.ToString() : "---";
		}
	}
}
