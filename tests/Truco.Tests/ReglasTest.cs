/*
 * xUnit tests that drive the game client and check its rules. Each test asserts only the visible
 * outcome: saved-data language and load rules, translation fallback, seat rotation, how often
 * ranking requests are sent, guild-name checks, tournament lists and details, reconnection
 * identity, crediting of offline purchases, and the chat row cap and muting. Most tests call
 * Entrar first, act through Tocar, Esperar and Pasar, and then read UI texts or counted network
 * messages.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using Hooks;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Adds a reconnect helper for the rule tests that need to drop and restore the session.
/// </summary>
public abstract class BaseReglas : Base
{
	/// <summary>Manual disconnect, then what happens offline, then Setup and the new login.</summary>
	protected void Reconectar(Action desconectado)
	{
		// Keeps the old player object so the final wait can spot the new login when the reference
		// changes.
		Player antes = Cliente.LocalPlayer;
		Tocar("Cliente.DesconexionManual");
		// The callback runs while offline and before Setup, so whatever it changes is in place
		// when the client logs in again.
		desconectado?.Invoke();
		Pasar(0.2f);
		Tocar("Cliente.Setup");
		Esperar(() => Cliente.LocalPlayer != antes, "nuevo login");
	}
}

/// <summary>
/// Tests in the same xUnit collection run one at a time, which these need because they change the
/// process-wide UI culture and environment variables.
/// </summary>
[Collection("Juego")]
public class GuardadoRegla : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance for each test, so each test gets its own empty temporary folder.
	/// </summary>
	readonly string carpeta = Directory.CreateTempSubdirectory("truco").FullName;
	readonly CultureInfo cultura = CultureInfo.CurrentUICulture;

	public GuardadoRegla()
	{
		// The save file ends up in this folder: the rejection test writes
		// TrucoNatEliteGuardado.sav here and DiskData then fails to load it.
		Environment.SetEnvironmentVariable("TRUCO_DATA_PATH", carpeta);
	}

	public void Dispose()
	{
		// Restores the culture changed by the test so later tests in the collection keep the
		// starting culture.
		CultureInfo.CurrentUICulture = cultura;
		Directory.Delete(carpeta, true);
	}

	// Created with the system language, then loaded (not recreated) under another language.
	[Theory]
	[InlineData("es-ES", "fr-FR", 0)]
	[InlineData("fr-FR", "es-ES", 1)]
	public void CreaConElIdiomaDelSistemaYLuegoCarga(string primera, string despues, int idioma)
	{
		CultureInfo.CurrentUICulture = new CultureInfo(primera);
		DiskData d = new DiskData();
		// On first creation the language comes from the culture: es-ES gives 0 and fr-FR gives 1.
		Assert.Equal(idioma, d.langIndex);
		d.victoriasTotales = 7;
		d.SaveToDisk();
		// After a save, a new culture must not change langIndex, because the data is loaded from
		// disk and not created again.
		CultureInfo.CurrentUICulture = new CultureInfo(despues);
		DiskData e = new DiskData();
		Assert.Equal(idioma, e.langIndex);
		Assert.Equal(7, e.victoriasTotales);
		// The most recently constructed DiskData becomes Instance.
		Assert.Same(e, DiskData.Instance);
	}

	[Fact]
	public void RechazaOtroTipoGuardado()
	{
		DiskData antes = new DiskData();
		using (FileStream f = File.Create(Path.Combine(carpeta, "TrucoNatEliteGuardado.sav")))
			new BinaryFormatter().Serialize(f, new List<string> { "x" });
		Assert.Throws<SerializationException>(() => new DiskData());
		// A failed load leaves Instance as it was before.
		Assert.Same(antes, DiskData.Instance);
	}
}

[Collection("Juego")]
public class IdiomaRegla
{
	[Theory]
	[InlineData(1, "Activado", "Enabled")]
	[InlineData(1, "No existe", "No existe")]
	[InlineData(2, "Activado", "Activado")]
	public void Traduce(int idioma, string clave, string esperado)
	{
		// Index 1 maps "Activado" to "Enabled"; a missing key and index 2 both return the key
		// unchanged.
		new Lang(idioma, Resources.Load<DataLang.LangData>("LangData"));
		Assert.Equal(esperado, Lang.Tradu(clave));
	}
}

public class AsientosRegla : Base
{
	[Theory]
	[InlineData(2, "CDAB")]
	[InlineData(-1, "ABCD")]
	public void RotaSalvoAlEspectador(int pos, string esperado)
	{
		Entrar();
		// With localPos 2, player C comes first ("CDAB"); a spectator (-1) keeps the server order
		// "ABCD".
		NetworkServer.SendToAll(MessageType.JoinTable, new JoinTableMessage { localPos = pos, playersMax = 4 });
		NetworkServer.SendToAll(MessageType.TableStatus, new StatusTableMessage { jugadores = "A:B:C:D:", profileImage = ";;;;", playerId = "a_b_c_d_", cardByPlayers = ":::", teamPoints = "0:0", currentVira = -1 });
		Func<string> mesa = () => string.Concat(Interfaz.ins.mesa.jugadores.Take(4).Select(j => j.tProfile.text));
		// Waits until all four names are filled in before comparing.
		Esperar(() => mesa().Length == 4, "mesa");
		Assert.Equal(esperado, mesa());
	}
}

public class RankingRegla : BaseReglas
{
	[Fact]
	public void DentroDelMinutoSoloPreguntaPorClaveNueva()
	{
		Entrar();
		// Repeating the same query does not send a new request, so the count stays 1. A new trophy
		// type or scope gives a new key and one more request.
		Buscar(false, "0:False", 1);
		Buscar(false, "0:False", 1);
		Tocar("RankingHook.CambiarTipoDeTrofeo 2");
		Buscar(false, "2:False", 2);
		Buscar(true, "2:True", 3);
	}

	void Buscar(bool global, string clave, int peticiones)
	{
		Tocar("RankingHook.BuscarRanking " + global);
		Esperar(() => Interfaz.ins.rankingHook.peticionRanking.ContainsKey(clave), clave);
		// Gives any duplicate request time to show up before the messages are counted.
		Pasar(0.3f);
		Assert.Equal(peticiones, Veces("mensaje " + MessageType.RankingPeticion + " "));
	}
}

public class GremioNombreRegla : Base
{
	[Theory]
	[InlineData("Abcd", "Error, the name must have at least 5 characters.", "1000")]
	[InlineData("Reyes9", "Error, the name must not contain spaces.", "1000")]
	[InlineData("Reyes", "", "0")]
	public void CompruebaElNombre(string nombre, string error, string chapas)
	{
		Entrar();
		Tocar("GremioHook.AbrirEditorCrearGremio", "escribir editorCrearGremio.nombreInput " + nombre, "GremioHook.CrearGremio");
		Pasar(0.5f);
		// An accepted name spends all 1000 chips; a rejected one leaves them unchanged.
		Esperar(() => Texto("tChapas") == chapas, "chapas " + chapas);
		Assert.Equal(error, Texto("editorCrearGremio.tErrorNombre"));
	}
}

public class TorneosRegla : Base
{
	[Theory]
	[InlineData(0, "1_Diario_3_600:2_Relampago_0_900:", "|3|||3 / 16")]
	[InlineData(1, "3_Semanal_5_0:", "|2|Participants|Time:|32")]
	[InlineData(4, "1_Diario_3_600:", "|2|Participants|Time:|16")]
	[InlineData(0, "", "There are no tournaments in this phase.|0")]
	public void Lista(int tipo, string lista, string esperado)
	{
		Entrar();
		TorneosHook t = Interfaz.ins.torneosHook;
		t.MostrarTorneos(lista, tipo);
		Pasar(Frame);
		Transform c = t.contentEslabonTorneo;
		// Builds the central text, the number of rows, and, when there is more than one row, two
		// labels from the first row and the registered count from the second.
		string s = t.tInformacionCentral.text + "|" + c.childCount;
		if (c.childCount > 1)
			s += "|" + c.GetChild(0).GetChild(3).GetComponent<Text>().text + "|" + c.GetChild(0).GetChild(4).GetComponent<Text>().text + "|" + c.GetChild(1).GetComponent<EslabonTorneoHook>().tRegistrados.text;
		Assert.Equal(esperado, s);
	}

	[Theory]
	[InlineData(0, "", "", "H|1.:800:10|2.:400:5|3 - 4:150:2|5 - 8:50:---")]
	[InlineData(1, "Ana_3_1000:Bob_2_5:", "1001_2_Carl_400_0:1002_1_Dan_800_10:", "H|1.Ana*|2.Bob|H|1.Dan|2.Carl")]
	[InlineData(3, "Ana_3_1000:", "1001_2_Carl_400_0:1002_1_Dan_800_10:", "H|1.Dan|2.Carl")]
	public void Detalle(int fase, string enCurso, string registro, string esperado)
	{
		Entrar();
		Interfaz.ins.torneosHook.MostrarDetalleDeTorneo(JsonUtility.ToJson(new TorneosHook.JsonDetalleTorneo("Diario", 1, fase, 100, 2, 16, 600, 30, registro, enCurso)));
		Pasar(Frame);
		// Turns each detail row into a short code and joins them. Phase 0 shows only the prize
		// table; phase 1 shows the in-progress and registration lists; phase 3 shows only
		// registration results ordered by position.
		Assert.Equal(esperado, string.Join("|", Interfaz.ins.torneosHook.detallesTorneo.content.Cast<Transform>().Select(Fila)));
	}

	static string Fila(Transform t)
	{
		EslabonPremioHook p = t.GetComponent<EslabonPremioHook>();
		EslabonResultadoTorneo r = t.GetComponent<EslabonResultadoTorneo>();
		EslabonParticipanteTorneo e = t.GetComponent<EslabonParticipanteTorneo>();
		// Prize rows give rank:chips:trophies, result rows give position+alias, participant rows
		// add "*" when the observe button is active, and any other row is a header "H".
		return p ? p.tRango.text + ":" + p.tChapas.text + ":" + p.tTrofeos.text : r ? r.tPosicion.text + r.tAlias.text : e ? e.tPosicion.text + e.tAlias.text + (e.observarBtn.activeSelf ? "*" : "") : "H";
	}
}

public class TokenRegla : BaseReglas
{
	[Fact]
	public void ReconectaConElTokenGuardado()
	{
		Entrar();
		string id = Cliente.LocalPlayer.publicId;
		// Changes TRUCO_TOKEN while offline, yet the same publicId and alias "Pepito" must come
		// back after the reconnect.
		Reconectar(() => Environment.SetEnvironmentVariable("TRUCO_TOKEN", "token-otro"));
		Assert.Equal(id, Cliente.LocalPlayer.publicId);
		Assert.Equal("Pepito", Texto("tAlias"));
	}
}

public class ReciboRegla : BaseReglas
{
	[Fact]
	public void LosRecibosGuardadosSinConexionSeAcreditanUnaVez()
	{
		Entrar();
		Reconectar(() =>
		{
			// The test-payment flag is turned off again right away, so the static switch does not
			// carry over into other purchases.
			UnityPurchasing.pagoDeTest = true;
			Tocar("IAPManager.Comprar 0", "IAPManager.Comprar 1");
			UnityPurchasing.pagoDeTest = false;
		});
		// Both offline purchases are credited after the reconnect.
		Esperar(() => Texto("tChapas") == "7000", "compras acreditadas");
		Reconectar(null);
		Pasar(0.5f);
		Assert.Equal("7000", Texto("tChapas"));
		// A second reconnect must not credit them again, and only one verification message is
		// sent.
		Assert.Equal(1, Veces("mensaje " + MessageType.VerificarCompra + " "));
	}
}

public class ChatRegla : Base
{
	[Fact]
	public void TopeDeFilasYSilencio()
	{
		Entrar();
		Transform filas = Interfaz.ins.chatHook.content;
		string yo = Cliente.LocalPlayer.publicId;
		for (int i = 0; i < 30; i++)
			Recibir(i % 2 == 0 ? "8" : "9", "m" + i);
		// Thirty messages leave 26 rows.
		Assert.Equal(26, filas.childCount);
		// Row 25 holds m29 from sender "9". Muting it means neither m29 nor the later x shows in
		// the expected tail.
		filas.GetChild(25).GetComponent<EslabonChat>().MutearJugador();
		Pasar(Frame);
		Recibir("9", "x");
		Recibir("8", "y");
		Recibir(yo, "z");
		// Row 25 now holds the player's own z. Muting it hides nothing, and w still appears.
		filas.GetChild(25).GetComponent<EslabonChat>().MutearJugador();
		Recibir(yo, "w");
		Assert.Equal("m28 y z w", string.Join(" ", filas.Cast<Transform>().Skip(22).Select(t => t.GetComponent<EslabonChat>().tMensaje.text)));
	}

	static void Recibir(string id, string texto)
	{
		Interfaz.ins.chatHook.MostrarMensajeRecibido(id, "P" + id, 1, texto);
		// One frame after each message lets the chat list update before the next message arrives.
		Pasar(Frame);
	}
}
