/*
 * Connects the game client to the match server through Unity's NetworkClient, signs the player in
 * with a Google Play Games access token, and turns each incoming server message into changes on
 * the shared Interfaz singleton and the local Player. Start waits one second before Setup
 * registers one handler per message type and connects. OnConnect then starts the login, and
 * OnLogin builds mPlayer, which later handlers such as RefreshData, ChapasGratis, FastResponse and
 * TorneoInfo change in place. Most outgoing requests are a FastDirectMessage whose mType picks the
 * action. Table messages carry server seat numbers, which RealPos rotates so the local seat is
 * drawn in slot 0.
 */
using System;
using System.Collections;
using System.Net;
using System.Security;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.Events;
using UnityEngine.Advertisements;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;

public class Cliente : MonoBehaviour
{
	/// <summary>
	/// Sent as appVersion in both Login and SendLogin, so every login message carries it.
	/// </summary>
	public const int VERSION = 29;

	public Person myPerson;
	/// <summary>
	/// Holds the last Play Games access token with an expiry time. Start backdates the expiry by 60
	/// minutes, so Disponible is false on the first connect and that login goes through Play Games
	/// authentication.
	/// </summary>
	private CacheTkn cacheTkn = new CacheTkn();
	/// <summary>
	/// Holds a purchase receipt that VerificarCompra could not send; OnLogin resends it and then
	/// resets the cache.
	/// </summary>
	private CachaSalsa cacheSalsa = new CachaSalsa();

	[Serializable]
	public struct InterfazUi
	{
	    public InputField emailField;
		public GameObject loginPanel;
	}

	/*=========================*/

	public string serverHost = "127.0.0.1";
	public int serverPort = 10580;
	/// <summary>
	/// Created in Setup about one second after Start. ConectToServer and ProbarConexion check it
	/// for null before using it; reconnects reuse the same instance and its handlers.
	/// </summary>
	private NetworkClient client;
	public InterfazUi interfaz;
	private Player mPlayer;
	public Player LocalPlayer{get{return mPlayer;}}
	/// 0 - 5 JugMax
	private int localPos;
	/// <summary>
	/// Seat count of the current table, taken from JoinTableMessage. RealPos uses it with localPos
	/// to rotate seat numbers.
	/// </summary>
	private int playersMax;
	/// <summary>
	/// A localPos of -1 marks a spectator. RealPos then leaves seats unrotated, and the score and
	/// seat colours use team A/B labels instead of own/rival.
	/// </summary>
	public bool IsEspectador {get{ return localPos == -1;}}
	public bool IsConnected {get { return client.isConnected; }}
	/// <summary>
	/// When true, most handlers still read their message and update player state but skip the UI
	/// updates.
	/// </summary>
	public bool testMode;
	public StrategicInfo strategicInfo;
	public TorneoInfo[] torneosInfo;

	private DiskData mDiskData;
	private Lang mLang;
	public DataLang.LangData langData;

	/*=================================*/
	/*					METODOS OVERRIDE		*/
	/*=================================*/

	void Awake()
	{
		// DiskData must exist before Lang is built, because Lang reads its language index from it.
		mDiskData = new DiskData();
		mLang = new Lang(mDiskData.langIndex, langData);
	}

    void Start()
	{
		PlayGamesClientConfiguration mPlayGamesClientConfig =
		    new PlayGamesClientConfiguration.Builder()
		    .RequireGooglePlus()
		    .Build();
		PlayGamesPlatform.InitializeInstance(mPlayGamesClientConfig);
		PlayGamesPlatform.DebugLogEnabled = true;
		PlayGamesPlatform.Activate();
		Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID",false);
		// Puts the token expiry one hour in the past so the cached token counts as expired until
		// SendLogin stores a fresh one.
		cacheTkn.time = DateTime.Now.AddMinutes(-60);
		// Both coroutines start together; ProbarConexion tolerates the one-second gap before Setup
		// assigns client.
		StartCoroutine(SetupDelay());
		StartCoroutine(ProbarConexion());
	}

	public void DesconexionManual()
	{
		// Closes the connection; ConectToServer reconnects with the same client and its registered
		// handlers.
		client.Disconnect();
	}

	/*=================================*/
	/*					METODOS PROPIOS		*/
	/*=================================*/

	IEnumerator ProbarConexion()
	{
		// Every cycle waits 3 s, and a further 3 s when connected. The no-signal object is then
		// shown when RTT is 7000 ms or more and hidden otherwise. For example, with RTT 8000 and
		// the object hidden, both sides of the comparison are false, so it is toggled on. With RTT
		// 200 and the object shown, both sides are true, so it is toggled off.
		WaitForSeconds wait = new WaitForSeconds(3);
		while (true)
		{
			yield return wait;
			if(client != null && client.isConnected)
			{
				yield return wait;
				if(Interfaz.ins.sinSeñalObj.activeInHierarchy == (client.GetRTT() < 7000))
				{
					Interfaz.ins.sinSeñalObj.SetActive(!Interfaz.ins.sinSeñalObj.activeInHierarchy);
				}
			}
		}
	}

	IEnumerator SetupDelay()
	{
 		yield return new WaitForSeconds(1);
		Setup();
	}

