// The match connection's transport and packet encryption, used the way TTServerConnection uses
// them (its calls, flags, pumping and nonce scheme). TTServerConnection itself is not in the build
// yet, so these go through the ENet and AEAD_Chacha20_Poly1305 stand-ins directly. All traffic is
// on 127.0.0.1 and every wait is bounded.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using EnetCito;
using Org.BouncyCastle.Crypto.TlsExt;
using Xunit;

namespace Tests
{
    public class MatchConnectionTests
    {
        /// <summary>One host and the events its service calls produced.</summary>
        sealed class Side
        {
            public ENetHost host;
            public bool silent; // not serviced at all: it stops answering
            public readonly List<ENetEvent> events = new List<ENetEvent>();

            public IEnumerable<ENetEvent> Of(ENetEventType type)
            {
                return events.Where(e => e.type == type);
            }

            public List<string> Texts()
            {
                return Of(ENetEventType.Receive).Select(e => Encoding.ASCII.GetString(e.packet.data, 0, e.packet.dataLength)).ToList();
            }
        }

        static int FreeUdpPort()
        {
            using (var s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                s.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                return ((IPEndPoint)s.LocalEndPoint).Port;
            }
        }

        // As TTServerConnection.ConnectToBestServer.
        static ENet NewENet()
        {
            var enet = new ENet();
            enet.SetPlatform(new ENetPlatformDotNet());
            enet.debugCallback = msg => { };
            Assert.Equal(0, enet.enet_initialize());
            return enet;
        }

        // A match server's host: created with an address, it accepts connections.
        static Side NewServer(ENet enet, int port)
        {
            var host = enet.enet_host_create(new ENetAddress { host = IPAddress.Loopback, port = (ushort)port }, 4, 1, 0, 0, 0);
            Assert.NotNull(host);
            return new Side { host = host };
        }

        // As TTServerConnection.ConnectToAddress, with one channel.
        static ENetPeer Connect(ENet enet, Side client, int port)
        {
            client.host = enet.enet_host_create(null, 1, 1, 0, 0, 0);
            Assert.NotNull(client.host);
            var address = new ENetAddress();
            Assert.Equal(0, enet.enet_address_set_host(address, "127.0.0.1"));
            address.port = (ushort)port;
            ENetPeer peer = enet.enet_host_connect(client.host, address, 1, 0);
            Assert.NotNull(peer);
            return peer;
        }

