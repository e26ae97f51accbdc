// Stand-in for the game's server: its tables, one deal each, with its own players filling empty seats.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;

public partial class Servidor
{
	static readonly string[] BOTS = { "Lucia", "Mateo", "Sofia", "Tomas", "Valen", "Bruno" };
	static readonly string[] NOMBRES = { "TRUCO", "RETRUCO", "VALE CUATRO", "ENVIDO", "REAL ENVIDO", "FALTA ENVIDO" };

	class Mesa
	{
		public int id, apuesta, max, ronda, inicio, turno, vira, pA = -1, pDe, pCanto, pNivel, trucoNivel, trucoDe = -1;
		public bool envido, fin, espera, propia;
		public int[] susp;
		public Sesion[] ses;
		public string[] nombres, ids;
		public int[,] cartas;
		public bool[,] usada;
		public int[] enRonda, rondas = new int[2], puntos = new int[2];
		public List<Sesion> espect = new List<Sesion>();
		public List<KeyValuePair<short, MessageBase>> log = new List<KeyValuePair<short, MessageBase>>();
	}

	List<Mesa> mesas = new List<Mesa>();
	Dictionary<string, List<Sesion>> colas = new Dictionary<string, List<Sesion>>();
	int sigId = 1001;

	void Buscar(Sesion s, SearchGameMessage b)
	{
		if (s.mesa != null) return;
		DesBuscar(s);
		string k = b.valorApuesta + "_" + b.jugadoresMax;
		List<Sesion> cola;
		if (!colas.TryGetValue(k, out cola)) colas[k] = cola = new List<Sesion>();
		cola.Add(s);
		s.cola = cola;
		Action sentar = () => { if (cola.Contains(s)) { var hs = cola.ToList(); cola.Clear(); Sentar(b.valorApuesta, b.jugadoresMax, hs); } };
		if (cola.Count >= b.jugadoresMax) sentar();
		else Luego(2f, sentar);
	}

	void DesBuscar(Sesion s)
	{
		if (s.cola != null) s.cola.Remove(s);
		s.cola = null;
	}

	void Propia()
	{
		Sentar(10, 2, new List<Sesion>(), 1000).propia = true;
	}

	Mesa Sentar(int apuesta, int max, List<Sesion> hs, int id = 0)
	{
		var m = new Mesa { id = id > 0 ? id : sigId++, apuesta = apuesta, max = max, ses = new Sesion[max], nombres = new string[max], ids = new string[max], cartas = new int[max, 3], usada = new bool[max, 3], enRonda = Enumerable.Repeat(-1, max).ToArray() };
		mesas.Add(m);
		var mazo = Enumerable.Range(0, 40).OrderBy(x => rnd.Next()).ToList();
		m.vira = mazo[39];
		for (int s = 0; s < max; s++)
		{
			var x = s < hs.Count ? hs[s] : null;
			m.ses[s] = x;
			m.nombres[s] = x == null ? BOTS[s] : Alias(x.cuenta);
			m.ids[s] = x == null ? BOTS[s] : x.cuenta.id;
			for (int k = 0; k < 3; k++) m.cartas[s, k] = mazo[s * 3 + k];
			if (x == null) continue;
			x.mesa = m;
			x.asiento = s;
			DesBuscar(x);
		}
		for (int s = 0; s < max; s++)
		{
			Env(m.ses[s], MessageType.JoinTable, new JoinTableMessage { localPos = s, playersMax = max });
			Env(m.ses[s], MessageType.TableStatus, Status(m, s));
		}
		for (int s = 0; s < max; s++) ATodos(m, MessageType.DrawCard, new DrawCardMessage { metodo = 2, playerPos = s });
		for (int s = 0; s < max; s++)
		{
			for (int k = 0; k < 3; k++) Env(m.ses[s], MessageType.DrawCard, new DrawCardMessage { metodo = 1, playerPos = s, origen = k, cardId = m.cartas[s, k] });
			if (max == 4) Env(m.ses[s], MessageType.DrawCard, new DrawCardMessage { metodo = 3, playerPos = s, cardId = m.cartas[(s + 2) % 4, 0] });
		}
		ATodos(m, MessageType.DrawCard, new DrawCardMessage { metodo = 4, cardId = m.vira });
		Turno(m);
		return m;
	}