	/// <summary>
	/// Handlers are registered before Connect so that the built-in Connect message already finds
	/// OnConnect. Setup creates a new NetworkClient each time it runs.
	/// </summary>
	public void Setup()
	{
        client = new UnityEngine.Networking.NetworkClient();

		client.RegisterHandler(MsgType.Connect, OnConnect);
		client.RegisterHandler(MsgType.Disconnect, OnDisconnect);
		client.RegisterHandler(MessageType.Login, OnLogin);
		client.RegisterHandler(MessageType.ServerStatus, OnServerStatus);
		client.RegisterHandler(MessageType.JoinTable, OnJoinTable);
		client.RegisterHandler(MessageType.TableStatus, OnServerSendStatusTable);
		client.RegisterHandler(MessageType.DrawCard, OnDrawCard);
		client.RegisterHandler(MessageType.MensajeTable, OnMensajeTable);
		client.RegisterHandler(MessageType.ClearTable, OnClearTable);
		client.RegisterHandler(MessageType.FastResponse, OnFastResponse);
		client.RegisterHandler(MessageType.CantosDisponibles, OnCantosDisponibles);
		client.RegisterHandler(MessageType.TableCanto, OnTableCanto);
        client.RegisterHandler(MessageType.InCanto, OnInCanto);
		client.RegisterHandler(MessageType.LanzamientoDisponible, OnLanzamientoDisponible);
		client.RegisterHandler(MessageType.PuntosEquipo, OnPuntosEquipo);
		client.RegisterHandler(MessageType.Conteo, OnConteo);
		client.RegisterHandler(MessageType.ShowCards, OnShowCards);
		client.RegisterHandler(MessageType.FinishGame, OnFinishGame);
		client.RegisterHandler(MessageType.RefreshData, OnRefreshData);
		client.RegisterHandler(MessageType.ChapasGratis, OnChapasGratis);
		client.RegisterHandler(MessageType.ResponseRanking, OnResponseRanking);
		client.RegisterHandler(MessageType.PerfilEnviado, OnPerfilEnviado);
		client.RegisterHandler(MessageType.FraseEstrategica, OnFraseEstrategica);
		client.RegisterHandler(MessageType.TorneoInfo, OnTorneoInfo);
		client.RegisterHandler(MessageType.ChatRecibido, OnChatRecibido);
		client.RegisterHandler(MessageType.MensajeGremio, Hooks.GremioHook.OnMensajeRecibido);
		client.RegisterHandler(MessageType.DetallesGremio, Hooks.GremioHook.OnDetallesGremioRecibido);
		client.RegisterHandler(MessageType.MensajeMesaGremio, Hooks.GremioHook.OnMensajeMesaGremio);

		ConnectionConfig config = new ConnectionConfig();

		// Both timeouts are in milliseconds: 15 s before a silent connection counts as dropped,
		// and 5 s for the connect attempt.
		config.DisconnectTimeout = 15000;
		config.ConnectTimeout = 5000;
		config.NetworkDropThreshold = 90;

		// Channel indices follow the order of AddChannel, so channel 0 is reliable sequenced and
		// channel 1 is unreliable.
		config.AddChannel(QosType.ReliableSequenced);
		config.AddChannel(QosType.Unreliable);
		HostTopology topology = new HostTopology(config, 8);

		client.Configure(topology);

		client.Connect(serverHost, serverPort);
		Application.runInBackground = true;
		// The loading bar starts at 12 and rises through 62, 65, 68 and 78 as connection and login
		// proceed.
		interfaz.loginPanel.SetActive(false);
		Interfaz.ins.DarValorCargaInicial(12);
	}

	/// <summary>
	/// Used as the retry callback of the error popups. It returns the UI to the loading panel and
	/// pops every open sub-panel, counting down from CantSubPaneles, before reconnecting.
	/// </summary>
	void ConectToServer()
	{
		Interfaz.ins.CambiarPanelPrimario(Interfaz.ins.cargaInicial.panel);
		for(int i = Interfaz.ins.CantSubPaneles; i > 0; i--)
		{
			Interfaz.ins.RetrocederPaneles();
		}

		if(client != null)
		{
			client.Connect(serverHost, serverPort);
		}
	}

	/// <summary>
	/// Shows the connection-error popup with a reconnect retry if the client is still not connected
	/// 5 s after starting.
	/// </summary>
	IEnumerator CorouConnecting()
	{
		yield return new WaitForSeconds(5);
		if(!client.isConnected)
		{
			PopInfo.Mostrar(Lang.Tradu("Error de conexion"),Lang.Tradu("No se ha podido conectar al servidor. Compruebe su conexion a internet he intente más tarde."),ConectToServer);
		}
	}

	#region Consola

	/// <summary>
	/// Commands use "_" between parts. For example, "Lanzar_2_uvMano" becomes EnviarCarta(2,
	/// "uvMano") and "Canto_2_1_false" becomes EnviarCanto(2, 1, false). A non-numeric or
	/// non-boolean part makes the Parse call throw. "CantosDis_true" also matches the "Canto"
	/// prefix, but with only two parts that second branch returns before parsing.
	/// </summary>
	public void ConsoleCommand()
	{
		string command = FavConsole.GetCommand();
		if (command == "Buscar")
		{
			BuscarPartida(10, 2);
		}
		if (command == "CancelarBuscar")
		{
			CancelarBusqueda();
		}
		if (command.StartsWith ("Lanzar"))
		{
			string[] aux = command.Split (char.Parse ("_"));
			if(aux.Length < 3)
				return;
			EnviarCarta(int.Parse(aux [1]), aux[2]);
		}
		if (command.StartsWith ("CantosDis"))
		{
			string[] aux = command.Split (char.Parse ("_"));
			if(aux.Length < 2)
				return;
			ChequearCantosDisponibles(bool.Parse(aux [1]));
		}
		if (command.StartsWith ("Canto"))
		{
			string[] aux = command.Split (char.Parse ("_"));
			if(aux.Length < 4)
				return;
			EnviarCanto(int.Parse(aux [1]), int.Parse(aux [2]), bool.Parse(aux[3]));
		}
	}

	#endregion

	/*====================== CONECTION EVENTS ============================*/
	#region Conection EVENTS

	void OnConnect(NetworkMessage netMsg)
	{
		// Once connected, the loading bar moves to 62 and login begins.
		Debug.Log("Connected to Server");
		FavConsole.Log("Conectado al servidor", Color.green);
		Interfaz.ins.DarValorCargaInicial(62);
		LoginAndroid();
	}

	void OnDisconnect(NetworkMessage netMsg)
	{
		// The popup offers ConectToServer as retry. The no-signal indicator is cleared because
		// ProbarConexion only updates it while connected.
		PopInfo.MostrarSolo(Lang.Tradu("Error de conexion"),Lang.Tradu("No se ha podido conectar al servidor. Compruebe su conexion a internet he intente más tarde."),ConectToServer);
		Interfaz.ins.sinSeñalObj.SetActive(false);
		Debug.Log("Desconectado del servidor");
	}

	/// <summary>
	/// Manual login sends the text of the email field in the correo field, where SendLogin puts the
	/// token.
	/// </summary>
	public void Login()
	{
		LoginMessage enviar = new LoginMessage();
		enviar.correo = interfaz.emailField.text;
		enviar.appVersion = VERSION;
		client.Send(MessageType.Login, enviar);
		interfaz.loginPanel.SetActive(false);
		Interfaz.ins.DarValorCargaInicial(78);
		FavConsole.Log("Enviando datos login...", Color.white);
		Debug.Log("Enviando usuario...");
	}

	/// <summary>
	/// Reuses the cached token while it has not expired. Otherwise it authenticates with Play Games
	/// and, on success, polls for the access token; a failed authentication shows a popup whose
	/// callback retries this method.
	/// </summary>
	private void LoginAndroid()
	{
		if(cacheTkn.Disponible)
		{
			SendLogin(GetCacheString(cacheTkn.cache));
		}
		else
		{
			Interfaz.ins.DarValorCargaInicial(65);
			Social.localUser.Authenticate((bool success) => {
		            if (success) {
						StartCoroutine(CorouLoginToken());
		            } else {
						PopInfo.Mostrar("Error", "Problemas al intentar loguear.", LoginAndroid);
		            }
			});
		}
	}

