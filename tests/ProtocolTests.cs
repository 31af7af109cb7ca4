/*
 * Builds FlatBuffers match messages the way the client's senders do and reads them back through
 * MessageHandler, to check what the dispatch layer delivers. Envelope wraps one or more
 * NetMessageTable entries in a NetMessage with a fixed time and version and returns
 * SizedByteArray; each test then registers callbacks on a fresh MessageHandler and passes the
 * bytes to GetIncomingMessages. The cases cover inline structs and unset fields, non-ASCII and
 * absent strings, an empty table against a zero payload offset, dispatch in order with
 * unregistered types skipped, the first registration winning, nested vectors of tables, a size
 * prefix, and cut buffers that throw before any callback.
 */
using System;
using System.Collections.Generic;
using FlatBuffers;
using PRIDALIN.ArenaStars;
using PRIDALIN.ArenaStars.fb;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The match protocol: messages built the way the client builds them (Game, the connection
    /// states, ArenaStars.CreateFakeGame) and read back through the generated fb tables and the
    /// game's MessageHandler, as TTServerConnection.HandleNetMesage hands decrypted payloads to it.
    /// </summary>
    public class ProtocolTests
    {
        /// <summary>
        /// Fixed envelope time and version, checked again when the envelope is read back.
        /// </summary>
        const ulong Time = 1700000000UL;
        const uint Version = 1;

        // The envelope every sender in the client wraps its message in, then SizedByteArray() as
        // handed to TTServerConnection.Send.
        static byte[] Envelope(FlatBufferBuilder builder, params Offset<NetMessageTable>[] tables)
        {
            // The vector keeps the tables in the order passed, which is the order the dispatch
            // test expects.
            VectorOffset messages = NetMessage.CreateMessageVector(builder, tables);
            Offset<NetMessage> message = NetMessage.CreateNetMessage(builder, Time, Version, messages);
            // Finish makes the envelope the buffer's root. SizedByteArray then copies only the
            // bytes in use, since FlatBuffers writes from the back of its buffer.
            builder.Finish(message.Value);
            return builder.SizedByteArray();
        }

        /// <summary>
        /// Shortcut for one message: payload is a table offset in the same builder, and 0 stands
        /// for no table.
        /// </summary>
        static byte[] Envelope(FlatBufferBuilder builder, NetMessageType type, int payload)
        {
            return Envelope(builder, NetMessageTable.CreateNetMessageTable(builder, type, payload));
        }

        [Fact]
        public void ClickInputReachesItsCallbackWithThePosition()
        {
            // As Game.SendClickData: the vec2 struct inline in the table, Finish on the input and
            // again on the envelope.
            FlatBufferBuilder builder = new FlatBufferBuilder(1024);
            GameInput.StartGameInput(builder);
            // A FlatBuffers struct is written inline, so the vec2 has to be created between
            // StartGameInput and EndGameInput, in place of the field.
            GameInput.AddClickPos(builder, vec2.Createvec2(builder, 1.5f, -2.25f));
            GameInput.AddInputType(builder, eGameInputType.Click);
            GameInput.AddForceMove(builder, true);
            Offset<GameInput> offset = GameInput.EndGameInput(builder);
            // The input is finished first, then the envelope is built after it in the same builder
            // and finished again.
            builder.Finish(offset.Value);
            byte[] data = Envelope(builder, NetMessageType.GameInput, offset.Value);

            // With no size prefix, the root offset sits at byte 0, so the array can be read as it
            // is.
            Assert.Equal(Time, NetMessage.GetRootAsNetMessage(new ByteBuffer(data)).Time);
            Assert.Equal(Version, NetMessage.GetRootAsNetMessage(new ByteBuffer(data)).Version);

            var handler = new MessageHandler();
            var got = new List<GameInput>();
            handler.RegisterMessage<GameInput>(NetMessageType.GameInput, got.Add);
            // The callback runs on this call, before it returns, so got can be checked straight
            // away.
            handler.GetIncomingMessages(data);

            GameInput input = Assert.Single(got);
            Assert.Equal(eGameInputType.Click, input.InputType);
            Assert.True(input.ForceMove);
            Assert.Equal(1.5f, input.ClickPos.Value.X);
            Assert.Equal(-2.25f, input.ClickPos.Value.Y);
            // TeamFighterIndex was never added, so it reads as the schema default of 0.
            Assert.Equal(0, input.TeamFighterIndex);
        }

        [Fact]
        public void ChallengeResponseCarriesTheTokenAndLeavesTheDeviceIdOut()
        {
            // As ConnectToMatchServerState.OnHandleChallengeRequest.
            FlatBufferBuilder builder = new FlatBufferBuilder(1024);
            // Non-ASCII characters check that the string goes through UTF-8 and back unchanged.
            StringOffset token = builder.CreateString("tök€n-ü");
            // default(StringOffset) has offset 0, and an offset field left at 0 is not written, so
            // the device id is absent from the table.
            Offset<NetMatchChallengeResponse> response = NetMatchChallengeResponse.CreateNetMatchChallengeResponse(builder, 77u, token, false, default(StringOffset), 0);
            byte[] data = Envelope(builder, NetMessageType.NetMatchChallengeResponse, response.Value);

            var handler = new MessageHandler();
            var got = new List<NetMatchChallengeResponse>();
            handler.RegisterMessage<NetMatchChallengeResponse>(NetMessageType.NetMatchChallengeResponse, got.Add);
            handler.GetIncomingMessages(data);

            NetMatchChallengeResponse read = Assert.Single(got);
            Assert.Equal(77u, read.PlayerId);
            Assert.Equal("tök€n-ü", read.PlayerToken);
            // An absent string reads as null, not as an empty string.
            Assert.Null(read.DeviceId);
        }

        [Fact]
        public void EmptyTableIsDeliveredButAMissingPayloadIsNot()
        {
            var handler = new MessageHandler();
            int ready = 0, aiMatch = 0;
            handler.RegisterMessage<ClientReadyRequest>(NetMessageType.ClientReadyRequest, m => ready++);
            // This registration only counts calls; the assert below expects none.
            handler.RegisterMessage<NetMatchJoinReservedRoomResponse>(NetMessageType.NetMatchStartAiMatchRequest, m => aiMatch++);

            // As Game.SendClientLoaded: a table with no fields.
            FlatBufferBuilder builder = new FlatBufferBuilder(1024);
            ClientReadyRequest.StartClientReadyRequest(builder);
            Offset<ClientReadyRequest> offset = ClientReadyRequest.EndClientReadyRequest(builder);
            // A table with no fields still gets a vtable and a non-zero offset, so it counts as a
            // message and is delivered.
            builder.Finish(offset.Value);
            handler.GetIncomingMessages(Envelope(builder, NetMessageType.ClientReadyRequest, offset.Value));

            // As ConnectToMatchServerState.StartAiMatch: the union's table offset is 0.
            handler.GetIncomingMessages(Envelope(new FlatBufferBuilder(1024), NetMessageType.NetMatchStartAiMatchRequest, 0));

            Assert.Equal(1, ready);
            Assert.Equal(0, aiMatch);
        }

        [Fact]
        public void ServerBatchIsDispatchedInOrderAndUnregisteredTypesAreSkipped()
        {
            // What the match server sends the connection states, several messages in one envelope.
            FlatBufferBuilder builder = new FlatBufferBuilder(1024);
            // Five messages but only four callbacks: the searching update has no registration and
            // must be skipped without upsetting the order of the others.
            Offset<NetMatchPingResponse> ping = NetMatchPingResponse.CreateNetMatchPingResponse(builder, true);
            Offset<NetMatchErrorResponse> error = NetMatchErrorResponse.CreateNetMatchErrorResponse(builder, NMatchError.VersionMismatch);
            Offset<NetMatchNumSearchingUpdate> searching = NetMatchNumSearchingUpdate.CreateNetMatchNumSearchingUpdate(builder, 1234u);
            // The string is created before the table that holds it, since a FlatBuffers builder
            // cannot start an object while a table is open.
            StringOffset address = builder.CreateString("127.0.0.1");
            // ulong.MaxValue checks that the 64-bit id comes back with no truncation or change of
            // sign.
            Offset<NetMatchJoinReservedRoomRequest> reserved = NetMatchJoinReservedRoomRequest.CreateNetMatchJoinReservedRoomRequest(builder, ulong.MaxValue, 2ul, 3ul, address, (ushort)7777);
            Offset<NetMatchLeaveMatchMakingResponse> leave = NetMatchLeaveMatchMakingResponse.CreateNetMatchLeaveMatchMakingResponse(builder, false);
            // The params array is built first, so all five NetMessageTable entries exist before
            // the vector is created.
            byte[] data = Envelope(builder,
                NetMessageTable.CreateNetMessageTable(builder, NetMessageType.NetMatchPingResponse, ping.Value),
                NetMessageTable.CreateNetMessageTable(builder, NetMessageType.NetMatchErrorResponse, error.Value),
                NetMessageTable.CreateNetMessageTable(builder, NetMessageType.NetMatchNumSearchingUpdate, searching.Value),
                NetMessageTable.CreateNetMessageTable(builder, NetMessageType.NetMatchJoinReservedRoomRequest, reserved.Value),
                NetMessageTable.CreateNetMessageTable(builder, NetMessageType.NetMatchLeaveMatchMakingResponse, leave.Value));

            var handler = new MessageHandler();
            var order = new List<string>();
            handler.RegisterMessage<NetMatchPingResponse>(NetMessageType.NetMatchPingResponse, m => order.Add("ping " + m.Success));
            // The enum code prints by name here and in the expected list, so both strings are
            // built the same way.
            handler.RegisterMessage<NetMatchErrorResponse>(NetMessageType.NetMatchErrorResponse, m => order.Add("error " + m.Code));
            handler.RegisterMessage<NetMatchJoinReservedRoomRequest>(NetMessageType.NetMatchJoinReservedRoomRequest,
                m => order.Add($"reserved {m.MatchingId} {m.RoomId} {m.HandoffId} {m.ServerAddres}:{m.ServerPort}"));
            handler.RegisterMessage<NetMatchLeaveMatchMakingResponse>(NetMessageType.NetMatchLeaveMatchMakingResponse, m => order.Add("leave " + m.Success));
            handler.GetIncomingMessages(data);

            Assert.Equal(new[]
            {
                "ping True",
                "error " + NMatchError.VersionMismatch,
                $"reserved {ulong.MaxValue} 2 3 127.0.0.1:7777",
                "leave False",
            }, order);
        }

        [Fact]
        public void SecondRegistrationIsIgnoredUntilUnregistered()
        {
            // The connection states register on enter and unregister on leave; a state entered
            // while another's handler is still registered does not take it over.
            FlatBufferBuilder builder = new FlatBufferBuilder(1024);
            Offset<NetMatchNumSearchingUpdate> searching = NetMatchNumSearchingUpdate.CreateNetMatchNumSearchingUpdate(builder, 5u);
            byte[] data = Envelope(builder, NetMessageType.NetMatchNumSearchingUpdate, searching.Value);

            var handler = new MessageHandler();
            var got = new List<string>();
            handler.RegisterMessage<NetMatchNumSearchingUpdate>(NetMessageType.NetMatchNumSearchingUpdate, m => got.Add("first " + m.NumSearching));
            // A second registration for the same type is ignored, so the first callback stays in
            // place.
            handler.RegisterMessage<NetMatchNumSearchingUpdate>(NetMessageType.NetMatchNumSearchingUpdate, m => got.Add("second " + m.NumSearching));
            handler.GetIncomingMessages(data);
            // After UnRegisterMessage, the next read of the same bytes calls nothing.
            handler.UnRegisterMessage(NetMessageType.NetMatchNumSearchingUpdate);
            handler.GetIncomingMessages(data);
            // A new registration after unregistering takes effect.
            handler.RegisterMessage<NetMatchNumSearchingUpdate>(NetMessageType.NetMatchNumSearchingUpdate, m => got.Add("third " + m.NumSearching));
            handler.GetIncomingMessages(data);

            // There is no "second" entry, and the read between unregistering and the third
            // registration added nothing.
            Assert.Equal(new[] { "first 5", "third 5" }, got);
        }

        [Fact]
        public void JoinRoomResponseCarriesTheGameData()
        {
            // Built as ArenaStars.CreateFakeGame builds it, sent in the envelope as the match
            // server does, and read by the handler JoinMultiServerState registers.
            FlatBufferBuilder builder = new FlatBufferBuilder(1024);
            Offset<PlayerData>[] players = new Offset<PlayerData>[2];
            for (int i = 0; i < 2; ++i)
            {
                // Hero and engine ids of 100+i and 200+i, with levels 5 and 6, so the two players
                // can be told apart on read-back.
                Offset<PRIDALIN.ArenaStars.fb.CardInst> hero = PRIDALIN.ArenaStars.fb.CardInst.CreateCardInst(builder, 100 + i, 5, 0);
                Offset<PRIDALIN.ArenaStars.fb.CardInst> engine = PRIDALIN.ArenaStars.fb.CardInst.CreateCardInst(builder, 200 + i, 6, 0);
                Offset<CardButtonData>[] cardButtons = new Offset<CardButtonData>[3];
                // Card button j gets slot j, id 300+j and cooldown 0.5*j, so the cooldowns are 0,
                // 0.5 and 1.0.
                for (int j = 0; j < 3; ++j)
                    cardButtons[j] = CardButtonData.CreateCardButtonData(builder, (sbyte)j, 300 + j, 0.5f * j);
                VectorOffset cardButtonsVector = PlayerData.CreateCardButtonsVector(builder, cardButtons);
                Offset<AbilityButtonData>[] abilityButtons = new Offset<AbilityButtonData>[3];
                // Ability slots run in reverse (2, 1, 0) and only the middle one can be used, so
                // both the order and the booleans are checked.
                for (int j = 0; j < 3; ++j)
                    abilityButtons[j] = AbilityButtonData.CreateAbilityButtonData(builder, (sbyte)(2 - j), 400 + j, 1.25f, j == 1);
                VectorOffset abilityButtonsVector = PlayerData.CreateAbilityButtonsVector(builder, abilityButtons);
                Offset<PRIDALIN.ArenaStars.fb.CardInst>[] equipped = new Offset<PRIDALIN.ArenaStars.fb.CardInst>[6];
                // Equipped cards get ids 500 to 505 and levels 1 to 6.
                for (int j = 0; j < 6; ++j)
                    equipped[j] = PRIDALIN.ArenaStars.fb.CardInst.CreateCardInst(builder, 500 + j, j + 1, 0);
                VectorOffset equippedVector = PlayerData.CreateEquippedCardsVector(builder, equipped);
                // Every nested object, string and vector is created before CreatePlayerData opens
                // the player's table; the zero and None arguments are fields this test does not
                // read.
                players[i] = PlayerData.CreatePlayerData(builder, 9000u + (uint)i, (sbyte)i, builder.CreateString("player" + i), hero, engine, equippedVector, 0, 0ul, 17 + i, 30u + (uint)i, ePlayerType.Player, false, 0, eAIPlayStyleType.None, 0f, cardButtonsVector, abilityButtonsVector);
            }
            VectorOffset playersVector = GameData.CreatePlayerDataVector(builder, players);
            // 65535 is the top of the ushort range, which checks that the arena id reads back
            // unsigned.
            Offset<RoomData> room = RoomData.CreateRoomData(builder, (ushort)65535);
            Offset<GameData> gameData = GameData.CreateGameData(builder, room, playersVector);
            Offset<NetMultiJoinRoomResponse> response = NetMultiJoinRoomResponse.CreateNetMultiJoinRoomResponse(builder, gameData, 0);
            byte[] data = Envelope(builder, NetMessageType.NetMultiJoinRoomResponse, response.Value);

            var handler = new MessageHandler();
            var got = new List<NetMultiJoinRoomResponse>();
            handler.RegisterMessage<NetMultiJoinRoomResponse>(NetMessageType.NetMultiJoinRoomResponse, got.Add);
            handler.GetIncomingMessages(data);

            // GameData is a nullable view into the buffer, and Value throws if the field is
            // absent.
            GameData game = Assert.Single(got).GameData.Value;
            Assert.Equal((ushort)65535, game.RoomData.Value.ArenaId);
            Assert.Equal(2, game.PlayerDataLength);
            for (int i = 0; i < 2; ++i)
            {
                PlayerData player = game.PlayerData(i).Value;
                Assert.Equal(9000u + (uint)i, player.Id);
                Assert.Equal((sbyte)i, player.Team);
                Assert.Equal("player" + i, player.Name);
                Assert.Equal(17 + i, player.ProfileIconId);
                Assert.Equal(30u + (uint)i, player.PlayerLevel);
                Assert.Equal(100 + i, player.HeroCardInst.Value.CardDefId);
                Assert.Equal(6, player.EngineCardInst.Value.Level);
                Assert.Equal(6, player.EquippedCardsLength);
                // Each equipped card is compared as an (id, level) tuple, so a mismatch shows both
                // values.
                for (int j = 0; j < 6; ++j)
                    Assert.Equal((500 + j, j + 1), (player.EquippedCards(j).Value.CardDefId, player.EquippedCards(j).Value.Level));
                Assert.Equal(3, player.CardButtonsLength);
                Assert.Equal(3, player.AbilityButtonsLength);
                for (int j = 0; j < 3; ++j)
                {
                    CardButtonData card = player.CardButtons(j).Value;
                    Assert.Equal(((sbyte)j, 300 + j, 0.5f * j), (card.SlotIndex, card.CardDefId, card.Cooldown));
                    AbilityButtonData ability = player.AbilityButtons(j).Value;
                    Assert.Equal(((sbyte)(2 - j), 400 + j, 1.25f, j == 1), (ability.SlotIndex, ability.AbilityDefId, ability.Cooldown, ability.CanUse));
                }
            }
        }

        [Fact]
        public void SizePrefixedMessageReadsPastItsLength()
        {
            FlatBufferBuilder builder = new FlatBufferBuilder(1024);
            Offset<NetMultiJoinRoomRequest> join = NetMultiJoinRoomRequest.CreateNetMultiJoinRoomRequest(builder, 11ul, 22ul, 33ul);
            Offset<NetMessageTable> table = NetMessageTable.CreateNetMessageTable(builder, NetMessageType.NetMultiJoinRoomRequest, join.Value);
            VectorOffset messages = NetMessage.CreateMessageVector(builder, new Offset<NetMessageTable>[] { table });
            // FinishSizePrefixedNetMessageBuffer writes a 4-byte length before the root. Envelope
            // is not used here because it finishes without that prefix.
            NetMessage.FinishSizePrefixedNetMessageBuffer(builder, NetMessage.CreateNetMessage(builder, Time, Version, messages));
            byte[] data = builder.SizedByteArray();

            // The prefix counts the bytes after itself, so it equals the array length minus
            // SizePrefixLength.
            Assert.Equal(data.Length - FlatBufferConstants.SizePrefixLength, BitConverter.ToInt32(data, 0));
            // The ByteBuffer starts past the prefix. Reading from byte 0 would take the length as
            // the root offset.
            NetMessage message = NetMessage.GetRootAsNetMessage(new ByteBuffer(data, FlatBufferConstants.SizePrefixLength));
            // Data<T> reads the union's payload as the type asked for, so the caller must choose
            // the type that matches the message type.
            NetMultiJoinRoomRequest read = message.Message(0).Value.Data<NetMultiJoinRoomRequest>().Value;
            Assert.Equal((11ul, 22ul, 33ul), (read.MatchingId, read.RoomId, read.HandoffId));
        }

        [Fact]
        public void TruncatedMessageThrowsFromTheReader()
        {
            // MessageHandler does not check lengths: reading past the end of a cut buffer throws
            // out of GetIncomingMessages, and no callback has run.
            FlatBufferBuilder builder = new FlatBufferBuilder(1024);
            Offset<NetMatchNumSearchingUpdate> searching = NetMatchNumSearchingUpdate.CreateNetMatchNumSearchingUpdate(builder, 9u);
            byte[] data = Envelope(builder, NetMessageType.NetMatchNumSearchingUpdate, searching.Value);

            var handler = new MessageHandler();
            int calls = 0;
            handler.RegisterMessage<NetMatchNumSearchingUpdate>(NetMessageType.NetMatchNumSearchingUpdate, m => calls++);
            // With half the buffer kept, offsets read from the first half point past the end, and
            // ByteBuffer's bounds check throws ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => handler.GetIncomingMessages(data.AsSpan(0, data.Length / 2).ToArray()));
            // Two bytes cannot hold even the 4-byte root offset.
            Assert.Throws<ArgumentOutOfRangeException>(() => handler.GetIncomingMessages(new byte[2]));
            Assert.Equal(0, calls);
        }
    }
}