	StatusTableMessage Status(Mesa m, int rel)
	{
		return new StatusTableMessage
		{
			jugadores = string.Concat(m.nombres.Select(x => x + ":")),
			profileImage = new string(';', m.max),
			playerId = string.Concat(m.ids.Select(x => x + "_")),
			cardByPlayers = string.Join(":", Enumerable.Range(0, m.max).Select(s => string.Join("_", Enumerable.Range(0, 3).Where(k => m.usada[s, k]).Select(k => m.cartas[s, k])))),
			teamPoints = rel < 0 ? m.puntos[0] + ":" + m.puntos[1] : m.puntos[rel % 2] + ":" + m.puntos[1 - rel % 2],
			currentVira = m.vira
		};
	}

	void ATodos(Mesa m, short tipo, MessageBase msg)
	{
		foreach (var x in m.ses) Env(x, tipo, msg);
		Publico(m, tipo, msg);
	}

	void Publico(Mesa m, short tipo, MessageBase msg)
	{
		foreach (var x in m.espect.ToList()) Env(x, tipo, msg);
		m.log.Add(new KeyValuePair<short, MessageBase>(tipo, msg));
	}

	void Puntos(Mesa m)
	{
		for (int t = 0; t < 2; t++)
		{
			for (int s = 0; s < m.max; s++) Env(m.ses[s], MessageType.PuntosEquipo, new SimpleCifradoMessage { cifrado = (t == s % 2 ? 0 : 1) + ":" + m.puntos[t] });
			Publico(m, MessageType.PuntosEquipo, new SimpleCifradoMessage { cifrado = t + ":" + m.puntos[t] });
		}
	}

	void Espectar(Sesion s, int id)
	{
		var m = mesas.FirstOrDefault(x => x.id == id);
		if (m == null || s.mesa != null) return;
		m.espect.Add(s);
		s.mesa = m;
		s.asiento = -1;
		Env(s, MessageType.JoinTable, new JoinTableMessage { localPos = -1, playersMax = m.max });
		Env(s, MessageType.TableStatus, Status(m, -1));
		foreach (var e in m.log.ToList()) Env(s, e.Key, e.Value);
	}

	void DejarMesa(Sesion s)
	{
		var m = s.mesa;
		if (m == null) return;
		if (s.asiento < 0)
		{
			m.espect.Remove(s);
			s.mesa = null;
			return;
		}
		Resultado(m, s.asiento, false);
		Turno(m);
	}

	void Turno(Mesa m)
	{
		if (m.fin) return;
		int s = m.pA >= 0 ? m.pA : m.turno;
		if (m.ses[s] == null)
		{
			if (m.espera) return;
			m.espera = true;
			Luego(1f, () => { m.espera = false; Bot(m); });
		}
		else if (m.pA < 0)
		{
			Env(m.ses[s], MessageType.LanzamientoDisponible, new SimpleCifradoMessage { cifrado = string.Join(":", Enumerable.Range(0, 3).Select(k => !m.usada[s, k])) });
			EnvCantos(m.ses[s], false);
		}
	}

	void Bot(Mesa m)
	{
		int s = m.pA >= 0 ? m.pA : m.turno;
		if (m.fin || m.ses[s] != null) return;
		if (m.pA < 0) Jugar(m, s, Enumerable.Range(0, 3).Where(k => !m.usada[s, k]).OrderBy(k => rnd.Next()).First());
		else if (m.pCanto == 1 && m.pNivel == 1) Proponer(m, s, 1);
		else Responder(m, s, true);
	}

	void ClienteCarta(NetworkMessage n, Sesion x, Cuenta c)
	{
		var d = n.ReadMessage<ClientDrawCardMessage>();
		var m = x.mesa;
		int s = x.asiento;
		if (m != null && s >= 0 && !m.fin && m.pA < 0 && m.turno == s && d.cardPos >= 0 && d.cardPos < 3 && !m.usada[s, d.cardPos]) Jugar(m, s, d.cardPos);
	}

	int Poder(Mesa m, int c)
	{
		return new[] { 8, 9, 10, 1, 2, 3, 4, 5, 6, 7 }[c % 10] + (c / 10 == m.vira / 10 ? 10 : 0);
	}

