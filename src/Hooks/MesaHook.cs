using UnityEngine;
using UnityEngine.UI;

namespace Hooks
{
	public class MesaHook : MonoBehaviour
	{
		public Text[] teamPoint;
		public GameObject[] cartasParaLanzar;
		public Button[] lanzamientosBtns;
		public Image cartaAliada;
		public Image vira;
		public Animator anim;
		public Button[] cantosBtns;
		public GameObject panelRespuestas;
		public Button[] respuestasBtns;

		public void MostarVira(int cardId)
		{
			vira.sprite = CartaDatabase.carta[cardId].sprite;
			vira.gameObject.SetActive(true);
		}

		public void OcultarVira()
		{
			vira.gameObject.SetActive(false);
		}

		/// <summary>
		/// victoria is true when team A (even seats) won.
		/// </summary>
		public void FinPartidaEspectador(int chapas, bool victoria)
		{
			PopInfo.Mostrar(Lang.Tradu("Fin de la partida"), Lang.Tradu(victoria ? "Ha ganado el equipo A" : "Ha ganado el equipo B") + "\n" + Lang.Tradu("Chapas en juego:") + " " + chapas, Interfaz.ins.VolverAlMainMenu);
		}

		/*Botones: lanzamientosBtns[i] -> LanzarCarta(i) = EnviarCarta(i, "uvMano");
		 *cantosBtns[i] -> Cantar(i) = EnviarCanto(i + 1, 0, false): 0 Truco, 1 Envido, 2 RealEnvido, 3 FaltaEnvido;
		 *respuestasBtns[i] -> Responder(i) = EnviarCanto(0, i, false): 0 Quiero, 1 No quiero, 2 Quiero y Real Envido, 3 Quiero y ultimo canto, 4 Envido primero*/
		public void LanzarCarta(int slot)
		{
			Interfaz.ins.mClient.EnviarCarta(slot, "uvMano");
		}

		public void Cantar(int boton)
		{
			Interfaz.ins.mClient.EnviarCanto(boton + 1, 0, false);
		}

		public void Responder(int boton)
		{
			panelRespuestas.SetActive(false);
			Interfaz.ins.mClient.EnviarCanto(0, boton, false);
		}
	}
}
