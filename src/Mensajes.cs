/*
 * Message ids and the UNet MessageBase classes the client and server exchange. By default each
 * class serializes its public fields in declaration order, so reordering or retyping a field
 * changes what is sent. The ids are short constants from 100 to 134, each used once, with 131
 * absent from this list.
 */
using UnityEngine.Networking;

/// <summary>
/// Ids must stay unique, since each one selects a handler for the incoming message.
/// </summary>
public static class MessageType
{
	public const short Login = 100;
	public const short ServerStatus = 101;
	public const short SearchGame = 102;
	public const short DesSearchGame = 103;
	public const short JoinTable = 104;
	public const short TableStatus = 105;
	public const short DrawCard = 106;
	public const short ClientDrawCard = 107;
	public const short MensajeTable = 108;
	public const short ClearTable = 109;
	public const short FastResponse = 110;
	public const short CantosDisponibles = 111;
	public const short TableCanto = 112;
	public const short ClientCanto = 113;
	public const short InCanto = 114;
	public const short LanzamientoDisponible = 115;
	public const short PuntosEquipo = 116;
	public const short Conteo = 117;
	public const short ShowCards = 118;
	public const short FinishGame = 119;
	public const short RefreshData = 120;
	public const short ChapasGratis = 121;
	public const short FastDirectMessage = 122;
	public const short RankingPeticion = 123;
	public const short ResponseRanking = 124;
	public const short PerfilEnviado = 125;
	public const short FraseEstrategica = 126;
	public const short TorneoInfo = 127;
	public const short ChatRecibido = 128;
	public const short VerificarCompra = 129;
	public const short CrearGremio = 130;
	public const short MensajeGremio = 132;
	public const short DetallesGremio = 133;
	public const short MensajeMesaGremio = 134;
}

/// <summary>
/// Sent at login with an account address and the app's version number.
/// </summary>
public class LoginMessage : MessageBase
{
	public string correo;
	public int appVersion;
}

public class LoginResponseMessage : MessageBase
{
	public string publicId;
	public string personAlias;
	public int experiencia;
	public int chapas;
	public int copasSolo;
	public int copasEquipo;
	public int nextFreeChapas;
	public int trofeosGloria;
	public string gremioID;
	public int gremioRango;
	public int torneoInscrito;
}

public class ServerStatusMessage : MessageBase
{
	public int peopleOnline;
}

public class SearchGameMessage : MessageBase
{
	public int valorApuesta;
	public int jugadoresMax;
}

public class JoinTableMessage : MessageBase
{
	public int localPos;
	public int playersMax;
}

public class StatusTableMessage : MessageBase
{
	public string jugadores;
	public string profileImage;
	public string playerId;
	public string cardByPlayers;
	public string teamPoints;
	public int currentVira;
}

public class DrawCardMessage : MessageBase
{
	public int metodo;
	public int playerPos;
	public int origen;
	public int cardId;
}

public class ClientDrawCardMessage : MessageBase
{
	public int cardPos;
	public string metodo;
}

public class MensajeTableMessage : MessageBase
{
	public string info;
	public string aux;
}

public class ShowCardsMessage : MessageBase
{
	public int playerPos;
	public int aux;
	public string cartas;
	public int value;
}

public class CantosDisponiblesMessage : MessageBase
{
	public bool sendConFlor;
	public string cifrado;
}

public class TableCantoMessage : MessageBase
{
	public int playerPos;
	public string cifrado;
	public bool fast;
}

public class ClientCantoMessage : MessageBase
{
	public int canto;
	public int value;
	public bool conFlor;
}

public class SimpleCifradoMessage : MessageBase
{
	public string cifrado;
}

public class ConteoMessage : MessageBase
{
	public int playerPos;
	public int conteoValue;
	public bool isBank;
}

public class FinishGameMessage : MessageBase
{
	public int type;
	public bool victoria;
	public int chapas;
	public int copas;
}

public class RefreshDataMessage : MessageBase
{
	public int chapas;
	public int exp;
	public int trofeosEquipo;
	public int trofeosSolitario;
}

public class RankingPeticionMessage : MessageBase
{
	public int tipoDeTrofeo;
	public bool isGlobal;
}

public class RankingResponseMessage : MessageBase
{
	public string info;
	public int mesTemporada;
	public int tipoDeTrofeo;
	public long finTemporadaGloria;
}

public class PerfilMessage : MessageBase
{
	public string nombre;
	public int trofeosSolitario;
	public int trofeosEquipo;
	public int victorias;
	public int derrotas;
	public int level;
	public int trofeosGloria;
}

/// <summary>
/// mType is a raw byte, and its meaning is left to the handler.
/// </summary>
public class FastDirectMessage : MessageBase
{
	public byte mType;
	public string info;
	public int aux;
	public long longAux;
}

public class FastResponseMessage : MessageBase
{
	/// <summary>
	/// Sent as a byte in mType. Values count from 0 in declaration order, so inserting or
	/// reordering members changes the meaning of codes already in use.
	/// </summary>
	public enum Type : byte
	{
		LanzamientoDeCarta, IndicarAlias, AliasCorrecto, AliasIncorrecto, NecesitaActualizacion, CuentaYaConectada,
		ResponsePeticionDeMesas, CompraEnTienda, Mantenimiento, Kikeado, IAPDisponible, PopMantenimiento,
		GremioNoEncontrado, UnidoEnGremio, HaSalidoDeGremio, CreadoUnGremio, RespuestaMejoresGremios, SeUnioEnMesaAmistosa
	}

	/// <summary>
	/// Holds a Type value cast to byte.
	/// </summary>
	public byte mType;
	public string info;
	public int aux;
}

public class FraseEstrategicaMesssage : MessageBase
{
	public int posPlayer;
	public int index;
}

public class TorneoInfoMessage : MessageBase
{
	/// <summary>
	/// Sent as a byte in type. Values count from 0 in order, so new members belong at the end to
	/// keep existing codes.
	/// </summary>
	public enum Tipo : byte
	{
		RespuestaQueryTorneos, RespuestaDetalleTorneo, TorneoNoEncontrado, InscritoCorrectamente,
		NoEsPosibleRegistrarse, TorneoCancelado, InformacionImportante, FinPartida
	}

	/// <summary>
	/// Holds a Tipo value cast to byte.
	/// </summary>
	public byte type;
	public string info;
	public int number;
}

public class ChatResponseMessage : MessageBase
{
	public string publicID;
	public string playerName;
	public int playerLevel;
	public string mensaje;
}

public class ChatGremioMessage : MessageBase
{
	public string playerID;
	public string playerName;
	public short rango;
	public string mensaje;
	public long fecha;
}

public class GremioDetallesMessage : MessageBase
{
	public string gremioID;
	public string nombre;
	public string descripcion;
	public int trofeos;
	public short currentPlayers;
	public short visibilidad;
	public string players;
}

public class ChatMesaAmistosa : MessageBase
{
	public int mesaID;
	public string nombreAnfitrion;
	public short totalPlayer;
	public short playerMax;
	public string mensaje;
	public bool mostrar;
}

public class CrearGremioMessage : MessageBase
{
	public string gremioName;
	public string gremioDescription;
	public int visibilidad;
}