	void Jugar(Mesa m, int s, int k)
	{
		int c = m.cartas[s, k];
		m.usada[s, k] = true;
		m.enRonda[s] = c;
		if (m.ses[s] != null) Rapido(m.ses[s], FastResponseMessage.Type.LanzamientoDeCarta, "", k);
		ATodos(m, MessageType.DrawCard, new DrawCardMessage { metodo = 0, playerPos = s, origen = m.ronda, cardId = c });
		m.turno = (s + 1) % m.max;
		if (m.enRonda.Any(x => x < 0))
		{
			Turno(m);
			return;
		}
		int w = m.inicio;
		for (int i = 1; i < m.max; i++)
		{
			int j = (m.inicio + i) % m.max;
			if (Poder(m, m.enRonda[j]) > Poder(m, m.enRonda[w])) w = j;
		}
		ATodos(m, MessageType.MensajeTable, new MensajeTableMessage { info = "Ronda para ", aux = m.nombres[w] });
		if (++m.rondas[w % 2] == 2)
		{
			FinMano(m, w % 2, m.trucoNivel + 1);
			return;
		}
		m.ronda++;
		m.inicio = m.turno = w;
		m.enRonda = Enumerable.Repeat(-1, m.max).ToArray();
		Turno(m);
	}

	bool[] Disp(Mesa m, int s)
	{
		bool mio = m.pA == s && !m.fin, libre = m.pA < 0 && m.turno == s && !m.fin;
		bool env = !m.envido && m.ronda == 0 && m.trucoNivel == 0;
		var d = new bool[7];
		d[0] = libre && m.trucoNivel < 3 && m.trucoDe != s % 2 || mio && m.pCanto == 1 && m.pNivel < 3;
		for (int c = 2; c <= 4; c++) d[c - 1] = env && (libre || mio && (m.pCanto == 1 ? m.pNivel == 1 : c > m.pCanto));
		d[4] = d[5] = mio;
		d[6] = mio && (m.pCanto == 1 ? m.pNivel < 3 : m.pCanto < 4);
		return d;
	}

	static string Nombre(int canto, int nivel)
	{
		return NOMBRES[canto == 1 ? Math.Min(nivel, 3) - 1 : canto + 1];
	}

	void EnvCantos(Sesion x, bool conFlor)
	{
		var m = x.mesa;
		int s = x.asiento;
		if (m == null || s < 0) return;
		var d = Disp(m, s);
		string ultimo = !d[6] ? "TRUCO" : m.pCanto == 2 ? "ENVIDO" : Nombre(m.pCanto == 1 ? 1 : m.pCanto + 1, m.pNivel + 1);
		string cifrado = d[0] + "_" + Nombre(1, (m.pA == s && m.pCanto == 1 ? m.pNivel : m.trucoNivel) + 1) + ":" + d[1] + ":" + d[2] + ":" + d[3] + ":" + d[4] + ":" + d[5] + ":" + d[6] + "_" + ultimo;
		Env(x, MessageType.CantosDisponibles, new CantosDisponiblesMessage { sendConFlor = conFlor, cifrado = cifrado });
	}

	void ClienteCanto(NetworkMessage n, Sesion x, Cuenta c)
	{
		var k = n.ReadMessage<ClientCantoMessage>();
		var m = x.mesa;
		int s = x.asiento;
		if (m == null || s < 0) return;
		var d = Disp(m, s);
		if (k.canto == 0 && k.value < 2 && d[4]) Responder(m, s, k.value == 0);
		else if (k.canto == 0 && (k.value == 2 || k.value == 3) && d[6]) Proponer(m, s, m.pCanto == 1 ? 1 : m.pCanto + 1);
		else if (k.canto == 0 && k.value == 4 && d[1]) Proponer(m, s, 2);
		else if (k.canto >= 1 && k.canto <= 4 && d[k.canto - 1]) Proponer(m, s, k.canto);
	}

	void Proponer(Mesa m, int s, int c)
	{
		bool sube = m.pA == s;
		if (sube && m.pCanto == 1 && c > 1) m.susp = new[] { m.pDe, m.pA, m.pNivel };
		if (c == 1) m.pNivel = (sube ? (m.trucoNivel = m.pNivel) : m.trucoNivel) + 1;
		int a = sube ? m.pDe : (s + 1) % m.max;
		m.pCanto = c;
		m.pDe = s;
		m.pA = a;
		ATodos(m, MessageType.TableCanto, new TableCantoMessage { playerPos = s, cifrado = Nombre(c, m.pNivel) });
		Env(m.ses[a], MessageType.InCanto, new EmptyMessage());
		Turno(m);
	}

