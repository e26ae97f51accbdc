using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

[CollectionDefinition("Juego", DisableParallelization = true)]
public class ColeccionJuego
{
}

/// <summary>
/// Each test builds the scene of examples/Escena with stubs/Servidor on a free loopback port in the same
/// process, steps the player loop with a fixed frame time and reads what the screen, the save file and the
/// log show.
/// </summary>
[Collection("Juego")]
public abstract class Base : IDisposable
{
	protected const float Frame = 0.05f;
	protected readonly Servidor servidor = new Servidor();
	protected readonly string carpeta = Directory.CreateTempSubdirectory("truco").FullName;
	protected readonly StringWriter log = new StringWriter();
	readonly TextWriter consola = Console.Out;
	protected int puerto;
	protected readonly List<string> oidos = new List<string>();

	protected Base()
	{
		Environment.SetEnvironmentVariable("TRUCO_DATA_PATH", carpeta);
		Environment.SetEnvironmentVariable("TRUCO_TOKEN", "token-" + Guid.NewGuid().ToString("N"));
		Console.SetOut(TextWriter.Synchronized(log));
		puerto = servidor.Iniciar(0);
		Escena.Construir("127.0.0.1", puerto);
	}

	public virtual void Dispose()
	{
		PlayerLoop.Shutdown();
		Console.SetOut(consola);
		Directory.Delete(carpeta, true);
	}

	protected static void Tocar(params string[] lineas)
	{
		foreach (string l in lineas)
			Escena.Tocar(l);
	}

	protected static void Pasar(float segundos)
	{
		for (float t = 0; t < segundos; t += Frame)
		{
			PlayerLoop.Step(Frame);
			Thread.Sleep(1);
		}
	}

	/// <summary>Steps frames until the condition holds, failing after a minute of game time.</summary>
	protected static void Esperar(Func<bool> condicion, string que)
	{
		for (int i = 0; i < 1200; i++)
		{
			if (condicion())
				return;
			PlayerLoop.Step(Frame);
			Thread.Sleep(2);
		}
		Assert.Fail("no llegó: " + que + "\n" + string.Join("\n", Escena.Pantalla()));
	}

	protected static bool Ve(string texto)
	{
		return Escena.Pantalla().Any(l => l.Contains(texto));
	}

	protected static void EsperarVer(string texto)
	{
		Esperar(() => Ve(texto), texto);
	}

	protected bool Registro(string texto)
	{
		return log.ToString().Contains(texto);
	}

	protected void EsperarRegistro(string texto)
	{
		Esperar(() => Registro(texto), texto);
	}

	protected static string Texto(string objeto)
	{
		return Escena.Objeto(objeto).GetComponent<Text>().text;
	}

	protected static Cliente Cliente
	{
		get { return Interfaz.ins.mClient; }
	}

	protected int Veces(string texto)
	{
		return log.ToString().Split(texto).Length - 1;
	}

	/// <summary>A second player on a bare client of its own: logs in with that token and, when given, takes the alias; the chat it hears goes to oidos.</summary>
	protected NetworkClient Otro(string token, string alias = null)
	{
		NetworkClient c = new NetworkClient();
		bool dentro = false, listo = alias == null;
		c.RegisterHandler(MessageType.Login, n => dentro = true);
		c.RegisterHandler(MessageType.FastResponse, n => listo |= n.ReadMessage<FastResponseMessage>().mType == (byte)FastResponseMessage.Type.AliasCorrecto);
		c.RegisterHandler(MessageType.ChatRecibido, n => oidos.Add(n.ReadMessage<ChatResponseMessage>().mensaje));
		c.Connect("127.0.0.1", puerto);
		Esperar(() => c.isConnected, "otra conexión");
		c.Send(MessageType.Login, new LoginMessage { correo = token, appVersion = Cliente.VERSION });
		Esperar(() => dentro, "otro login");
		if (alias != null)
			Directo(c, 1, alias);
		Esperar(() => listo, "alias del otro");
		return c;
	}

	protected static void Directo(NetworkClient c, byte tipo, string info, int aux = 0)
	{
		c.Send(MessageType.FastDirectMessage, new FastDirectMessage { mType = tipo, info = info, aux = aux });
	}

	/// <summary>Creating a clan charges 1000 chips, leaving none.</summary>
	protected static void CrearGremio(string nombre)
	{
		Tocar("GremioHook.AbrirEditorCrearGremio", "escribir editorCrearGremio.nombreInput " + nombre, "GremioHook.CrearGremio");
		Esperar(() => Hooks.GremioHook.GremioID != "none" && Texto("tChapas") == "0", "gremio creado");
	}

	/// <summary>The program signs in, connects and logs in by itself; then the alias is chosen.</summary>
	protected void Entrar(string alias = "Pepito")
	{
		Esperar(() => Interfaz.ins != null && Interfaz.ins.mainPanel.activeInHierarchy, "panel principal");
		Tocar("escribir aliasStay.inputName " + alias, "Cliente.CambiarAlias");
		Esperar(() => Texto("tAlias") == alias, "alias");
	}
}
