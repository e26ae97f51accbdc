// Stand-in for Unity's UNET (UnityEngine.Networking): client and server over TCP frames [short msgType][int length][payload], handlers run on the player loop.
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking;

public class MsgType
{
    public const short Connect = 32;
    public const short Disconnect = 33;
}

public enum QosType
{
    Unreliable,
    UnreliableSequenced,
    Reliable,
    ReliableSequenced
}

public class ConnectionConfig
{
    public uint DisconnectTimeout = 2000;
    public uint ConnectTimeout = 2000;
    public byte NetworkDropThreshold = 5;
    readonly List<QosType> channels = new List<QosType>();

    /// <summary>
    /// Channels are only recorded here, and every message goes over one TCP stream, so unreliable
    /// QoS types are still delivered reliably and in order, unlike UNET.
    /// </summary>
    public byte AddChannel(QosType value)
    {
        channels.Add(value);
        return (byte)(channels.Count - 1);
    }
}

public class HostTopology
{
    /// <summary>
    /// maxDefaultConnections is ignored in this stub, and the server accepts any number of
    /// connections.
    /// </summary>
    public HostTopology(ConnectionConfig defaultConfig, int maxDefaultConnections) => DefaultConfig = defaultConfig;

    public ConnectionConfig DefaultConfig { get; }
}

public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

public class NetworkWriter
{
    readonly MemoryStream stream = new MemoryStream();
    readonly BinaryWriter w;

    public NetworkWriter() => w = new BinaryWriter(stream, Encoding.UTF8);

    public byte[] ToArray() => stream.ToArray();

    /// <summary>
    /// Only strings, enums over the listed integer types and the listed primitives are written, and
    /// any other field type throws NotSupportedException, where UNET's writer also handles types
    /// such as Vector3.
    /// </summary>
    internal void WriteValue(Type t, object v)
    {
        switch (Type.GetTypeCode(t))
        {
            case TypeCode.String: w.Write((string)v ?? ""); break;
            case TypeCode.Int32: w.Write(Convert.ToInt32(v)); break;
            case TypeCode.Int16: w.Write(Convert.ToInt16(v)); break;
            case TypeCode.Byte: w.Write(Convert.ToByte(v)); break;
            case TypeCode.Boolean: w.Write((bool)v); break;
            case TypeCode.Int64: w.Write(Convert.ToInt64(v)); break;
            case TypeCode.Single: w.Write((float)v); break;
            case TypeCode.UInt32: w.Write(Convert.ToUInt32(v)); break;
            case TypeCode.Double: w.Write((double)v); break;
            default: throw new NotSupportedException("MessageBase field type " + t);
        }
    }
}

public class NetworkReader
{
    readonly BinaryReader r;

    public NetworkReader(byte[] buffer) => r = new BinaryReader(new MemoryStream(buffer), Encoding.UTF8);

    internal object ReadValue(Type t)
    {
        object v = Type.GetTypeCode(t) switch
        {
            TypeCode.String => r.ReadString(),
            TypeCode.Int32 => r.ReadInt32(),
            TypeCode.Int16 => r.ReadInt16(),
            TypeCode.Byte => r.ReadByte(),
            TypeCode.Boolean => r.ReadBoolean(),
            TypeCode.Int64 => r.ReadInt64(),
            TypeCode.Single => r.ReadSingle(),
            TypeCode.UInt32 => r.ReadUInt32(),
            TypeCode.Double => r.ReadDouble(),
            _ => throw new NotSupportedException("MessageBase field type " + t)
        };
        return t.IsEnum ? Enum.ToObject(t, v) : v;
    }
}

// By default a message's public fields go on the wire in declaration order.
public abstract class MessageBase
{
    static readonly ConcurrentDictionary<Type, FieldInfo[]> fields = new ConcurrentDictionary<Type, FieldInfo[]>();

    FieldInfo[] Fields() => fields.GetOrAdd(GetType(), t => t.GetFields(BindingFlags.Public | BindingFlags.Instance).OrderBy(f => f.MetadataToken).ToArray());

    public virtual void Serialize(NetworkWriter writer)
    {
        foreach (FieldInfo f in Fields())
        {
            writer.WriteValue(f.FieldType, f.GetValue(this));
        }
    }

    public virtual void Deserialize(NetworkReader reader)
    {
        foreach (FieldInfo f in Fields())
        {
            f.SetValue(this, reader.ReadValue(f.FieldType));
        }
    }
}

