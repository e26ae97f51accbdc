/*
 * Drives the clan screen. It switches between the no-clan and in-clan panels, shows clan chat and
 * friendly-table rows in one scrolling list, and handles search, details, join, leave, edit,
 * create, kick and top-clan requests. Outgoing actions are mostly FastDirectMessage objects sent
 * through the shared client, each with a numeric type and optional info or aux values. Replies
 * come back through the static On... handlers, which reach the instance held by
 * Interfaz.ins.gremioHook. Incoming chat is also kept as a short history in DiskData. The local
 * player's clan id and rank are read from the client on every access instead of being stored here.
 */
using System;
using HooksSock;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace Hooks
{
    public class GremioHook : MonoBehaviour
    {
        [Header("Mis Botones")]
        public Button miGremioBtn;
        public Button mejoresGremiosBtn;
        public Button buscarGremioBtn;
        [Header("Paneles")]
        public GameObject noEnGremioPanel;
        public GameObject enGremioPanel;
        /// <summary>
        /// Own messages use mensajeMySelfPrefab and everyone else's use mensajeOtherPrefab;
        /// friendly-table rows use mensajeMesaPrefab and share mensajesContent with the chat.
        /// </summary>
        public GameObject mensajeOtherPrefab, mensajeMySelfPrefab, mensajeMesaPrefab;
        public Transform mensajesContent;
        /// <summary>
        /// Clan id from the last details shown; UnirseEnGremio sends it, so joining only makes
        /// sense after MostrarDetallesDeGremio has filled it.
        /// </summary>
        private string currentGremioSelected;
        [Header("Sub Paneles")]
        public DetallesGremioHook detallesGremio;
        public EditorGremio editorGremio;
        public EditorCrearGremio editorCrearGremio;
        public MejoresGremio mejoresGremios;
        public PanelCreacionMesaAmistosa panelMesaAmistosa;
        [Serializable]
        public class GremioMensaje
        {
            public string playerID;
            public string playerName;
            public short rango;
            public string mensaje;
            public long fecha;
            public GremioMensaje(string _playerID, string _name, short _rango, string _mensaje, long _fecha)
            {
                playerID = _playerID;
                playerName = _name;
                rango = _rango;
                mensaje = _mensaje;
                fecha = _fecha;
            }
        }

        [Serializable]
        public class DetallesGremioHook
        {
            public GameObject panel;
            public GameObject panelCarga;
            public Text tCargaInfo;
            public Text tCargaInfoDetalle;
            public Text tNombre;
            public Text tDescripcion;
            public Text tCurrentPlayers;
            public Text tTrofeos;
            public Text tGremioID;
            public GameObject editarBtn;
            public GameObject salirBtn;
            public GameObject unirseBtn;
            public Text tStatusGremio;
            public Text tUnirse;
            public GameObject playerSockPrefab;
            public Transform contentPlayers;
            public GameObject subPanelPlayer;
            public Button subBotonVerPerfil;
            public Button subBotonExpulsarJugador;
        }

        [Serializable]
        public class EditorGremio
        {
            public InputField descripcion;
            /// <summary>
            /// Indexed by visibility value: MostrarDetallesDeGremio turns on element [visibilidad],
            /// and EditarGremio maps the first checked toggle back to 0, 1 or otherwise 2.
            /// </summary>
            public Toggle[] visibilidad;
        }

        [Serializable]
        public class EditorCrearGremio
        {
            public GameObject panel;
            public InputField nombreInput;
            public InputField descripcionInput;
            public Toggle[] visibilidad;
            public Text tErrorNombre;
            public Button crearBtn;
        }

        [Serializable]
        public class MejoresGremio
        {
            public GameObject panel;
            public Transform content;
            public GameObject sockGremioPrefab;
            public Text tCargandoInfo;
        }

        [Serializable]
        public class PanelCreacionMesaAmistosa
        {
            public GameObject panel;
            /// <summary>
            /// Only element 0 is read: when it is on the table is for 2 players, otherwise for 4.
            /// </summary>
            public Toggle[] tamañoMesa;
            public InputField descripcion;
        }


        /// <summary>
        /// Read through the Interfaz singleton's client on each access; the value "none" is treated
        /// throughout as not being in a clan.
        /// </summary>
        public static string GremioID { get => Interfaz.ins.mClient.LocalPlayer.gremioInfo.gremioID; }
        /// <summary>
        /// Rank 0 is the leader, which unlocks the edit button and EditarGremio.
        /// </summary>
        public static int GremioRango { get => Interfaz.ins.mClient.LocalPlayer.gremioInfo.rango; }
        /// <summary>
        /// Id of the friendly table the local player joined, 0 when none; set by
        /// UnidoEnMesaAmistosa and reset when that table's row is removed.
        /// </summary>
        public static int MiMesaAmistosa { get; private set; }
        public enum SubGremiosMesas { Unirse, Salir }
        /// <summary>
        /// Friendly-table rows keyed by mesaID, so later updates for the same table edit or remove
        /// the existing row instead of adding another.
        /// </summary>
        private Dictionary<int, SockMesaGremio> cacheMesaDeGremio = new Dictionary<int, SockMesaGremio>();
        /// <summary>
        /// Set once the cached history has been rendered by MostrarMensajesEnCache; nothing in this
        /// class clears it.
        /// </summary>
        public static bool MostradoCache { get; private set; }

        #region Paneles
        /// <summary>
        /// Acts only on a change of state, checked through noEnGremioPanel.activeInHierarchy, so
        /// repeated calls don't keep wiping the chat; leaving a clan clears the messages, while
        /// joining one just swaps the panels.
        /// </summary>
        public void LogicaActividadEnGremio()
        {
            if(GremioID == "none")
            {   
                if(!noEnGremioPanel.activeInHierarchy)
                {
                    noEnGremioPanel.SetActive(true);
                    enGremioPanel.SetActive(false);
                    BorrarMensajesDelPanel();                
                }
            }
            else
            {
                if(noEnGremioPanel.activeInHierarchy)
                {
                    noEnGremioPanel.SetActive(false);
                    enGremioPanel.SetActive(true);
                }
            }   
        }
        #endregion

        #region Mensajes
        public void MostrarMensajeDeGremio(string playerName, short rango, string publicID, string mensaje, DateTime fecha)
        {
            // Chooses the bubble style by comparing the sender's public id with the local
            // player's; SetParent with false keeps the prefab's local layout under the content
            // transform.
            var mensajeSock = Instantiate(publicID == Interfaz.ins.mClient.LocalPlayer.publicId ? mensajeMySelfPrefab : mensajeOtherPrefab).GetComponent<SockGremioMensaje>();
            mensajeSock.transform.SetParent(mensajesContent, false);
            // Rank 0 shows as leader, 1 as co-leader, and any other value as member.
            string auxRango = rango == 0 ? Lang.Tradu("Lider") :
                            rango == 1 ? Lang.Tradu("Colider") :
                            Lang.Tradu("Miembro");
            // Age of the message in seconds, measured against the local clock; a message sent 90
            // seconds ago gives 90.
            float timeAgoToSeconds = (float)(DateTime.Now - fecha).TotalSeconds;
            mensajeSock.RecibirMensaje(publicID,playerName,mensaje,auxRango, timeAgoToSeconds);
        }
        public void ActivarDesactivarBotones(bool decision)
        {
            miGremioBtn.gameObject.SetActive(decision);
            mejoresGremiosBtn.gameObject.SetActive(decision);
            buscarGremioBtn.gameObject.SetActive(decision);
        }
        public void EnviarMensaje(InputField input)
        {
            // Nothing is sent while outside a clan or with an empty box; after sending, the box is
            // cleared and the analytics counter goes up.
            if(GremioID == "none")
                return;
        
            if(input.text == string.Empty)
                return;
            
            
            FastDirectMessage messageMsg = new FastDirectMessage();

            messageMsg.mType = 12; //Mensaje de un chat de gremio
            messageMsg.info = input.text;
            
            Interfaz.ins.mClient.GeneralSend(MessageType.FastDirectMessage, messageMsg);
            input.text = string.Empty;
            TrucoAnalytic.HookInteraccion.mensajesGremioEnviados++;
        }


        #region Cache
        /// <summary>
        /// Cuando recibimos un mensaje del gremio, lo guardamos en cache
        /// </summary>
        /// <param name="netMsg"></param>
        public static void OnMensajeRecibido(NetworkMessage netMsg)
        {
            // Static network handler: it renders the message on the shared instance first, then
            // records it in the DiskData history.
            var messageWithGremioMsg = netMsg.ReadMessage<ChatGremioMessage>();

            // fecha is a Windows file time; FromFileTime converts it to local time for display.
            DateTime msgDate = DateTime.FromFileTime(messageWithGremioMsg.fecha);


            Interfaz.ins.gremioHook.MostrarMensajeDeGremio(messageWithGremioMsg.playerName,
                                                            messageWithGremioMsg.rango,
                                                            messageWithGremioMsg.playerID,
                                                            messageWithGremioMsg.mensaje,
                                                            msgDate);

            // The oldest entry is trimmed before the new one is added, so once the list reaches 26
            // entries it stays there: 26, remove to 25, add back to 26.
            if (DiskData.Instance.mensajes.Count > 25)
            {
                DiskData.Instance.mensajes.RemoveAt(0);
            }

            
            DiskData.Instance.ultimoMensajeGremio = messageWithGremioMsg.fecha; //Actualizamos la ultima vez que escribieron
            DiskData.Instance.mensajes.Add(new GremioMensaje(messageWithGremioMsg.playerID, messageWithGremioMsg.playerName, messageWithGremioMsg.rango, messageWithGremioMsg.mensaje, messageWithGremioMsg.fecha)); //Guardamos el mensaje nuevo en cache
            // Records which clan the stored history belongs to.
            DiskData.Instance.lastMsgGremioID = GremioID; //es el ultimo mensaje
        }

        /// <summary>
        /// Replaces the chat list with the given messages in array order; going through
        /// BorrarMensajesDelPanel also drops the friendly-table rows.
        /// </summary>
        public void MostrarMensajesEnCache(GremioMensaje[] mensajes)
        {
            //Borramos la lista anterior
            BorrarMensajesDelPanel();

            //Mostramos todos los mensajes que han de estar en la cache que ha enviado el server
            foreach (var mensaje in mensajes)
            {
                MostrarMensajeDeGremio(mensaje.playerName, mensaje.rango, mensaje.playerID, mensaje.mensaje, DateTime.FromFileTime(mensaje.fecha));
            }

            MostradoCache = true;
        }      
        #endregion

        public void BorrarMensajesDelPanel()
        {
            // Destroy is deferred to the end of the frame, so the children can be iterated while
            // they are removed. The friendly table rows go with them, so their cache is emptied.
            foreach(Transform msg in mensajesContent)
            {
                Destroy(msg.gameObject);
            }
            cacheMesaDeGremio.Clear();
        }
        #endregion

        #region Logica Buscador
        public void BuscarGremio(InputField input)
        {
            // Empty input sends nothing; otherwise the box is cleared after the request goes out.
            if(input.text == string.Empty)
                return;

            BuscarGremioByID(input.text);

            input.text =  string.Empty;
        }

        /// <summary>
        /// Sends the search request and at once opens the details panel with its loading overlay
        /// shown and the player sub-panel hidden. The reply fills the panel through
        /// OnDetallesGremioRecibido, or MostrarGremioNoEncontrado replaces the loading texts and
        /// leaves the overlay up.
        /// </summary>
        public void BuscarGremioByID(string _gremioID)
        {
            FastDirectMessage messageMsg = new FastDirectMessage();

            messageMsg.mType = 14;//Fast direct message para pedir buscar
            messageMsg.info = _gremioID;

            Interfaz.ins.mClient.GeneralSend(MessageType.FastDirectMessage, messageMsg);

            Interfaz.ins.AgregarSubPanel(detallesGremio.panel);
            detallesGremio.panelCarga.SetActive(true);
            detallesGremio.tCargaInfo.text = Lang.Tradu("Buscando gremio...");
            detallesGremio.tCargaInfoDetalle.text = Lang.Tradu("Espera un momento");
            detallesGremio.subPanelPlayer.SetActive(false);
        }

        /// <summary>
        /// Static handler that unpacks the details message and forwards every field to the shared
        /// instance.
        /// </summary>
        public static void OnDetallesGremioRecibido(NetworkMessage netMsg)
        {
            var detallesGremioMsg = netMsg.ReadMessage<GremioDetallesMessage>();
            Interfaz.ins.gremioHook.MostrarDetallesDeGremio(detallesGremioMsg.gremioID,
                                                        detallesGremioMsg.nombre,
                                                        detallesGremioMsg.descripcion,
                                                        detallesGremioMsg.trofeos,
                                                        detallesGremioMsg.currentPlayers,
                                                        detallesGremioMsg.visibilidad,
                                                        detallesGremioMsg.players);
        }

        public void MostrarGremioNoEncontrado()
        {
            detallesGremio.tCargaInfo.text = Lang.Tradu("Vaya, no hemos podido encontrar el gremio");
            detallesGremio.tCargaInfoDetalle.text = Lang.Tradu("Asegurate de haber escrito el codigo correctamente");
        }

        /// <summary>
        /// Capacity is taken as 30 here, and the buttons follow from it. Edit shows only for the
        /// leader viewing their own clan, and leave only for one's own clan. Join shows only when
        /// the clan has room, has visibility 0, is not the player's own and the player has no clan.
        /// Example: a clan with 29 players and visibility 0 shows join to a clanless player but
        /// hides it from a member of another clan.
        /// </summary>
        public void MostrarDetallesDeGremio(string gremioID, string gName, string descripcion, int trofeos, short currentPlayers, short visibilidad, string players)
        {
            detallesGremio.tGremioID.text = $"{Lang.Tradu("Codigo")}: {gremioID}";
            detallesGremio.tNombre.text = gName;
            detallesGremio.tDescripcion.text = descripcion;
            detallesGremio.tTrofeos.text = trofeos.ToString();
            detallesGremio.tCurrentPlayers.text = currentPlayers + " / 30";
            detallesGremio.editarBtn.SetActive(GremioRango == 0 && gremioID == GremioID);
            detallesGremio.salirBtn.SetActive(gremioID == GremioID);
            detallesGremio.unirseBtn.SetActive(currentPlayers < 30 && gremioID != GremioID && visibilidad == 0 && GremioID == "none");


            // Status text applies only when viewing another clan that can't be joined from here:
            // 30 players shows full, otherwise visibility 2 shows closed; viewing one's own clan
            // or a joinable one clears it.
            if (gremioID != GremioID && !detallesGremio.unirseBtn.activeInHierarchy)
            {
                if(currentPlayers == 30)
                {
                    detallesGremio.tStatusGremio.text = Lang.Tradu("¡LLeno!");
                }
                else
                {
                    if(visibilidad == 2) //2 = Privado          
                        detallesGremio.tStatusGremio.text = Lang.Tradu("¡Cerrado!");
                }
            }
            else
            {
                detallesGremio.tStatusGremio.text = string.Empty;
            }

            // With room left, the join label reads join for visibility 0 and offers to send an
            // invitation for any other value.
            if (currentPlayers < 30 && gremioID != GremioID)
            {
                detallesGremio.tUnirse.text = visibilidad == 0 ? Lang.Tradu("Unirse") : "Mandar invitacion";
            }

            // Old player rows are destroyed before the new ones are built.
            foreach (Transform player in detallesGremio.contentPlayers)
            {
                Destroy(player.gameObject);
            }



            // players arrives as entries each ended by ':'. The last character is removed before
            // splitting, so no empty entry is produced: "a_b_c_d_e_:f_g_h_i_j_:" yields two
            // entries, each split on '_' into the five fields read below.
            players = players.Remove(players.Length -1);
            string[] allJugadores = players.Split(':');
            // 1-based position passed to each row, in list order.
            int i = 1;



            // pointId_aliasJugador_posicion_chapas10000_rango_

            foreach (string jugador in allJugadores)
            {
                string[] dataPlayer = jugador.Split('_');

                var playerPrefab = Instantiate(detallesGremio.playerSockPrefab).GetComponent<SockPlayerGremio>();
                
                playerPrefab.transform.SetParent(detallesGremio.contentPlayers, false);
                playerPrefab.SetData(i,
                                    dataPlayer[0],
                                    dataPlayer[1],
                                    dataPlayer[2],
                                    dataPlayer[3],
                                    dataPlayer[4],
                                    gremioID);
                i++;                  
            }

            // Remembered so UnirseEnGremio knows which clan to join.
            currentGremioSelected = gremioID;


            // Prefills the edit form from the clan shown; visibilidad must be a valid index into
            // the toggle array.
            editorGremio.descripcion.text = descripcion;
            foreach (var radio in editorGremio.visibilidad)
            {
                radio.isOn = false;
            }
            editorGremio.visibilidad[visibilidad].isOn = true;

            detallesGremio.panelCarga.SetActive(false);
        }

        /// <summary>
        /// Joins the clan whose details were shown last, then closes the sub-panels.
        /// </summary>
        public void UnirseEnGremio()
        {
            FastDirectMessage unirseMsg = new FastDirectMessage();
            
            unirseMsg.mType = 15;//Fast direct message para pedir unirse a un gremio
            unirseMsg.info = currentGremioSelected;
            
            Interfaz.ins.mClient.GeneralSend(MessageType.FastDirectMessage, unirseMsg);

            Interfaz.ins.OcultarSubPaneles();
            TrucoAnalytic.HookInteraccion.unionEnGremio++;
        }

        public void SalirDeGremio()
        {
            // Only the message type is sent, with no clan id.
            FastDirectMessage unirseMsg = new FastDirectMessage();
            
            unirseMsg.mType = 16;//Fast direct message para salirse de un gremio
            
            Interfaz.ins.mClient.GeneralSend(MessageType.FastDirectMessage, unirseMsg);

            Interfaz.ins.OcultarSubPaneles();
        }

        public void EditarGremio()
        {
            if(GremioRango == 0) //solo el lider puede editar su propio gremio
            {
                FastDirectMessage editar = new FastDirectMessage();
                editar.mType = 17;//Fast direct message para editar el gremio el lider
                editar.info = editorGremio.descripcion.text;

                // The first checked toggle wins; if neither of the first two is on, the value is
                // 2.
                editar.aux =  editorGremio.visibilidad[0].isOn ? 0 :
                                editorGremio.visibilidad[1].isOn ? 1 :
                                2;

                Interfaz.ins.mClient.GeneralSend(MessageType.FastDirectMessage, editar);

                Interfaz.ins.OcultarSubPaneles();
            }
        }
        #endregion

        public void VerMiGremio()
        {
            BuscarGremioByID(GremioID);
        }


        #region Crear Gremio
        public void AbrirEditorCrearGremio()
        {
            // The create button is usable only when the local player has at least 1000 chapas,
            // checked at the moment the editor opens.
            editorCrearGremio.crearBtn.interactable = Interfaz.ins.mClient.LocalPlayer.chapas >= 1000;
            editorCrearGremio.tErrorNombre.text = string.Empty;
            Interfaz.ins.AgregarSubPanel(editorCrearGremio.panel);
        }

        public void CrearGremio()
        {
            // Name checks run in order and stop at the first failure: fewer than 5 characters,
            // then anything outside ASCII letters A–Z and a–z. So "Gremio" passes while "Mi
            // Gremio" or "Españoles" fail.
            if(editorCrearGremio.nombreInput.text.Length < 5)
            {
                editorCrearGremio.tErrorNombre.text = Lang.Tradu("Error, el nombre debe contener al menos 5 caracteres.");
                return;                
            }

            if(!Regex.IsMatch(editorCrearGremio.nombreInput.text, "^[a-zA-Z]+$"))
            {
                editorCrearGremio.tErrorNombre.text = Lang.Tradu("Error, el nombre no debe contener espacios.");
                return;                
            }

            CrearGremioMessage crearGremio = new CrearGremioMessage();
            crearGremio.gremioName = editorCrearGremio.nombreInput.text;
            crearGremio.gremioDescription = editorCrearGremio.descripcionInput.text;
            crearGremio.visibilidad = editorCrearGremio.visibilidad[0].isOn ? 0 :
                                        editorCrearGremio.visibilidad[1].isOn ? 1 :
                                        2;
            
            // Clan creation is sent as its own message, not as a fast direct message.
            Interfaz.ins.mClient.GeneralSend(MessageType.CrearGremio, crearGremio);
            Interfaz.ins.OcultarSubPaneles();
        }
        #endregion

        #region Mejores Gremios
        /// <summary>
        /// Old rows are cleared before the request, so nothing stale shows while loading;
        /// MostrarMejoresGremios fills the list from the reply string.
        /// </summary>
        public void SolicitarMejoresGremios()
        {
            foreach(Transform t in mejoresGremios.content)
            {
                Destroy(t.gameObject);
            }

            Interfaz.ins.AgregarSubPanel(mejoresGremios.panel);
            mejoresGremios.tCargandoInfo.text = Lang.Tradu("Cargando gremios...");

            FastDirectMessage mejoresGremiosMsg = new FastDirectMessage();
            mejoresGremiosMsg.mType = 18;//fast direct message para pedir mejores gremios
            
            Interfaz.ins.mClient.GeneralSend(MessageType.FastDirectMessage, mejoresGremiosMsg);            
        }

        /// <summary>
        /// Uses the same trailing-':' format as the player list; each entry needs at least four '_'
        /// fields and is shown with its 1-based rank.
        /// </summary>
        public void MostrarMejoresGremios(string cadenaGremios)
        {
            mejoresGremios.tCargandoInfo.text = string.Empty;
            cadenaGremios = cadenaGremios.Remove(cadenaGremios.Length -1);
            string[] allGremios = cadenaGremios.Split(':');
            int i = 1;

            foreach (string jugador in allGremios)
            {
                string[] dataGremio = jugador.Split('_');
                var gremio = Instantiate(mejoresGremios.sockGremioPrefab).GetComponent<SockGremio>();
                gremio.transform.SetParent(mejoresGremios.content, false);
                gremio.SetData(i, dataGremio[0], dataGremio[1], dataGremio[2], dataGremio[3]);
                i++; 
            }
        }
        #endregion
    
        #region Expulsar
        /// <summary>
        /// Sends only the kicked player's id; no row is removed locally.
        /// </summary>
        public void ExpulsarJugador(string playerID)
        {
            FastDirectMessage expulsarMsg = new FastDirectMessage();

            expulsarMsg.mType = 19; //fastDm expulsar jugador
            expulsarMsg.info = playerID;
            Interfaz.ins.mClient.GeneralSend(MessageType.FastDirectMessage, expulsarMsg);
            Interfaz.ins.PlayButtonSound();
        }
        #endregion
    
        #region logica amistosa
        /// <summary>
        /// Static handler that forwards every table update to MostrarMesaAmistosa on the shared
        /// instance.
        /// </summary>
        public static void OnMensajeMesaGremio(NetworkMessage netMsg)
        {
            var mesaActualizada = netMsg.ReadMessage<ChatMesaAmistosa>();
            Interfaz.ins.gremioHook.MostrarMesaAmistosa(mesaActualizada.mesaID,
                                                        mesaActualizada.nombreAnfitrion,
                                                        mesaActualizada.totalPlayer,
                                                        mesaActualizada.playerMax,
                                                        mesaActualizada.mensaje,
                                                        mesaActualizada.mostrar);
        }

        /// <summary>
        /// Keeps one row per table id. For a known table, mostrar false removes its row and clears
        /// MiMesaAmistosa if it was ours, while mostrar true only refreshes the player count. An
        /// unknown table gets a row only if mostrar is true and a host name is present. Example:
        /// updates for table 7 with true, then false, add one row and then remove it.
        /// </summary>
        public void MostrarMesaAmistosa(int mesaID, string anfitrion, short currentPlayers, short total, string descripcion, bool mostrar)
        {
            if(cacheMesaDeGremio.ContainsKey(mesaID))
            {
                if(!mostrar)
                {
                    Destroy(cacheMesaDeGremio[mesaID].gameObject);
                    cacheMesaDeGremio.Remove(mesaID);
                    if(mesaID == MiMesaAmistosa)
                        MiMesaAmistosa = 0;

                    return;
                }

                // Host and description of an existing row are not rewritten; only the count text
                // changes, for example "3 / 4".
                cacheMesaDeGremio[mesaID].tPlayersMesa.text = $"{currentPlayers} / {total}";
            }
            else
            {
                if(!mostrar || anfitrion == String.Empty)
                    return;
                
                var amistosaMensaje = Instantiate(mensajeMesaPrefab).GetComponent<SockMesaGremio>();
                // Placed in the chat list, so BorrarMensajesDelPanel removes it along with the
                // messages.
                amistosaMensaje.transform.SetParent(mensajesContent, false);
                amistosaMensaje.SetData(mesaID, anfitrion, currentPlayers, total, descripcion);
                cacheMesaDeGremio[mesaID] = amistosaMensaje;
            }
        }
        public void AbriPanelCrearMesaAmistosa()
        {
            // The description is reset to the default text each time the panel opens.
            panelMesaAmistosa.descripcion.text = Lang.Tradu("¿Quieren unirse a mi mesa?");
            Interfaz.ins.AgregarSubPanel(panelMesaAmistosa.panel);
        }
        public void CrearMesaAmistosa()
        {
            FastDirectMessage nuevaMesaMsg = new FastDirectMessage();

            nuevaMesaMsg.mType = 20; //Nueva amistosaMesa
            nuevaMesaMsg.aux = panelMesaAmistosa.tamañoMesa[0].isOn ? 2 : 4; //2 : 4 players
            nuevaMesaMsg.info = panelMesaAmistosa.descripcion.text;

            Interfaz.ins.mClient.GeneralSend(MessageType.FastDirectMessage, nuevaMesaMsg);
            Interfaz.ins.RetrocederPaneles();
            Interfaz.ins.PlayButtonSound();
        }
        public void UnidoEnMesaAmistosa(int mesaID)
        {
            // Stored so that removing this table's row can reset it to 0.
            MiMesaAmistosa = mesaID;
        }
        #endregion
    }
}
