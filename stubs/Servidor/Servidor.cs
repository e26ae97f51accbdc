// Stand-in for the game's server: a plain loopback server on the Unity stand-in's NetworkServer, state in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using Tipo = FastResponseMessage.Type;

public partial class Servidor
{
	class Cuenta
	{
		public string id, alias = "", gremio = "none";
		public int exp, chapas = 1000, copasSolo, copasEquipo, gloria, victorias, derrotas, rango, torneo;
		public DateTime gratis = DateTime.Now;
	}

	class Sesion
	{
		public NetworkConnection conn;
		public Cuenta cuenta;
		public Mesa mesa;
		public int asiento = -1;
		public List<Sesion> cola;
		public Amistosa amistosa;
	}

	public class Reloj : MonoBehaviour
	{
		public List<KeyValuePair<float, Action>> tareas = new List<KeyValuePair<float, Action>>();

		void Update()
		{
			foreach (var t in tareas.Where(t => t.Key <= Time.time).ToList())
			{
				tareas.Remove(t);
				t.Value();
			}
		}
	}

	Dictionary<string, Cuenta> cuentas = new Dictionary<string, Cuenta>();
	Dictionary<int, Sesion> sesiones = new Dictionary<int, Sesion>();
	System.Random rnd = new System.Random();
	Reloj reloj;

	public int Iniciar(int port)
	{
		reloj = new GameObject("Servidor").AddComponent<Reloj>();
		NetworkServer.Listen(port);
		NetworkServer.RegisterHandler(MsgType.Disconnect, n => Quitar(n.conn.connectionId));
		Reg(MessageType.Login, Login);
		Reg(MessageType.SearchGame, (n, s, c) => Buscar(s, n.ReadMessage<SearchGameMessage>()));
		Reg(MessageType.DesSearchGame, (n, s, c) => DesBuscar(s));
		Reg(MessageType.ClientDrawCard, ClienteCarta);
		Reg(MessageType.CantosDisponibles, (n, s, c) => EnvCantos(s, n.ReadMessage<CantosDisponiblesMessage>().sendConFlor));
		Reg(MessageType.ClientCanto, ClienteCanto);
		Reg(MessageType.FastDirectMessage, Directo);
		Reg((short)Hooks.GeneralHook.SockTypes.MesaDeGremio, MesaDeGremio);
		Reg(MessageType.CrearGremio, CrearGremio);
		Reg(MessageType.ChapasGratis, ChapasGratis);
		Reg(MessageType.RankingPeticion, Ranking);
		Reg(MessageType.VerificarCompra, Compra);
		CargarTorneos();
		Propia();
		return NetworkServer.listenPort;
	}

	public static void Main(string[] args)
	{
		var servidor = new Servidor();
		int port = servidor.Iniciar(args.Length > 0 ? int.Parse(args[0]) : 10580);
		Console.WriteLine("Stand-in for the game's server, listening on 127.0.0.1:" + port);
		PlayerLoop.Run(l =>
		{
			try
			{
				servidor.Operador(l);
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
			}
		});
	}

	void Luego(float segundos, Action a)
	{
		reloj.tareas.Add(new KeyValuePair<float, Action>(Time.time + segundos, a));
	}

	void Reg(short tipo, Action<NetworkMessage, Sesion, Cuenta> h)
	{
		NetworkServer.RegisterHandler(tipo, n =>
		{
			Sesion s;
			if (!sesiones.TryGetValue(n.conn.connectionId, out s)) sesiones[n.conn.connectionId] = s = new Sesion { conn = n.conn };
			Console.WriteLine("[servidor] mensaje " + tipo + " de " + (s.cuenta != null ? s.cuenta.id : "conexion " + n.conn.connectionId));
			if (tipo == MessageType.Login || s.cuenta != null) h(n, s, s.cuenta);
		});
	}

	void Env(Sesion x, short tipo, MessageBase m)
	{
		Sesion y;
		if (x != null && sesiones.TryGetValue(x.conn.connectionId, out y) && y == x) NetworkServer.SendToClient(x.conn.connectionId, tipo, m);
	}

	void Rapido(Sesion x, Tipo t, string info = "", int aux = 0)
	{
		Env(x, MessageType.FastResponse, new FastResponseMessage { mType = (byte)t, info = info, aux = aux });
	}

