// The match server stand-in (stubs/GameServer), driven over loopback by a client that does what
// TTServerConnection and its states do (TTServerConnection is not in the build yet): the same ENet
// calls, connect packet, header and nonce scheme, key switches and fb messages built the same way.
// Match updates are read in MatchUpdate's order. Every wait is bounded.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using EnetCito;
using FlatBuffers;
using Org.BouncyCastle.Crypto.TlsExt;
using PRIDALIN.ArenaStars;
using PRIDALIN.ArenaStars.fb;
using Xunit;

namespace Tests
{
    public class MatchServerTests : IDisposable
    {
        // ---------------------------------------------------------------- the client, as TTServerConnection
        sealed class Client
        {
            const string VERSION = "TITONv0.9.2";
            public ENet enet;
            public ENetHost host;
            public ENetPeer peer;
            public byte[] serverWriteKey = new byte[32];
            public byte[] clientWriteKey = new byte[32];
            public ulong messageSequence;
            public string version = VERSION;
            public bool connected, disconnected;
            /// <summary>Each received message table, with its buffer kept alive.</summary>
            public readonly List<NetMessageTable> messages = new List<NetMessageTable>();
            public readonly List<Update> updates = new List<Update>();

            public Client()
            {
                enet = new ENet();
                enet.SetPlatform(new ENetPlatformDotNet());
                enet.debugCallback = m => { };
                Assert.Equal(0, enet.enet_initialize());
            }

            // ConnectToAddress
            public void Connect(string address, ushort port)
            {
                connected = disconnected = false;
                host = enet.enet_host_create(null, 1, 1, 0, 0, 0);
                var a = new ENetAddress();
                Assert.Equal(0, enet.enet_address_set_host(a, address));
                a.port = port;
                peer = enet.enet_host_connect(host, a, 1, 0);
            }

            public void DefaultWriteKeys()
            {
                serverWriteKey = new byte[32];
                clientWriteKey = new byte[32];
            }

            // PumpService: service with a 1 ms wait until it returns 0.
            public void Pump()
            {
                if (host == null) return;
                ENetEvent e = new ENetEvent();
                while (host != null && enet.enet_host_service(host, e, 1) > 0)
                {
                    if (e.type == ENetEventType.Connect) connected = true;
                    else if (e.type == ENetEventType.Disconnect) disconnected = true;
                    else if (e.type == ENetEventType.Receive) HandleNetMesage(e.packet);
                    e = new ENetEvent();
                }
            }

            public void Close()
            {
                if (host != null) enet.enet_host_destroy(host);
                host = null;
            }

            static byte[] Nonce(ulong sequence)
            {
                byte[] nonce = new byte[12];
                BinaryWriter w = new BinaryWriter(new MemoryStream(nonce));
                w.Write((uint)0);
                w.Write(sequence);
                return nonce;
            }

