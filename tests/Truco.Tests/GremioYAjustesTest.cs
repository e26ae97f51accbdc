/*
 * End-to-end tests that drive the running game through its scene, a local server and extra network
 * clients, then read back screen text, log lines and saved data. Each test enters the main panel,
 * acts through named steps and waits for visible text before asserting, because server replies
 * arrive asynchronously. The restart tests reuse NuevaEscena, which ends the current loop and
 * builds a fresh scene against a fresh server. The save written when the earlier start ends is
 * therefore what the next start reads.
 */
using System.IO;
using System.Linq;
using Hooks;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Adds a restart step to Base for tests that must see what survives from one start to the next.
/// </summary>
public abstract class BaseReinicio : Base
{
	/// <summary>The next start: a new scene and a new server, same data folder.</summary>
	protected static Servidor NuevaEscena()
	{
		// Shutting the loop down first ends the running scene, and that is when the earlier start
		// writes its save file; GuardadoTest reads that file right after this call.
		PlayerLoop.Shutdown();
		Servidor s = new Servidor();
		// The value Iniciar(0) returns is handed to Construir together with the loopback address,
		// linking the new scene to this new server; callers keep the returned server because the
		// inherited one belongs to the previous start.
		Escena.Construir("127.0.0.1", s.Iniciar(0));
		return s;
	}
}

public class GremioTest : BaseReinicio
{
	// Search, details, join another's public clan, messages, a friendly table, member panel, leave.
	[Fact]
	public void BuscaSeUneHablaJuegaAmistosaYSale()
	{
		// Account b creates the clan before the player logs in; the later search for 100 and the
		// saved lastMsgGremioID show that this clan gets ID 100.
		NetworkClient b = Otro("token-b");
		b.Send(MessageType.CrearGremio, new CrearGremioMessage { gremioName = "Tigres", gremioDescription = "Rugen" });
		Entrar();
		// An unknown ID (7) must produce the not-found notice, while 100 opens b's clan with its
		// description and one member out of thirty.
		Tocar("GremioHook.BuscarGremio 7");
		EsperarVer("Oops, we couldn't find the clan");
		Tocar("GremioHook.BuscarGremio 100");
		EsperarVer("tDescripcion: Rugen");
		Assert.Equal("1 / 30", Texto("detallesGremio.tCurrentPlayers"));
		Assert.Equal("Join", Texto("detallesGremio.tUnirse"));
		Tocar("GremioHook.UnirseEnGremio");
		Esperar(() => Interfaz.ins.gremioHook.enGremioPanel.activeInHierarchy, "en el gremio");
		Tocar("GremioHook.EnviarMensaje hola tigres");
		EsperarVer("tMensaje: hola tigres");
		// Sending a message also stores it in DiskData, along with the clan ID of the last
		// message, which is what the save file later carries.
		Assert.Equal("hola tigres", DiskData.Instance.mensajes.Last().mensaje);
		Assert.Equal("100", DiskData.Instance.lastMsgGremioID);

		// b opens a clan table for four; the player joins, moving it from 1 / 4 to 2 / 4, and then
		// leaves again.
		Directo(b, 20, "Vengan", 4);
		EsperarVer("tPlayersMesa: 1 / 4");
		Tocar("SockMesaGremio.UnirseEnMesa");
		EsperarVer("tPlayersMesa: 2 / 4");
		// Read while seated at b's table; it is sent later as aux to put c at that same table.
		int mesa = GremioHook.MiMesaAmistosa;
		Tocar("SockMesaGremio.SalirDeMesa");
		EsperarVer("tPlayersMesa: 1 / 4");
		// A table the player creates carries the default invitation and seats two; leaving it as
		// its only player removes it from the list.
		Tocar("GremioHook.AbriPanelCrearMesaAmistosa", "GremioHook.CrearMesaAmistosa");
		EsperarVer("tDescripcion: Do you want to join my table?");
		Assert.True(Ve("tPlayersMesa: 1 / 2"));
		Tocar("SockMesaGremio.SalirDeMesa");
		Esperar(() => !Ve("tPlayersMesa: 1 / 2"), "mesa propia cerrada");

		// With b and the player both in the clan the count is 2 / 30; a member who is not the
		// leader sees the player panel without the expel button.
		Tocar("GremioHook.VerMiGremio");
		EsperarVer("tCurrentPlayers: 2 / 30");
		Tocar("SockPlayerGremio.AbrirSubPanel");
		Assert.True(Interfaz.ins.gremioHook.detallesGremio.subPanelPlayer.activeSelf);
		Assert.False(Interfaz.ins.gremioHook.detallesGremio.subBotonExpulsarJugador.gameObject.activeSelf);
		// Leaving must clear both the shown messages and the cached ones in DiskData; one frame
		// passes so the screen is redrawn before checking.
		Tocar("GremioHook.SalirDeGremio");
		Esperar(() => Interfaz.ins.gremioHook.noEnGremioPanel.activeInHierarchy, "fuera del gremio");
		Pasar(Frame);
		Assert.False(Ve("hola tigres"));
		Assert.Empty(DiskData.Instance.mensajes);

		// Back in the clan, b's table shows again once it changes.
		Tocar("GremioHook.UnirseEnGremio");
		Esperar(() => Interfaz.ins.gremioHook.enGremioPanel.activeInHierarchy, "de vuelta en el gremio");
		NetworkClient c = Otro("token-c");
		// c joins clan 100 and then sits at b's table, bringing it to 2 / 4; that change is what
		// makes the table reappear for the rejoined player.
		Directo(c, 15, "100");
		c.Send((short)GeneralHook.SockTypes.MesaDeGremio, new FastDirectMessage { aux = mesa });
		EsperarVer("tPlayersMesa: 2 / 4");
	}