	/// <summary>
	/// Checks once per second and keeps waiting as long as GetAccessToken returns null or an empty
	/// string. It sends the first non-empty token it gets.
	/// </summary>
	IEnumerator CorouLoginToken()
	{
		WaitForSeconds wait = new WaitForSeconds(1);

		while (true)
		{
			if(PlayGamesPlatform.Instance.GetAccessToken() == string.Empty || PlayGamesPlatform.Instance.GetAccessToken() == null)
			{
				yield return wait;
			}
			else
			{
				break;
			}
		}
		SendLogin(PlayGamesPlatform.Instance.GetAccessToken());
	}

	/// <summary>
	/// The token travels in the correo field of LoginMessage. It is cached only when no valid token
	/// is cached, so resending a cached token never extends its expiry. A new token gets now + 3600
	/// s, which matches the hour Start backdated.
	/// </summary>
	void SendLogin(string tkn)
	{
		LoginMessage enviar = new LoginMessage();
		enviar.correo = tkn;
		enviar.appVersion = VERSION;
		Interfaz.ins.DarValorCargaInicial(68);
		client.Send(MessageType.Login, enviar);

		if (!cacheTkn.Disponible)
		{
			cacheTkn.cache.Clear();
			foreach(char c in tkn)
			{
				cacheTkn.cache.AppendChar(c);
			}
			cacheTkn.time = DateTime.Now.AddSeconds(3600);
		}
	}

	/// <summary>
	/// A new Player is built on every login. lastFreeChapas is now plus nextFreeChapas seconds;
	/// with 3600 the free chips unlock in one hour, and the same seconds start the on-screen
	/// countdown.
	/// </summary>
	void OnLogin(NetworkMessage netMsg)
	{
		LoginResponseMessage msg = netMsg.ReadMessage<LoginResponseMessage>();
		mPlayer = new Player("");
		mPlayer.publicId = msg.publicId;
		mPlayer.AddExp(msg.experiencia);
		mPlayer.chapas = msg.chapas;
		mPlayer.copasSolitario = msg.copasSolo;
		mPlayer.copasEquipo = msg.copasEquipo;
		mPlayer.lastFreeChapas = DateTime.Now.AddSeconds(msg.nextFreeChapas);
		mPlayer.trofeosDeGloria = msg.trofeosGloria;
		mPlayer.gremioInfo.gremioID = msg.gremioID;
		mPlayer.gremioInfo.rango = msg.gremioRango;
		Interfaz.ins.StartCoroutine(Interfaz.ins.CorouChapasGratis(msg.nextFreeChapas));
		Interfaz.ins.gremioHook.LogicaActividadEnGremio();
		if(!testMode)
		{
			Interfaz.ins.tAlias.text = msg.personAlias;
			Interfaz.ins.ActualizarDatos(mPlayer);
		}
		Interfaz.ins.CambiarPanelPrimario(Interfaz.ins.mainPanel);
		// "none" is the guild id meaning no guild, as HaSalidoDeGremio also sets. Stored guild
		// messages are shown only if they belong to this same guild and have not been shown yet;
		// newer ones are then requested from the server.
		if(msg.gremioID != "none")
		{
			if(DiskData.Instance.mensajes.Count > 0 && DiskData.Instance.lastMsgGremioID == mPlayer.gremioInfo.gremioID && !Hooks.GremioHook.MostradoCache)
			{
				Interfaz.ins.gremioHook.MostrarMensajesEnCache(DiskData.Instance.mensajes.ToArray());
			}
			PedirActualizarMsjGremio();
		}

		// Resends a receipt stored while offline, then replaces the SecureString and clears the
		// flag so it is not sent again on the next login.
		if(cacheSalsa.disponible)
		{
			Debug.Log("Cache verificación");
			VerificarCompra(GetCacheString(cacheSalsa.cache));
			cacheSalsa.cache = new SecureString();
			cacheSalsa.disponible = false;
		}

		Hooks.TorneosHook.torneoInscrito = msg.torneoInscrito;
	}

	void OnServerStatus(NetworkMessage netMsg)
	{
		ServerStatusMessage msg = netMsg.ReadMessage<ServerStatusMessage>();
		Interfaz.ins.tPlayersOnline.text = Lang.Tradu("Jugadores online:") + " <color=green>" + msg.peopleOnline + "</color>";
	}

	#endregion

	/*====================== TABLE EVENTS ============================*/
	#region Table EVENTS

	public void BuscarPartida(int valorApuesta, int playersMax)
	{
		SearchGameMessage msg = new SearchGameMessage();
		msg.valorApuesta = valorApuesta;
		msg.jugadoresMax = playersMax;
		client.Send(MessageType.SearchGame, msg);
		TrucoAnalytic.NuevosDatosPartidaPreferencia(playersMax, valorApuesta);
	}

	public void CancelarBusqueda()
	{
		EmptyMessage msg = new EmptyMessage();
		client.Send(MessageType.DesSearchGame, msg);
	}

	/// <summary>
	/// localPos and playersMax are set before ActivarMesa and before any later table message,
	/// because RealPos depends on both.
	/// </summary>
	void OnJoinTable(NetworkMessage netMsg)
	{
		JoinTableMessage msg = netMsg.ReadMessage<JoinTableMessage>();
		localPos = msg.localPos;
		playersMax = msg.playersMax;

		if (!IsEspectador)
		{
			TrucoAnalytic.EnviarDatosPartidaPreferencia ();
			TrucoAnalytic.NuevaPartidaSession ();
		}

		if(!testMode)
		{
			Interfaz.ins.ActivarMesa(playersMax);
		}
	}

