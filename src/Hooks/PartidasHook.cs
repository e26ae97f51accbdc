/*
 * Shows the end-of-tournament window. MostrarFinPartidaTorneo parses the JSON result and decides
 * whether the tournament ended or the player moved on. Rewards are applied to the local player
 * only when the tournament ended. It then triggers the animation, clears the table and opens the
 * window a tenth of a second later.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Hooks
{
    public class PartidasHook : MonoBehaviour
    {
        public Animator anim;
        public TorneoFinishWindow torneoFinishWindow;


        [Serializable]
        public class TorneoFinishWindow
        {
            public Animator anim;
            public GameObject panel;
            public Text tHeader, tInfo;
            public GameObject chapasContent;
            public Text tChapas;
            public GameObject trofeosContent;
            public Text tTrofeos;
        }
        [Serializable]
        public class JsonFinPartidaTorneo
        {
            public bool victoria;
            public int puesto;
            public int trofeos;
            public int chapas;

            public JsonFinPartidaTorneo(bool _victoria, int _puesto, int _trofeos, int _chapas)
            {
                victoria = _victoria;
                puesto = _puesto;
                trofeos = _trofeos;
                chapas = _chapas;
            }
        }


        public void MostrarFinPartidaTorneo(string json)
        {
            Debug.Log(json);
            JsonFinPartidaTorneo auxData = JsonUtility.FromJson<JsonFinPartidaTorneo>(json);

            // A loss, or a win in first place, ends the tournament: registration resets to 0 and
            // chapas and trofeos are added to the local player. A win in any other place, e.g.
            // victoria true with puesto 3, means advancing, and nothing is added to the player.
            if(!auxData.victoria || (auxData.victoria && auxData.puesto == 1))
            {
                TorneosHook.torneoInscrito = 0;

                Player p = Interfaz.ins.mClient.LocalPlayer;
                p.chapas += auxData.chapas;
                p.trofeosDeGloria += auxData.trofeos;

                Interfaz.ins.ActualizarDatos(p);

                if (auxData.victoria)
                {
                    torneoFinishWindow.tHeader.text = "¡Victoria!";
                    torneoFinishWindow.tInfo.text = "Enhorabuena, has terminado en el primer lugar";
                }
                else
                {
                    torneoFinishWindow.tHeader.text = "¡Derrota!";
                    torneoFinishWindow.tInfo.text = "Has terminado en el puesto " + auxData.puesto;
                }
            }
            else
            {
                torneoFinishWindow.tHeader.text = "¡Victoria!";
                torneoFinishWindow.tInfo.text = "Felicidades, avanzas a la siguiente ronda";
            }


            // Reward rows appear only for amounts above 0; the texts are set either way.
            torneoFinishWindow.chapasContent.SetActive(auxData.chapas > 0);
            torneoFinishWindow.trofeosContent.SetActive(auxData.trofeos > 0);
            torneoFinishWindow.tChapas.text = "+" + auxData.chapas;
            torneoFinishWindow.tTrofeos.text = "+" + auxData.trofeos;
            
            anim.SetTrigger("FinTorneo");
            Interfaz.ins.game.OcultarVira();
            Interfaz.ins.LimpiarMesa();

            // Invoke looks the method up by name, so renaming DelayTorneoFinishWindow means
            // changing this string too; the panel opens 0.1 seconds after the FinTorneo trigger.
            Invoke("DelayTorneoFinishWindow", 0.1f);
        }

        void DelayTorneoFinishWindow()
        {
            torneoFinishWindow.panel.SetActive(true);
        }
        /// <summary>
        /// Plays the same animation and opens the window without parsing any data or changing any
        /// values.
        /// </summary>
        public void TestFinish()
        {
            anim.SetTrigger("FinTorneo");
            Invoke("DelayTorneoFinishWindow", 0.1f);
        }


    }

}
