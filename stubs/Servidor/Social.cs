// Stand-in for the game's server: chat, clans, friendly tables, tournaments and rankings.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Tipo = FastResponseMessage.Type;
using TTipo = TorneoInfoMessage.Tipo;

public partial class Servidor
{
	class Gremio
	{
		public string id, nombre, desc;
		public int vis;
		public List<ChatGremioMessage> mensajes = new List<ChatGremioMessage>();
	}

	class Amistosa
	{
		public int id, max;
		public string gremio, anfitrion, mensaje;
		public List<Sesion> ses = new List<Sesion>();
	}

	class Torneo
	{
		public int id, fase;
		public string nombre;
		public TorneoInfo info;
		public DateTime inicio;
	}

	List<Sesion> chat = new List<Sesion>();
	Dictionary<string, Gremio> gremios = new Dictionary<string, Gremio>();
	List<Amistosa> amistosas = new List<Amistosa>();
	List<Torneo> torneos = new List<Torneo>();
	int sigGremio = 100;

	IEnumerable<Cuenta> Miembros(string g)
	{
		return cuentas.Values.Where(c => c.gremio == g);
	}

	static int Trofeos(Cuenta c)
	{
		return c.copasSolo + c.copasEquipo;
	}

	void AlGremio(string g, short tipo, MessageBase m)
	{
		foreach (var x in sesiones.Values.Where(x => x.cuenta != null && x.cuenta.gremio == g).ToList()) Env(x, tipo, m);
	}

	void DeGremio(Sesion s, Cuenta c, FastDirectMessage f, string info)
	{
		Gremio g;
		gremios.TryGetValue(f.mType == 14 || f.mType == 15 ? info : c.gremio, out g);
		switch (f.mType)
		{
			case 12:
				if (g == null) return;
				var msg = new ChatGremioMessage { playerID = c.id, playerName = Alias(c), rango = (short)c.rango, mensaje = info, fecha = DateTime.Now.ToFileTime() };
				g.mensajes.Add(msg);
				if (g.mensajes.Count > 30) g.mensajes.RemoveAt(0);
				AlGremio(g.id, MessageType.MensajeGremio, msg);
				break;
			case 13:
				if (g != null) foreach (var m in g.mensajes.Where(m => m.fecha > f.longAux)) Env(s, MessageType.MensajeGremio, m);
				break;
			case 14:
				if (g == null)
				{
					Rapido(s, Tipo.GremioNoEncontrado);
					return;
				}
				var ms = Miembros(g.id).OrderBy(x => x.rango).ToList();
				Env(s, MessageType.DetallesGremio, new GremioDetallesMessage
				{
					gremioID = g.id, nombre = g.nombre, descripcion = g.desc, trofeos = ms.Sum(Trofeos), currentPlayers = (short)ms.Count, visibilidad = (short)g.vis,
					players = string.Concat(ms.Select(x => x.id + "_" + Alias(x) + "_" + x.rango + "_" + Nivel(x.exp) + "_" + Trofeos(x) + ":"))
				});
				break;
			case 15:
				if (g == null || g.vis != 0 || c.gremio != "none" || Miembros(g.id).Count() >= 30) return;
				c.gremio = g.id;
				c.rango = 3;
				Rapido(s, Tipo.UnidoEnGremio, g.id);
				break;
			case 16:
				if (g != null) Dejar(c);
				break;
			case 17:
				if (g == null || c.rango != 0) return;
				g.desc = info;
				g.vis = f.aux;
				break;
			case 18:
				if (gremios.Count > 0) Rapido(s, Tipo.RespuestaMejoresGremios, string.Concat(gremios.Values.OrderByDescending(x => Miembros(x.id).Sum(Trofeos)).Take(20).Select(x => x.id + "_" + x.nombre + "_" + Miembros(x.id).Count() + "_" + Miembros(x.id).Sum(Trofeos) + ":")));
				break;
			case 19:
				var e = Miembros(c.gremio).FirstOrDefault(x => x.id == info);
				if (g != null && c.rango == 0 && e != null && e != c) Dejar(e);
				break;
			case 20:
				if (g == null || s.amistosa != null) return;
				var a = new Amistosa { id = sigId++, max = f.aux, gremio = g.id, anfitrion = Alias(c), mensaje = info };
				amistosas.Add(a);
				Entrar(s, a);
				break;
		}
	}

	void Dejar(Cuenta c)
	{
		string g = c.gremio;
		c.gremio = "none";
		c.rango = 0;
		var resto = Miembros(g).ToList();
		if (resto.Count == 0) gremios.Remove(g);
		else if (!resto.Any(x => x.rango == 0)) resto[0].rango = 0;
		Rapido(SesionDe(c), Tipo.HaSalidoDeGremio);
	}

	void CrearGremio(NetworkMessage n, Sesion s, Cuenta c)
	{
		var m = n.ReadMessage<CrearGremioMessage>();
		if (c.gremio != "none" || c.chapas < 1000 || gremios.Values.Any(x => x.nombre.ToLower() == m.gremioName.ToLower())) return;
		var g = new Gremio { id = (sigGremio++).ToString(), nombre = m.gremioName, desc = m.gremioDescription ?? "", vis = m.visibilidad };
		gremios[g.id] = g;
		c.chapas -= 1000;
		c.gremio = g.id;
		c.rango = 0;
		Rapido(s, Tipo.CreadoUnGremio, g.id);
	}

