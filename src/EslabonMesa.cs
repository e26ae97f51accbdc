/*
 * Fills one table-list row and joins that table as a spectator using the ID saved in SetData.
 */
using UnityEngine;
using UnityEngine.UI;

public class EslabonMesa : MonoBehaviour
{
	public Image fondo;
	public Text tModalidad;
	public Text tJugadores;
	public Text tEspectadores;
	int mesaId;

	static Color imparColor = new Color32(33, 33, 33, 255);

	public void SetData(int tempMesaId, int numero, string jugadores, string espectadores, string modalidad)
	{
		mesaId = tempMesaId;
		tModalidad.text = modalidad;
		tJugadores.text = jugadores;
		tEspectadores.text = "[ " + espectadores + " ]";
		// Even numbers, e.g. 0 and 2, get the dark color; odd rows keep the prefab's own color.
		if (numero % 2 == 0)
			fondo.color = imparColor;
	}

	public void JoinTableAsSpectator()
	{
		Interfaz.ins.mClient.UnirseComoEspectador(mesaId);
	}
}
