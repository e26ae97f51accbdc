/*
 * One row of the glory ranking. SetInfo fills position, alias, level and trophies from a ranking
 * entry and styles the background and medal. It also remembers the player id so VerPerfil can ask
 * Interfaz for that profile.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HooksSock
{
    public class SockGloria : MonoBehaviour
    {
        public string playerId;
        public Text tPosicion, tAlias, tLevel, tTrofeo;
        Image fondo;
        public Image etiqueta;
        public Sprite[] etiquetas;

        Color localColor = new Color32(59,201,155,255); //turqesa suave
        Color parColor = new Color32(216,216,216,255); //gris claro


        public void SetInfo(int numero, Hooks.RankingHook.JsonRanking data)
        {
            // A throwaway Player with an empty id is used only to turn the raw experience into a
            // level through AddExp.
            Player auxPlayer = new Player(string.Empty);
            playerId = data.publicID;
            auxPlayer.AddExp(data.experiencia);

            // Odd rows that aren't the local player's keep the prefab's colour, since only the two
            // cases below assign one.
            fondo = GetComponent<Image>();

            //Si es el de nosotros lo destacamos no importa su posicion
            if (playerId == Interfaz.ins.mClient.LocalPlayer.publicId)
            {
                fondo.color = localColor;
            }
            else if (numero % 2 == 0) //Si el numero en es par o impar cambiar ligeramente el fondo
            {
                fondo.color = parColor;
            }

            // Places 1 to 3 use etiquetas[0] to [2], so at least three sprites are needed; any
            // other place hides the label.
            if (numero == 1)
            {
                etiqueta.sprite = etiquetas[0];
            }
            else if (numero == 2)
            {
                etiqueta.sprite = etiquetas[1];
            }
            else if (numero == 3)
            {
                etiqueta.sprite = etiquetas[2];
            }
            else
            {
                etiqueta.enabled = false;
            }

            tPosicion.text = numero + ".";
            tAlias.text = data.aliasPlayer;
            tLevel.text = auxPlayer.Level.ToString();
            tTrofeo.text = data.trofeos.ToString();
        }

        public void VerPerfil()
        {
            Interfaz.ins.PedirPerfil(playerId);
        }
    }
}