        /// <summary>Services every side as TTServerConnection.PumpService does (service with a 1 ms
        /// wait until it returns 0) until done() or maxMs.</summary>
        static bool PumpUntil(ENet enet, Func<bool> done, int maxMs, params Side[] sides)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                foreach (Side side in sides)
                {
                    if (side.silent) continue;
                    ENetEvent ev = new ENetEvent();
                    while (enet.enet_host_service(side.host, ev, 1) > 0)
                    {
                        side.events.Add(ev);
                        ev = new ENetEvent();
                    }
                }
                if (done()) return true;
                if (watch.ElapsedMilliseconds > maxMs) return false;
            }
        }

        static int SendReliable(ENet enet, ENetPeer peer, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            ENetPacket packet = enet.enet_packet_create(bytes, bytes.Length, (int)ENetPacketFlag.ENET_PACKET_FLAG_RELIABLE);
            return enet.enet_peer_send(peer, 0, packet);
        }

        static void Destroy(ENet enet, params Side[] sides)
        {
            foreach (Side side in sides)
                enet.enet_host_destroy(side.host);
        }

        [Fact]
        public void ConnectExchangeInOrderAndDisconnect()
        {
            ENet enet = NewENet();
            int port = FreeUdpPort();
            Side server = NewServer(enet, port);
            Side client = new Side();
            try
            {
                ENetPeer peer = Connect(enet, client, port);
                Assert.True(PumpUntil(enet, () => client.Of(ENetEventType.E_CONNECT).Any() && server.Of(ENetEventType.Connect).Any(), 3000, client, server));
                Assert.Same(peer, client.Of(ENetEventType.Connect).Single().peer);
                ENetPeer serverPeer = server.Of(ENetEventType.Connect).Single().peer;

                for (int i = 0; i < 20; i++)
                {
                    Assert.Equal(0, SendReliable(enet, peer, "c" + i));
                    Assert.Equal(0, SendReliable(enet, serverPeer, "s" + i));
                }
                Assert.True(PumpUntil(enet, () => server.Texts().Count >= 20 && client.Texts().Count >= 20, 3000, client, server));
                Assert.Equal(Enumerable.Range(0, 20).Select(i => "c" + i), server.Texts());
                Assert.Equal(Enumerable.Range(0, 20).Select(i => "s" + i), client.Texts());
                // PingServersState switches on the E_ names of the events the host reports.
                Assert.All(client.Of(ENetEventType.E_RECEIVE), e => Assert.Equal(ENetEventType.Receive, e.type));

                // PingServersState ranks servers by the peer's lowest round-trip time.
                Assert.InRange(peer.lowestRoundTripTime, 0, 100);

                // TTServerConnection.Disconnect, then the Disconnect event on both sides, after
                // everything sent before it.
                Assert.Equal(0, SendReliable(enet, peer, "last"));
                enet.enet_peer_disconnect(peer, 0);
                Assert.True(PumpUntil(enet, () => client.Of(ENetEventType.E_DISCONNECT).Any() && server.Of(ENetEventType.Disconnect).Any(), 3000, client, server));
                Assert.Equal("last", server.Texts().Last());
                Assert.True(server.events.FindIndex(e => e.type == ENetEventType.Disconnect) > server.events.FindLastIndex(e => e.type == ENetEventType.Receive));
                Assert.Same(serverPeer, server.Of(ENetEventType.Disconnect).Single().peer);

                // TTServerConnection.Disconnected resets the peer and destroys the host next.
                Assert.Equal(-1, SendReliable(enet, peer, "too late"));
                enet.enet_peer_reset(peer);
            }
            finally
            {
                Destroy(enet, client, server);
            }
            Assert.Equal(-1, enet.enet_host_service(client.host, new ENetEvent(), 0));
        }

        [Fact]
        public void ServerThatStopsAnsweringTimesOut()
        {
            ENet enet = NewENet();
            int port = FreeUdpPort();
            Side server = NewServer(enet, port);
            Side client = new Side();
            try
            {
                ENetPeer peer = Connect(enet, client, port);
                Assert.True(PumpUntil(enet, () => client.Of(ENetEventType.Connect).Any(), 3000, client, server));
                enet.enet_peer_timeout(peer, 32, 1000, 1000);

                server.silent = true;
                Assert.True(PumpUntil(enet, () => client.Of(ENetEventType.Disconnect).Any(), 3000, client, server), "client did not time out");
                Assert.Equal(0u, client.Of(ENetEventType.Disconnect).Single().data);
            }
            finally
            {
                Destroy(enet, client, server);
            }
        }

        [Fact]
        public void ConnectingToNobodyEndsInDisconnect()
        {
            // PingServersState moves on to the next server on this Disconnect event.
            ENet enet = NewENet();
            Side client = new Side();
            try
            {
                ENetPeer peer = Connect(enet, client, FreeUdpPort());
                enet.enet_peer_timeout(peer, 32, 1000, 1000);
                Assert.True(PumpUntil(enet, () => client.Of(ENetEventType.Disconnect).Any(), 3000, client));
                Assert.Empty(client.Of(ENetEventType.Connect));
                Assert.Same(peer, client.Of(ENetEventType.Disconnect).Single().peer);
            }
            finally
            {
                Destroy(enet, client);
            }
        }

        // TTServerConnection's nonce: a zero uint, then the message sequence as a ulong.
        static byte[] Nonce(ulong sequence)
        {
            byte[] nonce = new byte[12];
            BinaryWriter writer = new BinaryWriter(new MemoryStream(nonce));
            writer.Write((uint)0);
            writer.Write(sequence);
            return nonce;
        }

        [Fact]
        public void ConnectPacketEncryptsToItsFixedSizeAndDecrypts()
        {
            // As TTServerConnection.SendConnectionRequest: 1024 - 16 filler bytes under the
            // default (zero) key, nonce 0, with the version and expiry time as additional data.
            byte[] key = new byte[32];
            byte[] additionalData = new byte["TITONv0.9.2".Length + sizeof(ulong)];
            BinaryWriter data = new BinaryWriter(new MemoryStream(additionalData));
            data.Write(Encoding.ASCII.GetBytes("TITONv0.9.2"));
            data.Write((ulong)1700000005);
            byte[] filler = new byte[1024];

            byte[] encrypted = new byte[65536];
            int length = AEAD_Chacha20_Poly1305.Encrypt(filler, 0, 1024 - 16, additionalData, Nonce(0), key, encrypted);
            Assert.Equal(1024, length);

            byte[] plain = new byte[65536];
            Assert.Equal(1024 - 16, AEAD_Chacha20_Poly1305.Decrypt(encrypted, 0, length, additionalData, Nonce(0), key, plain));
            Assert.All(plain.Take(1024 - 16), b => Assert.Equal(0, b));
            // The expiry time is bound in: another one does not decrypt.
            data.Seek(-8, SeekOrigin.Current);
            data.Write((ulong)1700000006);
            Assert.ThrowsAny<Exception>(() => AEAD_Chacha20_Poly1305.Decrypt(encrypted, 0, length, additionalData, Nonce(0), key, plain));
        }

        [Fact]
        public void TamperedMessageIsRejected()
        {
            // As TTServerConnection.Send and HandleNetMesage: no additional data, nonce from the
            // sequence; DecryptPacket turns the exception into -1 and the packet is dropped.
            byte[] key = Enumerable.Range(0, 32).Select(i => (byte)i).ToArray();
            byte[] message = Encoding.ASCII.GetBytes("battle state 42");
            byte[] cipher = new byte[256];
            int length = AEAD_Chacha20_Poly1305.Encrypt(message, 0, message.Length, new byte[0], Nonce(5), key, cipher);
            Assert.Equal(message.Length + 16, length);
            byte[] output = new byte[256];

            byte[] flippedBody = cipher.Take(length).ToArray();
            flippedBody[2] ^= 0x01;
            Assert.ThrowsAny<Exception>(() => AEAD_Chacha20_Poly1305.Decrypt(flippedBody, 0, length, new byte[0], Nonce(5), key, output));
            byte[] flippedTag = cipher.Take(length).ToArray();
            flippedTag[length - 1] ^= 0x80;
            Assert.ThrowsAny<Exception>(() => AEAD_Chacha20_Poly1305.Decrypt(flippedTag, 0, length, new byte[0], Nonce(5), key, output));
            // A packet replayed under another sequence number.
            Assert.ThrowsAny<Exception>(() => AEAD_Chacha20_Poly1305.Decrypt(cipher, 0, length, new byte[0], Nonce(6), key, output));
            // Shorter than the tag.
            Assert.ThrowsAny<Exception>(() => AEAD_Chacha20_Poly1305.Decrypt(cipher, 0, 10, new byte[0], Nonce(5), key, output));

            Assert.Equal(message.Length, AEAD_Chacha20_Poly1305.Decrypt(cipher, 0, length, new byte[0], Nonce(5), key, output));
            Assert.Equal(message, output.Take(message.Length).ToArray());
        }
    }
}