            // SendConnectionRequest
            public void SendConnectionRequest(Func<byte[], byte[]> tamper = null)
            {
                byte[] versionBytes = System.Text.Encoding.ASCII.GetBytes(version);
                byte[] headerBytes = new byte[2 + versionBytes.Length + sizeof(ulong)];
                BinaryWriter header = new BinaryWriter(new MemoryStream(headerBytes));
                header.Write((byte)0);
                header.Write((byte)0);
                header.Write(versionBytes);
                ulong expire = (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 5;
                header.Write(expire);
                byte[] dataBytes = new byte[versionBytes.Length + sizeof(ulong)];
                BinaryWriter data = new BinaryWriter(new MemoryStream(dataBytes));
                data.Write(versionBytes);
                data.Write(expire);
                byte[] output = new byte[65536];
                int length = AEAD_Chacha20_Poly1305.Encrypt(new byte[1024], 0, 1024 - 16, dataBytes, Nonce(0), clientWriteKey, output);
                byte[] packet = headerBytes.Concat(output.Take(length)).ToArray();
                if (tamper != null) packet = tamper(packet);
                enet.enet_peer_send(peer, 0, enet.enet_packet_create(packet, packet.Length, 1));
                messageSequence++;
            }

            // Send
            public void Send(byte[] data)
            {
                var header = new List<byte>();
                ulong s = messageSequence;
                if (s == 0) header.Add(0);
                for (; s > 0; s >>= 8) header.Add((byte)(s & 0xFF));
                header.Insert(0, (byte)(1 | (header.Count << 4)));
                byte[] output = new byte[65536];
                int length = AEAD_Chacha20_Poly1305.Encrypt(data, 0, data.Length, new byte[0], Nonce(messageSequence), clientWriteKey, output);
                byte[] packet = header.Concat(output.Take(length)).ToArray();
                enet.enet_peer_send(peer, 0, enet.enet_packet_create(packet, packet.Length, (int)ENetPacketFlag.ENET_PACKET_FLAG_RELIABLE));
                messageSequence++;
            }

            // HandleNetMesage: a packet that does not open is dropped.
            void HandleNetMesage(ENetPacket packet)
            {
                byte info = packet.data[0];
                int type = info & 0x0F, numBytes = (info & 0xF0) >> 4;
                if (info == 0 || numBytes < 1 || numBytes > 8 || packet.dataLength < numBytes + 1) return;
                ulong sequence = 0;
                for (int i = 0; i < numBytes; i++) sequence |= (ulong)packet.data[1 + i] << (i * 8);
                byte[] body = packet.data.Skip(1 + numBytes).Take(packet.dataLength - 1 - numBytes).ToArray();
                byte[] output = new byte[65536];
                int length;
                try { length = AEAD_Chacha20_Poly1305.Decrypt(body, 0, body.Length, new byte[0], Nonce(sequence), serverWriteKey, output); }
                catch (Exception) { return; }
                byte[] plain = output.Take(length).ToArray();
                if (type == 2) { updates.Add(Update.Read(plain)); return; }
                var message = NetMessage.GetRootAsNetMessage(new ByteBuffer(plain));
                for (int i = 0; i < message.MessageLength; i++) messages.Add(message.Message(i).Value);
            }

            public T? Last<T>(NetMessageType type) where T : struct, IFlatbufferObject
            {
                for (int i = messages.Count - 1; i >= 0; i--)
                    if (messages[i].DataType == type) return messages[i].Data<T>();
                return null;
            }

            public bool Has(NetMessageType type) { return messages.Any(m => m.DataType == type); }

            // The NetMessage envelope every state builds around its message.
            public static byte[] Message(FlatBufferBuilder fbb, NetMessageType type, int offset)
            {
                var table = NetMessageTable.CreateNetMessageTable(fbb, type, offset);
                var vector = NetMessage.CreateMessageVector(fbb, new Offset<NetMessageTable>[] { table });
                var message = NetMessage.CreateNetMessage(fbb, (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds(), 1, vector);
                fbb.Finish(message.Value);
                return fbb.SizedByteArray();
            }
        }

        // ---------------------------------------------------------------- updates, read in MatchUpdate's order
        sealed class UnitFrame
        {
            public uint id; public bool create; public int defId, level, team; public UnitType type;
            public bool dead, hit; public float x, z, hp, maxHp; public eSpineAnimationType anim;
        }

        sealed class PlayerFrame { public uint playerId; public int team; public float mana; public int[] slotCards = new int[3]; public bool[] canUse = new bool[3]; public int deaths, lives; }

        sealed class Update
        {
            public ushort packetId; public eGameState state; public float stateTime;
            public List<UnitFrame> units = new List<UnitFrame>();
            public List<PlayerFrame> players = new List<PlayerFrame>();
            public int projectiles;
            public int winningTeam = -2; public bool finalKO, timeLimitReached;
            public uint[] kos = new uint[2]; public int[] trophyDeltas = new int[2];

            static float Compressed(BinaryReader r) { return (r.ReadInt16() - 16383) / 1000f * 8000f / 1000f; }

            public static Update Read(byte[] data)
            {
                var r = new BinaryReader(new MemoryStream(data));
                Assert.Equal(0, r.ReadByte()); // GAME_UPDATE
                var u = new Update { packetId = r.ReadUInt16(), state = (eGameState)r.ReadByte(), stateTime = r.ReadSingle() };
                int n = r.ReadByte();
                for (int i = 0; i < n; i++)
                {
                    var f = new UnitFrame { id = r.ReadByte(), create = r.ReadByte() == 1 };
                    if (f.create) { f.defId = r.ReadByte(); f.level = r.ReadByte(); f.type = (UnitType)r.ReadByte(); f.team = r.ReadByte(); }
                    byte flags = r.ReadByte(), change = r.ReadByte();
                    f.dead = (flags & 128) != 0; f.hit = (flags & 4) != 0;
                    if ((change & 1) != 0) { f.x = Compressed(r); Compressed(r); f.z = Compressed(r); }
                    if ((change & 2) != 0) f.anim = (eSpineAnimationType)r.ReadByte();
                    if ((change & 4) != 0) f.hp = r.ReadSingle();
                    if ((change & 8) != 0) f.maxHp = r.ReadSingle();
                    if (f.hit) { r.ReadUInt16(); r.ReadInt32(); }
                    if ((change & 32) != 0) r.ReadUInt16();
                    r.ReadSingle(); r.ReadSingle();
                    if (f.dead) r.ReadSingle();
                    if ((flags & 64) != 0) r.ReadSingle();
                    int statuses = r.ReadByte();
                    for (int s = 0; s < statuses; s++) { r.ReadByte(); r.ReadSingle(); }
                    if ((flags & 32) != 0) { r.ReadByte(); Compressed(r); Compressed(r); Compressed(r); }
                    u.units.Add(f);
                }
                n = r.ReadByte();
                for (int i = 0; i < n; i++)
                {
                    var p = new PlayerFrame();
                    for (int s = 0; s < 3; s++) { Compressed(r); p.slotCards[s] = r.ReadByte(); p.canUse[s] = r.ReadBoolean(); }
                    for (int s = 0; s < 3; s++) { r.ReadByte(); r.ReadSingle(); r.ReadBoolean(); }
                    p.playerId = r.ReadUInt32(); p.team = r.ReadByte(); r.ReadSingle(); r.ReadInt32(); p.mana = Compressed(r);
                    ushort packed = r.ReadUInt16();
                    p.deaths = (packed & 0x3800) >> 11; p.lives = (packed & 0x1C000) >> 14;
                    r.ReadByte();
                    u.players.Add(p);
                }
                n = r.ReadByte();
                u.projectiles = n;
                for (int i = 0; i < n; i++)
                {
                    r.ReadByte();
                    if (r.ReadByte() == 1) { r.ReadByte(); r.ReadByte(); r.ReadByte(); r.ReadByte(); }
                    Compressed(r); Compressed(r); Compressed(r); r.ReadByte();
                }
                n = r.ReadByte();
                for (int i = 0; i < n; i++) { r.ReadByte(); Compressed(r); Compressed(r); Compressed(r); }
                n = r.ReadByte();
                for (int i = 0; i < n; i++) { r.ReadByte(); r.ReadByte(); r.ReadByte(); Compressed(r); Compressed(r); Compressed(r); r.ReadByte(); }
                n = r.ReadByte();
                for (int i = 0; i < n; i++) { r.ReadByte(); r.ReadByte(); }
                if (u.state == eGameState.PostMatch)
                {
                    u.winningTeam = r.ReadInt32(); u.finalKO = r.ReadBoolean(); u.timeLimitReached = r.ReadBoolean();
                    for (int t = 0; t < 2; t++) { int team = r.ReadByte(); r.ReadUInt32(); u.kos[team] = r.ReadUInt32(); u.trophyDeltas[team] = r.ReadInt32(); }
                }
                Assert.Equal(data.Length, r.BaseStream.Position);
                return u;
            }
        }

        // ---------------------------------------------------------------- the servers
        readonly string defsFolder;
        readonly GameServer.ApiServer api;
        readonly List<GameServer.MatchServer> matchServers = new List<GameServer.MatchServer>();
        readonly List<Client> clients = new List<Client>();

        /// <summary>server/defs with a short match (12 s, 4 s of overtime), so a match ends quickly.</summary>
        public MatchServerTests()
        {
            defsFolder = Path.Combine(Path.GetTempPath(), "match-defs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(defsFolder);
            foreach (var file in Directory.GetFiles(GameServer.Program.FindDefs(), "*.json"))
                File.Copy(file, Path.Combine(defsFolder, Path.GetFileName(file)));
            var battle = JsonNode.Parse(File.ReadAllText(Path.Combine(defsFolder, "BattleDefsFile.json")));
            battle["matchLength"] = 12;
            battle["overtimeLength"] = 4;
            File.WriteAllText(Path.Combine(defsFolder, "BattleDefsFile.json"), battle.ToJsonString());
            api = new GameServer.ApiServer(new GameServer.ServerOptions { defsFolder = defsFolder, seed = 3 });
        }

        public void Dispose()
        {
            foreach (var c in clients) c.Close();
            foreach (var m in matchServers) m.Dispose();
            api.Dispose();
            Directory.Delete(defsFolder, true);
        }

        GameServer.MatchServer StartMatchServer(float botWait)
        {
            var server = new GameServer.MatchServer(api.state, defsFolder, new GameServer.MatchOptions { tickRate = 10, speed = 10f, botWaitSeconds = botWait, seed = 1 });
            server.Start();
            matchServers.Add(server);
            return server;
        }

        /// <summary>An account logged in: the login hands out its match keys.</summary>
        GameServer.Account NewPlayer(string name)
        {
            return api.state.Locked(() =>
            {
                var account = api.state.CreateAccount(null, null, name, null);
                api.state.Login(account);
                return account;
            });
        }

        Client NewClient()
        {
            var c = new Client();
            clients.Add(c);
            return c;
        }

        static bool PumpUntil(Func<bool> done, int maxMs, params Client[] clients)
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < maxMs)
            {
                foreach (var c in clients) c.Pump();
                if (done()) return true;
            }
            return false;
        }

