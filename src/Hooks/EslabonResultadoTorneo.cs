/*
 * Fills one result row of a tournament's standings from a JsonRegistro; TorneosHook creates these
 * rows and calls SetInfo once for each.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Hooks
{
    public class EslabonResultadoTorneo : MonoBehaviour
    {
        public Image bodyImg;
        public Text tPosicion;
        public Text tAlias;
        public Text tChapas;
        public Text tTrofeos;

        private static Color colorImpar = new Color32(43, 43, 43, 255);

        public void SetInfo(int numero, TorneosHook.JsonRegistro info)
        {
            if ((numero % 2) != 0)
            {
                bodyImg.color = colorImpar;
            }
            tPosicion.text = info.puesto + ".";
            tAlias.text = info.nombre;
            // A value of zero or less shows as three dashes instead of a number.
            tChapas.text = info.chapas > 0 ? info.chapas.ToString() : "---";
            tTrofeos.text = info.trofeos > 0 ? info.trofeos.ToString() : "---";
        }
    }
}
