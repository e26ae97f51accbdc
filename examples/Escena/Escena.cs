/*
 * Builds in code the client's whole scene, then drives it from text commands. Fourteen root
 * objects each get one component, and the static escena map keeps one instance per type. Llenar
 * then fills every empty public view field by reflection with new objects, components, sprites,
 * arrays or prefabs named after the field's path. Fields whose type is in escena are linked to
 * that shared instance instead. Construir must run first, because Llenar, Vista and Prefab read
 * escena and raizPrefabs. Main then hands Tocar to PlayerLoop.Run, Tocar calls methods or
 * simulates input, and Pantalla lists what is visible for "ver".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Hooks;
using HooksSock;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The host's part: builds the scene that Unity would load, runs the player loop and takes taps from standard input.
/// </summary>
public static class Escena
{
	/// <summary>
	/// Array lengths keyed by field path or by bare field name, and Arreglo tries the path first.
	/// For example, Interfaz.apuestas.botones looks up "apuestas.botones" and gets 4, and
	/// MesaHook.respuestasBtns looks up "respuestasBtns" and gets 5. A field found under neither
	/// key gets an empty array.
	/// </summary>
	static readonly Dictionary<string, int> tamaños = new Dictionary<string, int>
	{
		{ "apuestas.botones", 4 }, { "botones", 5 }, { "cantosBtns", 4 }, { "respuestasBtns", 5 }, { "cartasParaLanzar", 3 },
		{ "lanzamientosBtns", 3 }, { "cartasEnMesa", 3 }, { "teamPoint", 2 }, { "botonPorIdioma", 2 }, { "tSeleccionBusqueda", 5 },
		{ "visibilidad", 3 }, { "tamañoMesa", 2 }, { "etiquetas", 3 }, { "cartaImg", 42 }, { "jugadores", 6 }, { "productosBtns", 3 }
	};
	/// <summary>
	/// Arrays that hold data rather than views, keyed by bare field name and cloned for each field.
	/// The four stakes line up with the four apuestas.botones, and ControlarSeleccionApuesta reads
	/// both at the same index. The three product ids line up with the three productosBtns.
	/// </summary>
	static readonly Dictionary<string, Array> valores = new Dictionary<string, Array>
	{
		{ "valores", new[] { 10, 50, 100, 500 } }, { "productos", new[] { "chapas_1000", "chapas_5000", "chapas_20000" } }
	};
	/// <summary>
	/// Fields, by name, that receive a prefab object. The type is the component added to the prefab
	/// and filled. Null leaves a bare prefab with only Image and Animator, plus five texts for
	/// headerTorneosPrefab.
	/// </summary>
	static readonly Dictionary<string, Type> prefabs = new Dictionary<string, Type>
	{
		{ "mensajeOtherPrefab", typeof(SockGremioMensaje) }, { "mensajeMySelfPrefab", typeof(SockGremioMensaje) }, { "mensajeMesaPrefab", typeof(SockMesaGremio) },
		{ "playerSockPrefab", typeof(SockPlayerGremio) }, { "sockGremioPrefab", typeof(SockGremio) }, { "sockRankingNormalPrefab", typeof(SockGloria) },
		{ "sockRankingGloriaPrefab", typeof(SockGloria) }, { "eslabonTorneoPrefab", typeof(EslabonTorneoHook) }, { "eslabonPremioPrefab", typeof(EslabonPremioHook) },
		{ "eslabonResultadoPrefab", typeof(EslabonResultadoTorneo) }, { "eslabonParticipantePrefab", typeof(EslabonParticipanteTorneo) },
		{ "eslabonChatPrefab", typeof(EslabonChat) }, { "eslabonMesaPrefab", typeof(EslabonMesa) },
		{ "headerTorneosPrefab", null }, { "headerPremioPrefab", null }, { "headerResultado", null }, { "headerEnCurso", null }
	};
	/// <summary>
	/// Field names whose objects start inactive, in addition to every field whose name contains
	/// "anel".
	/// </summary>
	static readonly string[] ocultos = { "cuadro", "sinSeñalObj", "tNuevasChapas", "tLog", "cartaRepartida", "salirBtn" };
	/// <summary>
	/// For example, Interfaz.mClient is set to the root Cliente and Interfaz.game to the root
	/// MesaHook, rather than to new objects.
	/// </summary>
	static Dictionary<Type, Component> escena;
	static Transform raizPrefabs;

	public static void Construir(string host, int port)
	{
		// A new map on each call, so views built by an earlier Construir are no longer linked.
		escena = new Dictionary<Type, Component>();
		GameObject raiz = new GameObject("Prefabs");
		// The root stays inactive, so prefabs parented under it never become active in the
		// hierarchy and never show up in Pantalla.
		raiz.SetActive(false);
		raizPrefabs = raiz.transform;
		foreach (Type t in new[] { typeof(Cliente), typeof(Interfaz), typeof(CartaDatabase), typeof(PopInfo), typeof(FavConsole), typeof(VirtualMono.IAPManager), typeof(MenuScroll),
			typeof(OpcionesHook), typeof(GremioHook), typeof(RankingHook), typeof(TorneosHook), typeof(PartidasHook), typeof(ChatHook), typeof(MesaHook) })
		{
			// Each type gets its own root object, named after the type.
			escena[t] = new GameObject(t.Name).AddComponent(t);
		}
		Cliente cliente = (Cliente)escena[typeof(Cliente)];
		cliente.serverHost = host;
		cliente.serverPort = port;
		cliente.langData = Resources.Load<DataLang.LangData>("LangData");
		cliente.strategicInfo = Resources.Load<StrategicInfo>("StrategicInfo");
		cliente.torneosInfo = Resources.LoadAll<TorneoInfo>("Torneos");
		// All fourteen components exist before any is filled, so a field of any of these types
		// links to the shared instance whatever the order of filling.
		foreach (Component c in escena.Values.ToArray())
		{
			Llenar(c, c.gameObject, c.transform, "");
		}

		// What the editor's hierarchy would hold: the menu screens inside the main panel, the table and its seats inside the table panel.
		Interfaz interfaz = (Interfaz)escena[typeof(Interfaz)];
		// The menu screens are reparented without keeping world positions. mainPanel starts
		// hidden, so they show only once the main panel does.
		foreach (Type t in new[] { typeof(MenuScroll), typeof(OpcionesHook), typeof(GremioHook), typeof(RankingHook), typeof(TorneosHook), typeof(ChatHook) })
		{
			escena[t].transform.SetParent(interfaz.mainPanel.transform, false);
		}
		// Llenar put sinSeñalObj under mainPanel, because mainPanel comes first and becomes the
		// parent. Moving it to the Interfaz root keeps it out of mainPanel's visibility.
		interfaz.sinSeñalObj.transform.SetParent(interfaz.transform, false);
		// Placing the MesaHook root under the table panel means the table controls hide and show
		// with that panel.
		interfaz.game.transform.SetParent(interfaz.mesa.panel.transform, false);
		foreach (Button b in interfaz.game.respuestasBtns)
		{
			// The answer buttons go inside panelRespuestas, so Responder and ActivarMesa hide them
			// all by hiding the panel.
			b.transform.SetParent(interfaz.game.panelRespuestas.transform, false);
		}
		interfaz.gremioHook.mensajesContent.SetParent(interfaz.gremioHook.enGremioPanel.transform, false);
		// These panels were hidden by Llenar because their names contain "anel". The loading panel
		// must be shown because Interfaz uses it as the first primary panel.
		interfaz.gremioHook.enGremioPanel.SetActive(true);
		interfaz.torneosHook.panel.SetActive(true);
		interfaz.cargaInicial.panel.SetActive(true);
		escena[typeof(OpcionesHook)].gameObject.SetActive(false);
		// Creates one strategic-phrase button per entry in strategicInfo.mensajes, numbered by
		// index. Each has an Image, from Vista, and a child Text.
		for (int i = 0; i < cliente.strategicInfo.mensajes.Length; i++)
		{
			GameObject g = (GameObject)Vista(typeof(GameObject), "FraseEstrategicaButton" + i, interfaz.mesa.panel.transform);
			g.AddComponent<Truco.UI.FraseEstrategicaButton>().fraseIndex = i;
			Vista(typeof(Text), "Text", g.transform);
		}
	}

	/// <summary>
	/// Gives every empty view field of a component or of its nested groups an object of its own, named by the field's path.
	/// A group's panel holds the group's other views.
	/// </summary>
	static void Llenar(object grupo, GameObject dueño, Transform padre, string ruta)
	{
		// Sorting by a bool puts false first, so panel or mainPanel is handled before the other
		// fields and becomes their parent. For Interfaz.cargaInicial, "cargaInicial.panel" is
		// created under the Interfaz object, then "cargaInicial.tPorcentaje" under that panel.
		foreach (FieldInfo f in grupo.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).OrderBy(f => f.Name != "panel" && f.Name != "mainPanel"))
		{
			Type t = f.FieldType;
			object v = f.GetValue(grupo);
			bool panel = f.Name == "panel" || f.Name == "mainPanel";
			// Readonly fields are skipped, such as the static tables here on nested calls.
			if (f.IsInitOnly)
			{
				continue;
			}
			if (t.IsArray)
			{
				// Only null or empty arrays are filled, so arrays that already hold elements are
				// kept.
				if (v == null || ((Array)v).Length == 0)
					f.SetValue(grupo, Arreglo(f.Name, ruta + f.Name, t.GetElementType(), padre));
			}
			else if (prefabs.ContainsKey(f.Name))
			{
				if (v == null)
					f.SetValue(grupo, Prefab(f.Name));
			}
			else if (EsVista(t))
			{
				// A value that is already set is never replaced.
				if (v != null)
					continue;
				Component c;
				// A type held in escena gets the shared component. Anything else gets a new view:
				// a panel goes under the group's owner, other views under the current parent.
				f.SetValue(grupo, v = escena.TryGetValue(t, out c) ? c : Vista(t, ruta + f.Name, panel ? dueño.transform : padre));
				GameObject g = v as GameObject ?? (v as Component)?.gameObject;
				// Linked shared components are also hidden if the field's name matches.
				if (g != null && (f.Name.Contains("anel") || ocultos.Contains(f.Name)))
					g.SetActive(false);
				if (panel)
					padre = g.transform;
			}
			else if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly == typeof(Cliente).Assembly && (t.IsValueType || t.GetConstructor(Type.EmptyTypes) != null))
			{
				v = v ?? Activator.CreateInstance(t);
				Llenar(v, dueño, padre, ruta + f.Name + ".");
				f.SetValue(grupo, v);
			}
		}
	}

	static bool EsVista(Type t)
	{
		return t == typeof(GameObject) || t == typeof(Sprite) || typeof(Component).IsAssignableFrom(t);
	}

	static Array Arreglo(string campo, string nombre, Type e, Transform padre)
	{
		Array a;
		// Data arrays come first and bypass the size table.
		if (valores.TryGetValue(campo, out a))
			return (Array)a.Clone();
		int n;
		// The path takes precedence over the bare name. If neither key is found, n stays 0.
		if (!tamaños.TryGetValue(nombre, out n))
			tamaños.TryGetValue(campo, out n);
		a = Array.CreateInstance(e, n);
		// Only view element types get elements. Other types stay an array of default values of
		// length n.
		for (int i = 0; i < n && EsVista(e); i++)
		{
			a.SetValue(Vista(e, nombre + "[" + i + "]", padre), i);
		}
		// A group of toggles starts with its first one on, as a toggle group does.
		if (e == typeof(Toggle) && n > 0)
			((Toggle)a.GetValue(0)).isOn = true;
		return a;
	}

	static object Vista(Type t, string nombre, Transform padre)
	{
		if (t == typeof(Sprite))
		{
			// The sprite has no texture and only carries a name, which Nombre falls back to.
			Sprite s = Sprite.Create(null, new Rect(), Vector2.zero);
			s.name = nombre;
			return s;
		}
		GameObject g = new GameObject(nombre);
		g.transform.SetParent(padre, false);
		if (t == typeof(GameObject))
		{
			// A plain GameObject view gets an Image, so Listar can report a sprite put on it.
			g.AddComponent<Image>();
			return g;
		}
		if (t == typeof(Transform))
			return g.transform;
		Component c = g.AddComponent(t);
		// Buttons get an Image and a child "Text", so Pantalla can show their label.
		if (c is Button)
		{
			g.AddComponent<Image>();
			Vista(typeof(Text), "Text", g.transform);
		}
		else if (t.Assembly == typeof(Cliente).Assembly)
		{
			// The client's own components fill their own fields, with this object as owner and the
			// path reset. Each seat in mesa.jugadores therefore holds its texts and card objects
			// inside itself.
			Llenar(c, g, g.transform, "");
		}
		return c;
	}

	/// <summary>
	/// A prefab as an asset: active itself but kept under an inactive root, with its views inside so that Instantiate copies them.
	/// </summary>
	static GameObject Prefab(string campo)
	{
		// Each prefab carries an Image and an Animator, whatever its type.
		GameObject p = new GameObject(campo, typeof(Image), typeof(Animator));
		p.transform.SetParent(raizPrefabs, false);
		for (int i = 0; campo == "headerTorneosPrefab" && i < 5; i++)
		{
			Vista(typeof(Text), "Text" + i, p.transform);
		}
		if (prefabs[campo] != null)
			Llenar(p.AddComponent(prefabs[campo]), p, p.transform, "");
		return p;
	}

	public static GameObject Objeto(string nombre)
	{
		// Searches all objects, including inactive ones. Among those with the name it prefers ones
		// active in the hierarchy, because false sorts first. Returns null if none matches.
		return Object.FindObjectsOfType<Transform>(true).Where(t => t.name == nombre).OrderBy(t => !t.gameObject.activeInHierarchy).FirstOrDefault()?.gameObject;
	}

	public static List<string> Pantalla()
	{
		List<string> lineas = new List<string>();
		// Only active root objects are listed, so the inactive prefab root and everything under it
		// is left out.
		foreach (Transform t in Object.FindObjectsOfType<Transform>(false).Where(t => t.parent == null))
		{
			Listar(t, t.name, lineas);
		}
		return lineas;
	}

	/// <summary>
	/// Descends only into children that are active themselves. Paths join names with "/", for
	/// example "Interfaz/cargaInicial.panel/cargaInicial.tPorcentaje: 50%".
	/// </summary>
	static void Listar(Transform t, string ruta, List<string> lineas)
	{
		Text texto = t.GetComponent<Text>();
		if (texto != null && !string.IsNullOrEmpty(texto.text))
			lineas.Add(ruta + ": " + texto.text);
		Image imagen = t.GetComponent<Image>();
		if (imagen != null && imagen.sprite != null)
			lineas.Add(ruta + ": " + Nombre(imagen.sprite));
		foreach (Transform h in t)
		{
			if (h.gameObject.activeSelf)
				Listar(h, ruta + "/" + h.name, lineas);
		}
	}

	/// <summary>
	/// A card as its value and suit, the back and the hidden card by their names, any other sprite by its name.
	/// </summary>
	static string Nombre(Sprite s)
	{
		// LastOrDefault picks the last card that uses the sprite. The back and the hidden card are
		// checked first and win over any card match.
		Carta c = CartaDatabase.carta.LastOrDefault(x => x.sprite == s);
		return s == CartaDatabase.reverso?.sprite ? "reverso" : s == CartaDatabase.oculta?.sprite ? "oculta" : c != null ? c.valor + " " + Lang.Tradu(c.pinta.ToString()) : s.name;
	}

	/// <summary>
	/// One tap: "Tipo.Metodo args" or "Tipo#n.Metodo args" on the n-th active component of that type, "escribir campo texto", "pulsar botón",
	/// "marcar toggle", "arrastrar scroll posición", "ver" or "salir".
	/// </summary>
	public static void Tocar(string linea)
	{
		// Splits only at the first space, so the rest of the line can itself contain spaces.
		string[] partes = linea.Trim().Split(' ', 2);
		string resto = partes.Length > 1 ? partes[1].Trim() : "";
		try
		{
			switch (partes[0])
			{
				case "":
					return;
				case "ver":
					Pantalla().ForEach(Console.WriteLine);
					return;
				case "salir":
					Application.Quit();
					return;
				case "escribir":
					string[] e = resto.Split(' ', 2);
					// The first word names the input field. Everything after it, spaces included,
					// becomes its text, and an absent text becomes empty.
					Objeto(e[0]).GetComponent<InputField>().text = e.Length > 1 ? e[1] : "";
					return;
				case "pulsar":
					Objeto(resto).GetComponent<Button>().onClick.Invoke();
					return;
				case "marcar":
					// On, and the other toggles of its array off, as a toggle group does.
					string grupo = resto.Split('[')[0] + "[";
					foreach (Toggle x in Object.FindObjectsOfType<Toggle>(true).Where(x => x.name == resto || x.name.StartsWith(grupo)))
						x.isOn = x.name == resto;
					return;
				case "arrastrar":
					// The scroll view moved, then the pointer released over it.
					string[] a = resto.Split(' ');
					GameObject scroll = Objeto(a[0]);
					// The position is parsed with the invariant culture, so "0.5" works whatever
					// the system locale.
					scroll.GetComponent<ScrollRect>().horizontalNormalizedPosition = float.Parse(a[1], CultureInfo.InvariantCulture);
					// Sends a pointer-up to the scroll object and to each ancestor, to the first
					// IPointerUpHandler each one has.
					for (Transform x = scroll.transform; x != null; x = x.parent)
						x.GetComponent<IPointerUpHandler>()?.OnPointerUp(new PointerEventData());
					return;
			}
			int punto = partes[0].IndexOf('.');
			if (punto < 0)
				throw new Exception("se espera Tipo.Metodo");
			string[] tipo = partes[0].Substring(0, punto).Split('#');
			string metodo = partes[0].Substring(punto + 1);
			// For "JugadorHook#2.NuevoCanto x" this takes the second active, enabled JugadorHook,
			// since #n is 1-based. Without #, it takes the first.
			MonoBehaviour b = Object.FindObjectsOfType<MonoBehaviour>().Where(x => x.GetType().Name == tipo[0] && x.enabled).ElementAtOrDefault(tipo.Length > 1 ? int.Parse(tipo[1]) - 1 : 0);
			if (b == null)
				throw new Exception("no hay " + tipo[0] + " activo");
			// Overloads are tried from fewest parameters up. The first one whose argument count
			// fits the rest of the line is called.
			foreach (MethodInfo m in b.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).Where(m => m.Name == metodo).OrderBy(m => m.GetParameters().Length))
			{
				ParameterInfo[] ps = m.GetParameters();
				// The split is capped at the parameter count, so the last argument keeps the
				// remaining text, spaces included.
				string[] args = ps.Length == 0 ? new string[0] : resto.Split(' ', ps.Length, StringSplitOptions.RemoveEmptyEntries);
				// One text or field parameter and nothing after the tap: the empty text.
				if (args.Length == 0 && ps.Length == 1 && (ps[0].ParameterType == typeof(string) || ps[0].ParameterType == typeof(InputField)))
					args = new[] { "" };
				// Skips an overload when the count differs, or when a parameterless method would
				// leave text unused.
				if (args.Length != ps.Length || (ps.Length == 0 && resto != ""))
					continue;
				// DoNotWrapExceptions lets the method's own exception message reach the "? " line,
				// instead of a reflection wrapper's.
				object r = m.Invoke(m.IsStatic ? null : b, BindingFlags.DoNotWrapExceptions, null, args.Select((a, i) => Convertir(a, ps[i].ParameterType)).ToArray(), null);
				if (m.ReturnType != typeof(void))
					Console.WriteLine("=> " + r);
				return;
			}
			throw new Exception("no hay " + tipo[0] + "." + metodo + " con esos argumentos");
		}
		catch (Exception ex)
		{
			// Any failure is printed and swallowed, so one bad line does not stop the loop feeding
			// commands.
			Console.WriteLine("? " + linea.Trim() + ": " + ex.Message);
		}
	}

	static object Convertir(string s, Type t)
	{
		if (t == typeof(InputField))
		{
			// A temporary InputField carries the text. Destroy takes effect only after the current
			// frame, so the called method can still read it.
			InputField campo = new GameObject("entrada").AddComponent<InputField>();
			campo.text = s;
			Object.Destroy(campo.gameObject);
			return campo;
		}
		if (t == typeof(GameObject))
			return Objeto(s);
		if (typeof(Component).IsAssignableFrom(t))
			return Objeto(s).GetComponent(t);
		// Other parameters are converted with the invariant culture, for example "1.5" to float or
		// "true" to bool. Text that does not parse throws, and Tocar prints the error.
		return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
	}

	public static void Main(string[] args)
	{
		// The host comes from the first argument, then TRUCO_HOST, then the loopback address. The
		// port comes from the second argument, then TRUCO_PORT, then 10580. A non-numeric port
		// throws before anything is built.
		Construir(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("TRUCO_HOST") ?? "127.0.0.1",
			int.Parse(args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("TRUCO_PORT") ?? "10580"));
		PlayerLoop.Run(Tocar);
	}
}