        // ---------------------------------------------------------------- the client's steps
        /// <summary>ConnectToMatchServerState: connect, connection request, challenge answered with the
        /// player's id and token, then the player's keys; accepted, the criteria go out.</summary>
        static void Queue(Client c, GameServer.MatchServer server, GameServer.Account player)
        {
            c.DefaultWriteKeys();
            c.Connect("127.0.0.1", (ushort)server.Port);
            Assert.True(PumpUntil(() => c.connected, 3000, c), "no connect");
            c.messageSequence = 0;
            c.SendConnectionRequest();
            Assert.True(PumpUntil(() => c.Has(NetMessageType.NetMatchChallengeRequest), 3000, c), "no challenge");

            var fbb = new FlatBufferBuilder(1024);
            var token = fbb.CreateString(player.data.authToken);
            var response = NetMatchChallengeResponse.CreateNetMatchChallengeResponse(fbb, player.data.id, token, false, default(StringOffset), 0);
            c.Send(Client.Message(fbb, NetMessageType.NetMatchChallengeResponse, response.Value));
            c.serverWriteKey = Convert.FromBase64String(player.data.serverWriteKeyEncoded);
            c.clientWriteKey = Convert.FromBase64String(player.data.clientWriteKeyEncoded);
            Assert.True(PumpUntil(() => c.Has(NetMessageType.NetMatchConnectionAccepted), 3000, c), "not accepted");

            fbb = new FlatBufferBuilder(1024);
            var criteria = NetMatchMatchMakingCriteria.CreateNetMatchMatchMakingCriteria(fbb, fbb.CreateString(string.Empty));
            c.Send(Client.Message(fbb, NetMessageType.NetMatchMatchMakingCriteria, criteria.Value));
        }

