/*
 * Central view controller, reached through the static ins, that holds the screens and seats the
 * client fills with data. One primary panel is visible at a time and is swapped by
 * CambiarPanelPrimario. Sub panels stack on top of it, and the last one added is the first hidden
 * by RetrocederPaneles. The nested Serializable groups bundle each screen's panel with its views.
 * Awake must run before any panel switch, since it sets the loading screen as the first primary
 * panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Hooks;
using UnityEngine;
using UnityEngine.UI;

public class Interfaz : MonoBehaviour
{
	public static Interfaz ins;
	public static string[] meses = { "Enero", "Febrero", "Marzo", "Abril", "Mayo", "Junio", "Julio", "Agosto", "Septiembre", "Octubre", "Noviembre", "Diciembre" };

	public Cliente mClient;
	[Header("Paneles")]
	public GameObject mainPanel;
	public GameObject menuSuperior;
	public GameObject sinSeñalObj;
	[Header("Datos")]
	public Text tAlias;
	public Text tChapas;
	public Text tNivel;
	public Text tNuevasChapas;
	public Text tPlayersOnline;
	public AudioSource clickSound;
	[Header("Hooks")]
	public MesaHook game;
	public GremioHook gremioHook;
	public RankingHook rankingHook;
	public TorneosHook torneosHook;
	public PartidasHook partidasHook;
	public ChatHook chatHook;
	[Header("Sub Paneles")]
	public CargaInicial cargaInicial;
	public AliasStay aliasStay;
	public ChapasGratis chapasGratis;
	public Apuestas apuestas;
	public PerfilJugador perfilJugador;
	public MesasActivas mesasActivas;
	public PanelMesa mesa;
	public ResultadoApuesta resultadoApuesta;

	[Serializable]
	public class CargaInicial
	{
		public GameObject panel;
		public Text tPorcentaje;
	}

	[Serializable]
	public class AliasStay
	{
		public GameObject panel;
		public InputField inputName;
		public Text tError;
		public Button btnEnviar;
	}

	[Serializable]
	public class ChapasGratis
	{
		public Text tInfo;
		public Button recargaBtn;
	}

	[Serializable]
	public class Apuestas
	{
		public int[] valores;
		public Button[] botones;
	}

	[Serializable]
	public class PerfilJugador
	{
		public GameObject panel;
		public Text tNombre, tTrofeosSolitario, tTrofeosEquipo, tVictorias, tDerrotas, tNivel, tTrofeosGloria;
	}

	[Serializable]
	public class MesasActivas
	{
		public GameObject panel;
		public Transform content;
		public GameObject eslabonMesaPrefab;
		public Text tSinMesas;
	}

	[Serializable]
	public class PanelMesa
	{
		public GameObject panel;
		public JugadorHook[] jugadores;
		public Text tMensajeCentral;
	}

	[Serializable]
	public class ResultadoApuesta
	{
		public GameObject panel;
		public Text tResultado, tChapas, tCopas;
	}

	GameObject panelPrimario;
	/// <summary>
	/// Used as a stack: the last entry is the topmost open sub panel.
	/// </summary>
	List<GameObject> subPaneles = new List<GameObject>();
	/// <summary>
	/// Counts countdown starts; only the run holding the latest id keeps going.
	/// </summary>
	int idChapasGratis;
	public int CantSubPaneles { get { return subPaneles.Count; } }

	void Awake()
	{
		ins = this;
		panelPrimario = cargaInicial.panel;
	}

	void OnApplicationQuit()
	{
		TrucoAnalytic.EnviarHookInteraccion();
		DiskData.Instance.SaveToDisk();
	}

	#region Paneles
	public void CambiarPanelPrimario(GameObject panel)
	{
		// The old panel is hidden before the new one is shown, so passing the current panel leaves
		// it shown.
		panelPrimario.SetActive(false);
		panelPrimario = panel;
		panel.SetActive(true);
	}

	public void AgregarSubPanel(GameObject panel)
	{
		// Removing first moves an already open panel to the top rather than listing it twice.
		subPaneles.Remove(panel);
		subPaneles.Add(panel);
		panel.SetActive(true);
	}

	public void RetrocederPaneles()
	{
		// With nothing open this does nothing.
		if (subPaneles.Count == 0)
			return;
		subPaneles[subPaneles.Count - 1].SetActive(false);
		subPaneles.RemoveAt(subPaneles.Count - 1);
	}

	public void OcultarSubPaneles()
	{
		while (subPaneles.Count > 0)
			RetrocederPaneles();
	}
	#endregion

	#region Menu
	public void DarValorCargaInicial(int valor)
	{
		cargaInicial.tPorcentaje.text = valor + "%";
	}

	public void ActualizarDatos(Player player)
	{
		tChapas.text = player.chapas.ToString();
		tNivel.text = player.Level.ToString();
		rankingHook.ActualizarDatos(player);
		ControlarSeleccionApuesta();
	}

	/// <summary>
	/// A newer countdown ends the running one: each run keeps its id and stops once another starts.
	/// </summary>
	public IEnumerator CorouChapasGratis(int segundos)
	{
		int id = ++idChapasGratis;
		float resta = segundos;
		chapasGratis.recargaBtn.interactable = false;
		while (resta > 0)
		{
			// For 3725 seconds left this shows "1h 2m".
			chapasGratis.tInfo.text = (int)(resta / 3600) + "h " + (int)(resta % 3600 / 60) + "m";
			yield return null;
			// When a second call has raised the id, the older run stops without touching the
			// button or the text.
			if (id != idChapasGratis)
				yield break;
			resta -= Time.deltaTime;
		}
		chapasGratis.recargaBtn.interactable = true;
		chapasGratis.tInfo.text = Lang.Tradu("¡Chapas gratis disponibles!");
	}

	public void MostrarNuevasChapas(int chapas)
	{
		tNuevasChapas.text = "+" + chapas;
		tNuevasChapas.gameObject.SetActive(true);
		// Invoke finds the hide method by its name string after three seconds, so renaming
		// OcultarNuevasChapas breaks it silently.
		Invoke("OcultarNuevasChapas", 3);
	}

	void OcultarNuevasChapas()
	{
		tNuevasChapas.gameObject.SetActive(false);
	}

	public void ControlarSeleccionApuesta()
	{
		for (int i = 0; i < apuestas.botones.Length; i++)
		{
			// Stakes and buttons share an index. With 60 chips, the 10 and 50 buttons are enabled
			// and 100 and 500 are not.
			apuestas.botones[i].interactable = mClient.LocalPlayer.chapas >= apuestas.valores[i];
		}
	}

	public bool RequisitosAlias()
	{
		string alias = aliasStay.inputName.text;
		aliasStay.tError.text = string.Empty;
		// The length is checked first, then ASCII letters and digits only. The error text doubles
		// as the result: empty means the alias is valid.
		if (alias.Length < 4 || alias.Length > 12)
			aliasStay.tError.text = Lang.Tradu("Error, el alias debe tener entre 4 y 12 caracteres.");
		else if (!Regex.IsMatch(alias, "^[a-zA-Z0-9]+$"))
			aliasStay.tError.text = Lang.Tradu("Error, el alias solo puede contener letras y números.");
		return aliasStay.tError.text == string.Empty;
	}

	public void PedirPerfil(string playerId)
	{
		mClient.PerdirPerfil(playerId);
	}

	public void MostrarPerfilJugador(string nombre, int trofeosSolitario, int trofeosEquipo, int victorias, int derrotas, int level, int trofeosGloria)
	{
		perfilJugador.tNombre.text = nombre;
		perfilJugador.tTrofeosSolitario.text = trofeosSolitario.ToString();
		perfilJugador.tTrofeosEquipo.text = trofeosEquipo.ToString();
		perfilJugador.tVictorias.text = victorias.ToString();
		perfilJugador.tDerrotas.text = derrotas.ToString();
		perfilJugador.tNivel.text = level.ToString();
		perfilJugador.tTrofeosGloria.text = trofeosGloria.ToString();
		AgregarSubPanel(perfilJugador.panel);
	}

	/// <summary>
	/// info holds "mesaId_jugadores_espectadores_modalidad:" entries, each ending in ":".
	/// </summary>
	public void MostrarMesasActivas(string info)
	{
		foreach (Transform child in mesasActivas.content)
		{
			// Destroy takes effect at the end of the frame, so old rows vanish then.
			Destroy(child.gameObject);
		}
		// "7_2_0_1:9_4_1_2:" splits into three parts, and the loop skips the empty last one. An
		// empty info gives one part, no rows and the no-tables text.
		string[] mesas = info.Split(char.Parse(":"));
		for (int i = 0; i < mesas.Length - 1; i++)
		{
			string[] datos = mesas[i].Split(char.Parse("_"));
			EslabonMesa eslabon = Instantiate(mesasActivas.eslabonMesaPrefab).GetComponent<EslabonMesa>();
			eslabon.transform.SetParent(mesasActivas.content, false);
			// The row's position i is passed along with the table id and the three remaining
			// fields.
			eslabon.SetData(int.Parse(datos[0]), i, datos[1], datos[2], datos[3]);
		}
		mesasActivas.tSinMesas.text = mesas.Length > 1 ? string.Empty : Lang.Tradu("No hay mesas activas.");
		AgregarSubPanel(mesasActivas.panel);
	}

	public void PlayButtonSound()
	{
		if (DiskData.Instance.sonido)
			clickSound.Play();
	}
	#endregion

	#region Mesa
	public void ActivarMesa(int playersMax)
	{
		for (int i = 0; i < mesa.jugadores.Length; i++)
		{
			// Seats at index playersMax and above are hidden.
			mesa.jugadores[i].gameObject.SetActive(i < playersMax);
		}
		// The table is reset before its panel becomes primary, so it never shows the previous
		// hand.
		LimpiarMesa();
		OcultarLanzamientos();
		game.OcultarVira();
		game.panelRespuestas.SetActive(false);
		mesa.tMensajeCentral.text = string.Empty;
		CambiarPanelPrimario(mesa.panel);
	}

	public JugadorHook GetPlayer(int pos)
	{
		return mesa.jugadores[pos];
	}

	public void MensajeCentralMesa(string mensaje)
	{
		mesa.tMensajeCentral.text = mensaje;
	}

	public void LimpiarMesa()
	{
		foreach (GameObject carta in game.cartasParaLanzar)
		{
			carta.SetActive(false);
		}
		foreach (JugadorHook jugador in mesa.jugadores)
		{
			jugador.Limpiar();
		}
	}

	public void OcultarCantosJugadores()
	{
		foreach (JugadorHook jugador in mesa.jugadores)
		{
			jugador.OcultarCanto();
		}
	}

	public void AbrirRespuestas()
	{
		game.panelRespuestas.SetActive(true);
	}

	public void OcultarLanzamientos()
	{
		foreach (Button boton in game.lanzamientosBtns)
		{
			boton.gameObject.SetActive(false);
		}
	}

	public void NuevoConteo(int pos, int value, bool isBank)
	{
		GetPlayer(pos).MostrarConteo(value, isBank);
	}

	/// <summary>
	/// chapas and copas are the amounts won or lost, both positive.
	/// </summary>
	public void OnFinishApuesta(bool victoria, int chapas, int copas)
	{
		resultadoApuesta.tResultado.text = Lang.Tradu(victoria ? "¡Victoria!" : "¡Derrota!");
		// Both amounts come in positive, and the sign follows the outcome.
		resultadoApuesta.tChapas.text = (victoria ? "+" : "-") + chapas;
		resultadoApuesta.tCopas.text = (victoria ? "+" : "-") + copas;
		AgregarSubPanel(resultadoApuesta.panel);
	}

	public void VolverAlMainMenu()
	{
		// Sub panels are closed first, so none stays open over the main menu.
		OcultarSubPaneles();
		CambiarPanelPrimario(mainPanel);
	}
	#endregion
}