	void OnServerSendStatusTable(NetworkMessage netMsg)
	{
		FavConsole.Log("Status de la mesa actualizada", Color.green);

		// The three fields end with a trailing separator, which Remove drops before splitting. For
		// example, "a:b:" becomes "a:b", which splits into ["a", "b"]. Index i in every array is
		// the server seat, so all the arrays must line up per seat.
		StatusTableMessage msg = netMsg.ReadMessage<StatusTableMessage>();
		msg.jugadores = msg.jugadores.Remove(msg.jugadores.Length - 1);
		msg.profileImage = msg.profileImage.Remove(msg.profileImage.Length - 1);
		msg.playerId = msg.playerId.Remove(msg.playerId.Length - 1);

		if(!testMode)
		{
			string[] jugadoresInfo = msg.jugadores.Split(char.Parse(":"));
			string[] cardsByPlayer = msg.cardByPlayers.Split(char.Parse(":"));
			string[] teamPoints = msg.teamPoints.Split(char.Parse(":"));
			string[] imagesUrl = msg.profileImage.Split(char.Parse(";"));
			string[] playerId = msg.playerId.Split(char.Parse("_"));
			Debug.Log(msg.teamPoints);

			for (int i = 0; i < jugadoresInfo.Length; i++)
			{
				// For spectators, even seats are yellow and odd seats red, matching the A/B team
				// labels set below.
				Interfaz.ins.GetPlayer(RealPos(i)).tProfile.color = (IsEspectador ? ((i%2 == 0) ? Color.yellow : Color.red) : Color.white);
				Interfaz.ins.GetPlayer(RealPos(i)).GiveData(jugadoresInfo[i], i, playerId[i]);

				string[] cardValues = cardsByPlayer[i].Split(char.Parse("_"));
				Interfaz.ins.GetPlayer(RealPos(i)).GetImageByUrl(imagesUrl[i]);
			}

			Interfaz.ins.game.teamPoint[0].text = (IsEspectador ? Lang.Tradu("Equipo") + " <color=yellow>A: </color>" : Lang.Tradu("TU EQUIPO") + ": ") + teamPoints[0];
			Interfaz.ins.game.teamPoint[1].text = (IsEspectador ? Lang.Tradu("Equipo") + " <color=red>B: </color>" : Lang.Tradu("RIVAL") + ": ") + teamPoints[1];

			// A negative currentVira means no vira to show.
			if (msg.currentVira >= 0)
			{
				Interfaz.ins.game.MostarVira (msg.currentVira);
			}
			else
			{
				Interfaz.ins.game.OcultarVira ();
			}

		}
	}

	void OnDrawCard(NetworkMessage netMsg)
	{
		DrawCardMessage msg = netMsg.ReadMessage<DrawCardMessage>();

		/*0 = Poner carta en mesa
		1 = Carta poder tocar, posicion 0 = origen
		2 = En movimiento*/
		if (msg.metodo == 0)
		{
			if(!testMode)
			{
				Interfaz.ins.GetPlayer(RealPos(msg.playerPos)).cartasEnMesa[msg.origen].SetActive(true);
				// cardId 0–39 picks a face sprite from CartaDatabase.carta. Exactly 40 picks the
				// reverso sprite, and any higher value the oculta sprite.
				Interfaz.ins.GetPlayer(RealPos(msg.playerPos)).cartasEnMesa[msg.origen].GetComponent<Image>().sprite = (msg.cardId < 40 ? CartaDatabase.carta[msg.cardId].sprite : (msg.cardId == 40 ? CartaDatabase.reverso.sprite : CartaDatabase.oculta.sprite));
				Interfaz.ins.GetPlayer(RealPos(msg.playerPos)).LanzarCarta(msg.origen);
			}
		}
		else if (msg.metodo == 1)
		{
			if(!testMode)
			{
				Interfaz.ins.game.cartasParaLanzar[msg.origen].SetActive(true);
				Interfaz.ins.game.cartasParaLanzar[msg.origen].GetComponent<Image>().sprite = CartaDatabase.carta[msg.cardId].sprite;
			}
		}
		else if(msg.metodo == 2)
		{
			if(!testMode)
			{
				// The receiving seat animates from where the origin seat's table card in slot 1
				// sits; both seat numbers go through RealPos.
				Interfaz.ins.GetPlayer(RealPos(msg.playerPos)).RecibirCarta(Interfaz.ins.GetPlayer(RealPos(msg.origen)).cartasEnMesa[1].transform.position);
			}
		}
		else if (msg.metodo == 3)
		{
			// Methods 3, 4 and 5 run even in test mode. Method 3 shows the partner's card with its
			// animation, 4 shows the vira or hides it when cardId is negative, and 5 swaps the
			// sprite of a seat's table card in slot 1.
			Interfaz.ins.game.cartaAliada.sprite = CartaDatabase.carta[msg.cardId].sprite;
			Interfaz.ins.game.anim.SetTrigger("CartaAliada");
		}
		else if (msg.metodo == 4)
		{
			if(msg.cardId > -1)
			{
				Interfaz.ins.game.MostarVira(msg.cardId);
			}
			else
			{
				Interfaz.ins.game.OcultarVira();
			}
		}
		else if (msg.metodo == 5)
		{
			Interfaz.ins.GetPlayer(RealPos(msg.playerPos)).cartasEnMesa[1].GetComponent<Image>().sprite = CartaDatabase.carta[msg.cardId].sprite;
		}
	}

	void OnMensajeTable(NetworkMessage netMsg)
	{
		MensajeTableMessage msg = netMsg.ReadMessage<MensajeTableMessage>();
		FavConsole.Log("Mesa mensaje: " + msg.info, Color.white);
		if(!testMode)
		{
			// info and aux are translated one by one and then joined.
			Interfaz.ins.MensajeCentralMesa(Lang.Tradu(msg.info)+Lang.Tradu(msg.aux));
		}
	}

	void OnClearTable(NetworkMessage netMsg)
	{
		Interfaz.ins.LimpiarMesa();
	}

	void OnShowCards(NetworkMessage netMsg)
	{
		ShowCardsMessage msg = netMsg.ReadMessage<ShowCardsMessage>();

		/*0 - Ocultar 	|| 1 - Mostrar 	|| 2 - Espera*/
		if(!testMode)
		{
			if (msg.aux == 0)
			{
				Interfaz.ins.GetPlayer(RealPos(msg.playerPos)).OcultarCartas();
			}
			else if (msg.aux == 1)
			{
				// The numeric value is shown as text next to the revealed cards.
				Interfaz.ins.GetPlayer(RealPos(msg.playerPos)).MostrarCartas(msg.cartas, msg.value.ToString());
			}
			else if (msg.aux == 2)
			{
				Interfaz.ins.GetPlayer(RealPos(msg.playerPos)).AnimarEsperaDeEnvido();
			}
		}
	}

	/// <summary>
	/// Rotates server seats so the local player is slot 0 and the others follow in server order.
	/// With playersMax 4 and localPos 2, seat 2 maps to 0, seat 3 to 1, seat 0 to 4-2+0 = 2, and
	/// seat 1 to 3. Spectators get the server seat unchanged.
	/// </summary>
	int RealPos(int pos)
	{
		if(IsEspectador)
			return pos;

		if(pos < localPos)
		{
			return (playersMax - localPos + pos);
		}
		else if (pos == localPos)
		{
			return 0;
		}
		else
		{
			return (pos - localPos);
		}
	}

	//metodos 	-	uvTocarAlAzar; uvMano
	public void EnviarCarta(int posCarta, string metodo)
	{
		// Only the card slot and method name are sent. The LanzamientoDeCarta fast response later
		// hides the slot whose index comes back in aux.
		ClientDrawCardMessage msg = new ClientDrawCardMessage();
		msg.cardPos = posCarta;
		msg.metodo = metodo;
		client.Send(MessageType.ClientDrawCard, msg);
	}

	#endregion