	int Envido(Mesa m, int s)
	{
		int r = 0;
		for (int i = 0; i < 3; i++)
			for (int j = i; j < 3; j++)
			{
				int a = m.cartas[s, i], b = m.cartas[s, j], va = a % 10 < 7 ? a % 10 + 1 : 0, vb = b % 10 < 7 ? b % 10 + 1 : 0;
				r = Math.Max(r, i == j ? va : a / 10 == b / 10 ? 20 + va + vb : 0);
			}
		return r;
	}

	string Cartas(Mesa m, int s)
	{
		return m.cartas[s, 0] + "_" + m.cartas[s, 1] + "_" + m.cartas[s, 2];
	}

	void Responder(Mesa m, int s, bool quiero)
	{
		m.pA = -1;
		ATodos(m, MessageType.TableCanto, new TableCantoMessage { playerPos = s, cifrado = quiero ? "QUIERO" : "NO QUIERO" });
		int e = m.pDe % 2;
		if (m.pCanto == 1)
		{
			if (!quiero)
			{
				FinMano(m, e, m.trucoNivel + 1);
				return;
			}
			m.trucoNivel = m.pNivel;
			m.trucoDe = e;
		}
		else
		{
			m.envido = true;
			if (quiero)
			{
				int w = 0;
				for (int i = 0; i < m.max; i++)
				{
					ATodos(m, MessageType.Conteo, new ConteoMessage { playerPos = i, conteoValue = Envido(m, i) });
					if (Envido(m, i) > Envido(m, w)) w = i;
				}
				ATodos(m, MessageType.ShowCards, new ShowCardsMessage { playerPos = w, aux = 1, cartas = Cartas(m, w), value = Envido(m, w) });
				e = w % 2;
			}
			m.puntos[e] += quiero ? m.pCanto : 1;
			Puntos(m);
			if (m.susp != null)
			{
				m.pCanto = 1;
				m.pDe = m.susp[0];
				m.pA = m.susp[1];
				m.pNivel = m.susp[2];
				m.susp = null;
				Env(m.ses[m.pA], MessageType.InCanto, new EmptyMessage());
			}
		}
		Turno(m);
	}

	void FinMano(Mesa m, int e, int puntos)
	{
		m.fin = true;
		m.puntos[e] += puntos;
		Puntos(m);
		for (int s = 0; s < m.max; s++) ATodos(m, MessageType.ShowCards, new ShowCardsMessage { playerPos = s, aux = 1, cartas = Cartas(m, s), value = Envido(m, s) });
		int g = m.puntos[0] == m.puntos[1] ? e : m.puntos[0] > m.puntos[1] ? 0 : 1;
		Luego(3f, () => Terminar(m, g));
	}

	void Terminar(Mesa m, int g)
	{
		if (!mesas.Remove(m)) return;
		ATodos(m, MessageType.ClearTable, new EmptyMessage());
		for (int s = 0; s < m.max; s++)
			if (m.ses[s] != null) Resultado(m, s, s % 2 == g);
		foreach (var x in m.espect)
		{
			Env(x, MessageType.FinishGame, new FinishGameMessage { type = 1, victoria = g == 0, chapas = m.apuesta });
			x.mesa = null;
		}
		if (m.propia) Propia();
	}

	void Resultado(Mesa m, int s, bool v)
	{
		var x = m.ses[s];
		var c = x.cuenta;
		int copas = v ? 10 : 5, exp = v ? 20 : 5, signo = v ? 1 : -1;
		c.chapas += signo * m.apuesta;
		if (m.max == 2) c.copasSolo = Math.Max(0, c.copasSolo + signo * copas);
		else c.copasEquipo = Math.Max(0, c.copasEquipo + signo * copas);
		c.exp += exp;
		if (v) c.victorias++;
		else c.derrotas++;
		Env(x, MessageType.FinishGame, new FinishGameMessage { type = 0, victoria = v, chapas = m.apuesta, copas = copas });
		Env(x, MessageType.RefreshData, new RefreshDataMessage { chapas = c.chapas, exp = exp, trofeosEquipo = c.copasEquipo, trofeosSolitario = c.copasSolo });
		m.ses[s] = null;
		x.mesa = null;
		x.asiento = -1;
	}
}