        /// <summary>OnHandleJoinReservedRoomRequest acknowledges and disconnects; JoinMultiServerState
        /// connects to the room's address, handshakes under the default keys and asks for the room.</summary>
        static NetMultiJoinRoomResponse Join(Client c, GameServer.Account player)
        {
            var reserved = c.Last<NetMatchJoinReservedRoomRequest>(NetMessageType.NetMatchJoinReservedRoomRequest).Value;
            ulong matchingId = reserved.MatchingId, roomId = reserved.RoomId, handoffId = reserved.HandoffId;
            string address = reserved.ServerAddres;
            ushort port = reserved.ServerPort;
            var fbb = new FlatBufferBuilder(1024);
            c.Send(Client.Message(fbb, NetMessageType.NetMatchJoinReservedRoomResponse, 0));
            c.enet.enet_peer_disconnect(c.peer, 0);
            Assert.True(PumpUntil(() => c.disconnected, 3000, c), "no disconnect");
            c.Close();

            c.DefaultWriteKeys();
            c.messages.Clear();
            c.Connect(address, port);
            Assert.True(PumpUntil(() => c.connected, 3000, c));
            c.messageSequence = 0;
            c.SendConnectionRequest();
            Assert.True(PumpUntil(() => c.Has(NetMessageType.NetMatchChallengeRequest), 3000, c));
            fbb = new FlatBufferBuilder(1024);
            var response = NetMatchChallengeResponse.CreateNetMatchChallengeResponse(fbb, 0, default(StringOffset), false, default(StringOffset), 0);
            c.Send(Client.Message(fbb, NetMessageType.NetMatchChallengeResponse, response.Value));
            Assert.True(PumpUntil(() => c.Has(NetMessageType.NetMatchConnectionAccepted), 3000, c));

            fbb = new FlatBufferBuilder(1024);
            var join = NetMultiJoinRoomRequest.CreateNetMultiJoinRoomRequest(fbb, matchingId, roomId, handoffId);
            c.Send(Client.Message(fbb, NetMessageType.NetMultiJoinRoomRequest, join.Value));
            c.serverWriteKey = Convert.FromBase64String(player.data.serverWriteKeyEncoded);
            c.clientWriteKey = Convert.FromBase64String(player.data.clientWriteKeyEncoded);
            Assert.True(PumpUntil(() => c.Has(NetMessageType.NetMultiJoinRoomResponse), 3000, c), "not joined");
            return c.Last<NetMultiJoinRoomResponse>(NetMessageType.NetMultiJoinRoomResponse).Value;
        }

