/*
 * Tests of startup, login, connection handling, matchmaking and full games against the bots.
 * BasePartida adds helpers that check whether an object is active, read a card's sprite and wait
 * for the player's turn. The game tests call the turn helper in a loop until the result panel ends
 * the game. Counts of the 'mensaje 100 de' log line mark how many logins happened.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

public abstract class BasePartida : Base
{
	protected static bool Activo(string objeto)
	{
		return Escena.Objeto(objeto).activeInHierarchy;
	}

	protected static Sprite Imagen(GameObject carta)
	{
		return carta.GetComponent<Image>().sprite;
	}

	/// <summary>Waits for the player's turn and gives the first card it may throw, or -1 once the game is over.</summary>
	protected static int Turno()
	{
		// k is the first active throw button; FindIndex gives -1 when none is active.
		Func<int> k = () => Array.FindIndex(Interfaz.ins.game.lanzamientosBtns, b => b.gameObject.activeInHierarchy);
		// The wait ends when a card can be thrown or when the bet result panel is up; in the
		// second case k is -1, which ends the callers' loops.
		Esperar(() => k() >= 0 || Activo("resultadoApuesta.panel"), "turno");
		return k();
	}
}

public class InicioTest : Base
{
	[Fact]
	public void ArrancaYEntraEnElPanelPrincipal()
	{
		Entrar();
		// Entering already writes the save file; the player starts with 1000 chips and is the only
		// one online.
		Assert.True(File.Exists(Path.Combine(carpeta, "TrucoNatEliteGuardado.sav")));
		Assert.Equal("1000", Texto("tChapas"));
		EsperarVer("Players online: <color=green>1</color>");
	}
}

public class LoginCorreoTest : BasePartida
{
	[Fact]
	public void ElCorreoEntraEnOtraCuenta()
	{
		Entrar();
		// Logging in with another email opens a different account: the alias is requested and
		// empty, and a second login is logged.
		Tocar("escribir interfaz.emailField otra@correo.com", "Cliente.Login");
		Esperar(() => Activo("aliasStay.panel"), "pide alias");
		Assert.Equal("", Texto("tAlias"));
		Assert.Equal(2, Veces("mensaje 100 de"));
	}
}

public class ConexionTest : BasePartida
{
	[Fact]
	public void SeñalYDesconexionManual()
	{
		Entrar();
		// The no-signal marker is forced on and must hide again within seven seconds while
		// connected.
		Escena.Objeto("sinSeñalObj").SetActive(true);
		Pasar(7);
		Assert.False(Activo("sinSeñalObj"));
		// A manual disconnect shows no connection error, and Setup then logs in a second time.
		Tocar("Cliente.DesconexionManual");
		Assert.False(Cliente.IsConnected);
		Pasar(1);
		Assert.False(Ve("Connection error"));
		Tocar("Cliente.Setup");
		Esperar(() => Veces("mensaje 100 de") == 2 && Cliente.IsConnected, "nuevo login");
	}

	[Fact]
	public void MantenimientoReconectaYCaidaAvisa()
	{
		Entrar();
		servidor.Operador("mantenimiento 5");
		EsperarVer("The server is under maintenance, try again in 5 minutes.");
		// Accepting the maintenance notice goes back to the loading panel, and the client then
		// logs in again by itself.
		Tocar("PopInfo.Aceptar");
		Assert.True(Activo("cargaInicial.panel"));
		Esperar(() => Veces("mensaje 100 de") == 2 && Activo("mainPanel"), "nuevo login");
		Escena.Objeto("sinSeñalObj").SetActive(true);
		// Stopping the server makes the client report a connection error and hide the no-signal
		// marker.
		NetworkServer.Shutdown();
		EsperarVer("Connection error");
		Assert.False(Activo("sinSeñalObj"));
	}
}

public class BusquedaTest : BasePartida
{
	[Fact]
	public void CancelarYApuestasSegunSaldo()
	{
		Entrar();
		// Cancelling right after searching means no table opens within three seconds; with the
		// balance left after creating the clan every bet button is disabled.
		Tocar("Cliente.BuscarPartida 10 2", "Cliente.CancelarBusqueda");
		Pasar(3);
		Assert.False(Activo("mesa.panel"));
		CrearGremio("Leones");
		Assert.All(Interfaz.ins.apuestas.botones, b => Assert.False(b.interactable));
	}
}

public class MesaTest : BasePartida
{
	[Fact]
	public void PartidaCompleta()
	{
		Entrar();
		Tocar("Cliente.BuscarPartida 10 2");
		int k = Turno();
		// Pepito sits at seat 0 against Mateo with both scores at zero and the vira shown; Mateo
		// has the default profile image.
		Assert.True(Ve("jugadores[0]/tProfile: Pepito") && Ve("jugadores[1]/tProfile: Mateo") && Ve("teamPoint[0]: YOUR TEAM: 0") && Ve("teamPoint[1]: RIVAL: 0"));
		Assert.True(Interfaz.ins.game.vira.gameObject.activeInHierarchy);
		Assert.Equal("imagenDefault", Interfaz.ins.GetPlayer(1).imagenPerfil.sprite?.name);
		// The card's sprite is kept before throwing so it can be found on the table afterwards.
		Sprite carta = Imagen(Interfaz.ins.game.cartasParaLanzar[k]);
		Tocar("MesaHook.Cantar 1");
		// The call is answered I ACCEPT and gives 2 points to one team, with counts and cards
		// shown.
		Esperar(() => Escena.Pantalla().Any(l => l.EndsWith("YOUR TEAM: 2") || l.EndsWith("RIVAL: 2")), "puntos del envido");
		Assert.True(Ve("jugadores[1]/tCanto: I ACCEPT") && Ve("jugadores[0]/tConteo: ") && Ve("jugadores[1]/tConteo: ") && Ve("/tCartas: "));
		Tocar("MesaHook.LanzarCarta " + k);
		Esperar(() => Imagen(Interfaz.ins.GetPlayer(0).cartasEnMesa[0]) == carta, "carta en la mesa");
		Assert.False(Interfaz.ins.game.cartasParaLanzar[k].activeSelf);
		while ((k = Turno()) >= 0)
		{
			Assert.True(Ve("tMensajeCentral: Round for "));
			Tocar("MesaHook.LanzarCarta " + k);
			Esperar(() => !Interfaz.ins.game.cartasParaLanzar[k].activeSelf, "carta lanzada");
		}
		// The bet is 10, so the balance ends at 1010 after a win or 990 after a loss.
		bool v = Texto("resultadoApuesta.tResultado") == "Victory!";
		Assert.Equal(v ? "+10" : "-10", Texto("resultadoApuesta.tChapas"));
		Esperar(() => Texto("tChapas") == (v ? "1010" : "990"), "chapas");
	}

	[Fact]
	public void FraseYSalirDeLaMesa()
	{
		Entrar();
		Tocar("Cliente.BuscarPartida 10 2");
		Turno();
		Tocar("FraseEstrategicaButton#1.EnviarMensaje");
		EsperarVer("jugadores[0]/tFrase: I have good cards!");
		// Leaving the table counts as a defeat and costs the 10 chips.
		Tocar("Cliente.SalirDeMesa");
		EsperarVer("tResultado: Defeat!");
		Esperar(() => Texto("tChapas") == "990", "chapas");
		Tocar("Interfaz.VolverAlMainMenu");
		Assert.True(Activo("mainPanel") && !Activo("mesa.panel"));
	}
}

public class ConsolaTest : BasePartida
{
	static void Consola(string orden)
	{
		Tocar("escribir input " + orden, "Cliente.ConsoleCommand");
	}

	[Fact]
	public void OrdenesDeLaConsola()
	{
		Entrar();
		// Console commands mirror the UI: search and cancel, throw card k, disable the calls, and
		// make a call that the rival answers with RETRUCO.
		Consola("Buscar");
		Consola("CancelarBuscar");
		Pasar(3);
		Assert.False(Activo("mesa.panel"));
		Consola("Buscar");
		int k = Turno();
		Consola("Lanzar_" + k + "_uvMano");
		Esperar(() => !Interfaz.ins.game.cartasParaLanzar[k].activeSelf, "carta lanzada");
		Assert.True(Interfaz.ins.game.cantosBtns[0].interactable);
		Consola("CantosDis_false");
		Esperar(() => !Interfaz.ins.game.cantosBtns[0].interactable, "cantos de fuera de turno");
		Turno();
		Consola("Canto_1_0_false");
		Esperar(() => Activo("panelRespuestas"), "respuestas");
		Assert.True(Ve("jugadores[1]/tCanto: RETRUCO"));
	}
}

public class ChapasGratisTest : BasePartida
{
	[Fact]
	public void ChapasGratisYCuentaAtras()
	{
		Entrar();
		Tocar("Cliente.TryGetChapasGratis");
		// The balance reaches 100 only after the clan exists, and the +100 shows it was 0 before.
		CrearGremio("Leones");
		Tocar("Cliente.TryGetChapasGratis");
		Esperar(() => Texto("tChapas") == "100", "chapas gratis");
		Assert.True(Ve("tNuevasChapas: +100"));
		Pasar(0.2f);
		// The countdown starts just under 24 hours, and with 100 chips only the first three bet
		// buttons are enabled.
		Assert.Equal("23h 59m", Texto("chapasGratis.tInfo"));
		Assert.Equal(new[] { true, true, true, false }, Interfaz.ins.apuestas.botones.Select(b => b.interactable));
		// A further request during the countdown still leaves a single 'mensaje 121 de' log line.
		Tocar("Cliente.TryGetChapasGratis");
		Pasar(1);
		Assert.Equal(1, Veces("mensaje 121 de"));
	}
}