	/*====================== FAST EVENTS ============================*/
	#region Fast EVENTS

	void OnFastResponse(NetworkMessage netMsg)
	{
		FastResponseMessage response = netMsg.ReadMessage<FastResponseMessage>();
		// mType is cast to the enum; a value with no matching case does nothing.
		FastResponseMessage.Type type = (FastResponseMessage.Type)response.mType;
		switch (type)
		{
			case FastResponseMessage.Type.LanzamientoDeCarta:
				FavConsole.Log("Has lanzado la carta " + response.aux, Color.white);
				Interfaz.ins.game.cartasParaLanzar[response.aux].SetActive(false);
				Interfaz.ins.OcultarLanzamientos();
				break;

			case FastResponseMessage.Type.IndicarAlias:
				Interfaz.ins.aliasStay.panel.SetActive(true);
				break;

			case FastResponseMessage.Type.AliasCorrecto:
				Interfaz.ins.tAlias.text = response.info;
				Interfaz.ins.aliasStay.panel.SetActive(false);
				break;

			case FastResponseMessage.Type.AliasIncorrecto:
				Interfaz.ins.aliasStay.inputName.interactable = true;
				Interfaz.ins.aliasStay.tError.text = "Error, alias no permitido.";
				break;

			case FastResponseMessage.Type.NecesitaActualizacion:
				PopInfo.Mostrar(Lang.Tradu("¡Buenas noticias!"),Lang.Tradu("Ya está disponible una nueva actualización en la Play Store."),ToPlayStore);
				break;

			case FastResponseMessage.Type.CuentaYaConectada:
				PopInfo.Mostrar(Lang.Tradu("¡Vaya!"),Lang.Tradu("Parece que esta cuenta ya se encuentra conectada."),null);
				break;

			case FastResponseMessage.Type.ResponsePeticionDeMesas:
				Interfaz.ins.MostrarMesasActivas(response.info);
				break;

			case FastResponseMessage.Type.CompraEnTienda:
				// The purchase is applied locally by adding aux to the balance. The bet selection
				// is then re-checked against the new balance.
				mPlayer.chapas += response.aux;
				Interfaz.ins.tChapas.text = mPlayer.chapas.ToString();
				Interfaz.ins.MostrarNuevasChapas(response.aux);
				Interfaz.ins.ControlarSeleccionApuesta();
				break;

			case FastResponseMessage.Type.Mantenimiento:
				// aux is the number of minutes shown to the player; the popup's callback tries to
				// reconnect.
				PopInfo.Mostrar(Lang.Tradu("Mantenimiento"), Lang.Tradu("El servidor se encuentra en mantenimiento, intentalo de nuevo en ") + response.aux + Lang.Tradu(" minutos."), ConectToServer);
				break;

			case FastResponseMessage.Type.Kikeado:
				// The popup's callback closes the application.
				PopInfo.Mostrar(Lang.Tradu("¡Advertencia!"), Lang.Tradu("Has sido Kikeado por el servidor, intenta de nuevo más tarde. Motivo: Logueos erroneos."), Application.Quit);
				break;

			case FastResponseMessage.Type.IAPDisponible:
				// An aux of 0 means purchases are unavailable, so the purchase box is closed; any
				// other value confirms verification.
				if (response.aux == 0)
				{
					PopInfo.Mostrar(Lang.Tradu("Intenta más tarde"), Lang.Tradu("No es posible realizar compras en este momento"), null);
					VirtualMono.IAPManager.Instance.DesactivarCuadro();
				}
				else
				{
					VirtualMono.IAPManager.Instance.Verificado();
				}
				break;

			case FastResponseMessage.Type.PopMantenimiento:
			    PopInfo.MostrarSolo(Lang.Tradu("¡Aviso!"), Lang.Tradu("El servidor ha entrado en mantenimiento."), null);
				break;

			case FastResponseMessage.Type.GremioNoEncontrado:
				Interfaz.ins.gremioHook.MostrarGremioNoEncontrado();
				break;

			case FastResponseMessage.Type.UnidoEnGremio:
				LocalPlayer.gremioInfo.gremioID = response.info;
				// Joining sets rank 3, while creating a guild sets rank 0. The server answer tells
				// both cases apart only by the type.
				LocalPlayer.gremioInfo.rango = 3;
				Interfaz.ins.gremioHook.LogicaActividadEnGremio();
				break;

	 		case FastResponseMessage.Type.HaSalidoDeGremio:
				LocalPlayer.gremioInfo.gremioID = "none";
				Interfaz.ins.gremioHook.LogicaActividadEnGremio();
				Interfaz.ins.gremioHook.BorrarMensajesDelPanel();
				// Stored guild messages are dropped along with the guild id, so OnLogin has
				// nothing to replay for the old guild.
				DiskData.Instance.mensajes.Clear();
				break;

			case FastResponseMessage.Type.CreadoUnGremio:
				LocalPlayer.gremioInfo.gremioID = response.info;
				LocalPlayer.gremioInfo.rango = 0;
				Interfaz.ins.gremioHook.LogicaActividadEnGremio();
				// The cost of creating a guild is taken off the local balance here; OnRefreshData
				// later overwrites the balance with the server value.
				LocalPlayer.chapas -= 1000;
				Interfaz.ins.ActualizarDatos(LocalPlayer);
				break;

			case FastResponseMessage.Type.RespuestaMejoresGremios:
				Interfaz.ins.gremioHook.MostrarMejoresGremios(response.info);
				break;

			case FastResponseMessage.Type.SeUnioEnMesaAmistosa:
				Interfaz.ins.gremioHook.UnidoEnMesaAmistosa(response.aux);
				break;
		}
	}

	void ToPlayStore()
	{
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.Evmeza.TrucoNatElite");
	}

	#endregion

	/*====================== CANTOS EVENTS ============================*/
	#region Cantos EVENTS

	//conFlor = false, flor = true
	public void ChequearCantosDisponibles(bool conFlor)
	{
		// The request and the reply use the same message type, and OnCantosDisponibles handles the
		// reply.
		CantosDisponiblesMessage msg = new CantosDisponiblesMessage();
		msg.sendConFlor = conFlor;
		client.Send(MessageType.CantosDisponibles, msg);
	}

