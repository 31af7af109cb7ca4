// Stand-in for the game's servers (not the real ones): the match server (matchmaking and the rooms) the client's TTServerConnection reaches over ENet on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using EnetCito;
using FlatBuffers;
using Org.BouncyCastle.Crypto.TlsExt;
using PRIDALIN.ArenaStars;
using fb = PRIDALIN.ArenaStars.fb;

namespace GameServer
{
    /// <summary>The match server's settings (see Program for the arguments that set them).</summary>
    public class MatchOptions
    {
        /// <summary>The UDP port of the ENet host on 127.0.0.1; 0 takes a free one.</summary>
        public int port;
        /// <summary>The client version accepted in the connect packet and the ping ("TITONv" + version).</summary>
        public string version = "0.9.2";
        /// <summary>Match updates a second of match time (the join response's tick rate).</summary>
        public int tickRate = 10;
        /// <summary>Match seconds that pass in a real second (1 for play; more makes a match run faster).</summary>
        public float speed = 1f;
        /// <summary>Real seconds a searching player waits for another player before a bot is given.</summary>
        public float botWaitSeconds = 5f;
        /// <summary>Match seconds between a bot's summons (its join data's summon interval).</summary>
        public float botSummonSeconds = 4f;
        /// <summary>Rooms that may run at once; with none free, pings fail and a match can't be made.</summary>
        public int roomCapacity = 32;
        public int? seed;
    }

    /// <summary>
    /// One ENet host serves both roles the client knows: the matchmaking server it pings and queues
    /// on (PingServersState, ConnectToMatchServerState) and the room server it is sent to by
    /// NetMatchJoinReservedRoomRequest (JoinMultiServerState); the address handed out is this one.
    ///
    /// Packets are the client's (TTServerConnection): a connect packet (0x00 0x00, "TITONv" +
    /// version, the expiry time as a ulong, then 1024 - 16 zero bytes sealed with ChaCha20-Poly1305
    /// under the client write key, nonce 0, the version and expiry as additional data), and after
    /// it messages with a header byte (type in the low 4 bits: 1 a NetMessage, 2 a raw packet; the
    /// number of sequence bytes in the high 4), the sequence from the low byte up, then the body
    /// sealed under the sender's write key with the nonce (uint 0, ulong sequence). A packet that
    /// does not open is dropped.
    ///
    /// Keys, as the client switches them: the handshake runs under the default (zero) keys; on the
    /// matchmaking server the player's keys (handed out at login) apply from the message after the
    /// challenge response, which names the player and carries the auth token; on the room server
    /// from the message after the join request. A rejoin keeps the default keys throughout.
    /// </summary>
    public class MatchServer : IDisposable
    {
        public const byte PACKET_CONNECT = 0x00;
        public const byte PACKET_MESSAGE = 0x01;
        public const byte PACKET_RAW = 0x02;
        public const int CONNECT_PACKET_SIZE = 1024;
        public const int MAC_BYTES = 16;

        public readonly MatchOptions options;
        readonly GameState state;
        internal readonly MatchDefs defs;
        internal readonly Random random;
        readonly string clientVersion;

        ENet enet;
        ENetHost host;
        Thread thread;
        volatile bool running;
        Exception failure;

        readonly Dictionary<ENetPeer, Session> sessions = new Dictionary<ENetPeer, Session>();
        readonly List<Session> searching = new List<Session>();
        readonly List<MatchRoom> rooms = new List<MatchRoom>();
        /// <summary>Players' write keys seen at the challenge, to open a ping sealed with them.</summary>
        readonly Dictionary<uint, KeyPair> knownKeys = new Dictionary<uint, KeyPair>();
        ulong nextId = 1;
        double heartbeatTimer;

        public MatchServer(GameState state, string defsFolder, MatchOptions options)
        {
            this.state = state;
            this.options = options;
            defs = new MatchDefs(defsFolder);
            random = options.seed.HasValue ? new Random(options.seed.Value) : new Random();
            clientVersion = "TITONv" + options.version;
        }

