// Stand-in for the ENet library (the managed port the game reaches through `using EnetCito;`),
// written from the game's call sites; it uses its own wire format (see Wire.cs) and talks only
// to itself, not to real ENet peers.
using System.Net;
using EnetCito;

// The game's connection states name ENetEvent and ENetEventType without `using EnetCito;`, so
// these two live in the global namespace; the rest of the library is in EnetCito.
/// <summary>Kind of event returned by ENet.enet_host_service. Both naming styles used by the
/// game are present; the aliases share values.</summary>
public enum ENetEventType
{
    None = 0,
    Connect = 1,
    Disconnect = 2,
    Receive = 3,

    E_CONNECT = Connect,
    E_DISCONNECT = Disconnect,
    E_RECEIVE = Receive,
}

/// <summary>Filled in by ENet.enet_host_service.</summary>
public class ENetEvent
{
    public ENetEventType type;
    public ENetPeer peer;
    public byte channelID;
    /// <summary>Connect: data given to enet_host_connect; Disconnect: data given to
    /// enet_peer_disconnect (0 on timeout).</summary>
    public uint data;
    /// <summary>Receive only.</summary>
    public ENetPacket packet;
}

namespace EnetCito
{
    /// <summary>Flags for ENet.enet_packet_create (passed as int).</summary>
    [System.Flags]
    public enum ENetPacketFlag
    {
        /// <summary>Resent until acknowledged, delivered in order on its channel.</summary>
        ENET_PACKET_FLAG_RELIABLE = 1,
        /// <summary>Unreliable and not ordered: delivered whenever it arrives.</summary>
        ENET_PACKET_FLAG_UNSEQUENCED = 2,
        /// <summary>Unreliable. The stand-in never fragments, so this is the same as plain
        /// unreliable (sequenced: late arrivals older than the newest one are dropped).</summary>
        ENET_PACKET_FLAG_UNRELIABLE_FRAGMENT = 8,
    }

    /// <summary>An IP address and UDP port.</summary>
    public class ENetAddress
    {
        /// <summary>Address; null means "any" when creating a server host.</summary>
        public IPAddress host;
        public ushort port;
    }

    /// <summary>A packet: the payload bytes (exactly dataLength long) and its flags.</summary>
    public class ENetPacket
    {
        public byte[] data;
        public int dataLength;
        public int flags;
    }

    /// <summary>Platform selector kept for the game's SetPlatform call; the stand-in always uses
    /// System.Net.Sockets.</summary>
    public class ENetPlatformDotNet
    {
    }
}
