/*
 * Shows the player's trophy counts, fetches leaderboards and draws them as rows, and counts down
 * to the end of the ranked season. BuscarRanking either redraws a cached reply or asks the client
 * for a new one, and MostrarRanking takes a reply, caches it and records the season end. Both
 * caches use keys made of the trophy type, ':' and the global flag. Trophy types 0 and 1 go to the
 * normal window and any other type goes to the glory window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Hooks
{
    public class RankingHook : MonoBehaviour
    {
        public GameObject sockRankingNormalPrefab;
        public GameObject sockRankingGloriaPrefab;

        public Text tCopas1vs1;
        public Text tCopas2vs2;
        public Text tTrofeosGloria;

        public GameObject cargaGeneral;

        public NormalWindow normalWindow;
        public GloriaWindow gloriaWindow;

        /// <summary>
        /// Trophy type chosen by CambiarTipoDeTrofeo; 0 and 1 use the normal window, any other
        /// value the glory window.
        /// </summary>
        private int currentTrofeoSelected = 0;

        /// <summary>
        /// Scope of the last search; MostrarRanking files replies under this value, so a reply is
        /// cached for whichever scope was searched last.
        /// </summary>
        private bool isRankingGlobal = false;

        /// <summary>
        /// Both maps share keys such as "1:True" for trophy type 1, global; peticionRanking holds
        /// the local time after which the string cached in rankingVisto counts as stale.
        /// </summary>
        public Dictionary<string, DateTime> peticionRanking = new Dictionary<string, DateTime>();
        public Dictionary<string, string> rankingVisto = new Dictionary<string, string>();

        public Text temporadaText;
        /// <summary>
        /// Seconds left in the ranked season; LateUpdate lowers it every frame and, in this class,
        /// only MostrarRanking sets it again.
        /// </summary>
        public double temporadaRanked = 0;

        private void LateUpdate()
        {
            // The value keeps falling below zero between replies, and anything at or below zero
            // shows as all zeros.
            temporadaRanked -= Time.deltaTime;
            int days = 0;
            int hours = 0;
            int mins = 0;
            int secs = 0;

            // 90061 s gives days 1, hours 3661/3600 = 1 and minutes 61/60 = 1, shown as
            // "01d:01h:01m"; 3725 s gives "01h:02m:05s"; under an hour the hours part is always
            // printed as 00h.
            if (temporadaRanked > 24 * 60 * 60)
            {
                days = (int)Math.Floor(temporadaRanked / 24 / 60 / 60);
                hours = (int)((temporadaRanked % (24 * 60 * 60)) / 60 / 60);
                mins = (int)((temporadaRanked % (60 * 60)) / 60);
                temporadaText.text = days.ToString("00") + "d:" + hours.ToString("00") + "h:" + mins.ToString("00") + "m";
            }
            else if (temporadaRanked > 60 * 60)
            {
                hours = (int)Math.Floor(temporadaRanked / 60 / 60);
                mins = (int)((temporadaRanked % (60 * 60)) / 60);
                secs = (int)(temporadaRanked % 60);
                temporadaText.text = hours.ToString("00") + "h:" + mins.ToString("00") + "m:" + secs.ToString("00") + "s";
            }
            else if (temporadaRanked > 0)
            {
                hours = (int)Math.Floor(temporadaRanked / 60 / 60);
                mins = (int)((temporadaRanked % (60 * 60)) / 60);
                secs = (int)(temporadaRanked % 60);
                temporadaText.text = "00h:" + mins.ToString("00") + "m:" + secs.ToString("00") + "s";
            }
            else
            {
                temporadaText.text = "00h:00m:00s";
            }
        }


        /// <summary>
        /// Copies the player's current counts into the three header labels; nothing is fetched.
        /// </summary>
        public void ActualizarDatos(Player player)
        {
            tCopas1vs1.text = player.copasSolitario.ToString();
            tCopas2vs2.text = player.copasEquipo.ToString();
            tTrofeosGloria.text = player.trofeosDeGloria.ToString();
        }

        /// <summary>
        /// Only records the choice; the request goes out on the next BuscarRanking call.
        /// </summary>
        public void CambiarTipoDeTrofeo(int tipo)
        {
            Interfaz.ins.PlayButtonSound();
            currentTrofeoSelected = tipo;
        }


        /// <summary>
        /// Clears both windows and shows the loading text before choosing between cache and
        /// network. Destroy removes children only at the end of the frame, so on a cache hit the
        /// new rows sit beside the old ones until then.
        /// </summary>
        public void BuscarRanking(bool isGlobal)
        {
            Interfaz.ins.PlayButtonSound();
            isRankingGlobal = isGlobal;
            normalWindow.tSinJugadores.text = Lang.Tradu("Cargando...");
            gloriaWindow.tSinJugadores.text = Lang.Tradu("Cargando...");

            foreach (Transform child in normalWindow.content)
            {
                Destroy(child.gameObject);
            }
            foreach (Transform child in gloriaWindow.content)
            {
                Destroy(child.gameObject);
            }

            Interfaz.ins.AgregarSubPanel(currentTrofeoSelected == 0 || currentTrofeoSelected == 1 ? normalWindow.panel : gloriaWindow.panel);

            //Comprobamos si no ha enviado peticiones

            if (peticionRanking.ContainsKey(currentTrofeoSelected + ":" + isGlobal) &&
                DateTime.Now < peticionRanking[currentTrofeoSelected + ":" + isGlobal])
            {
                // Cache hit: the stored string is re-rendered; the expiry stays as the reply set it.
                if (currentTrofeoSelected == 0 || currentTrofeoSelected == 1)
                {
                    // isRankingGlobal was set from isGlobal above, so this reads the same key that
                    // was just checked.
                    MostrarRankingNormal(rankingVisto[currentTrofeoSelected + ":" + isRankingGlobal]);
                }
                else
                {
                    MostrarRankingGloria(rankingVisto[currentTrofeoSelected + ":" + isRankingGlobal]);
                }
                return;
            }
            TrucoAnalytic.HookInteraccion.revisionesDeRanking++;
            TrucoAnalytic.BusquedaEnRanking(isGlobal, currentTrofeoSelected);
            // On a miss, the analytics counters go up and the client is asked for the ranking;
            // rows are drawn only when MostrarRanking receives a reply.
            Interfaz.ins.mClient.BuscarRanking(currentTrofeoSelected, isGlobal);
        }

        /// <summary>
        /// _temporadaTime is a Windows file time in UTC; subtracting DateTime.UtcNow gives the
        /// seconds used by the countdown. The reply is cached for a minute under its own trophy type.
        /// </summary>
        public void MostrarRanking(string info, int mesTemporada, int tipoDeTrofeo, long _temporadaTime)
        {
            // The key pairs the reply's trophy type with isRankingGlobal, the scope of the last
            // search; the expiry uses local time, the same clock BuscarRanking compares against.
            peticionRanking[tipoDeTrofeo + ":" + isRankingGlobal] = DateTime.Now.AddMinutes(1);
            rankingVisto[tipoDeTrofeo + ":" + isRankingGlobal] = info;
            DateTime temporadaTime = DateTime.FromFileTimeUtc(_temporadaTime);
            // A season end already in the past gives a negative value, which LateUpdate shows as
            // zeros.
            temporadaRanked = (temporadaTime - DateTime.UtcNow).TotalSeconds;
            if (tipoDeTrofeo == 0 || tipoDeTrofeo == 1)
            {
                // mesTemporada must be a valid index into Interfaz.meses; the year is the device's
                // current local year, not one taken from the reply.
                normalWindow.tTemporada.text = Lang.Tradu("Temporada") + " " + Lang.Tradu(Interfaz.meses[mesTemporada]) + " " + DateTime.Now.Year;
                MostrarRankingNormal(info);
            }
            else
            {
                MostrarRankingGloria(info);
            }
        }

        /// <summary>
        /// Drops the last character as a trailing separator, splits records on ':' and fields on
        /// '_' in the order publicID, alias, experience, trophies: "abc_Ana_120_35:" gives one
        /// JsonRanking(abc, Ana, 120, 35). Rows keep the received order and are numbered from 1.
        /// </summary>
        private void MostrarRankingNormal(string info)
        {
            List<JsonRanking> players = new List<JsonRanking>();
            if (info.Length > 0)
            {
                info = info.Remove(info.Length - 1);
                string[] jsons = info.Split(char.Parse(":"));
                for (int i = 0; i < jsons.Length; i++)
                {
                    string[] subinfo = jsons[i].Split(char.Parse("_"));
                    // int.Parse throws on a non-numeric field, and a record with fewer than four
                    // fields throws on the index, so the loop stops before any row is drawn.
                    players.Add(new JsonRanking(subinfo[0], subinfo[1], int.Parse(subinfo[2]), int.Parse(subinfo[3])));
                }
            }
            if (players.Count == 0)
            {
                // An empty string yields no players, so this message replaces the loading text.
                normalWindow.tSinJugadores.text = Lang.Tradu("¡No hay jugadores en este Ranking!");
            }
            else
            {
                normalWindow.tSinJugadores.text = string.Empty;
                for (int i = 0; i < players.Count; i++)
                {
                    // Both ranking prefabs must carry a HooksSock.SockGloria component; SetParent
                    // with false keeps the prefab's local layout under the scroll content.
                    HooksSock.SockGloria s = Instantiate(sockRankingNormalPrefab).GetComponent<HooksSock.SockGloria>();
                    s.transform.SetParent(normalWindow.content, false);
                    s.SetInfo(i + 1, players[i]);
                }
            }
        }


        private void MostrarRankingGloria(string info)
        {
            List<JsonRanking> players = new List<JsonRanking>();
            if (info.Length > 0)
            {
                info = info.Remove(info.Length - 1);
                string[] jsons = info.Split(char.Parse(":"));
                for (int i = 0; i < jsons.Length; i++)
                {
                    string[] subinfo = jsons[i].Split(char.Parse("_"));
                    players.Add(new JsonRanking(subinfo[0], subinfo[1], int.Parse(subinfo[2]), int.Parse(subinfo[3])));
                }
            }
            if (players.Count == 0)
            {
                gloriaWindow.tSinJugadores.text = Lang.Tradu ("¡No hay jugadores en este Ranking!");
            }
            else
            {
                gloriaWindow.tSinJugadores.text = string.Empty;
                for (int i = 0; i < players.Count; i++)
                {
                    // Same parsing as the normal ranking, but rows use the glory
                    // prefab and there is no season title.
                    HooksSock.SockGloria s = Instantiate(sockRankingGloriaPrefab).GetComponent<HooksSock.SockGloria>();
                    s.transform.SetParent(gloriaWindow.content, false);
                    s.SetInfo(i + 1, players[i]);
                }
            }
        }


        /// <summary>
        /// Inspector-set references for the normal window: the panel to open, content as the row
        /// parent, tSinJugadores for loading or empty text and tTemporada for the season title.
        /// </summary>
        [Serializable]
        public class NormalWindow
        {
            public GameObject panel;
            public Transform content;
            public Text tSinJugadores;
            public Text tTemporada;
        }

        [Serializable]
        public class GloriaWindow
        {
            public GameObject panel;
            public Transform content;
            public Text tSinJugadores;
        }


        /// <summary>
        /// Groups the season month, the trophy type and the ranking string, which are three of the
        /// values MostrarRanking takes.
        /// </summary>
        [Serializable]
        public class JsonDetalleRanking
        {
            public int mesTemporada = 0;
            public int tipoDeTrofeo = 0;
            public string jsonRanking;

            public JsonDetalleRanking(int _mes, int _tipoTrofeo, string _json)
            {
                mesTemporada = _mes;
                tipoDeTrofeo = _tipoTrofeo;
                jsonRanking = _json;
            }
        }

        /// <summary>
        /// One parsed ranking entry; the constructor arguments follow the '_' field order of the
        /// ranking string.
        /// </summary>
        [Serializable]
        public class JsonRanking
        {
            public string publicID;
            public string aliasPlayer;
            public int experiencia = 0;
            public int trofeos = 0;

            public JsonRanking(string _publicID, string _alias, int _exp, int _trofeos)
            {
                publicID = _publicID;
                aliasPlayer = _alias;
                experiencia = _exp;
                trofeos = _trofeos;
            }
        }

    }
}
