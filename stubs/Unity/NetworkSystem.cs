// Stand-in for Unity's UnityEngine.Networking.NetworkSystem: the message with no fields.
namespace UnityEngine.Networking.NetworkSystem;

public class EmptyMessage : MessageBase
{
}