	void OnCantosDisponibles(UnityEngine.Networking.NetworkMessage netMsg)
	{
		CantosDisponiblesMessage msg = netMsg.ReadMessage<CantosDisponiblesMessage>();
		FavConsole.Log("Cantos disponibles: ", Color.white);
		// cifrado needs at least seven ":" fields. For example,
		// "true_RETRUCO:false:true:false:true:true:false_ENVIDO" enables the truco button labelled
		// RETRUCO, enables button 2 and shows the envido-first button, and enables quiero and no
		// quiero. Because the last call is ENVIDO with flag false, respuestasBtns[2] is hidden.
		string[] cantosInfo = msg.cifrado.Split(char.Parse(":"));/*0Truco_TRUCO	1	2	3	4EnvQuerid	5*/
		string[] truco = cantosInfo[0].Split(char.Parse("_"));
		string[] lastCanto = cantosInfo[6].Split(char.Parse("_"));
		if (!testMode)
		{
			Interfaz.ins.game.cantosBtns[0].interactable = bool.Parse(truco[0]);
			Interfaz.ins.game.cantosBtns[0].transform.GetChild(0).GetComponent<Text>().text = Lang.Tradu(truco[1]);
			Interfaz.ins.game.cantosBtns[1].interactable = bool.Parse(cantosInfo[1]);
			Interfaz.ins.game.cantosBtns[2].interactable = bool.Parse(cantosInfo[2]);
			Interfaz.ins.game.cantosBtns[3].interactable = bool.Parse(cantosInfo[3]);
			Interfaz.ins.game.respuestasBtns[0].interactable = bool.Parse(cantosInfo[4]); //Quiero
			Interfaz.ins.game.respuestasBtns[1].interactable = bool.Parse(cantosInfo[5]); //No quiero
			Interfaz.ins.game.respuestasBtns[4].gameObject.SetActive(bool.Parse(cantosInfo[2])); //Envido Primero
			// Only for an ENVIDO last call does the flag drive button 2. Any other call relabels
			// button 3 as "QUIERO Y" plus the call name and lets the flag show or hide it.
			if(lastCanto[1] == "ENVIDO")
			{
				Interfaz.ins.game.respuestasBtns[2].gameObject.SetActive(bool.Parse(lastCanto[0])); //Boton Quiero Real Envido
			}
			else
			{
				Interfaz.ins.game.respuestasBtns[3].transform.GetChild(0).GetComponent<Text>().text = Lang.Tradu("QUIERO Y") + " " + Lang.Tradu(lastCanto[1]);
				Interfaz.ins.game.respuestasBtns[3].gameObject.SetActive(bool.Parse(lastCanto[0])); //Boton Quiero Real Falta Envido
			}
		}
	}

	void OnTableCanto(NetworkMessage netMsg)
	{
		TableCantoMessage msg = netMsg.ReadMessage<TableCantoMessage>();
		FavConsole.Log("Se efectuo el canto " + msg.cifrado, Color.white);
		if(!testMode)
		{
			// Calls shown for every seat are cleared first, so only the newest call stays visible.
			Interfaz.ins.OcultarCantosJugadores();
			Interfaz.ins.GetPlayer(RealPos(msg.playerPos)).NuevoCanto(msg.cifrado, msg.fast);
		}
	}

	/*CantosVar
	 *1 Truco
	 *2 Envido
	 *3 RealEnvido
	 *4 FaltaEnvido
	 *5 FlorCond
	 *6 Flor
	 *7 ContraFlorCond
	 *8 ContraFlor
	*/
	public void EnviarCanto(int canto, int value, bool conFlor)
	{
		ClientCantoMessage msg = new ClientCantoMessage();
		msg.canto = canto;
		msg.value = value;
		msg.conFlor = conFlor;/*father false, son true*/
		// The result comes back as a TableCanto message, whose playerPos RealPos maps to the seat
		// that shows the call.
		client.Send(MessageType.ClientCanto, msg);
	}

	void OnInCanto(NetworkMessage netMsg)
	{
		if (!testMode)
		{
			// After the answer panel opens, the available calls are requested without flor so the
			// answer buttons reflect the current state.
			Interfaz.ins.AbrirRespuestas();
		}
		ChequearCantosDisponibles(false);
	}

	void OnLanzamientoDisponible(NetworkMessage netMsg)
	{
		SimpleCifradoMessage msg = netMsg.ReadMessage<SimpleCifradoMessage>();
		if (!testMode)
		{
			// Each ":" field is a boolean for the launch button with the same index, so the field
			// count must not exceed the number of buttons.
			string[] codigos = msg.cifrado.Split(char.Parse(":"));
			for (int i = 0; i < codigos.Length; i++)
			{
				Interfaz.ins.game.lanzamientosBtns[i].gameObject.SetActive(bool.Parse(codigos[i]));
			}
	}
	}

	void OnPuntosEquipo(NetworkMessage netMsg)
	{
		SimpleCifradoMessage msg = netMsg.ReadMessage<SimpleCifradoMessage>();
		// The format is "team:points". For example, "1:15" writes "RIVAL: 15" to teamPoint[1] for
		// a player and "Equipo B: 15" for a spectator.
		string[] puntosInfo = msg.cifrado.Split(char.Parse(":"));

		if(IsEspectador)
		{
			Interfaz.ins.game.teamPoint[int.Parse(puntosInfo[0])].text = (puntosInfo[0] == "0") ? Lang.Tradu("Equipo") + "<color=yellow> A:</color> " + puntosInfo[1] : Lang.Tradu("Equipo") + "<color=red> B:</color> " + puntosInfo[1];
		}
		else
		{
			Interfaz.ins.game.teamPoint[int.Parse(puntosInfo[0])].text = (puntosInfo[0] == "0") ? Lang.Tradu("TU EQUIPO") + ": " + puntosInfo[1] : Lang.Tradu("RIVAL") + ": " + puntosInfo[1];
		}
	}

	void OnConteo(NetworkMessage netMsg)
	{
		ConteoMessage msg = netMsg.ReadMessage<ConteoMessage>();
		if (!testMode)
		{
			Interfaz.ins.NuevoConteo(RealPos(msg.playerPos), msg.conteoValue, msg.isBank);
		}
	}

	#endregion

	/*====================== FIN DE LA PARTIDA ============================*/
	#region Fin de la partida

	void OnFinishGame(NetworkMessage netMsg)
	{
		FinishGameMessage msg = netMsg.ReadMessage<FinishGameMessage>();

		// A type 1 finish for a spectator only shows the spectator result. A spectator getting any
		// other type skips analytics but still reaches OnFinishApuesta.
		if(msg.type == 1 && IsEspectador)
		{
			Interfaz.ins.game.FinPartidaEspectador(msg.chapas, msg.victoria);
			return;
		}

		if(!IsEspectador)
		{
			TrucoAnalytic.EnviarDatosPartidaSession ();
		}

		if(!testMode)
		{
			Interfaz.ins.OnFinishApuesta(msg.victoria, msg.chapas, msg.copas);
		}
	}