        // Game.SendClientLoaded
        static void SendClientLoaded(Client c)
        {
            var fbb = new FlatBufferBuilder(1024);
            ClientReadyRequest.StartClientReadyRequest(fbb);
            var offset = ClientReadyRequest.EndClientReadyRequest(fbb);
            fbb.Finish(offset.Value);
            c.Send(Client.Message(fbb, NetMessageType.ClientReadyRequest, offset.Value));
        }

        // Game.SendSummonData / SendClickData
        static void SendInput(Client c, eGameInputType type, int index = 0, float x = 0f, float z = 0f)
        {
            var fbb = new FlatBufferBuilder(1024);
            GameInput.StartGameInput(fbb);
            if (type == eGameInputType.Click) GameInput.AddClickPos(fbb, vec2.Createvec2(fbb, x, z));
            if (type == eGameInputType.SummonTeamFighter) GameInput.AddTeamFighterIndex(fbb, index);
            GameInput.AddInputType(fbb, type);
            var offset = GameInput.EndGameInput(fbb);
            fbb.Finish(offset.Value);
            c.Send(Client.Message(fbb, NetMessageType.GameInput, offset.Value));
        }

        // ---------------------------------------------------------------- tests
        [Fact]
        public void QueueJoinSummonAndPlayToTheEnd()
        {
            var server = StartMatchServer(botWait: 0f);
            var player = NewPlayer("Rosalind");
            var c = NewClient();

            Queue(c, server, player);
            Assert.True(PumpUntil(() => c.Has(NetMessageType.NetMatchJoinReservedRoomRequest), 3000, c), "no room reserved");
            Assert.True(c.Last<NetMatchNumSearchingUpdate>(NetMessageType.NetMatchNumSearchingUpdate).Value.NumSearching >= 1);

            var joined = Join(c, player);
            Assert.Equal(10, joined.TickRate);
            var game = joined.GameData.Value;
            Assert.Equal(0, game.RoomData.Value.ArenaId);
            Assert.Equal(2, game.PlayerDataLength);
            var me = game.PlayerData(0).Value;
            var bot = game.PlayerData(1).Value;
            Assert.Equal(player.data.id, me.Id);
            Assert.Equal(0, me.Team);
            Assert.Equal("Rosalind", me.Name);
            Assert.Equal(player.data.teams[0].princessCardDefId, me.HeroCardInst.Value.CardDefId);
            Assert.Equal(3, me.CardButtonsLength);
            Assert.Equal(player.data.teams[0].equippedCardsDefIds.Take(3), Enumerable.Range(0, 3).Select(i => me.CardButtons(i).Value.CardDefId));
            Assert.Equal(new[] { 1, 2 }, Enumerable.Range(0, me.AbilityButtonsLength).Select(i => me.AbilityButtons(i).Value.AbilityDefId)); // Rose's abilities
            Assert.True(bot.IsBot);
            Assert.Equal(1, bot.Team);

            // Nothing comes until the client says it has loaded; then the princesses and engines.
            Assert.False(PumpUntil(() => c.updates.Count > 0, 200, c));
            SendClientLoaded(c);
            Assert.True(PumpUntil(() => c.updates.Any(u => u.state == eGameState.Match), 3000, c), "match did not start");
            var first = c.updates[0];
            Assert.Equal(4, first.units.Count(u => u.create));
            var princess = first.units.Single(u => u.type == UnitType.Princess && u.team == 0);
            Assert.Equal(-10f, princess.x, 2);
            Assert.Equal(1200f, princess.maxHp); // Rose at level 1

            // Summon the first slot's card (the knight, 3 mana of the 5 the match starts with).
            int slotCard = c.updates.Last().players[0].slotCards[0];
            SendInput(c, eGameInputType.SummonTeamFighter, 0);
            Assert.True(PumpUntil(() => c.Has(NetMessageType.SummonTeamFighterResponse), 3000, c), "summon not acknowledged");
            Assert.Equal(0, c.Last<SummonTeamFighterResponse>(NetMessageType.SummonTeamFighterResponse).Value.Index);
            UnitFrame spawned = null;
            Assert.True(PumpUntil(() => (spawned = c.updates.SelectMany(u => u.units).FirstOrDefault(u => u.create && u.type == UnitType.TeamFighter && u.team == 0)) != null, 3000, c));
            Assert.Equal(1, spawned.defId); // card 3 stands for team fighter 1
            Assert.Equal(400f, spawned.maxHp);
            int mark = c.updates.Count;
            Assert.True(PumpUntil(() => c.updates.Count > mark + 5, 3000, c));
            var later = c.updates.Skip(mark).Select(u => u.units.FirstOrDefault(x => x.id == spawned.id)).Where(x => x != null).ToList();
            Assert.True(later.Last().x > spawned.x + 0.5f, "the knight did not walk toward the enemy");
            Assert.Contains(later, x => x.anim == eSpineAnimationType.Move);
            Assert.True(c.updates.Last().players[0].mana < 10f);

            // The princess walks to a click.
            SendInput(c, eGameInputType.Click, x: -6f, z: 2f);
            Assert.True(PumpUntil(() => c.updates.Last().units.Any(u => u.id == princess.id && u.x > -8f && u.z > 1f), 3000, c), "princess did not move");

            // Time runs out (12 s and 4 s of overtime at ten times speed): the results come.
            Assert.True(PumpUntil(() => c.updates.Any(u => u.state == eGameState.PostMatch), 8000, c), "no match end");
            var end = c.updates.First(u => u.state == eGameState.PostMatch);
            Assert.True(end.finalKO || end.timeLimitReached);
            var results = api.state.Locked(() => api.state.CheckMatchResults(player));
            Assert.False(results.notReady);
            Assert.Equal(end.winningTeam == -1 ? 1 : 0, player.data.draws);
            Assert.Equal(end.winningTeam == 0 ? 1 : 0, player.data.wins);
            Assert.Equal(end.winningTeam == 0 ? GameServer.GameState.TROPHIES_PER_WIN : 0, end.trophyDeltas[0]);
        }

