/*
 * Sends Unity Analytics custom events. Each nested class holds an event name, its parameter keys
 * and a shared dictionary that is filled before sending. Two events are timed: a start method
 * records DateTime.Now, and the matching send method puts the elapsed whole seconds into the
 * event. The match-preference event is sent only if new data was recorded since the last send. The
 * interaction event is sent only while at least one of its counters is above zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public static class TrucoAnalytic
{
    #region Events (G.I.P.)
    public static class PartidaPreferencia
    {
        public const string EVENT_NAME = "PartidaPreferencia";

        public const string PARAM_TAMAÑOMESA = "tamaño_mesa";

        public const string PARAM_APUESTA = "valor_apuesta";

        public const string PARAM_TIEMPOBUSCANDO = "tiempo_buscando";

        /// <summary>
        /// Filled by NuevosDatosPartidaPreferencia and emptied after each send. The flag beside it
        /// marks data that has not been sent yet.
        /// </summary>
        public static Dictionary<string, object> dict = new Dictionary<string, object>();
        public static bool nuevaPartidaPreferencia = false;
    }

    public static class PartidaSession
    {
        public const string EVENT_NAME = "PartidaSession";

        public const string PARAM_DURACION_PARTIDA = "duracion_partida";

        public static DateTime comienzoDePartida;
        public static Dictionary<string, object> dict = new Dictionary<string, object>();

    }

    public static class Misc
    {
        public const string EVENT_NAME = "Misc";

        public const string PARAM_CHAPAS_GRATIS = "chapas_gratis";

        public const string PARAM_UBICACION_RANKING = "busqueda_globalRanking";

        public const string PARAM_TIPO_RANKING = "busqueda_tipoRanking";

        public const string PARAM_ADS_PARTIDAS = "ads_partidas";
        public const string PARAM_VALORACION_PLAYSTORE = "valoracion_playstore";
        /// <summary>
        /// Shared by four senders. Each one clears it first, so every Misc event carries only its
        /// own parameter.
        /// </summary>
        public static Dictionary<string, object> dict = new Dictionary<string, object>();
    }

    public static class HookInteraccion
    {
        public const string EVENT_NAME = "HookInteraccion";

        public const string PARAM_REVISION_TORNEOS = "revision_torneos";

        public const string PARAM_REVISION_RANKING = "revision_ranking";

        public const string PARAM_UNION_TORNEO = "union_torneo";

        public const string PARAM_UNION_GREMIO = "union_gremio";

        public const string PARAM_MENSAJES_GREMIO = "mensajes_gremio";

        public static Dictionary<string, object> dict = new Dictionary<string, object>();

        /// <summary>
        /// These counters are changed outside this file. EnviarHookInteraccion reads them but
        /// leaves them as they are.
        /// </summary>
        public static int revisionesDeTorneo = 0;
        public static int revisionesDeRanking = 0;
        public static int unionEnTorneo = 0;
        public static int unionEnGremio = 0;
        public static int mensajesGremioEnviados = 0;

        /// <summary>
        /// True when any of the five counters is above zero. It is the condition for sending the
        /// interaction event.
        /// </summary>
        public static bool ExisteCambio { get { return revisionesDeTorneo > 0 || revisionesDeRanking > 0 || unionEnGremio > 0 || unionEnTorneo > 0 || mensajesGremioEnviados > 0; } }
    }
    #endregion

    #region G.I.P.
    private static DateTime ultimaBusquedaDePartida;
    /// <summary>
    /// The search start is recorded here, and the wait is measured from it at send time.
    /// </summary>
    public static void NuevosDatosPartidaPreferencia(int tamañoMesa, int cantApuesta)
    {
        // Calling this again before a send replaces the table size, the bet and the start time, so
        // only the latest search is reported.
        ultimaBusquedaDePartida = DateTime.Now;
        PartidaPreferencia.dict[PartidaPreferencia.PARAM_TAMAÑOMESA] = tamañoMesa;
        PartidaPreferencia.dict[PartidaPreferencia.PARAM_APUESTA] = cantApuesta;
        PartidaPreferencia.nuevaPartidaPreferencia = true;
    }
    public static void EnviarDatosPartidaPreferencia()
    {
        if (!PartidaPreferencia.nuevaPartidaPreferencia)
        {
            return;
        }

        // The cast truncates the seconds, so a search started 95.8 s earlier is reported as 95.
        int tiempoEspera = (int)(DateTime.Now - ultimaBusquedaDePartida).TotalSeconds;
        PartidaPreferencia.dict[PartidaPreferencia.PARAM_TIEMPOBUSCANDO] = tiempoEspera;

        Debug.Log("Tiempo de busqueda: " + tiempoEspera);

        Analytics.CustomEvent(PartidaPreferencia.EVENT_NAME, PartidaPreferencia.dict);

        //limpiar
        PartidaPreferencia.dict.Clear();
        // Clearing the flag makes a repeat call a no-op until new preference data is recorded.
        PartidaPreferencia.nuevaPartidaPreferencia = false;
    }

    public static void ChapasGratis()
    {
        Misc.dict.Clear();
        // The amount sent is always 100, whatever was actually granted.
        Misc.dict[Misc.PARAM_CHAPAS_GRATIS] = 100;

        Analytics.CustomEvent(Misc.EVENT_NAME, Misc.dict);
    }


    public static void NuevaPartidaSession()
    {
        PartidaSession.comienzoDePartida = DateTime.Now;
    }
    public static void EnviarDatosPartidaSession()
    {
        // Call NuevaPartidaSession first. Otherwise the start time is DateTime.MinValue, and the
        // elapsed seconds go far beyond the int range.
        int tiempoEspera = (int)(DateTime.Now - PartidaSession.comienzoDePartida).TotalSeconds;

        PartidaSession.dict[PartidaSession.PARAM_DURACION_PARTIDA] = tiempoEspera;

        Analytics.CustomEvent(PartidaSession.EVENT_NAME, PartidaSession.dict);

        Debug.Log("Datos de partida session enviados");

        //limpiar
        PartidaSession.dict.Clear();
    }

    public static void BusquedaEnRanking(bool isGlobal, int tipoDeTrofeo)
    {
        Misc.dict.Clear();
        Misc.dict[Misc.PARAM_UBICACION_RANKING] = isGlobal;
        Misc.dict[Misc.PARAM_TIPO_RANKING] = tipoDeTrofeo;

        Analytics.CustomEvent(Misc.EVENT_NAME, Misc.dict);
    }

    public static void EnviarADSPartidasCompletado()
    {
        Misc.dict.Clear();
        Misc.dict[Misc.PARAM_ADS_PARTIDAS] = true;

        Analytics.CustomEvent(Misc.EVENT_NAME, Misc.dict);
    }
    public static void EnviarADSPartidasNoCompletado()
    {
        Misc.dict.Clear();
        Misc.dict[Misc.PARAM_ADS_PARTIDAS] = false;

        Analytics.CustomEvent(Misc.EVENT_NAME, Misc.dict);
    }

    public static void EnviarHookInteraccion()
    {
        if (!HookInteraccion.ExisteCambio)
        {
            return;
        }

        // The dictionary is cleared before filling but not after sending. The next call overwrites
        // the same five keys.
        HookInteraccion.dict.Clear();
        HookInteraccion.dict[HookInteraccion.PARAM_REVISION_RANKING] = HookInteraccion.revisionesDeRanking;
        HookInteraccion.dict[HookInteraccion.PARAM_REVISION_TORNEOS] = HookInteraccion.revisionesDeTorneo;
        HookInteraccion.dict[HookInteraccion.PARAM_UNION_GREMIO] = HookInteraccion.unionEnGremio;
        HookInteraccion.dict[HookInteraccion.PARAM_UNION_TORNEO] = HookInteraccion.unionEnTorneo;
        HookInteraccion.dict[HookInteraccion.PARAM_MENSAJES_GREMIO] = HookInteraccion.mensajesGremioEnviados;

        // The counters are not reset, so a later call sends the running totals again.
        Analytics.CustomEvent(HookInteraccion.EVENT_NAME, HookInteraccion.dict);
    }

    public static void EnviarValoracion(bool decision)
    {
        Misc.dict.Clear();
        // The player's choice is sent as a boolean under the rating key.
        Misc.dict[Misc.PARAM_VALORACION_PLAYSTORE] = decision;
        Analytics.CustomEvent(Misc.EVENT_NAME, Misc.dict);
    }
    #endregion
}