	void OnRefreshData(NetworkMessage netMsg)
	{
		RefreshDataMessage msg = netMsg.ReadMessage<RefreshDataMessage>();
		// Chips and trophies are overwritten with server values; experience is added only when
		// positive.
		mPlayer.chapas = msg.chapas;
		if(msg.exp > 0)
		{
			mPlayer.AddExp(msg.exp);
		}
		mPlayer.copasEquipo = msg.trofeosEquipo;
		mPlayer.copasSolitario = msg.trofeosSolitario;
		Interfaz.ins.ActualizarDatos(mPlayer);
	}

	public void TryGetChapasGratis()
	{
		GetChapasGratis();
	}

	public void GetChapasGratis()
	{
		// The button is disabled and the text set before the check. The request is sent only when
		// the cooldown has passed and fewer than 10 chips remain; for example, with 5 chips after
		// the cooldown it is sent, and with 10 it is not.
		Interfaz.ins.chapasGratis.tInfo.text = Lang.Tradu("Obteniendo chapas...");
		Interfaz.ins.chapasGratis.recargaBtn.interactable = false;
		if(DateTime.Now > mPlayer.lastFreeChapas && mPlayer.chapas < 10)
		{
			EmptyMessage msg = new EmptyMessage();
			client.Send(MessageType.ChapasGratis, msg);
		}
	}

	void OnChapasGratis(NetworkMessage netMsg)
	{
		// The balance is set to 100, not added to. The local cooldown and the on-screen countdown
		// are both 24 hours.
		mPlayer.lastFreeChapas = DateTime.Now.AddHours(24);
		mPlayer.chapas = 100;
		Interfaz.ins.tChapas.text = "100";
		Interfaz.ins.MostrarNuevasChapas(100);
		Interfaz.ins.StartCoroutine(Interfaz.ins.CorouChapasGratis(60*60*24));
		// Re-checks which bets are selectable now that the balance is 100.
		Interfaz.ins.ControlarSeleccionApuesta();
		TrucoAnalytic.ChapasGratis ();
	}

	#endregion

	/*====================== RANKING EVENTS ============================*/
	#region Ranking EVENTS

	public void BuscarRanking(int tipoDeTrofeo, bool isGlobal)
	{
		RankingPeticionMessage msg = new RankingPeticionMessage();
		msg.tipoDeTrofeo = tipoDeTrofeo;
		msg.isGlobal = isGlobal;
		client.Send(MessageType.RankingPeticion, msg);
	}

	void OnResponseRanking(NetworkMessage netMsg)
	{
		RankingResponseMessage msg = netMsg.ReadMessage<RankingResponseMessage>();
		Interfaz.ins.rankingHook.MostrarRanking(msg.info, msg.mesTemporada, msg.tipoDeTrofeo, msg.finTemporadaGloria);
	}

	#endregion

	/*====================== FAST EVENTS ============================*/
	#region Fast EVENTS

	/*Public EVENTS */

	public void PerdirPerfil(string playerId)
	{
		FastDirectMessage msg = new FastDirectMessage();

		msg.mType = 0;
		msg.info = playerId;

		client.Send(MessageType.FastDirectMessage, msg);
		Interfaz.ins.PlayButtonSound();
	}

	void OnPerfilEnviado(NetworkMessage netMsg)
	{
		PerfilMessage msg = netMsg.ReadMessage<PerfilMessage>();
		Interfaz.ins.MostrarPerfilJugador(msg.nombre, msg.trofeosSolitario, msg.trofeosEquipo, msg.victorias, msg.derrotas, msg.level, msg.trofeosGloria);
	}

	public void CambiarAlias()
	{
		// Both controls stay disabled until the answer arrives. AliasIncorrecto makes the input
		// usable again, and AliasCorrecto hides the panel.
		if(!Interfaz.ins.RequisitosAlias()) return;

		Interfaz.ins.aliasStay.btnEnviar.interactable = false;
		Interfaz.ins.aliasStay.inputName.interactable = false;

		FastDirectMessage msg = new FastDirectMessage();

		msg.mType = 1;
		msg.info = Interfaz.ins.aliasStay.inputName.text;

		client.Send(MessageType.FastDirectMessage, msg);
		Interfaz.ins.PlayButtonSound();
	}

	public void SalirDeMesa()
	{
		FastDirectMessage msg = new FastDirectMessage();

		msg.mType = 2;
		client.Send(MessageType.FastDirectMessage, msg);
		// Spectators return to the main menu at once; players stay on the table screen after the
		// request.
		if(IsEspectador)
		{
			Interfaz.ins.VolverAlMainMenu();
		}
	}

	public void PedirMesas()
	{
		FastDirectMessage msg = new FastDirectMessage();
		msg.mType = 3;
		client.Send(MessageType.FastDirectMessage, msg);
	}

	public void UnirseComoEspectador(int mesaId)
	{
		Interfaz.ins.PlayButtonSound();
		FastDirectMessage msg = new FastDirectMessage();
		msg.mType = 4;
		msg.aux = mesaId;
		client.Send(MessageType.FastDirectMessage, msg);
		Interfaz.ins.OcultarSubPaneles();
	}

	public void ComprobarActividadCompra()
	{
		FastDirectMessage msg = new FastDirectMessage();
		msg.mType = 9;
		client.Send(MessageType.FastDirectMessage, msg);
	}

	/// <summary>
	/// When offline, or when Send returns false, the receipt's characters are appended to
	/// cacheSalsa and the flag is set so OnLogin resends it. The receipt travels in
	/// MensajeTableMessage, with the bundle identifier in aux.
	/// </summary>
	public void VerificarCompra(string receipt)
	{
		if (!IsConnected)
		{
			foreach (char c in receipt)
			{
				cacheSalsa.cache.AppendChar(c);
			}
			cacheSalsa.disponible = true;
			return;
		}
		MensajeTableMessage msg = new MensajeTableMessage();
		msg.info = receipt;
		msg.aux = Application.bundleIdentifier;
		if (!client.Send(MessageType.VerificarCompra, msg))
		{
			foreach (char c in receipt)
			{
				cacheSalsa.cache.AppendChar(c);
			}
			cacheSalsa.disponible = true;
		}
	}

	/// <summary>
	/// Copies the SecureString into an unmanaged Unicode buffer and builds a managed string from
	/// it. The finally block zeroes and frees the buffer even if the conversion throws.
	/// </summary>
	string GetCacheString(SecureString secureCache)
	{
		IntPtr valuePtr = IntPtr.Zero;
		try
		{
			valuePtr = Marshal.SecureStringToGlobalAllocUnicode(secureCache);
			return Marshal.PtrToStringUni(valuePtr);
		}
		finally
		{
			if (valuePtr != IntPtr.Zero)
			{
				Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
			}
		}
	}

	/*Strategic EVENTS*/

	public void EnviarMensajeEstrategico(int index)
	{
		// An index past the end of the stored messages is dropped without sending anything.
		if (index >= StrategicInfo.Instance.mensajes.Length) return;
		FastDirectMessage msg = new FastDirectMessage();
		msg.mType = 5;
		msg.aux = index;
		client.Send(MessageType.FastDirectMessage, msg);
	}

