/*
 * One guild member row. It ranks the member, colors the local player's row and drives a single
 * sub-panel shared through detallesGremio on the guild hook. Opening moves that panel to this
 * row's anchor and rebinds its profile and expel buttons to this row, so the buttons act on
 * whichever row opened it last; clicking the same row again hides it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HooksSock
{
	public class SockPlayerGremio : MonoBehaviour
	{
		string playerId;
		string gremioOrigen;
		public Text tPosicion;
		public Text tAlias;
		public Text tRango;
		public Text tLevel;
		public Text tTrofeo;
		Image fondo;
		public Image etiqueta;
		public Sprite[] etiquetas;

		Color localColor = new Color32(59, 201, 155, 255);
		Color parColor = new Color32(216, 216, 216, 255);

		public Transform anclaDeSubPanel;
		static GameObject currentSubOpen;

		public void SetData(int pos, string _playerId, string alias, string rango, string level, string trofeos, string gremioID)
		{
			fondo = GetComponent<Image>();
			playerId = _playerId;
			gremioOrigen = gremioID;
			// The local player's color takes priority over the even-row shade.
			if (playerId == Interfaz.ins.mClient.LocalPlayer.publicId)
				fondo.color = localColor;
			else if (pos % 2 == 0)
				fondo.color = parColor;

			if (pos == 1)
				etiqueta.sprite = etiquetas[0];
			else if (pos == 2)
				etiqueta.sprite = etiquetas[1];
			else if (pos == 3)
				etiqueta.sprite = etiquetas[2];
			else
				etiqueta.enabled = false;

			tPosicion.text = pos + ".";
			tAlias.text = alias;
			tLevel.text = Lang.Tradu("Nivel") + ": " + level;
			// Rank codes are compared as strings: "0" is leader, "1" is co-leader and anything
			// else is member.
			tRango.text = rango == "0" ? Lang.Tradu("Lider") : rango == "1" ? Lang.Tradu("Colider") : Lang.Tradu("Miembro");
			tTrofeo.text = trofeos;
		}

		public void AbrirSubPanel()
		{
			// A matching position plus an active panel means this row opened it, so a second click
			// toggles it off.
			if (Interfaz.ins.gremioHook.detallesGremio.subPanelPlayer.transform.position == anclaDeSubPanel.position && Interfaz.ins.gremioHook.detallesGremio.subPanelPlayer.activeInHierarchy)
			{
				Interfaz.ins.gremioHook.detallesGremio.subPanelPlayer.SetActive(false);
				return;
			}

			// Expel is shown only to a rank-0 player viewing their own guild, and never on their
			// own row.
			Interfaz.ins.gremioHook.detallesGremio.subBotonExpulsarJugador.gameObject.SetActive(Hooks.GremioHook.GremioRango == 0 && gremioOrigen == Hooks.GremioHook.GremioID && playerId != Interfaz.ins.mClient.LocalPlayer.publicId);

			Interfaz.ins.gremioHook.detallesGremio.subPanelPlayer.SetActive(true);
			currentSubOpen = Interfaz.ins.gremioHook.detallesGremio.subPanelPlayer;
			Interfaz.ins.gremioHook.detallesGremio.subPanelPlayer.transform.position = anclaDeSubPanel.position;

			// Listeners are cleared first so handlers bound by earlier rows do not fire along with
			// this row's.
			Interfaz.ins.gremioHook.detallesGremio.subBotonVerPerfil.onClick.RemoveAllListeners();
			Interfaz.ins.gremioHook.detallesGremio.subBotonVerPerfil.onClick.AddListener(MostrarPerfil);

			Interfaz.ins.gremioHook.detallesGremio.subBotonExpulsarJugador.onClick.RemoveAllListeners();
			Interfaz.ins.gremioHook.detallesGremio.subBotonExpulsarJugador.onClick.AddListener(ExpulsarJugador);
		}

		void MostrarPerfil()
		{
			Interfaz.ins.PedirPerfil(playerId);
			Interfaz.ins.gremioHook.detallesGremio.subPanelPlayer.SetActive(false);
		}

		void ExpulsarJugador()
		{
			Interfaz.ins.gremioHook.ExpulsarJugador(playerId);
			Interfaz.ins.gremioHook.detallesGremio.subPanelPlayer.SetActive(false);
			Destroy(gameObject);
		}
	}
}