public class NetworkMessage
{
    public short msgType;
    public NetworkConnection conn;
    public NetworkReader reader;

    public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
    {
        TMsg msg = new TMsg();
        msg.Deserialize(reader);
        return msg;
    }

    internal static void Deliver(Dictionary<short, NetworkMessageDelegate> handlers, short type, byte[] payload, NetworkConnection conn)
    {
        if (handlers.TryGetValue(type, out NetworkMessageDelegate h))
        {
            h(new NetworkMessage { msgType = type, conn = conn, reader = new NetworkReader(payload) });
        }
        else if (type != MsgType.Connect && type != MsgType.Disconnect)
        {
            Debug.LogError("Unknown message ID " + type + " connId:" + conn.connectionId);
        }
    }
}

public class NetworkConnection
{
    internal Link link;
    public int connectionId;

    public virtual bool Send(short msgType, MessageBase msg) => link.Send(msgType, msg);
}

// One TCP socket: framed writes under a lock, a reader thread, and the transport's ping and pong.
internal sealed class Link
{
    internal const short Ping = -1, Pong = -2;
    internal static readonly byte[] Empty = new byte[0];
    internal readonly TcpClient tcp;
    readonly object gate = new object();
    Stream stream;
    internal Timer timer;
    internal volatile bool up, closed;
    internal long pingSince, rtt;

    internal Link(TcpClient tcp) => this.tcp = tcp;

    internal void Open()
    {
        tcp.NoDelay = true;
        stream = tcp.GetStream();
        up = true;
    }

    internal bool Send(short type, MessageBase msg)
    {
        NetworkWriter w = new NetworkWriter();
        msg?.Serialize(w);
        return Write(type, w.ToArray());
    }

    internal bool Write(short type, byte[] data)
    {
        byte[] frame = new byte[6 + data.Length];
        BinaryPrimitives.WriteInt16LittleEndian(frame, type);
        BinaryPrimitives.WriteInt32LittleEndian(frame.AsSpan(2), data.Length);
        data.CopyTo(frame, 6);
        lock (gate)
        {
            try
            {
                stream.Write(frame);
                return up;
            }
            catch
            {
                return false;
            }
        }
    }

    // Reads frames on its own thread; when the link fails (not closed here) onDown runs once.
    internal void Run(Action<short, byte[]> onFrame, Action onDown) => new Thread(() =>
    {
        BinaryReader r = new BinaryReader(stream);
        try
        {
            while (true)
            {
                short type = r.ReadInt16();
                int n = r.ReadInt32();
                byte[] data = r.ReadBytes(n);
                if (data.Length < n)
                {
                    break;
                }
                onFrame(type, data);
            }
        }
        catch
        {
        }
        Drop();
        if (!closed)
        {
            onDown();
        }
    }) { IsBackground = true }.Start();

    internal void Close()
    {
        closed = true;
        Drop();
    }

    internal void Drop()
    {
        up = false;
        timer?.Dispose();
        try
        {
            tcp.Client.Shutdown(SocketShutdown.Both);
        }
        catch
        {
        }
        tcp.Close();
    }
}

public class NetworkClient
{
    static readonly List<NetworkClient> live = new List<NetworkClient>();
    readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
    HostTopology topology;
    Link link;

    public NetworkClient()
    {
        lock (live)
        {
            live.Add(this);
        }
    }

    public NetworkConnection connection { get; private set; }
    public bool isConnected => link != null && link.up;
    public void RegisterHandler(short msgType, NetworkMessageDelegate handler) => handlers[msgType] = handler;
    public bool Send(short msgType, MessageBase msg) => isConnected && link.Send(msgType, msg);

    public bool Configure(HostTopology topology)
    {
        this.topology = topology;
        return true;
    }

    // Connects in the background; Connect or Disconnect comes later through the player loop.
    public void Connect(string serverIp, int serverPort)
    {
        Disconnect();
        Link l = link = new Link(new TcpClient());
        connection = new NetworkConnection { connectionId = 1, link = l };
        ConnectionConfig config = topology?.DefaultConfig ?? new ConnectionConfig();
        Task.Run(() =>
        {
            try
            {
                if (!l.tcp.ConnectAsync(serverIp, serverPort).Wait((int)config.ConnectTimeout))
                {
                    throw new TimeoutException();
                }
                l.Open();
            }
            catch
            {
                l.Drop();
                if (!l.closed)
                {
                    PlayerLoop.Post(() => Event(l, MsgType.Disconnect, Link.Empty));
                }
                return;
            }
            PlayerLoop.Post(() => Event(l, MsgType.Connect, Link.Empty));
            l.Run((type, data) =>
            {
                if (type == Link.Pong)
                {
                    l.rtt = Environment.TickCount64 - BitConverter.ToInt64(data);
                    l.pingSince = 0;
                }
                else
                {
                    PlayerLoop.Post(() => Event(l, type, data));
                }
            }, () => PlayerLoop.Post(() => Event(l, MsgType.Disconnect, Link.Empty)));
            l.timer = new Timer(_ => Ping(l, config.DisconnectTimeout), null, 0, 1000);
        });
    }