        [Fact]
        public void HandshakeFailures()
        {
            var server = StartMatchServer(botWait: 60f);
            var player = NewPlayer("Ember");

            // Another client version: the error comes under the default keys the client still holds.
            var old = NewClient();
            old.version = "TITONv0.9.1";
            old.Connect("127.0.0.1", (ushort)server.Port);
            Assert.True(PumpUntil(() => old.connected, 3000, old));
            old.SendConnectionRequest();
            Assert.True(PumpUntil(() => old.Has(NetMessageType.NetMatchErrorResponse), 3000, old));
            Assert.Equal(NMatchError.VersionMismatch, old.Last<NetMatchErrorResponse>(NetMessageType.NetMatchErrorResponse).Value.Code);
            Assert.False(old.Has(NetMessageType.NetMatchChallengeRequest));

            // A tampered connect packet gets nothing back.
            var tampered = NewClient();
            tampered.Connect("127.0.0.1", (ushort)server.Port);
            Assert.True(PumpUntil(() => tampered.connected, 3000, tampered));
            tampered.SendConnectionRequest(p => { p[p.Length - 20] ^= 1; return p; });
            Assert.False(PumpUntil(() => tampered.messages.Count > 0, 300, tampered));

            // A wrong token: not accepted, and the server hangs up.
            var thief = NewClient();
            thief.Connect("127.0.0.1", (ushort)server.Port);
            Assert.True(PumpUntil(() => thief.connected, 3000, thief));
            thief.SendConnectionRequest();
            Assert.True(PumpUntil(() => thief.Has(NetMessageType.NetMatchChallengeRequest), 3000, thief));
            var fbb = new FlatBufferBuilder(1024);
            var response = NetMatchChallengeResponse.CreateNetMatchChallengeResponse(fbb, player.data.id, fbb.CreateString("not-the-token"), false, default(StringOffset), 0);
            thief.Send(Client.Message(fbb, NetMessageType.NetMatchChallengeResponse, response.Value));
            Assert.True(PumpUntil(() => thief.disconnected, 3000, thief), "not disconnected");
            Assert.False(thief.Has(NetMessageType.NetMatchConnectionAccepted));

            // A room join with ids no reservation has: a join error.
            var stray = NewClient();
            stray.Connect("127.0.0.1", (ushort)server.Port);
            Assert.True(PumpUntil(() => stray.connected, 3000, stray));
            stray.SendConnectionRequest();
            Assert.True(PumpUntil(() => stray.Has(NetMessageType.NetMatchChallengeRequest), 3000, stray));
            fbb = new FlatBufferBuilder(1024);
            stray.Send(Client.Message(fbb, NetMessageType.NetMatchChallengeResponse, NetMatchChallengeResponse.CreateNetMatchChallengeResponse(fbb, 0, default(StringOffset), false, default(StringOffset), 0).Value));
            Assert.True(PumpUntil(() => stray.Has(NetMessageType.NetMatchConnectionAccepted), 3000, stray));
            fbb = new FlatBufferBuilder(1024);
            stray.Send(Client.Message(fbb, NetMessageType.NetMultiJoinRoomRequest, NetMultiJoinRoomRequest.CreateNetMultiJoinRoomRequest(fbb, 5, 6, 7).Value));
            Assert.True(PumpUntil(() => stray.Has(NetMessageType.NetMatchErrorResponse), 3000, stray));
            Assert.Equal(NMatchError.Join, stray.Last<NetMatchErrorResponse>(NetMessageType.NetMatchErrorResponse).Value.Code);
        }