        public int Port { get { return options.port; } }
        public string Address { get { return "127.0.0.1"; } }
        /// <summary>An exception that stopped the server's thread, if one did.</summary>
        public Exception Failure { get { return failure; } }

        public void Start()
        {
            if (options.port == 0) options.port = FreeUdpPort();
            enet = new ENet();
            enet.SetPlatform(new ENetPlatformDotNet());
            enet.enet_initialize();
            host = enet.enet_host_create(new ENetAddress { host = IPAddress.Loopback, port = (ushort)options.port }, 256, 1, 0, 0, 0);
            if (host == null) throw new InvalidOperationException("Can't open the match server's port " + options.port);
            running = true;
            thread = new Thread(Loop) { IsBackground = true, Name = "match server" };
            thread.Start();
        }

        static int FreeUdpPort()
        {
            using (var s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                s.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                return ((IPEndPoint)s.LocalEndPoint).Port;
            }
        }

        public void Dispose()
        {
            running = false;
            if (thread != null) thread.Join(2000);
            if (host != null) enet.enet_host_destroy(host);
            host = null;
        }

        // ---------------------------------------------------------------- the loop
        /// <summary>Services the host, then moves the queue and the rooms on by the time passed.</summary>
        void Loop()
        {
            var clock = Stopwatch.StartNew();
            double last = 0;
            try
            {
                while (running)
                {
                    ENetEvent ev = new ENetEvent();
                    while (running && enet.enet_host_service(host, ev, 1) > 0)
                    {
                        Handle(ev);
                        ev = new ENetEvent();
                    }
                    double now = clock.Elapsed.TotalSeconds;
                    double dt = now - last;
                    last = now;
                    Matchmake(dt);
                    TickRooms(dt);
                    Heartbeat(dt);
                }
            }
            catch (Exception e)
            {
                failure = e;
                Console.Error.WriteLine("Match server stopped: " + e);
            }
        }

        void Handle(ENetEvent ev)
        {
            switch (ev.type)
            {
                case ENetEventType.Connect:
                    sessions[ev.peer] = new Session { peer = ev.peer };
                    break;
                case ENetEventType.Receive:
                    if (sessions.TryGetValue(ev.peer, out var session)) OnPacket(session, ev.packet);
                    enet.enet_packet_destroy(ev.packet);
                    break;
                case ENetEventType.Disconnect:
                    if (sessions.TryGetValue(ev.peer, out var gone))
                    {
                        sessions.Remove(ev.peer);
                        if (searching.Remove(gone)) SendSearchingCounts();
                        if (gone.seat != null && gone.seat.session == gone) gone.seat.session = null;
                    }
                    break;
            }
        }

        // ---------------------------------------------------------------- packets
        void OnPacket(Session s, ENetPacket packet)
        {
            byte[] data = packet.data;
            int length = packet.dataLength;
            if (length == 0 || data == null) return;
            if (data[0] == PACKET_CONNECT)
            {
                OnConnectPacket(s, data, length);
                return;
            }
            int type = data[0] & 0x0F;
            int numBytes = (data[0] & 0xF0) >> 4;
            if (numBytes < 1 || numBytes > 8 || length < numBytes + 1) return;
            ulong sequence = 0;
            for (int i = 0; i < numBytes; i++) sequence |= (ulong)data[1 + i] << (i * 8);

            byte[] plain = Open(data, 1 + numBytes, length - 1 - numBytes, new byte[0], sequence, s.keys.client);
            if (plain == null && s.phase == Phase.Connected)
            {
                // A ping comes without a handshake, sealed with whatever keys the client holds:
                // the default ones, or a player's from an earlier match.
                foreach (var keys in knownKeys.Values)
                {
                    plain = Open(data, 1 + numBytes, length - 1 - numBytes, new byte[0], sequence, keys.client);
                    if (plain != null) { s.keys = keys; break; }
                }
            }
            if (plain == null) return;
            if (type == PACKET_MESSAGE) OnMessages(s, plain);
        }

        static byte[] Nonce(ulong sequence)
        {
            byte[] nonce = new byte[TTServerConnection.NONCE_SIZE];
            BinaryWriter w = new BinaryWriter(new MemoryStream(nonce));
            w.Write((uint)0);
            w.Write(sequence);
            return nonce;
        }