	void MesaDeGremio(NetworkMessage n, Sesion s, Cuenta c)
	{
		var f = n.ReadMessage<FastDirectMessage>();
		var a = amistosas.FirstOrDefault(x => x.id == f.aux);
		if (f.mType == 1) SalirAmistosa(s);
		else if (a != null && s.amistosa == null && s.mesa == null && a.gremio == c.gremio) Entrar(s, a);
	}

	void Entrar(Sesion s, Amistosa a)
	{
		a.ses.Add(s);
		s.amistosa = a;
		Rapido(s, Tipo.SeUnioEnMesaAmistosa, "", a.id);
		Avisar(a);
		if (a.ses.Count < a.max) return;
		amistosas.Remove(a);
		foreach (var x in a.ses) x.amistosa = null;
		Sentar(0, a.max, a.ses);
	}

	void SalirAmistosa(Sesion s)
	{
		var a = s.amistosa;
		if (a == null) return;
		a.ses.Remove(s);
		s.amistosa = null;
		Rapido(s, Tipo.SeUnioEnMesaAmistosa, "", 0);
		if (a.ses.Count == 0) amistosas.Remove(a);
		Avisar(a);
	}

	void Avisar(Amistosa a)
	{
		AlGremio(a.gremio, MessageType.MensajeMesaGremio, new ChatMesaAmistosa { mesaID = a.id, nombreAnfitrion = a.anfitrion, totalPlayer = (short)a.ses.Count, playerMax = (short)a.max, mensaje = a.mensaje, mostrar = a.ses.Count > 0 && a.ses.Count < a.max });
	}

	void CargarTorneos()
	{
		foreach (var t in Resources.LoadAll<TorneoInfo>("Torneos").OrderBy(t => t.name))
			torneos.Add(new Torneo { id = torneos.Count + 1, nombre = t.name, info = t, inicio = DateTime.Now.AddMinutes(10 * (torneos.Count + 1)) });
		if (torneos.Count > 0) torneos.Last().fase = 1;
	}

	void Info(Sesion s, TTipo t, string info, int numero = 0)
	{
		Env(s, MessageType.TorneoInfo, new TorneoInfoMessage { type = (byte)t, info = info, number = numero });
	}

	int Inscritos(Torneo t)
	{
		return cuentas.Values.Count(c => c.torneo == t.id);
	}

	int Segundos(Torneo t)
	{
		return Math.Max(0, (int)(t.inicio - DateTime.Now).TotalSeconds);
	}

	void Torneos(Sesion s, Cuenta c, int tipo)
	{
		Info(s, TTipo.RespuestaQueryTorneos, string.Concat(torneos.Where(t => t.fase == tipo || tipo == 4 && c.torneo == t.id).Select(t => t.id + "_" + t.nombre + "_" + Inscritos(t) + "_" + Segundos(t) + ":")), tipo);
	}

	void Detalle(Sesion s, int id)
	{
		var t = torneos.FirstOrDefault(x => x.id == id);
		if (t == null)
		{
			Info(s, TTipo.TorneoNoEncontrado, "");
			return;
		}
		string enCurso = t.fase != 1 ? "" : string.Concat(mesas.SelectMany(m => Enumerable.Range(0, m.max).Select(i => m.nombres[i] + "_" + (m.ses[i] == null ? 1 : Nivel(m.ses[i].cuenta.exp)) + "_" + m.id + ":")));
		Info(s, TTipo.RespuestaDetalleTorneo, JsonUtility.ToJson(new Hooks.TorneosHook.JsonDetalleTorneo(t.nombre, t.id, t.fase, t.info.chapasInscripcion, Inscritos(t), t.info.inscripcionesMaximas, Segundos(t), 30, "", enCurso)));
	}

	void Registrar(Sesion s, Cuenta c, int id)
	{
		var t = torneos.FirstOrDefault(x => x.id == id);
		if (t == null || t.fase != 0 || c.torneo != 0 || c.chapas <= t.info.chapasInscripcion || Inscritos(t) >= t.info.inscripcionesMaximas)
		{
			Info(s, TTipo.NoEsPosibleRegistrarse, "");
			return;
		}
		c.chapas -= t.info.chapasInscripcion;
		c.torneo = t.id;
		Info(s, TTipo.InscritoCorrectamente, t.info.chapasInscripcion.ToString(), t.id);
	}

	int Cancelar(Torneo t)
	{
		var ins = cuentas.Values.Where(c => c.torneo == t.id).ToList();
		foreach (var c in ins)
		{
			c.chapas += t.info.chapasInscripcion;
			c.torneo = 0;
			Info(SesionDe(c), TTipo.TorneoCancelado, "", t.info.chapasInscripcion);
		}
		return ins.Count;
	}

	void Ranking(NetworkMessage n, Sesion s, Cuenta c)
	{
		int t = n.ReadMessage<RankingPeticionMessage>().tipoDeTrofeo;
		Func<Cuenta, int> tr = x => t == 0 ? x.copasSolo : t == 1 ? x.copasEquipo : x.gloria;
		var ahora = DateTime.UtcNow;
		Env(s, MessageType.ResponseRanking, new RankingResponseMessage
		{
			info = string.Concat(cuentas.Values.Where(x => x.alias != "").OrderByDescending(tr).Take(50).Select(x => x.id + "_" + x.alias + "_" + x.exp + "_" + tr(x) + ":")),
			mesTemporada = ahora.Month - 1, tipoDeTrofeo = t,
			finTemporadaGloria = new DateTime(ahora.Year, ahora.Month, 1, 0, 0, 0, DateTimeKind.Utc).AddMonths(1).ToFileTimeUtc()
		});
	}
}
