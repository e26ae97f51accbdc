/*
 * Lists tournaments, shows one tournament's details and lets the player register or look one up by
 * ID. PedirTorneos clears the list and asks the client for one tournament type at most once a
 * second, and MostrarTorneos draws the returned string as a header plus rows.
 * MostrarDetalleDeTorneo parses a JSON detail, decides whether the register button shows, and
 * fills the panel by phase: prizes and a start countdown while registering, participants and
 * results while running, and results only otherwise. Nested lists join records with ':' and end
 * with a trailing separator, and they join fields with '_'.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Hooks
{
    public class TorneosHook : MonoBehaviour
    {
        /// <summary>
        /// While nonzero, MostrarDetalleDeTorneo hides the register button for every tournament.
        /// </summary>
        public static int torneoInscrito = 0;

        public GameObject panel;
        public GameObject headerTorneosPrefab;

        public Text[] tSeleccionBusqueda;
        public Text tInformacionCentral;

        /// <summary>
        /// Earliest time the next PedirTorneos request may go out.
        /// </summary>
        private DateTime lastQueryTime;
        private static Color seleccionBusquedaActivo = new Color32(196, 255, 0, 255);
        private static Color seleccionBusquedaInactivo = new Color32(255, 176, 0, 255);

        public GameObject eslabonTorneoPrefab;
        public Transform contentEslabonTorneo;

        public DetallesTorneo detallesTorneo;

        public void PedirTorneos(int tipo)
        {
            Interfaz.ins.PlayButtonSound();

            //Comprobamos si no ha enviado peticiones
            if (lastQueryTime > DateTime.Now)
            {
                return;
            }

            // Each accepted request pushes the next allowed time one second ahead; a click 0.4 s
            // after an accepted one plays the sound but returns above without sending or clearing
            // the list.
            lastQueryTime = DateTime.Now.AddSeconds(1);

            Interfaz.ins.mClient.PedirTorneos(tipo);

            // Only a tipo that indexes tSeleccionBusqueda moves the highlight; other types are
            // still requested.
            if (tipo >= 0 && tipo < tSeleccionBusqueda.Length)
            {
                foreach (Text item in tSeleccionBusqueda)
                {
                    item.color = seleccionBusquedaInactivo;
                }
                tSeleccionBusqueda[tipo].color = seleccionBusquedaActivo;
            }

            foreach (Transform child in contentEslabonTorneo)
            {
                Destroy(child.gameObject);
            }
            tInformacionCentral.text = Lang.Tradu("Buscando torneos...espere un momento.");
        }

        public void MostrarTorneos(string json, int tipoDeTorneo)
        {
            List<EslabonTorneoHook.Info> infos = new List<EslabonTorneoHook.Info>();

            if (json.Length > 0)
            {
                // The last character is dropped as a trailing separator, then each ':'-separated
                // record is parsed by EslabonTorneoHook.Info.FromNet.
                json = json.Remove(json.Length - 1);
                string[] jsons = json.Split(char.Parse(":"));
                foreach (var item in jsons)
                {
                    infos.Add(EslabonTorneoHook.Info.FromNet(item));
                }
            }

            if (infos.Count > 0)
            {
                tInformacionCentral.text = string.Empty;

                GameObject headerCard = Instantiate(headerTorneosPrefab);
                headerCard.transform.SetParent(contentEslabonTorneo, false);

                // For types 1 and 4 the header's fourth and fifth children are relabelled, so the
                // header prefab must keep those labels at child indices 3 and 4.
                if (tipoDeTorneo == 1 || tipoDeTorneo == 4)
                {
                    headerCard.transform.GetChild(3).GetComponent<Text>().text = Lang.Tradu("Participantes");
                    headerCard.transform.GetChild(4).GetComponent<Text>().text = Lang.Tradu("Tiempo:");
                }

                for (int i = 0; i < infos.Count; i++)
                {
                    EslabonTorneoHook s = Instantiate(eslabonTorneoPrefab).GetComponent<EslabonTorneoHook>();
                    s.transform.SetParent(contentEslabonTorneo, false);
                    // Rows get 0-based indices along with the tournament type.
                    s.SetInfo(i, infos[i], tipoDeTorneo);
                }
            }
            else
            {
                tInformacionCentral.text = Lang.Tradu("No hay torneos en esta fase.");
            }
        }

        [Serializable]
        public class DetallesTorneo
        {
            public GameObject panel;
            public Text tHeader;
            public Text tFase;
            public Text tTiempo;
            public Text tInscripcion;
            public Text tRegistrados;
            public Text tMaximosPuntos;
            public GameObject headerPremioPrefab;
            public GameObject headerResultado;
            public GameObject headerEnCurso;
            public GameObject eslabonPremioPrefab;
            public GameObject eslabonResultadoPrefab;
            public GameObject eslabonParticipantePrefab;
            public Transform content;
            public Button registraseBtn;
            /// <summary>
            /// ID of the tournament last shown in the panel; Registrarse sends this one.
            /// </summary>
            public int torneoActual;
        }

        public void MostrarDetalleDeTorneo(string json)
        {
            // JsonUtility fills the public fields by name; jsonRegistro and jsonEnCurso arrive as
            // plain strings in the ':' and '_' format and are parsed below.
            JsonDetalleTorneo info = JsonUtility.FromJson<JsonDetalleTorneo>(json);
            detallesTorneo.tHeader.text = info.nombreTorneo + "(#" + info.torneoID + ")";
            // Phase 0 is registering, 1 in progress and 2 a break; any other value reads as
            // finished.
            detallesTorneo.tFase.text = info.fase == 0 ? Lang.Tradu("Registrando") : info.fase == 1 ? Lang.Tradu("En proceso") : info.fase == 2 ? Lang.Tradu("En receso") : Lang.Tradu("Terminado");
            detallesTorneo.tInscripcion.text = Lang.Tradu("Costo de inscripción: ") + info.costo + " " + Lang.Tradu("Chapas");
            detallesTorneo.tRegistrados.text = Lang.Tradu("Registrados") + ": " + info.currentPlayers + " / " + info.maxPlayers;
            detallesTorneo.tMaximosPuntos.text = Lang.Tradu("Limite de puntos para la mesa") + ": " + info.puntosMax;

            // Interactable is restored because Registrarse disables the button. The button shows
            // only when the player's chapas strictly exceed the cost, seats remain, the phase is 0
            // and torneoInscrito is 0, so with 100 chapas and a cost of 100 it stays hidden.
            detallesTorneo.registraseBtn.interactable = true;
            detallesTorneo.registraseBtn.gameObject.SetActive(
                Interfaz.ins.mClient.LocalPlayer.chapas > info.costo &&
                info.currentPlayers < info.maxPlayers &&
                info.fase == 0 && torneoInscrito == 0
                );

            detallesTorneo.torneoActual = info.torneoID;

            Interfaz.ins.AgregarSubPanel(detallesTorneo.panel);

            foreach (Transform child in detallesTorneo.content)
            {
                Destroy(child.gameObject);
            }

            // Stops a countdown left from earlier details before a new one can start; this stops
            // every coroutine running on this component.
            StopAllCoroutines();
            if (info.fase == 0)
            {
                GameObject headerPremios = Instantiate(detallesTorneo.headerPremioPrefab);
                headerPremios.transform.SetParent(detallesTorneo.content, false);

                // Prize rows come from the locally held TorneoInfo for this tournament name, not
                // from the reply; a place with no trophy entry shows 0 trophies.
                TorneoInfo tInfo = TorneoInfo.registro[info.nombreTorneo];
                for (int i = 0; i < tInfo.chapasPorPuesto.Count; i++)
                {
                    EslabonPremioHook s = Instantiate(detallesTorneo.eslabonPremioPrefab).GetComponent<EslabonPremioHook>();
                    s.transform.SetParent(detallesTorneo.content, false);
                    s.SetInfo(i, (int)tInfo.chapasPorPuesto[i].rango.x, (int)tInfo.chapasPorPuesto[i].rango.y, tInfo.chapasPorPuesto[i].chapas,
                        tInfo.trofeosPorPuesto.Count > i ? tInfo.trofeosPorPuesto[i].trofeos : 0);
                }

                // The coroutine stops once the panel is inactive or other details open.
                StartCoroutine(TiempoDeRegistro(info.tiempo));
            }
            else if (info.fase == 1)
            {
                detallesTorneo.tTiempo.text = "¡El torneo ha comenzado!";
                // A running tournament relabels the count as remaining players, overwriting the
                // registered text set above.
                detallesTorneo.tRegistrados.text = "Restantes: " + info.currentPlayers + " / " + info.maxPlayers;

                // Content was already cleared above; participants are drawn before results, so
                // they appear first.
                foreach (Transform child in detallesTorneo.content)
                {
                    Destroy(child.gameObject);
                }

                MostrarParticipantesTorneo(info.jsonEnCurso);
                MostrarRegistroTorneo(info.jsonRegistro);
            }
            else
            {
                detallesTorneo.tTiempo.text = info.fase == 2 ? "¡Tiempo de descanso!" : "¡Torneo terminado!";

                foreach (Transform child in detallesTorneo.content)
                {
                    Destroy(child.gameObject);
                }

                MostrarRegistroTorneo(info.jsonRegistro);
            }

            TrucoAnalytic.HookInteraccion.revisionesDeTorneo++;

        }

        /// <summary>
        /// Builds the results header and rows from a records string; an empty string adds nothing,
        /// not even the header.
        /// </summary>
        private void MostrarRegistroTorneo(string json)
        {
            List<JsonRegistro> registros = new List<JsonRegistro>();

            if (json.Length > 0)
            {
                json = json.Remove(json.Length - 1);
                string[] jsons = json.Split(char.Parse(":"));
                foreach (var item in jsons)
                {
                    registros.Add(JsonRegistro.FromNet(item));
                }
            }

            if (registros.Count > 0)
            {
                GameObject header = Instantiate(detallesTorneo.headerResultado);
                header.transform.SetParent(detallesTorneo.content, false);
                // Rows go from the last record to the first, with i as the row number: with three
                // records, records 3, 2 and 1 appear top to bottom as numbers 3, 2, 1. The shown
                // place comes from puesto, and the number only picks the stripe.
                for (int i = registros.Count; i > 0; i--)
                {
                    EslabonResultadoTorneo s = Instantiate(detallesTorneo.eslabonResultadoPrefab).GetComponent<EslabonResultadoTorneo>();
                    s.transform.SetParent(detallesTorneo.content, false);
                    s.SetInfo(i, registros[i - 1]);
                }
            }
        }
        /// <summary>
        /// Builds the in-progress header and one row per participant in received order, with
        /// indices from 0; the row itself prints the index plus one.
        /// </summary>
        private void MostrarParticipantesTorneo(string json)
        {
            List<JsonParticipantes> participantes = new List<JsonParticipantes>();

            if (json.Length > 0)
            {
                json = json.Remove(json.Length - 1);
                string[] jsons = json.Split(char.Parse(":"));
                foreach (var item in jsons)
                {
                    participantes.Add(JsonParticipantes.FromNet(item));
                }
            }

            if (participantes.Count > 0)
            {
                GameObject header = Instantiate(detallesTorneo.headerEnCurso);
                header.transform.SetParent(detallesTorneo.content, false);
                for (int i = 0; i < participantes.Count; i++)
                {
                    EslabonParticipanteTorneo s = Instantiate(detallesTorneo.eslabonParticipantePrefab).GetComponent<EslabonParticipanteTorneo>();
                    s.transform.SetParent(detallesTorneo.content, false);
                    s.SetInfo(i, participantes[i]);
                }
            }
        }

        /// <summary>
        /// Sets or clears the central message shown over the tournament list.
        /// </summary>
        public void ActivarInfoDeBusqueda(string info)
        {
            tInformacionCentral.text = info;
        }
        public void DesactivarInfoDeBusqueda()
        {
            tInformacionCentral.text = string.Empty;
        }

        #region Torneos y registros
        [Serializable]
        public class JsonDetalleTorneo
        {
            public string nombreTorneo;
            public int torneoID = 0;
            public int fase = 0;
            public int costo = 0;
            public int currentPlayers = 0;
            public int maxPlayers = 0;
            public int tiempo = 0;
            public int puntosMax = 0;
            public string jsonRegistro;
            public string jsonEnCurso;

            public JsonDetalleTorneo(string _nombre, int _torneoID, int _fase, int _costo, int _players, int _maxPlayers, int _tiempo, int _puntos, string _registro, string _enCurso)
            {
                nombreTorneo = _nombre;
                torneoID = _torneoID;
                fase = _fase;
                costo = _costo;
                puntosMax = _puntos;
                currentPlayers = _players;
                maxPlayers = _maxPlayers;
                tiempo = _tiempo;
                jsonRegistro = _registro;
                jsonEnCurso = _enCurso;
            }
        }


        [Serializable]
        public class JsonRegistro
        {
            public int publicId;
            public int puesto = 0;
            public string nombre;
            public int chapas = 0;
            public int trofeos = 0;

            public JsonRegistro(int _publicId, int _puesto, string _alias, int _chapas, int _trofeos)
            {
                publicId = _publicId;
                puesto = _puesto;
                nombre = _alias;
                chapas = _chapas;
                trofeos = _trofeos;
            }

            /// <summary>
            /// ToNet and FromNet are inverses while nombre holds no '_': "7_1_Ana_500_2" gives
            /// publicId 7, puesto 1, nombre Ana, chapas 500 and trofeos 2.
            /// </summary>
            public string ToNet()
            {
                return publicId + "_" + puesto + "_" + nombre + "_" + chapas + "_" + trofeos;
            }

            public static JsonRegistro FromNet(string info)
            {
                string[] infos = info.Split(char.Parse("_"));
                // A record with fewer than five fields throws on the index, and int.Parse throws
                // on a non-numeric field.
                return new JsonRegistro(int.Parse(infos[0]), int.Parse(infos[1]), infos[2], int.Parse(infos[3]), int.Parse(infos[4]));
            }
        }

        [Serializable]
        public class JsonParticipantes
        {
            public string nombre;
            public int nivel = 0;
            public int mesaID = 0;

            public JsonParticipantes(string _nombre, int _nivel, int _mesaID)
            {
                nombre = _nombre;
                nivel = _nivel;
                mesaID = _mesaID;
            }

            public string ToNet()
            {
                // The field order is nombre, nivel, mesaID: "Ana_12_1005" gives nivel 12 and
                // mesaID 1005, which EslabonParticipanteTorneo treats as watchable.
                return nombre + "_" + nivel + "_" + mesaID;
            }

            public static JsonParticipantes FromNet(string info)
            {
                string[] infos = info.Split(char.Parse("_"));
                return new JsonParticipantes(infos[0], int.Parse(infos[1]), int.Parse(infos[2]));
            }
        }

        #endregion

        /// <summary>
        /// Counts down from tiempo seconds using frame time, so 3725 shows "1h 2m", 125 shows "2m
        /// 5s" and 42.7 shows "42s". The closing message is written whether time ran out or the
        /// panel was hidden.
        /// </summary>
        private IEnumerator TiempoDeRegistro(int tiempo)
        {
            float segundos = tiempo;
            string infoInicial = Lang.Tradu("Comienza en") + ": ";
            while (segundos > 0 && detallesTorneo.panel.activeInHierarchy)
            {
                segundos -= Time.deltaTime;
                if (segundos > 3600)
                {
                    detallesTorneo.tTiempo.text = infoInicial + Math.Floor(segundos / 3600) + "h " + Math.Floor((segundos % 3600) / 60) + "m";
                }
                else if (segundos > 60)
                {
                    detallesTorneo.tTiempo.text = infoInicial + Math.Floor(segundos / 60) + "m " + (int)(segundos % 60) + "s";
                }
                else
                {
                    detallesTorneo.tTiempo.text = infoInicial + (int)segundos + "s";
                }
                yield return null;
            }
            detallesTorneo.tTiempo.text = "¡¡Ha comenzado el torneo!!";
            yield return null;
        }

        /// <summary>
        /// Disables the button at once so further clicks do nothing until MostrarDetalleDeTorneo
        /// runs again; the ID comes from the details last shown.
        /// </summary>
        public void Registrarse()
        {
            detallesTorneo.registraseBtn.interactable = false;
            Interfaz.ins.mClient.RegistrarseEnTorneo(detallesTorneo.torneoActual);
            TrucoAnalytic.HookInteraccion.unionEnTorneo++;
        }

        /// <summary>
        /// An empty field is ignored; a non-numeric entry makes int.Parse throw before the field is
        /// cleared, so the text stays.
        /// </summary>
        public void BuscarTorneoByInput(InputField input)
        {
            if (input.text == string.Empty)
            {
                return;
            }
            Interfaz.ins.mClient.BuscarTorneoPorID(int.Parse(input.text));
            input.text = string.Empty;
        }

    }
}