    // Every second; a ping unanswered past DisconnectTimeout drops the link.
    static void Ping(Link l, uint timeout)
    {
        long now = Environment.TickCount64;
        if (!l.up || l.pingSince != 0 && now - l.pingSince > timeout)
        {
            l.Drop();
            return;
        }
        if (l.pingSince == 0)
        {
            l.pingSince = now;
        }
        l.Write(Link.Ping, BitConverter.GetBytes(now));
    }

    void Event(Link l, short type, byte[] data)
    {
        if (ReferenceEquals(link, l))
        {
            NetworkMessage.Deliver(handlers, type, data, connection);
        }
    }

    // Closes the link without calling the Disconnect handler.
    public void Disconnect()
    {
        link?.Close();
        link = null;
    }

    // The last ping's round trip in ms, or how long the pending ping has waited if that is more.
    public int GetRTT()
    {
        Link l = link;
        long since = l?.pingSince ?? 0;
        return l == null ? 0 : (int)Math.Max(l.rtt, since == 0 ? 0 : Environment.TickCount64 - since);
    }

    internal static void ShutdownAll()
    {
        lock (live)
        {
            live.ForEach(c => c.Disconnect());
            live.Clear();
        }
    }
}

public static class NetworkServer
{
    static readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
    static readonly List<NetworkConnection> live = new List<NetworkConnection>();
    static TcpListener listener;
    static int lastId;

    public static int listenPort { get; private set; }
    public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) => handlers[msgType] = handler;

    /// <summary>
    /// The listener binds to the loopback address only, unlike UNET, which also accepts connections
    /// from other machines.
    /// </summary>
    public static bool Listen(int serverPort)
    {
        try
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, serverPort);
            l.Start();
            listener = l;
            listenPort = ((IPEndPoint)l.LocalEndpoint).Port;
            new Thread(() => Accept(l)) { IsBackground = true }.Start();
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("NetworkServer.Listen " + serverPort + ": " + e.Message);
            return false;
        }
    }

    static void Accept(TcpListener l)
    {
        while (true)
        {
            TcpClient tcp;
            try
            {
                tcp = l.AcceptTcpClient();
            }
            catch
            {
                return;
            }
            Link link = new Link(tcp);
            link.Open();
            NetworkConnection conn = new NetworkConnection { connectionId = Interlocked.Increment(ref lastId), link = link };
            PlayerLoop.Post(() =>
            {
                if (!ReferenceEquals(listener, l))
                {
                    link.Close();
                    return;
                }
                live.Add(conn);
                NetworkMessage.Deliver(handlers, MsgType.Connect, Link.Empty, conn);
            });
            link.Run((type, data) =>
            {
                if (type == Link.Ping)
                {
                    link.Write(Link.Pong, data);
                }
                else
                {
                    PlayerLoop.Post(() =>
                    {
                        if (live.Contains(conn))
                        {
                            NetworkMessage.Deliver(handlers, type, data, conn);
                        }
                    });
                }
            }, () => PlayerLoop.Post(() => Leave(conn)));
        }
    }

    static void Leave(NetworkConnection conn)
    {
        if (live.Remove(conn))
        {
            NetworkMessage.Deliver(handlers, MsgType.Disconnect, Link.Empty, conn);
        }
    }

    public static bool SendToClient(int connectionId, short msgType, MessageBase msg)
    {
        NetworkConnection conn = live.Find(c => c.connectionId == connectionId);
        return conn != null && conn.Send(msgType, msg);
    }

    public static bool SendToAll(short msgType, MessageBase msg) => live.ToList().Aggregate(true, (ok, c) => c.Send(msgType, msg) && ok);

    public static void Shutdown()
    {
        listener?.Stop();
        listener = null;
        live.ForEach(c => c.link.Close());
        live.Clear();
        handlers.Clear();
        lastId = 0;
    }
}