	void OnFraseEstrategica(NetworkMessage netMsg)
	{
		FraseEstrategicaMesssage msg = netMsg.ReadMessage<FraseEstrategicaMesssage>();
		// The phrase index is shown on the sender's seat, mapped through RealPos.
		Interfaz.ins.GetPlayer(RealPos(msg.posPlayer)).MostrarFraseEstrategica(msg.index);
	}

	/*Torneo EVENTS*/

	public void PedirTorneos(int tipo)
	{
		FastDirectMessage msg = new FastDirectMessage();
		msg.mType = 7;/*0 - Abiertos 	1 - Mios*/
		msg.aux = tipo;
		client.Send(MessageType.FastDirectMessage, msg);
	}

	/// <summary>
	/// The searching notice is cleared again by RespuestaDetalleTorneo or TorneoNoEncontrado.
	/// </summary>
	public void BuscarTorneoPorID(int torneoID)
	{
		Interfaz.ins.PlayButtonSound();
		Interfaz.ins.torneosHook.ActivarInfoDeBusqueda(Lang.Tradu("Buscando torneo..."));
		FastDirectMessage msg = new FastDirectMessage();
		msg.mType = 8;
		msg.aux = torneoID;
		client.Send(MessageType.FastDirectMessage, msg);
	}

	public void RegistrarseEnTorneo(int torneoID)
	{
		FastDirectMessage msg = new FastDirectMessage();
		msg.mType = 6;
		msg.aux = torneoID;
		client.Send(MessageType.FastDirectMessage, msg);
	}

	void OnTorneoInfo(NetworkMessage netMsg)
	{
		TorneoInfoMessage msg = netMsg.ReadMessage<TorneoInfoMessage>();
		// number means the tournament id on sign-up but the refunded chip amount on cancellation;
		// on sign-up info holds the fee as text.
		TorneoInfoMessage.Tipo type = (TorneoInfoMessage.Tipo) msg.type;
		switch (type)
		{
			case TorneoInfoMessage.Tipo.RespuestaQueryTorneos:
				Interfaz.ins.torneosHook.MostrarTorneos(msg.info, msg.number);
				break;

			case TorneoInfoMessage.Tipo.RespuestaDetalleTorneo:
				Interfaz.ins.torneosHook.MostrarDetalleDeTorneo(msg.info);
				Interfaz.ins.torneosHook.DesactivarInfoDeBusqueda();
				break;

			case TorneoInfoMessage.Tipo.TorneoNoEncontrado:
				PopInfo.MostrarSolo("Upss", Lang.Tradu("No se ha encontrado el torneo."), null);
				Interfaz.ins.torneosHook.DesactivarInfoDeBusqueda();
				break;

			case TorneoInfoMessage.Tipo.InscritoCorrectamente:
				PopInfo.MostrarSolo(Lang.Tradu("Registrado"), Lang.Tradu("Recuerda: Asegurate de estar presente al inicio del torneo o seras descalificado."), null);
				Hooks.TorneosHook.torneoInscrito = msg.number;
				// int.Parse throws if info is not a whole number, and then the balance and display
				// are left as they were.
				LocalPlayer.chapas -= int.Parse(msg.info);
				Interfaz.ins.ActualizarDatos(LocalPlayer);
				break;

			case TorneoInfoMessage.Tipo.NoEsPosibleRegistrarse:
				PopInfo.MostrarSolo(Lang.Tradu("No es posible registrarte"), Lang.Tradu("Comprueba que cumplas con los requisitos."), null);
				break;

			case TorneoInfoMessage.Tipo.TorneoCancelado:
				PopInfo.MostrarSolo(Lang.Tradu("Torneo cancelado"), Lang.Tradu("El torneo se cancelo por falta de jugadores. Descuida, hemos reembolsado tus chapas."), null);
				// 0 means no tournament is registered, the same field OnLogin fills from
				// torneoInscrito.
				Hooks.TorneosHook.torneoInscrito = 0;
				LocalPlayer.chapas += msg.number;
				Interfaz.ins.ActualizarDatos(LocalPlayer);
				break;

			case TorneoInfoMessage.Tipo.InformacionImportante:
				PopInfo.MostrarSolo(Lang.Tradu("¡Aviso!"), msg.info, null);
				break;

			case TorneoInfoMessage.Tipo.FinPartida:
				Interfaz.ins.partidasHook.MostrarFinPartidaTorneo(msg.info);
				break;
		}
	}
	#endregion

	/*Chat EVENTS*/
	#region
	public void UnirseEnChat()
	{
		// Joins the chat; incoming messages then arrive through OnChatRecibido.
		FastDirectMessage msg = new FastDirectMessage();
		msg.mType = 10;
		client.Send(MessageType.FastDirectMessage, msg);
	}

	public void EnviarChatMensaje(string info)
	{
		FastDirectMessage msg = new FastDirectMessage();
		msg.mType = 11;
		msg.info = info;
		client.Send(MessageType.FastDirectMessage, msg);
	}

	void OnChatRecibido(NetworkMessage netMsg)
	{
		ChatResponseMessage msg = netMsg.ReadMessage<ChatResponseMessage>();
		Interfaz.ins.chatHook.MostrarMensajeRecibido(msg.publicID, msg.playerName, msg.playerLevel, msg.mensaje);
	}

	#endregion Chat EVENTS

	/// <summary>
	/// Lets other components send any message type over this connection on its default channel.
	/// </summary>
	public void GeneralSend(short msgShort, MessageBase message)
	{
		client.Send(msgShort, message);
	}

	/// <summary>
	/// Asks for guild messages newer than the id last stored in DiskData; OnLogin calls it after
	/// any stored messages are shown.
	/// </summary>
	void PedirActualizarMsjGremio()
	{
		FastDirectMessage msg = new FastDirectMessage();
		msg.mType = 13;/*Mas reciente*/
		msg.longAux = DiskData.Instance.ultimoMensajeGremio;
		client.Send(MessageType.FastDirectMessage, msg);
	}

	/// <summary>
	/// Disponible is true while time is in the future. Start puts time an hour in the past, and
	/// SendLogin puts it 3600 s ahead when caching.
	/// </summary>
	public class CacheTkn
	{
		public SecureString cache = new SecureString();
		public DateTime time;

		public bool Disponible
		{
			get
			{
				return time > DateTime.Now;
			}
		}
	}

	/// <summary>
	/// disponible is set by VerificarCompra and cleared by OnLogin, apart from whatever cache
	/// holds.
	/// </summary>
	public class CachaSalsa
	{
		public SecureString cache = new SecureString();
		public bool disponible;
	}
}