	// The leader creates, expels a member, edits the description and sees the best clans.
	[Fact]
	public void CreaExpulsaEditaYVeLosMejores()
	{
		Entrar();
		// As creator the player leads clan 100; the second account then joins it, and the log wait
		// makes sure that happened before the member list is read.
		CrearGremio("Leones");
		Directo(Otro("token-b"), 15, "100");
		EsperarRegistro("directo 15");
		Tocar("GremioHook.VerMiGremio");
		EsperarVer("tCurrentPlayers: 2 / 30");
		// The second row belongs to the other member, and opening it shows the expel button that a
		// plain member never sees.
		Tocar("SockPlayerGremio.AbrirSubPanel", "SockPlayerGremio#2.AbrirSubPanel");
		Assert.True(Interfaz.ins.gremioHook.detallesGremio.subBotonExpulsarJugador.gameObject.activeInHierarchy);
		Tocar("pulsar detallesGremio.subBotonExpulsarJugador");
		// Expelling, editing and reopening are checked together: one member left and the new
		// description shown.
		Tocar("escribir editorGremio.descripcion Rugimos", "GremioHook.EditarGremio", "GremioHook.VerMiGremio");
		EsperarVer("tCurrentPlayers: 1 / 30");
		Assert.Equal("Rugimos", Texto("detallesGremio.tDescripcion"));
		// Closing the sub-panels first lets the best-clans list open; the only clan, Leones, is
		// listed with one member.
		Tocar("Interfaz.OcultarSubPaneles", "GremioHook.SolicitarMejoresGremios");
		EsperarVer("tGremioName: Leones");
		Assert.True(Ve("tIntegrantes: 1 / 30"));
	}
}

public class OpcionesTest : BaseReinicio
{
	[Fact]
	public void SeGuardanAlCerrarYSiguenEnElProximoInicio()
	{
		Entrar();
		Tocar("Interfaz.AgregarSubPanel OpcionesHook");
		Pasar(Frame);
		Assert.Equal("Enabled", Texto("tSonido"));
		Assert.Equal("Enabled", Texto("tImagePerfil"));
		// Switching to language 0 does not relabel the panel at once: the texts stay English until
		// the next start, as checked below.
		Tocar("OpcionesHook.CambiarIdioma 0", "OpcionesHook.CambiarSonido", "OpcionesHook.CambiarMostrarImagenPerfil");
		Assert.Equal("Disabled", Texto("tSonido"));
		Assert.Equal("Disabled", Texto("tImagePerfil"));
		// Changes are kept in memory while the panel is open; only going back writes the data.
		Assert.False(Registro("Guardados datos."));
		Tocar("Interfaz.RetrocederPaneles");
		Assert.True(Registro("Guardados datos."));

		// After the restart the same saved choices come back in the other language, and the chosen
		// language's button cannot be pressed again.
		NuevaEscena();
		Entrar();
		EsperarVer("Jugadores online:");
		Tocar("Interfaz.AgregarSubPanel OpcionesHook");
		Pasar(Frame);
		Assert.Equal("Desactivado", Texto("tSonido"));
		Assert.Equal("Desactivado", Texto("tImagePerfil"));
		Assert.False(Escena.Objeto("botonPorIdioma[0]").GetComponent<Button>().interactable);
	}
}

public class GuardadoTest : BaseReinicio
{
	// The clan message cache goes into the save file on quit and is shown at the next start's login.
	[Fact]
	public void LosMensajesDelGremioVuelvenEnElProximoInicio()
	{
		Entrar();
		CrearGremio("Leones");
		Tocar("GremioHook.EnviarMensaje rugido");
		EsperarVer("tMensaje: rugido");
		Servidor otro = NuevaEscena();
		// Restarting writes the save file, which stores the clan message cache as JSON fields.
		string guardado = File.ReadAllText(Path.Combine(carpeta, "TrucoNatEliteGuardado.sav"));
		Assert.Contains("\"lastMsgGremioID\":\"100\"", guardado);
		Assert.Contains("\"mensaje\":\"rugido\"", guardado);
		// On the new server the same clan gets ID 100 again, yet the cached message is not shown
		// right after this login.
		Entrar();
		CrearGremio("Leones");
		Pasar(0.5f);
		Assert.False(Ve("rugido"));
		// Maintenance from the new server sends the player through login again once the notice is
		// accepted, and it is after that login that the cached rugido appears.
		otro.Operador("mantenimiento 1");
		EsperarVer("Maintenance");
		Tocar("PopInfo.Aceptar");
		EsperarVer("tMensaje: rugido");
	}
}

