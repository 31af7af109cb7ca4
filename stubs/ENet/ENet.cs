// Stand-in for the ENet library (the managed port the game reaches through `using EnetCito;`):
// the calls the game makes, implemented over System.Net.Sockets UDP with its own wire format
// (see Wire.cs). Both ends must run this stand-in. Not thread-safe: use each host from one thread.
//
// What it does: connect handshake (Connect / VerifyConnect, resent until answered); reliable
// packets numbered per channel, resent until acknowledged and delivered in order; unreliable
// packets sent once (sequenced: late ones are dropped; or unsequenced); round-trip time from
// acknowledgements and pings; packet loss from resends; a ping every 500 ms; graceful disconnect
// with a Disconnect event on both sides; timeouts reported as Disconnect events (data 0).
// Packets are never fragmented: payloads over 65491 bytes are refused by enet_peer_send.
using System;
using System.Net;

namespace EnetCito
{
    public class ENet
    {
        /// <summary>Receives short diagnostic messages (connections, disconnections, timeouts).</summary>
        public Action<string> debugCallback;

        ENetPlatformDotNet _platform;

        public void SetPlatform(ENetPlatformDotNet platform)
        {
            _platform = platform;
        }

        /// <summary>Returns 0 on success.</summary>
        public int enet_initialize()
        {
            return 0;
        }

        /// <summary>Creates a host. With an address (host null = any) it binds that port and
        /// accepts connections; with a null address it binds an ephemeral port and only connects
        /// out. connectionType picks the family when no address is given: 0 IPv4, 1 IPv6
        /// (dual-mode). channelLimit 0 means 255. Bandwidth limits are ignored. Null on failure.</summary>
        public ENetHost enet_host_create(ENetAddress address, int peerCount, int channelLimit,
            int incomingBandwidth, int outgoingBandwidth, int connectionType)
        {
            return ENetHost.Create(this, address, peerCount, channelLimit, connectionType);
        }

        /// <summary>Sets address.host from a literal IP or a DNS name (first address returned).
        /// Returns 0 on success, -1 on failure.</summary>
        public int enet_address_set_host(ENetAddress address, string hostName)
        {
            if (address == null || string.IsNullOrEmpty(hostName))
            {
                return -1;
            }
            IPAddress ip;
            if (IPAddress.TryParse(hostName, out ip))
            {
                address.host = ip;
                return 0;
            }
            try
            {
                IPAddress[] addresses = Dns.GetHostAddresses(hostName);
                if (addresses.Length == 0)
                {
                    return -1;
                }
                address.host = addresses[0];
                return 0;
            }
            catch (Exception e)
            {
                Debug("enet_address_set_host failed: " + e.Message);
                return -1;
            }
        }

        /// <summary>Starts connecting; a Connect event follows from enet_host_service, or a
        /// Disconnect event if the connection fails. Returns null if no peer can be made.</summary>
        public ENetPeer enet_host_connect(ENetHost host, ENetAddress address, int channelCount, int data)
        {
            if (host == null)
            {
                return null;
            }
            return host.Connect(address, channelCount, unchecked((uint)data));
        }

        /// <summary>Sends and receives, waiting up to timeout ms for an event. Returns 1 and fills
        /// ev when an event happened, 0 when none did, -1 on error (e.g. a destroyed host).</summary>
        public int enet_host_service(ENetHost host, ENetEvent ev, int timeout)
        {
            if (host == null)
            {
                return -1;
            }
            return host.Service(ev, timeout);
        }

        /// <summary>Copies the first dataLength bytes of data into a new packet; flags is a
        /// combination of ENetPacketFlag values.</summary>
        public ENetPacket enet_packet_create(byte[] data, int dataLength, int flags)
        {
            int length = data == null ? 0 : Math.Clamp(dataLength, 0, data.Length);
            byte[] copy = new byte[length];
            if (length > 0)
            {
                Buffer.BlockCopy(data, 0, copy, 0, length);
            }
            return new ENetPacket { data = copy, dataLength = length, flags = flags };
        }

        /// <summary>Releases a received packet (its data is dropped).</summary>
        public void enet_packet_destroy(ENetPacket packet)
        {
            if (packet != null)
            {
                packet.data = null;
                packet.dataLength = 0;
            }
        }

        /// <summary>Queues a packet to a connected peer on a channel. Returns 0, or -1 if the peer
        /// is not connected, the channel is out of range or the packet is too big.</summary>
        public int enet_peer_send(ENetPeer peer, byte channelID, ENetPacket packet)
        {
            if (peer == null || packet == null || peer.host == null)
            {
                return -1;
            }
            return peer.host.Send(peer, channelID, packet);
        }

        /// <summary>Gracefully disconnects: once queued reliable packets are acknowledged, tells the
        /// peer (which gets a Disconnect event with data) and reports Disconnect here when it
        /// answers, or on timeout.</summary>
        public void enet_peer_disconnect(ENetPeer peer, uint data)
        {
            if (peer != null && peer.host != null)
            {
                peer.host.Disconnect(peer, data);
            }
        }

        /// <summary>Drops the peer at once, without telling the other side and without an event.</summary>
        public void enet_peer_reset(ENetPeer peer)
        {
            if (peer != null && peer.host != null)
            {
                peer.host.Reset(peer);
            }
        }

        /// <summary>Closes the socket and drops every peer without telling them.</summary>
        public void enet_host_destroy(ENetHost host)
        {
            if (host != null)
            {
                host.Destroy();
            }
        }

        /// <summary>Not called by the game: sets when a silent peer (or an unanswered reliable
        /// command) times out: timeoutLimit x round-trip time, kept within [timeoutMinimum,
        /// timeoutMaximum] ms. Defaults 32, 5000, 30000. Zero keeps the current value.</summary>
        public void enet_peer_timeout(ENetPeer peer, uint timeoutLimit, uint timeoutMinimum, uint timeoutMaximum)
        {
            if (peer == null)
            {
                return;
            }
            if (timeoutLimit != 0) peer.timeoutLimit = timeoutLimit;
            if (timeoutMinimum != 0) peer.timeoutMinimum = timeoutMinimum;
            if (timeoutMaximum != 0) peer.timeoutMaximum = timeoutMaximum;
        }

        internal void Debug(string message)
        {
            Action<string> callback = debugCallback;
            if (callback != null)
            {
                callback(message);
            }
        }
    }
}
