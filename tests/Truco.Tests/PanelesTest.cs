/*
 * Panel tests for ranking, profile, alias, live tables, store, tournaments and chat, each driving
 * the game from the main panel and comparing on-screen texts. The screen is read as lines made of
 * an object path, then ': ' and its text. Columna collects the texts of every object with one
 * field name, so whole lists can be compared as arrays. Server-side effects such as finished
 * games, cancellations and notices come from operator commands, and outside events come from extra
 * clients.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Base for panel tests that read one field from many rows at once.
/// </summary>
public abstract class BasePaneles : Base
{
	/// <summary>The texts on screen of every object of that name, in order.</summary>
	protected static string[] Columna(string campo)
	{
		// A line counts when its path contains '/campo: ', and the text is everything after the
		// first ': '. For 'lista/fila/tMensaje: hola' with campo tMensaje the result holds 'hola';
		// a field absent from the screen gives an empty array.
		return Escena.Pantalla().Where(l => l.Contains("/" + campo + ": ")).Select(l => l.Substring(l.IndexOf(": ") + 2)).ToArray();
	}
}

public class RankingTest : BasePaneles
{
	/// <summary>
	/// The TZ value found when the class loads, null when unset, so Dispose can put it back.
	/// </summary>
	static readonly string zona = Environment.GetEnvironmentVariable("TZ");

	// The player's clock is three hours behind UTC.
	public RankingTest()
	{
		Zona("America/Argentina/Buenos_Aires");
	}

	public override void Dispose()
	{
		// The saved zone is restored before the base cleanup so later tests see the usual clock.
		Zona(zona);
		base.Dispose();
	}

	static void Zona(string tz)
	{
		Environment.SetEnvironmentVariable("TZ", tz);
		// TimeZoneInfo caches the local zone, so the cache is cleared after changing TZ for the
		// new zone to take effect in this process.
		TimeZoneInfo.ClearCachedData();
	}

	[Fact]
	public void CadaRankingMuestraLaFilaPropiaConSusTrofeosYLaTemporada()
	{
		Entrar();
		// The operator ends a game for Pepito; at this point the season countdown still reads all
		// zeros.
		servidor.Operador("finpartida Pepito false 2 7 0");
		Assert.Equal("00h:00m:00s", Texto("temporadaText"));
		foreach (int t in new[] { 0, 1, 2 })
		{
			// Types 0 and 1 use the normal window and its row prefab, type 2 the glory ones; only
			// type 1 passes true to BuscarRanking.
			string v = t < 2 ? "normalWindow" : "gloriaWindow", fila = t < 2 ? "sockRankingNormalPrefab(Clone)" : "sockRankingGloriaPrefab(Clone)";
			Tocar("RankingHook.CambiarTipoDeTrofeo " + t, "RankingHook.BuscarRanking " + (t == 1));
			// An empty no-players text means the rows have arrived.
			Esperar(() => Texto(v + ".tSinJugadores") == "", v);
			Assert.True(Ve(v + ".content/" + fila + "/tAlias: Pepito"));
			// Pepito is first and level 1 in every ranking; only the glory ranking shows the 7
			// trophies from the finished game.
			Assert.Equal(new[] { "1.", "1", t == 2 ? "7" : "0" }, new[] { "tPosicion", "tLevel", "tTrofeo" }.Select(c => Columna(c).Single()));
			// The player's own row carries this fixed tint in all three rankings.
			Assert.Equal((Color)new Color32(59, 201, 155, 255), Escena.Objeto(fila).GetComponent<Image>().color);
		}
		// The season name uses the UTC month name in invariant English, followed by the local
		// year.
		Assert.Equal("Season " + DateTime.UtcNow.ToString("MMMM", CultureInfo.InvariantCulture) + " " + DateTime.Now.Year, Texto("normalWindow.tTemporada"));
		string cuenta = Texto("temporadaText");
		// Every number in the countdown text is pulled out in order.
		int[] n = Regex.Matches(cuenta, @"\d+").Select(m => int.Parse(m.Value)).ToArray();
		DateTime fin = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, 1, 0, 0, 0, DateTimeKind.Utc).AddMonths(1);
		// With days the numbers are days, hours, minutes, so 3, 4, 5 gives 273900 seconds; without
		// days they are hours, minutes, seconds. The real time left until the first of next month
		// at 00:00 UTC, minus that value, must lie between -60 and 120 seconds, which allows for
		// dropped seconds and elapsed time.
		Assert.InRange((fin - DateTime.UtcNow).TotalSeconds - (cuenta.Contains('d') ? n[0] * 86400 + n[1] * 3600 + n[2] * 60 : n[0] * 3600 + n[1] * 60 + n[2]), -60, 120);
	}
}

public class PerfilTest : BasePaneles
{
	[Fact]
	public void ElPerfilSeAbreDesdeUnaFilaDelRankingYDesdeElPanelDeMiembro()
	{
		Entrar();
		// The finished game gives Pepito the 7 glory trophies that the profile shows next to level
		// 1 and zeroed counters.
		servidor.Operador("finpartida Pepito false 2 7 0");
		Tocar("RankingHook.BuscarRanking false");
		EsperarVer("sockRankingNormalPrefab(Clone)/tAlias: Pepito");
		Tocar("SockGloria.VerPerfil");
		EsperarVer("perfilJugador.tNombre: Pepito");
		Assert.Equal(new[] { "0", "0", "0", "0", "1", "7" }, new[] { "TrofeosSolitario", "TrofeosEquipo", "Victorias", "Derrotas", "Nivel", "TrofeosGloria" }.Select(c => Texto("perfilJugador.t" + c)));
		// Creating clan Gatos is confirmed by gremioID leaving its 'none' value; the member row
		// then opens the same profile.
		Tocar("Interfaz.OcultarSubPaneles", "GremioHook.AbrirEditorCrearGremio", "escribir editorCrearGremio.nombreInput Gatos", "GremioHook.CrearGremio");
		Esperar(() => Cliente.LocalPlayer.gremioInfo.gremioID != "none", "gremio creado");
		Tocar("GremioHook.VerMiGremio");
		EsperarVer("playerSockPrefab(Clone)/tAlias: Pepito");
		Tocar("SockPlayerGremio.AbrirSubPanel");
		// The button's listener is invoked directly, and the member sub-panel must close once the
		// profile opens.
		Escena.Objeto("detallesGremio.subBotonVerPerfil").GetComponent<Button>().onClick.Invoke();
		EsperarVer("perfilJugador.tNombre: Pepito");
		Assert.False(Escena.Objeto("detallesGremio.subPanelPlayer").activeSelf);
	}
}

public class AliasTest : BasePaneles
{
	[Fact]
	public void ElAliasSeRechazaPorLaReglaOPorEstarTomadoYSeAcepta()
	{
		// With no alias yet the game asks for one before the main panel; the wait also covers
		// Interfaz not existing yet.
		Esperar(() => Interfaz.ins != null && Interfaz.ins.aliasStay.panel.activeInHierarchy, "pedir alias");
		// abc has three characters, under the minimum of four; 'no vale' holds a space.
		Tocar("escribir aliasStay.inputName abc", "Cliente.CambiarAlias");
		Assert.Equal("Error, the alias must have between 4 and 12 characters.", Texto("aliasStay.tError"));
		Tocar("escribir aliasStay.inputName no vale", "Cliente.CambiarAlias");
		Assert.Equal("Error, the alias can only contain letters and digits.", Texto("aliasStay.tError"));
		// Neither rejection reaches the server: no directo 1 log line appears after a short wait.
		Pasar(0.3f);
		Assert.False(Registro("directo 1"));
		// Another client takes the alias Tomado first, so the server refuses it and the panel
		// stays open and editable.
		Otro("otro", "Tomado");
		Tocar("escribir aliasStay.inputName Tomado", "Cliente.CambiarAlias");
		Esperar(() => Texto("aliasStay.tError") == "Error, alias no permitido.", "alias tomado");
		Assert.True(Escena.Objeto("aliasStay.panel").activeSelf && Escena.Objeto("aliasStay.inputName").GetComponent<InputField>().interactable);
		Entrar("Libre");
		Assert.False(Escena.Objeto("aliasStay.panel").activeSelf);
	}
}

public class MesasActivasTest : BasePaneles
{
	[Fact]
	public void LaMesaDeLosBotsSeMiraComoEspectadorHastaElFinDeLaMano()
	{
		Entrar();
		// The bots' table is listed with its players, modality 1vs1 and no spectators.
		Tocar("Cliente.PedirMesas");
		EsperarVer("eslabonMesaPrefab(Clone)/tJugadores: Lucia - Mateo");
		Assert.Equal(new[] { "1vs1", "[ 0 ]" }, new[] { Columna("tModalidad").Single(), Columna("tEspectadores").Single() });
		// Watching as a spectator opens the table and hides the main panel; seat 0 is Lucia and
		// seat 1 Mateo, coloured yellow and red to match the team labels.
		Tocar("EslabonMesa.JoinTableAsSpectator");
		EsperarVer("mesa.jugadores[1]/tProfile: Mateo");
		Assert.True(Ve("mesa.jugadores[0]/tProfile: Lucia") && !Interfaz.ins.mainPanel.activeSelf);
		Assert.Equal(new[] { Color.yellow, Color.red }, Interfaz.ins.mesa.jugadores.Take(2).Select(j => j.tProfile.color));
		Assert.Matches("^Team.*yellow.*A:", Texto("teamPoint[0]"));
		Assert.Matches("^Team.*red.*B:", Texto("teamPoint[1]"));
		Tocar("JugadorHook.VerPerfil");
		EsperarVer("perfilJugador.tNombre: Lucia");
		// Staying until the hand ends brings up the end-of-game popup with the 10-chip stake; the
		// winner varies, so only the text's form is checked.
		EsperarVer("Chips at stake: 10");
		Assert.Equal("End of the game", Texto("tTitulo"));
		Assert.Matches("^Team [AB] has won\n", Texto("tTexto"));
		// Accepting returns to the main panel with the table closed and no sub-panels left.
		Tocar("PopInfo.Aceptar");
		Assert.True(Interfaz.ins.mainPanel.activeSelf && !Escena.Objeto("mesa.panel").activeSelf && Interfaz.ins.CantSubPaneles == 0);
	}
}

public class TiendaTest : BasePaneles
{
	[Fact]
	public void LaTiendaSeHabilitaNoAcreditaLoImpagoYAcreditaLoPagado()
	{
		Entrar();
		Tocar("IAPManager.AbrirCuadro");
		Button producto = Escena.Objeto("productosBtns[1]").GetComponent<Button>();
		// The product button starts disabled and becomes usable only after the store has loaded.
		Assert.True(Escena.Objeto("cuadro").activeSelf && !producto.interactable);
		Esperar(() => producto.interactable, "productos habilitados");
		// An unpaid purchase fails and leaves the balance at 1000 even after a wait.
		Tocar("IAPManager.Comprar 1");
		Assert.Equal(new[] { "Purchase failed", "The purchase could not be completed." }, new[] { Texto("tTitulo"), Texto("tTexto") });
		Pasar(0.5f);
		Assert.Equal("1000", Texto("tChapas"));
		Tocar("PopInfo.Aceptar");
		// The static test flag makes the next purchase paid; finally clears it even if the step
		// throws, so later tests buy unpaid again.
		UnityPurchasing.pagoDeTest = true;
		try
		{
			Tocar("IAPManager.Comprar 1");
		}
		finally
		{
			UnityPurchasing.pagoDeTest = false;
		}
		// The product credits 5000, taking the balance from 1000 to 6000.
		Esperar(() => Texto("tChapas") == "6000", "chapas acreditadas");
		Assert.Equal("+5000", Texto("tNuevasChapas"));
	}
}

public class TorneosTest : BasePaneles
{
	[Fact]
	public void ListaDetalleRegistroYCancelacion()
	{
		Entrar();
		Tocar("TorneosHook.PedirTorneos 0");
		// Two tournaments are listed, costing 100 and 50 with 16 and 8 places, in that order.
		EsperarVer("tCostoInscripcion: 50");
		Assert.Equal(new[] { "100", "50" }, Columna("tCostoInscripcion"));
		Assert.Equal(new[] { "0 / 16", "0 / 8" }, Columna("tRegistrados"));
		// Opening the first shows Diario #1 in registration with four prizes.
		Tocar("EslabonTorneoHook.BuscarTorneo");
		EsperarVer("detallesTorneo.tHeader: Diario(#1)");
		Assert.Equal(new[] { "Registering", "Entry cost: 100 Chips", "Registered: 0 / 16" }, new[] { "tFase", "tInscripcion", "tRegistrados" }.Select(c => Texto("detallesTorneo." + c)));
		Assert.Equal(new[] { "800", "400", "150", "50" }, Columna("eslabonPremioPrefab(Clone)/tChapas"));
		// Registering charges 100, from 1000 to 900; cancelling from the server refunds it.
		Tocar("TorneosHook.Registrarse");
		EsperarVer("tTitulo: Registered");
		Assert.Equal("900", Texto("tChapas"));
		servidor.Operador("cancelar 1");
		EsperarVer("tTitulo: Tournament cancelled");
		Assert.Equal("1000", Texto("tChapas"));
	}

	[Fact]
	public void EnCursoSeObservaAUnParticipante()
	{
		Entrar();
		// List 1 holds the weekly tournament, already in progress with two participants.
		Tocar("TorneosHook.PedirTorneos 1");
		EsperarVer("tCostoInscripcion: 300");
		Tocar("EslabonTorneoHook.BuscarTorneo");
		EsperarVer("detallesTorneo.tHeader: Semanal(#3)");
		Assert.Equal(new[] { "In progress", "¡El torneo ha comenzado!" }, new[] { Texto("detallesTorneo.tFase"), Texto("detallesTorneo.tTiempo") });
		Assert.Equal(new[] { "Lucia", "Mateo" }, Columna("eslabonParticipantePrefab(Clone)/tAlias"));
		// The second participant row watches Mateo's table as a spectator and closes every
		// sub-panel.
		Tocar("EslabonParticipanteTorneo#2.ObservarMesaDeJugador");
		EsperarVer("mesa.jugadores[1]/tProfile: Mateo");
		Assert.True(Cliente.IsEspectador && Interfaz.ins.CantSubPaneles == 0);
	}

	[Fact]
	public void BusquedaAvisoYFinDePartida()
	{
		Entrar();
		Tocar("TorneosHook.BuscarTorneoByInput 2");
		EsperarVer("detallesTorneo.tHeader: Relampago(#2)");
		Tocar("TorneosHook.BuscarTorneoByInput 9");
		EsperarVer("tTexto: The tournament was not found.");
		// A notice from the operator appears as a popup.
		servidor.Operador("aviso Hoy hay torneo");
		EsperarVer("tTexto: Hoy hay torneo");
		Assert.Equal("Notice!", Texto("tTitulo"));
		// A won tournament game for Pepito opens the finish window with +500 chips and +10
		// trophies, raising the totals to 1500 and 10.
		servidor.Operador("finpartida Pepito true 1 10 500");
		Esperar(() => Escena.Objeto("torneoFinishWindow.panel").activeSelf, "ventana de fin");
		Assert.Equal(new[] { "¡Victoria!", "Enhorabuena, has terminado en el primer lugar", "+500", "+10" }, new[] { "tHeader", "tInfo", "tChapas", "tTrofeos" }.Select(c => Texto("torneoFinishWindow." + c)));
		Assert.Equal(new[] { "1500", "10" }, new[] { Texto("tChapas"), Texto("tTrofeosGloria") });
	}
}

public class ChatTest : BasePaneles
{
	[Fact]
	public void ElChatEnviaRecibeSilenciaYAbreElPanelYElPerfilDeLaFila()
	{
		Entrar();
		Tocar("ChatHook.AbrirChat", "ChatHook.EnviarMensaje hola");
		EsperarVer("eslabonChatPrefab(Clone)/tMensaje: hola");
		// The own row shows name and level and hides its mute button.
		Assert.Equal(new[] { "Pepito", "Level: 1" }, new[] { Columna("tPlayerName").Single(), Columna("tLevel").Single() });
		EslabonChat propia = UnityEngine.Object.FindObjectOfType<EslabonChat>();
		Assert.False(propia.botonMutear.activeSelf);
		NetworkClient otro = Otro("otro", "Rival");
		otro.Send(MessageType.FastDirectMessage, new FastDirectMessage { mType = 10 });
		otro.Send(MessageType.FastDirectMessage, new FastDirectMessage { mType = 11, info = "spam" });
		EsperarVer("tMensaje: spam");
		// After muting Rival's row a later message still reaches oidos, but the chat then lists
		// only the player's own hola and fin.
		Tocar("EslabonChat#2.MutearJugador");
		otro.Send(MessageType.FastDirectMessage, new FastDirectMessage { mType = 11, info = "otra" });
		Esperar(() => oidos.Contains("otra"), "el otro se oye");
		Tocar("ChatHook.EnviarMensaje fin");
		EsperarVer("tMensaje: fin");
		Assert.Equal(new[] { "hola", "fin" }, Columna("tMensaje"));
		// The own row's sub-panel leads to the profile and closes once it opens.
		Tocar("EslabonChat.OpenSubPanel");
		Assert.True(propia.subPanel.activeSelf);
		Tocar("EslabonChat.VerPerfil");
		EsperarVer("perfilJugador.tNombre: Pepito");
		Assert.False(propia.subPanel.activeSelf);
	}
}
