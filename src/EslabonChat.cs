/*
 * Shows one received chat message as a row with a per-row action sub-panel for muting, reporting
 * or viewing the sender's profile. Muting stores the sender's ID in the chat hook's table, which
 * that hook checks before it creates rows.
 */
using UnityEngine;
using UnityEngine.UI;

public class EslabonChat : MonoBehaviour
{
	public Animator anim;
	public Text tPlayerName;
	public Text tLevel;
	public Text tMensaje;
	string publicID;

	public GameObject subPanel;
	public GameObject botonMutear;
	public GameObject botonDenunciar;
	public Text tSubName;

	/// <summary>
	/// Shared by every row so at most one sub-panel is visible at a time; clicking the row that is
	/// already open closes it and leaves none open.
	/// </summary>
	static GameObject currentSubOpen = null;

	public void MostrarMensaje(string _publicID, string playerName, int nivel, string mensaje)
	{
		tPlayerName.text = playerName;
		tSubName.text = playerName;
		tLevel.text = Lang.Tradu("Nivel") + ": " + nivel;
		tMensaje.text = mensaje;
		publicID = _publicID;
		if (publicID == Interfaz.ins.mClient.LocalPlayer.publicId)
		{
			tPlayerName.color = Color.green;

			botonMutear.SetActive(false);
			botonDenunciar.SetActive(false);
		}
	}

	public void OpenSubPanel()
	{
		if (currentSubOpen != null)
		{
			currentSubOpen.SetActive(false);
			if (currentSubOpen == subPanel)
			{
				currentSubOpen = null;
				return;
			}
		}

		subPanel.SetActive(true);
		currentSubOpen = subPanel;
	}

	public void MutearJugador()
	{
		if (publicID == Interfaz.ins.mClient.LocalPlayer.publicId)
			return;

		if (!Interfaz.ins.chatHook.playersMuteados.ContainsKey(publicID))
			Interfaz.ins.chatHook.playersMuteados[publicID] = publicID;
		OpenSubPanel();
		Destroy(gameObject);
	}

	public void VerPerfil()
	{
		Interfaz.ins.PedirPerfil(publicID);
		OpenSubPanel();
	}
}
