/*
 * Fills one row of a tournament's in-progress participant list and lets the player watch that
 * participant's table as a spectator. TorneosHook creates each row and calls SetInfo, which stores
 * the table ID that ObservarMesaDeJugador later uses.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Hooks
{
    public class EslabonParticipanteTorneo : MonoBehaviour
    {
        public Image bodyImg;
        public Text tPosicion;
        public Text tAlias;
        public Text tNivel;
        public GameObject observarBtn;

        private static Color colorImpar = new Color32(43, 43, 43, 255);

        private int mesaID;

        public void SetInfo(int numero, TorneosHook.JsonParticipantes info)
        {
            // Odd indices get colorImpar and even rows keep the prefab's colour, so the rows
            // stripe.
            if ((numero % 2) != 0)
            {
                bodyImg.color = colorImpar;
            }
            tPosicion.text = (numero + 1) + ".";
            tAlias.text = info.nombre;
            tNivel.text = "Nivel: " + info.nivel;
            mesaID = info.mesaID;
            // The watch button shows only for table IDs of 1000 or more, the same bound
            // ObservarMesaDeJugador checks.
            observarBtn.SetActive(info.mesaID >= 1000);
        }

        public void ObservarMesaDeJugador()
        {
            if (mesaID < 1000)
            {
                return;
            }
            Interfaz.ins.mClient.UnirseComoEspectador(mesaID);
        }
    }
}