	void ATodos(short tipo, MessageBase m)
	{
		foreach (var x in sesiones.Values.ToList()) Env(x, tipo, m);
	}

	Sesion SesionDe(Cuenta c)
	{
		return sesiones.Values.FirstOrDefault(x => x.cuenta == c);
	}

	Cuenta Hallar(string q)
	{
		return cuentas.Values.FirstOrDefault(c => c.alias == q || c.id == q);
	}

	static string Alias(Cuenta c)
	{
		return c.alias != "" ? c.alias : c.id;
	}

	static int Nivel(int exp)
	{
		var p = new Player("");
		p.AddExp(exp);
		return p.Level;
	}

	void Estado()
	{
		ATodos(MessageType.ServerStatus, new ServerStatusMessage { peopleOnline = sesiones.Values.Count(x => x.cuenta != null) });
	}

	void Login(NetworkMessage n, Sesion s, Cuenta c)
	{
		var m = n.ReadMessage<LoginMessage>();
		if (m.appVersion < Cliente.VERSION)
		{
			Rapido(s, Tipo.NecesitaActualizacion);
			return;
		}
		if (!cuentas.TryGetValue(m.correo ?? "", out c)) cuentas[m.correo ?? ""] = c = new Cuenta { id = (1001 + cuentas.Count).ToString() };
		if (sesiones.Values.Any(x => x != s && x.cuenta == c))
		{
			Rapido(s, Tipo.CuentaYaConectada);
			return;
		}
		s.cuenta = c;
		Env(s, MessageType.Login, new LoginResponseMessage
		{
			publicId = c.id, personAlias = c.alias, experiencia = c.exp, chapas = c.chapas, copasSolo = c.copasSolo, copasEquipo = c.copasEquipo,
			nextFreeChapas = Math.Max(0, (int)(c.gratis - DateTime.Now).TotalSeconds), trofeosGloria = c.gloria, gremioID = c.gremio, gremioRango = c.rango, torneoInscrito = c.torneo
		});
		if (c.alias == "") Rapido(s, Tipo.IndicarAlias);
		Estado();
	}

	void Quitar(int id)
	{
		Sesion s;
		if (!sesiones.TryGetValue(id, out s)) return;
		sesiones.Remove(id);
		DesBuscar(s);
		DejarMesa(s);
		SalirAmistosa(s);
		chat.Remove(s);
		if (s.cuenta != null) Estado();
	}


	void ChapasGratis(NetworkMessage n, Sesion s, Cuenta c)
	{
		if (DateTime.Now < c.gratis || c.chapas >= 10) return;
		c.chapas = 100;
		c.gratis = DateTime.Now.AddHours(24);
		Env(s, MessageType.ChapasGratis, new EmptyMessage());
	}

	void Compra(NetworkMessage n, Sesion s, Cuenta c)
	{
		// Receipts kept offline arrive together in one message: each is credited.
		foreach (Match r in Regex.Matches(n.ReadMessage<MensajeTableMessage>().info ?? "", @"chapas_(\d+)"))
		{
			int v = int.Parse(r.Groups[1].Value);
			c.chapas += v;
			Rapido(s, Tipo.CompraEnTienda, "", v);
		}
	}

