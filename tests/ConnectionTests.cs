using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using FlatBuffers;
using Org.BouncyCastle.Crypto.TlsExt;
using PRIDALIN.ArenaStars;
using PRIDALIN.ArenaStars.fb;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The game's match connection (TTServerConnection.ConnectToBestServer and its states) against
    /// match server stand-ins on loopback, sharing one API server's accounts and keys. The
    /// connection is ticked each frame as ArenaStars.Update ticks it.
    /// </summary>
    public class ConnectionTests : IDisposable
    {
        /// <summary>Ticks the connection with the frame's delta time, as ArenaStars.Update does.</summary>
        class ConnectionTicker : MonoBehaviour
        {
            public TTServerConnection connection;
            void Update() { connection.Tick(Time.deltaTime); }
        }

        readonly GameServer.ApiServer api;
        readonly List<GameServer.MatchServer> matchServers = new List<GameServer.MatchServer>();
        readonly TTServerConnection connection = new TTServerConnection();
        readonly List<(eServerConnectionEvent e, ConnectionState state)> events = new List<(eServerConnectionEvent, ConnectionState)>();
        readonly List<ConnectionState> states = new List<ConnectionState>();
        readonly GameServer.Account account;
        readonly byte[] keptClientKey = PlayerManager.clientWriteKey, keptServerKey = PlayerManager.serverWriteKey;
        readonly uint keptPlayerId = TinyApiServer.PlayerId;
        readonly string keptToken = TinyApiServer.AuthToken;
        int numSearchingUpdates;
        NetMultiJoinRoomResponse? joined;

        public ConnectionTests()
        {
            EngineLoop.ResetScene();
            api = new GameServer.ApiServer(new GameServer.ServerOptions { port = 0, defsFolder = GameServer.Program.FindDefs(), seed = 5 });
            api.Start();
            // The player as login leaves them: id and token for the challenge, the keys for the packets.
            account = api.state.Locked(() => api.state.CreateAccount("device-conn", null, "Tester", null));
            api.state.Locked(() => api.state.Login(account));
            TinyApiServer.SetPlayerIdAndToken(account.data.id, account.data.authToken);
            PlayerManager.clientWriteKey = Convert.FromBase64String(account.data.clientWriteKeyEncoded);
            PlayerManager.serverWriteKey = Convert.FromBase64String(account.data.serverWriteKeyEncoded);

            connection.OnServerEvent += (e, state) => events.Add((e, state));
            connection.OnStateChange += (state, previous) =>
            {
                states.Add(state);
                if (state is ConnectToMatchServerState queue) queue.OnNumSearchingUpdated = msg => numSearchingUpdates++;
                if (state is JoinMultiServerState room) room.OnJoinedRoom = msg => joined = msg;
            };
            new GameObject("Connection").AddComponent<ConnectionTicker>().connection = connection;
        }

        GameServer.MatchServer StartMatchServer(int roomCapacity = 32)
        {
            var server = new GameServer.MatchServer(api.state, api.options.defsFolder,
                new GameServer.MatchOptions { port = 0, botWaitSeconds = 0.3f, roomCapacity = roomCapacity, seed = 1 });
            server.Start();
            matchServers.Add(server);
            return server;
        }

        static ServerSettings At(int port) { return new ServerSettings { serverAddress = "127.0.0.1", serverPort = (ushort)port }; }

        static int DeadPort()
        {
            using (var s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                s.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                return ((IPEndPoint)s.LocalEndPoint).Port;
            }
        }

        /// <summary>Frames of 1/30 s with a short real pause for the network, at most the given real seconds.</summary>
        static bool RunUntil(Func<bool> condition, float seconds = 5f)
        {
            return EngineLoop.RunUntil(condition, (int)(seconds * 1000 / 5), 1f / 30f, 5);
        }

        public void Dispose()
        {
            // Idle first, so the cleanup is not read as a lost game.
            connection.SetState(new NullServerState());
            connection.Disconnected();
            EngineLoop.ResetScene();
            foreach (var server in matchServers) server.Dispose();
            api.Dispose();
            PlayerManager.clientWriteKey = keptClientKey;
            PlayerManager.serverWriteKey = keptServerKey;
            TinyApiServer.SetPlayerIdAndToken(keptPlayerId, keptToken);
        }

        /// <summary>
        /// Two match servers, the first full: its ping answers unavailable and it leaves the list;
        /// the other is pinged, chosen, accepts the player (under the player's keys), queues them,
        /// hands them a room, and the room server accepts and joins them.
        /// </summary>
        [Fact]
        public void PingsBothPicksTheAvailableServerAndJoinsARoom()
        {
            var full = StartMatchServer(roomCapacity: 0);
            var open = StartMatchServer();
            var list = new List<ServerSettings> { At(full.Port), At(open.Port) };
            connection.ConnectToBestServer(list, "arena");
            Assert.IsType<PingServersState>(connection.state);

            // The full server's failed ping takes it off the list; the open one is then pinged.
            Assert.True(RunUntil(() => list.Count == 1));
            Assert.Equal(open.Port, list[0].serverPort);
            Assert.True(RunUntil(() => connection.clientPeer != null && connection.clientPeer.lowestRoundTripTime < 100));
            Assert.IsType<PingServersState>(connection.state);
            // The ping window's 30 s end in one long frame.
            EngineLoop.Tick(31f);
            Assert.IsType<ConnectToMatchServerState>(connection.state);
            Assert.Equal(0, connection.bestServerIndex);

            Assert.True(RunUntil(() => joined.HasValue));
            Assert.Equal(new[] { typeof(PingServersState), typeof(ConnectToMatchServerState), typeof(JoinMultiServerState) }, states.Select(s => s.GetType()));
            // Accepted on the match server (Connect from its state), then on the room server.
            Assert.Equal(eServerConnectionEvent.Connect, events[0].e);
            Assert.IsType<ConnectToMatchServerState>(events[0].state);
            Assert.Equal(eServerConnectionEvent.Connect, events[1].e);
            Assert.IsType<JoinMultiServerState>(events[1].state);
            Assert.Equal(1, numSearchingUpdates);
            Assert.Equal(10, joined.Value.TickRate);
            Assert.True(joined.Value.GameData.HasValue);
            Assert.Equal(PlayerManager.serverWriteKey, connection.serverWriteKey);
        }

        /// <summary>
        /// No server answers: each ping window runs out, the first is chosen anyway, and its
        /// handshake times out (ConnectTimeout); the room server that follows has no address
        /// (FailedToConnect).
        /// </summary>
        [Fact]
        public void ServersThatDoNotAnswerTimeOutAndFail()
        {
            var list = new List<ServerSettings> { At(DeadPort()), At(DeadPort()) };
            connection.ConnectToBestServer(list, "arena");
            EngineLoop.Tick(1f / 30f);
            EngineLoop.Tick(31f);
            EngineLoop.Tick(31f);
            Assert.IsType<ConnectToMatchServerState>(connection.state);
            Assert.Equal(2, list.Count);
            Assert.Empty(events);

            EngineLoop.Tick(1f);
            Assert.Empty(events);
            EngineLoop.Tick(30f);
            Assert.Equal(new[] { eServerConnectionEvent.ConnectTimeout, eServerConnectionEvent.FailedToConnect }, events.Select(x => x.e));
            Assert.IsType<ConnectToMatchServerState>(events[0].state);
            Assert.IsType<JoinMultiServerState>(events[1].state);
        }

        /// <summary>
        /// A relay in front of the match server flips the last byte (the tag) of the searching
        /// count: the packet does not open, its listener is not called, and the connection goes on
        /// to the room.
        /// </summary>
        [Fact]
        public void ATamperedPacketIsDroppedAndTheConnectionGoesOn()
        {
            var server = StartMatchServer();
            byte[] serverKey = PlayerManager.serverWriteKey;
            using (var relay = new TamperRelay(server.Port, datagram => IsMessage(datagram, serverKey, NetMessageType.NetMatchNumSearchingUpdate)))
            {
                connection.ConnectToBestServer(new List<ServerSettings> { At(relay.Port) }, "arena");
                Assert.IsType<ConnectToMatchServerState>(connection.state);

                Assert.True(RunUntil(() => joined.HasValue));
                Assert.True(relay.tampered >= 1);
                Assert.Equal(0, numSearchingUpdates);
                Assert.Contains(events, x => x.e == eServerConnectionEvent.Connect && x.state is ConnectToMatchServerState);
            }
        }

        /// <summary>Whether an ENet reliable datagram carries a sealed message of the given type.</summary>
        static bool IsMessage(byte[] datagram, byte[] key, NetMessageType type)
        {
            const int payload = 16; // the ENet stand-in's header
            if (datagram.Length < payload + 2 || datagram[0] != 0xA7 || datagram[1] != 3 || (datagram[payload] & 0x0F) != 1) return false;
            int numBytes = datagram[payload] >> 4;
            ulong sequence = 0;
            for (int i = 0; i < numBytes; i++) sequence |= (ulong)datagram[payload + 1 + i] << (i * 8);
            byte[] nonce = new byte[TTServerConnection.NONCE_SIZE];
            BitConverter.GetBytes(sequence).CopyTo(nonce, 4);
            int start = payload + 1 + numBytes;
            byte[] plain = new byte[datagram.Length];
            try
            {
                int n = AEAD_Chacha20_Poly1305.Decrypt(datagram, start, datagram.Length - start, new byte[0], nonce, key, plain);
                var message = NetMessage.GetRootAsNetMessage(new ByteBuffer(plain.Take(n).ToArray()));
                return message.MessageLength > 0 && message.Message(0).Value.DataType == type;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A UDP relay on loopback: each client end gets its own socket towards the server; a
        /// datagram from the server that the test picks has its last byte flipped.
        /// </summary>
        sealed class TamperRelay : IDisposable
        {
            readonly Socket front = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            readonly IPEndPoint server;
            readonly Func<byte[], bool> pick;
            readonly Dictionary<Socket, EndPoint> clientOf = new Dictionary<Socket, EndPoint>();
            readonly Dictionary<string, Socket> backOf = new Dictionary<string, Socket>();
            readonly Thread thread;
            volatile bool running = true;
            public volatile int tampered;

            public TamperRelay(int serverPort, Func<byte[], bool> pick)
            {
                server = new IPEndPoint(IPAddress.Loopback, serverPort);
                this.pick = pick;
                front.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                thread = new Thread(Loop) { IsBackground = true };
                thread.Start();
            }

            public int Port { get { return ((IPEndPoint)front.LocalEndPoint).Port; } }

            void Loop()
            {
                byte[] buffer = new byte[65536];
                while (running)
                {
                    var readable = new List<Socket> { front };
                    readable.AddRange(clientOf.Keys);
                    try { Socket.Select(readable, null, null, 20000); } catch (SocketException) { continue; }
                    foreach (var socket in readable)
                    {
                        EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                        int n;
                        try { n = socket.ReceiveFrom(buffer, ref from); } catch (SocketException) { continue; }
                        byte[] datagram = buffer.Take(n).ToArray();
                        if (socket == front)
                        {
                            if (!backOf.TryGetValue(from.ToString(), out var back))
                            {
                                back = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                                back.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                                backOf[from.ToString()] = back;
                                clientOf[back] = from;
                            }
                            back.SendTo(datagram, server);
                        }
                        else
                        {
                            if (pick(datagram))
                            {
                                datagram[datagram.Length - 1] ^= 0x01;
                                tampered++;
                            }
                            front.SendTo(datagram, clientOf[socket]);
                        }
                    }
                }
            }

            public void Dispose()
            {
                running = false;
                thread.Join(1000);
                front.Dispose();
                foreach (var back in clientOf.Keys) back.Dispose();
            }
        }
    }
}