        [Fact]
        public void PingLeaveAndTwoPlayersPaired()
        {
            var server = StartMatchServer(botWait: 60f);

            // PingServersState: pings without a handshake, under the default keys.
            var pinger = NewClient();
            pinger.Connect("127.0.0.1", (ushort)server.Port);
            Assert.True(PumpUntil(() => pinger.connected, 3000, pinger));
            var fbb = new FlatBufferBuilder(1024);
            pinger.Send(Client.Message(fbb, NetMessageType.NetMatchPingRequest, NetMatchPingRequest.CreateNetMatchPingRequest(fbb, fbb.CreateString("TITONv0.9.2")).Value));
            Assert.True(PumpUntil(() => pinger.Has(NetMessageType.NetMatchPingResponse), 3000, pinger));
            Assert.True(pinger.Last<NetMatchPingResponse>(NetMessageType.NetMatchPingResponse).Value.Success);

            // Leaving the queue: answered with success, and no room is reserved.
            var a = NewPlayer("Ann");
            var ca = NewClient();
            Queue(ca, server, a);
            Assert.True(PumpUntil(() => ca.Has(NetMessageType.NetMatchNumSearchingUpdate), 3000, ca));
            fbb = new FlatBufferBuilder(1024);
            ca.Send(Client.Message(fbb, NetMessageType.NetMatchLeaveMatchMakingRequest, 0));
            Assert.True(PumpUntil(() => ca.Has(NetMessageType.NetMatchLeaveMatchMakingResponse), 3000, ca));
            Assert.True(ca.Last<NetMatchLeaveMatchMakingResponse>(NetMessageType.NetMatchLeaveMatchMakingResponse).Value.Success);

            // Two players searching are paired with each other, not with bots, in one room.
            var b = NewPlayer("Bea");
            var d = NewPlayer("Dot");
            var cb = NewClient();
            var cd = NewClient();
            Queue(cb, server, b);
            Assert.True(PumpUntil(() => cb.Has(NetMessageType.NetMatchNumSearchingUpdate), 3000, cb));
            Queue(cd, server, d);
            Assert.True(PumpUntil(() => cb.Has(NetMessageType.NetMatchJoinReservedRoomRequest) && cd.Has(NetMessageType.NetMatchJoinReservedRoomRequest), 3000, cb, cd), "not paired");
            Assert.Equal(2u, cb.messages.Where(m => m.DataType == NetMessageType.NetMatchNumSearchingUpdate).Max(m => m.Data<NetMatchNumSearchingUpdate>().Value.NumSearching));
            var rb = cb.Last<NetMatchJoinReservedRoomRequest>(NetMessageType.NetMatchJoinReservedRoomRequest).Value;
            var rd = cd.Last<NetMatchJoinReservedRoomRequest>(NetMessageType.NetMatchJoinReservedRoomRequest).Value;
            Assert.Equal(rb.RoomId, rd.RoomId);
            Assert.NotEqual(rb.HandoffId, rd.HandoffId);

            var joined = Join(cd, d);
            var players = Enumerable.Range(0, 2).Select(i => joined.GameData.Value.PlayerData(i).Value).ToList();
            Assert.Equal(new[] { b.data.id, d.data.id }, players.Select(p => p.Id));
            Assert.All(players, p => Assert.False(p.IsBot));
            SendClientLoaded(cd);
            Assert.True(PumpUntil(() => cd.updates.Count > 0, 3000, cd));

            // The connection drops; JoinMultiServerState(true) comes back under the default keys
            // with a rejoin (no connect packet, the sequence carrying on) and hears of every unit again.
            cd.enet.enet_peer_disconnect(cd.peer, 0);
            Assert.True(PumpUntil(() => cd.disconnected, 3000, cd));
            cd.Close();
            cd.DefaultWriteKeys();
            cd.messages.Clear();
            cd.updates.Clear();
            cd.Connect(rd.ServerAddres, rd.ServerPort);
            Assert.True(PumpUntil(() => cd.connected, 3000, cd));
            fbb = new FlatBufferBuilder(1024);
            cd.Send(Client.Message(fbb, NetMessageType.NetMultiRejoinRoomRequest, NetMultiRejoinRoomRequest.CreateNetMultiRejoinRoomRequest(fbb, rd.MatchingId, rd.RoomId, rd.HandoffId).Value));
            Assert.True(PumpUntil(() => cd.Has(NetMessageType.NetMultiRejoinRoomResponse) && cd.updates.Count > 0, 3000, cd), "not rejoined");
            Assert.Equal(4, cd.updates[0].units.Count(u => u.create));
        }
    }
}