        static byte[] Open(byte[] buffer, int offset, int length, byte[] additionalData, ulong sequence, byte[] key)
        {
            if (length < MAC_BYTES) return null;
            byte[] sealedBytes = new byte[length];
            Buffer.BlockCopy(buffer, offset, sealedBytes, 0, length);
            byte[] output = new byte[length];
            try
            {
                int n = AEAD_Chacha20_Poly1305.Decrypt(sealedBytes, 0, length, additionalData, Nonce(sequence), key, output);
                if (n < 0) return null;
                Array.Resize(ref output, n);
                return output;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The connect packet: the version must be this server's, the expiry time not past, and the
        /// sealed filler must open under the client write key with the version and time bound in.
        /// The answer is the challenge.
        /// </summary>
        void OnConnectPacket(Session s, byte[] data, int length)
        {
            int versionLength = clientVersion.Length;
            int headerLength = 2 + versionLength + sizeof(ulong);
            if (length < headerLength + MAC_BYTES || data[1] != 0) return;
            // The header's version has the client's length; compare what is there.
            string version = Encoding.ASCII.GetString(data, 2, versionLength);
            if (version != clientVersion || length != headerLength + CONNECT_PACKET_SIZE)
            {
                SendError(s, fb.NMatchError.VersionMismatch);
                return;
            }
            ulong expires = BitConverter.ToUInt64(data, 2 + versionLength);
            byte[] additionalData = new byte[versionLength + sizeof(ulong)];
            Buffer.BlockCopy(data, 2, additionalData, 0, additionalData.Length);
            byte[] filler = Open(data, headerLength, length - headerLength, additionalData, 0, s.keys.client);
            if (filler == null) return;
            if (expires < (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds())
            {
                SendError(s, fb.NMatchError.Handshake);
                return;
            }
            s.phase = Phase.Challenged;
            Send(s, Message(b => { fb.NetMatchChallengeRequest.StartNetMatchChallengeRequest(b); return fb.NetMatchChallengeRequest.EndNetMatchChallengeRequest(b).Value; }, fb.NetMessageType.NetMatchChallengeRequest));
        }

        void OnMessages(Session s, byte[] buffer)
        {
            var message = fb.NetMessage.GetRootAsNetMessage(new ByteBuffer(buffer));
            for (int i = 0; i < message.MessageLength; i++)
            {
                var entry = message.Message(i).Value;
                switch (entry.DataType)
                {
                    case fb.NetMessageType.NetMatchPingRequest:
                        var ping = entry.Data<fb.NetMatchPingRequest>();
                        bool ok = ping.HasValue && ping.Value.ClientVersion == clientVersion && RoomsFree > 0;
                        Send(s, Message(b => fb.NetMatchPingResponse.CreateNetMatchPingResponse(b, ok).Value, fb.NetMessageType.NetMatchPingResponse));
                        break;
                    case fb.NetMessageType.NetMatchChallengeResponse:
                        var challenge = entry.Data<fb.NetMatchChallengeResponse>();
                        if (challenge.HasValue) OnChallengeResponse(s, challenge.Value);
                        break;
                    case fb.NetMessageType.NetMatchMatchMakingCriteria:
                        if (s.phase == Phase.Matchmaking && !searching.Contains(s) && s.seat == null)
                        {
                            var criteria = entry.Data<fb.NetMatchMatchMakingCriteria>();
                            s.roomName = criteria.HasValue ? criteria.Value.RoomName ?? string.Empty : string.Empty;
                            s.searchTime = 0;
                            searching.Add(s);
                            SendSearchingCounts();
                        }
                        break;
                    case fb.NetMessageType.NetMatchStartAiMatchRequest:
                        if (searching.Contains(s)) MakeRoom(s, null);
                        break;
                    case fb.NetMessageType.NetMatchLeaveMatchMakingRequest:
                        // Only a player still in the queue can leave; one already matched stays matched.
                        bool left = searching.Remove(s);
                        Send(s, Message(b => fb.NetMatchLeaveMatchMakingResponse.CreateNetMatchLeaveMatchMakingResponse(b, left).Value, fb.NetMessageType.NetMatchLeaveMatchMakingResponse));
                        if (left) SendSearchingCounts();
                        break;
                    case fb.NetMessageType.NetMatchJoinReservedRoomResponse:
                        if (s.seat != null) s.seat.reservationAcknowledged = true;
                        break;
                    case fb.NetMessageType.NetMultiJoinRoomRequest:
                        var join = entry.Data<fb.NetMultiJoinRoomRequest>();
                        if (join.HasValue) OnJoinRoom(s, join.Value.MatchingId, join.Value.RoomId, join.Value.HandoffId, false);
                        break;
                    case fb.NetMessageType.NetMultiRejoinRoomRequest:
                        var rejoin = entry.Data<fb.NetMultiRejoinRoomRequest>();
                        if (rejoin.HasValue) OnJoinRoom(s, rejoin.Value.MatchingId, rejoin.Value.RoomId, rejoin.Value.HandoffId, true);
                        break;
                    case fb.NetMessageType.ClientReadyRequest:
                        if (s.phase == Phase.InRoom && s.seat != null && s.seat.session == s) s.seat.ready = true;
                        break;
                    case fb.NetMessageType.GameInput:
                        var input = entry.Data<fb.GameInput>();
                        if (input.HasValue && s.phase == Phase.InRoom && s.seat != null && s.seat.session == s) s.seat.room.Input(s.seat, input.Value);
                        break;
                }
            }
        }

        /// <summary>
        /// With a player id the client is queueing: the id and token must match an account, whose
        /// keys then seal everything after. Without one it is coming to a room, and says which in
        /// the join request that follows the acceptance.
        /// </summary>
        void OnChallengeResponse(Session s, fb.NetMatchChallengeResponse msg)
        {
            if (s.phase != Phase.Challenged)
            {
                SendError(s, fb.NMatchError.Handshake);
                return;
            }
            if (msg.PlayerId == 0)
            {
                s.phase = Phase.RoomAccepted;
                SendAccepted(s);
                return;
            }
            string token = msg.PlayerToken;
            var keys = state.Locked(() =>
            {
                var account = state.FindById(msg.PlayerId);
                if (account == null || string.IsNullOrEmpty(token) || account.data.authToken != token) return null;
                return KeyPair.Of(account);
            });
            if (keys == null)
            {
                SendError(s, fb.NMatchError.Handshake);
                enet.enet_peer_disconnect(s.peer, 0);
                return;
            }
            s.playerId = msg.PlayerId;
            s.keys = keys;
            knownKeys[msg.PlayerId] = keys;
            s.phase = Phase.Matchmaking;
            SendAccepted(s);
        }

        void SendAccepted(Session s)
        {
            Send(s, Message(b => { fb.NetMatchConnectionAccepted.StartNetMatchConnectionAccepted(b); return fb.NetMatchConnectionAccepted.EndNetMatchConnectionAccepted(b).Value; }, fb.NetMessageType.NetMatchConnectionAccepted));
        }

        /// <summary>
        /// A join names the room and seat it was handed (matching, room and handoff ids). The
        /// player's keys apply from the answer on; a rejoin keeps the default keys, as the client
        /// does, and gets every unit announced again.
        /// </summary>
        void OnJoinRoom(Session s, ulong matchingId, ulong roomId, ulong handoffId, bool rejoin)
        {
            bool allowed = rejoin ? s.phase == Phase.Connected : s.phase == Phase.RoomAccepted;
            var room = rooms.FirstOrDefault(r => r.id == roomId && r.matchingId == matchingId && !r.Finished);
            var seat = room != null ? room.seats.FirstOrDefault(x => !x.bot && x.handoffId == handoffId) : null;
            if (!allowed || seat == null || (!rejoin && seat.joined))
            {
                SendError(s, fb.NMatchError.Join);
                return;
            }
            if (seat.session != null && seat.session != s && sessions.ContainsKey(seat.session.peer))
                enet.enet_peer_disconnect(seat.session.peer, 0);
            seat.session = s;
            s.seat = seat;
            s.playerId = seat.playerId;
            s.phase = Phase.InRoom;
            seat.announced.Clear();
            if (rejoin)
            {
                seat.ready = true;
                Send(s, Message(b => { fb.NetMultiRejoinRoomResponse.StartNetMultiRejoinRoomResponse(b); return fb.NetMultiRejoinRoomResponse.EndNetMultiRejoinRoomResponse(b).Value; }, fb.NetMessageType.NetMultiRejoinRoomResponse));
                return;
            }
            seat.joined = true;
            s.keys = seat.keys;
            Send(s, Message(b => room.BuildJoinResponse(b, (sbyte)options.tickRate), fb.NetMessageType.NetMultiJoinRoomResponse));
        }

        // ---------------------------------------------------------------- matchmaking
        int RoomsFree { get { return Math.Max(0, options.roomCapacity - rooms.Count); } }

        void SendSearchingCounts()
        {
            uint count = (uint)searching.Count;
            foreach (var s in searching)
                Send(s, Message(b => fb.NetMatchNumSearchingUpdate.CreateNetMatchNumSearchingUpdate(b, count).Value, fb.NetMessageType.NetMatchNumSearchingUpdate));
        }

        /// <summary>Two searching players make a room; one who has waited the bot wait gets a bot.</summary>
        void Matchmake(double dt)
        {
            foreach (var s in searching) s.searchTime += dt;
            while (RoomsFree > 0 && searching.Count >= 2) MakeRoom(searching[0], searching[1]);
            var waited = searching.FirstOrDefault(s => s.searchTime >= options.botWaitSeconds);
            if (waited != null && RoomsFree > 0) MakeRoom(waited, null);
        }

        void MakeRoom(Session first, Session second)
        {
            if (RoomsFree == 0)
            {
                SendError(first, fb.NMatchError.ServersDown);
                return;
            }
            var a = state.Locked(() => state.FindById(first.playerId));
            var b = second != null ? state.Locked(() => state.FindById(second.playerId)) : null;
            if (a == null) { searching.Remove(first); return; }
            var room = state.Locked(() => new MatchRoom(this, nextId++, nextId++, a, b, () => nextId++));
            rooms.Add(room);
            foreach (var s in new[] { first, second })
            {
                if (s == null) continue;
                searching.Remove(s);
                var seat = room.seats.First(x => x.playerId == s.playerId && !x.bot);
                s.seat = seat;
                Send(s, Message(bb =>
                {
                    var address = bb.CreateString(Address);
                    return fb.NetMatchJoinReservedRoomRequest.CreateNetMatchJoinReservedRoomRequest(bb, room.matchingId, room.id, seat.handoffId, address, (ushort)options.port).Value;
                }, fb.NetMessageType.NetMatchJoinReservedRoomRequest));
            }
            SendSearchingCounts();
        }

        // ---------------------------------------------------------------- rooms
        void TickRooms(double dt)
        {
            float step = 1f / options.tickRate;
            foreach (var room in rooms.ToList())
            {
                room.pending += dt * options.speed;
                // A slow loop catches up a little at a time rather than all at once.
                for (int n = 0; room.pending >= step && n < 20; n++)
                {
                    room.pending -= step;
                    room.Tick(step);
                    foreach (var seat in room.seats)
                    {
                        if (seat.session == null || !seat.ready) continue;
                        SendRaw(seat.session, room.BuildUpdate(seat));
                    }
                    if (room.Finished) break;
                }
                if (room.Finished)
                {
                    rooms.Remove(room);
                    foreach (var seat in room.seats.Where(x => x.session != null)) seat.session.seat = null;
                }
            }
        }

        internal void ReportResult(uint playerId, MatchResult result)
        {
            state.ReportMatchResult(playerId, result);
        }

        internal long TrophiesOf(Account account)
        {
            return state.Locked(() => account.data.trophies);
        }

        /// <summary>
        /// Every second, the queue and the rooms hear how full this server is (NetMultiServerHeartbeat:
        /// the room capacity and the rooms free).
        /// </summary>
        void Heartbeat(double dt)
        {
            heartbeatTimer += dt;
            if (heartbeatTimer < 1.0) return;
            heartbeatTimer = 0;
            uint capacity = (uint)options.roomCapacity, free = (uint)RoomsFree;
            foreach (var s in sessions.Values.Where(x => x.phase == Phase.Matchmaking || x.phase == Phase.InRoom))
                Send(s, Message(b => fb.NetMultiServerHeartbeat.CreateNetMultiServerHeartbeat(b, capacity, free).Value, fb.NetMessageType.NetMultiServerHeartbeat));
        }

        // ---------------------------------------------------------------- sending
        /// <summary>One message in a NetMessage, built as the client builds its own.</summary>
        internal byte[] Message(Func<FlatBufferBuilder, int> body, fb.NetMessageType type)
        {
            var b = new FlatBufferBuilder(1024);
            int offset = body(b);
            var table = fb.NetMessageTable.CreateNetMessageTable(b, type, offset);
            var vector = fb.NetMessage.CreateMessageVector(b, new[] { table });
            var message = fb.NetMessage.CreateNetMessage(b, (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds(), 1, vector);
            b.Finish(message.Value);
            return b.SizedByteArray();
        }

        internal void SendMessageTo(Session s, Func<FlatBufferBuilder, int> body, fb.NetMessageType type)
        {
            Send(s, Message(body, type));
        }

        void SendError(Session s, fb.NMatchError code)
        {
            Send(s, Message(b => fb.NetMatchErrorResponse.CreateNetMatchErrorResponse(b, code).Value, fb.NetMessageType.NetMatchErrorResponse));
        }

        void Send(Session s, byte[] message) { Seal(s, PACKET_MESSAGE, message); }
        void SendRaw(Session s, byte[] packet) { Seal(s, PACKET_RAW, packet); }

        void Seal(Session s, byte type, byte[] body)
        {
            ulong sequence = s.outSequence++;
            var header = new List<byte>();
            for (ulong v = sequence; v > 0; v >>= 8) header.Add((byte)(v & 0xFF));
            if (header.Count == 0) header.Add(0);
            header.Insert(0, (byte)(type | (header.Count << 4)));
            byte[] output = new byte[body.Length + MAC_BYTES];
            int length = AEAD_Chacha20_Poly1305.Encrypt(body, 0, body.Length, new byte[0], Nonce(sequence), s.keys.server, output);
            byte[] packet = new byte[header.Count + length];
            header.CopyTo(packet);
            Buffer.BlockCopy(output, 0, packet, header.Count, length);
            enet.enet_peer_send(s.peer, 0, enet.enet_packet_create(packet, packet.Length, (int)ENetPacketFlag.ENET_PACKET_FLAG_RELIABLE));
        }

        // ---------------------------------------------------------------- state
        internal enum Phase { Connected, Challenged, Matchmaking, RoomAccepted, InRoom }

        internal class KeyPair
        {
            public byte[] client = new byte[TTServerConnection.ENCRYPTION_KEY_SIZE];
            public byte[] server = new byte[TTServerConnection.ENCRYPTION_KEY_SIZE];

            public static KeyPair Of(Account account)
            {
                if (string.IsNullOrEmpty(account.data.clientWriteKeyEncoded) || string.IsNullOrEmpty(account.data.serverWriteKeyEncoded)) return null;
                return new KeyPair { client = Convert.FromBase64String(account.data.clientWriteKeyEncoded), server = Convert.FromBase64String(account.data.serverWriteKeyEncoded) };
            }
        }

        /// <summary>One connected peer.</summary>
        internal class Session
        {
            public ENetPeer peer;
            public Phase phase = Phase.Connected;
            /// <summary>The default (zero) keys until the handshake says whose they are.</summary>
            public KeyPair keys = new KeyPair();
            public ulong outSequence;
            public uint playerId;
            public string roomName;
            public double searchTime;
            public MatchRoom.Seat seat;
        }
    }
}