public class MenuTest : BaseReinicio
{
	[Fact]
	public void DesplazaYCambiaDePestaña()
	{
		Entrar();
		MenuScroll m = Escena.Objeto("MenuScroll").GetComponent<MenuScroll>();
		// Selecting at 0.75 hides the top menu and shows the own-clan button.
		Tocar("MenuScroll.SeleccionarMenuNuevo 0.75");
		Assert.False(Interfaz.ins.menuSuperior.activeSelf);
		Assert.True(Interfaz.ins.gremioHook.miGremioBtn.gameObject.activeSelf);
		Tocar("MenuScroll.SeleccionarMenu 2");
		Assert.Equal(0.25f, m.mScroll.horizontalNormalizedPosition);
		// Dragging to 0.32 snaps to 0.5 and reverses the menu state: top menu shown, clan button
		// hidden, button 2 tinted and button 1 white. A drag to 0.53 also snaps to 0.5, so both
		// land on the same tab.
		Tocar("arrastrar mScroll 0.32");
		Assert.Equal(0.5f, m.mScroll.horizontalNormalizedPosition);
		Assert.True(Interfaz.ins.menuSuperior.activeSelf);
		Assert.False(Interfaz.ins.gremioHook.miGremioBtn.gameObject.activeSelf);
		Assert.NotEqual(Color.white, m.botones[2].image.color);
		Assert.Equal(Color.white, m.botones[1].image.color);
		Tocar("arrastrar mScroll 0.53");
		Assert.Equal(0.5f, m.mScroll.horizontalNormalizedPosition);
	}
}

public class AvisosTest : BaseReinicio
{
	// Account already connected, maintenance (accepting reconnects), maintenance notice, update needed, kicked.
	[Fact]
	public void AvisosDelServidor()
	{
		// A second client using the TRUCO_TOKEN value makes the game report the account as already
		// connected; b is dropped before maintenance is started.
		NetworkClient b = Otro(System.Environment.GetEnvironmentVariable("TRUCO_TOKEN"));
		EsperarVer("It seems this account is already connected.");
		Tocar("PopInfo.Aceptar");
		b.Disconnect();
		Pasar(0.2f);
		// Operator commands produce each notice in turn; the player logs in again between the
		// maintenance notice and the popmantenimiento one.
		servidor.Operador("mantenimiento 5");
		EsperarVer("The server is under maintenance, try again in 5 minutes.");
		Tocar("PopInfo.Aceptar");
		Entrar();
		servidor.Operador("popmantenimiento");
		EsperarVer("The server has entered maintenance.");
		Tocar("PopInfo.Aceptar");
		// The update notice is sent straight to all clients; accepting it leads to an OpenURL log
		// line.
		NetworkServer.SendToAll(MessageType.FastResponse, new FastResponseMessage { mType = (byte)FastResponseMessage.Type.NecesitaActualizacion });
		EsperarVer("Good news!");
		Tocar("PopInfo.Aceptar");
		Assert.True(Registro("OpenURL: "));
		servidor.Operador("kick Pepito");
		EsperarVer("You have been kicked by the server");
		// After a kick the game asks to quit only once the notice is accepted.
		Assert.False(PlayerLoop.QuitRequested);
		Tocar("PopInfo.Aceptar");
		Assert.True(PlayerLoop.QuitRequested);
	}
}

public class AnaliticaTest : BaseReinicio
{
	[Fact]
	public void EventosDeAnalitica()
	{
		Entrar();
		CrearGremio("Leones");
		// Each action leaves its own Analytics log line; searching for and leaving a table report
		// table size, bet and times.
		Tocar("Cliente.TryGetChapasGratis");
		EsperarRegistro("Analytics: Misc {chapas_gratis=100}");
		Tocar("Cliente.BuscarPartida 10 2");
		EsperarRegistro("Analytics: PartidaPreferencia {tamaño_mesa=2, valor_apuesta=10, tiempo_buscando=");
		Tocar("Cliente.SalirDeMesa");
		EsperarRegistro("Analytics: PartidaSession {duracion_partida=");
		Tocar("Interfaz.VolverAlMainMenu", "RankingHook.BuscarRanking true");
		Assert.True(Registro("Analytics: Misc {busqueda_globalRanking=True, busqueda_tipoRanking=0}"));
		// The ranking review event is not logged while the game runs; it appears only after the
		// loop is shut down.
		Assert.False(Registro("Analytics: HookInteraccion"));
		PlayerLoop.Shutdown();
		Assert.True(Registro("Analytics: HookInteraccion {revision_ranking="));
	}
}