	void Directo(NetworkMessage n, Sesion s, Cuenta c)
	{
		var f = n.ReadMessage<FastDirectMessage>();
		string info = f.info ?? "";
		Console.WriteLine("[servidor] directo " + f.mType);
		switch (f.mType)
		{
			case 0:
				var p = cuentas.Values.FirstOrDefault(x => x.id == info) ?? new Cuenta { alias = info };
				Env(s, MessageType.PerfilEnviado, new PerfilMessage { nombre = Alias(p), trofeosSolitario = p.copasSolo, trofeosEquipo = p.copasEquipo, victorias = p.victorias, derrotas = p.derrotas, level = Nivel(p.exp), trofeosGloria = p.gloria });
				break;
			case 1:
				bool ok = Regex.IsMatch(info, "^[A-Za-z0-9]{4,12}$") && !cuentas.Values.Any(x => x != c && x.alias.ToLower() == info.ToLower());
				if (ok) c.alias = info;
				Rapido(s, ok ? Tipo.AliasCorrecto : Tipo.AliasIncorrecto, info);
				break;
			case 2: DejarMesa(s); break;
			case 3: Rapido(s, Tipo.ResponsePeticionDeMesas, string.Concat(mesas.Select(m => m.id + "_" + string.Join(" - ", m.nombres) + "_" + m.espect.Count + "_" + m.max / 2 + "vs" + m.max / 2 + ":"))); break;
			case 4: Espectar(s, f.aux); break;
			case 5:
				if (s.mesa != null && s.asiento >= 0) ATodos(s.mesa, MessageType.FraseEstrategica, new FraseEstrategicaMesssage { posPlayer = s.asiento, index = f.aux });
				break;
			case 6: Registrar(s, c, f.aux); break;
			case 7: Torneos(s, c, f.aux); break;
			case 8: Detalle(s, f.aux); break;
			case 9: Rapido(s, Tipo.IAPDisponible, "", 1); break;
			case 10: if (!chat.Contains(s)) chat.Add(s); break;
			case 11:
				foreach (var x in chat.ToList()) Env(x, MessageType.ChatRecibido, new ChatResponseMessage { publicID = c.id, playerName = Alias(c), playerLevel = Nivel(c.exp), mensaje = info });
				break;
			default: DeGremio(s, c, f, info); break;
		}
	}

	public void Operador(string linea)
	{
		string[] a = (linea ?? "").Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		string orden = a.Length > 0 ? a[0] : "";
		Cuenta c = a.Length > 1 ? Hallar(a[1]) : null;
		Sesion s = c != null ? SesionDe(c) : null;
		int aux;
		if (orden == "mantenimiento" && a.Length > 1 && int.TryParse(a[1], out aux))
		{
			ATodos(MessageType.FastResponse, new FastResponseMessage { mType = (byte)Tipo.Mantenimiento, info = "", aux = aux });
			Console.WriteLine("mantenimiento de " + aux + " minutos: avisadas " + sesiones.Count + " conexiones");
		}
		else if (orden == "popmantenimiento")
		{
			ATodos(MessageType.FastResponse, new FastResponseMessage { mType = (byte)Tipo.PopMantenimiento, info = "" });
			Console.WriteLine("aviso de mantenimiento enviado a " + sesiones.Count + " conexiones");
		}
		else if (orden == "kick" && s != null)
		{
			Rapido(s, Tipo.Kikeado);
			Console.WriteLine("expulsado " + Alias(c));
		}
		else if (orden == "aviso" && a.Length > 1)
		{
			string texto = linea.Trim().Substring(6).Trim();
			ATodos(MessageType.TorneoInfo, new TorneoInfoMessage { type = (byte)TorneoInfoMessage.Tipo.InformacionImportante, info = texto });
			Console.WriteLine("aviso enviado: " + texto);
		}
		else if (orden == "cancelar" && a.Length > 1 && int.TryParse(a[1], out aux) && torneos.Any(t => t.id == aux))
		{
			Console.WriteLine("torneo " + aux + " cancelado, reembolsados " + Cancelar(torneos.First(t => t.id == aux)));
		}
		else if (orden == "finpartida" && a.Length > 5 && c != null)
		{
			var j = new Hooks.PartidasHook.JsonFinPartidaTorneo(bool.Parse(a[2]), int.Parse(a[3]), int.Parse(a[4]), int.Parse(a[5]));
			c.chapas += j.chapas;
			c.gloria += j.trofeos;
			if (!j.victoria || j.puesto == 1) c.torneo = 0;
			Env(s, MessageType.TorneoInfo, new TorneoInfoMessage { type = (byte)TorneoInfoMessage.Tipo.FinPartida, info = JsonUtility.ToJson(j) });
			Console.WriteLine("fin de partida de torneo para " + Alias(c) + (s == null ? " (desconectado)" : ""));
		}
		else if (orden == "salir")
		{
			Console.WriteLine("saliendo");
			Application.Quit();
		}
		else
		{
			Console.WriteLine("uso: mantenimiento <min> | popmantenimiento | kick <alias|id> | aviso <texto> | cancelar <torneoId> | finpartida <alias|id> <victoria> <puesto> <trofeos> <chapas> | salir");
		}
	}
}
