using System.Collections.Generic;
using System.IO;
using System.Reflection;
using FlatBuffers;
using PRIDALIN.ArenaStars;
using PRIDALIN.ArenaStars.fb;
using UnityEngine;
using Xunit;
using fb = PRIDALIN.ArenaStars.fb;

// Match updates the match server stand-in never sends (props) and exact values on the wire, fed to
// Game in the scene the program builds (PlayerScene through GameRun, on the main screen).
public class BattleTests
{
	const byte PRINCESS_DEF = 1, ENGINE_DEF = 1, PROJECTILE_DEF = 1, PROP_DEF = 1;
	/// <summary>Our player's id, the account the start made; theirs is the next.</summary>
	static uint myId;

	/// <summary>
	/// The room the match server hands out on joining, built with the fb tables: two players, the
	/// first of them us, each with three card buttons and three ability buttons.
	/// </summary>
	static NetMultiJoinRoomResponse JoinRoomResponse(uint myId, uint theirId, ushort arenaId)
	{
		var builder = new FlatBufferBuilder(1024);
		var players = new Offset<fb.PlayerData>[2];
		uint[] ids = { myId, theirId };
		for (int team = 0; team < 2; team++)
		{
			var hero = fb.CardInst.CreateCardInst(builder, PRINCESS_DEF, 1, 0);
			var engine = fb.CardInst.CreateCardInst(builder, ENGINE_DEF, 1, 0);
			var cards = new Offset<CardButtonData>[3];
			var abilities = new Offset<AbilityButtonData>[3];
			for (int i = 0; i < 3; i++)
			{
				cards[i] = CardButtonData.CreateCardButtonData(builder, (sbyte)i, 1, 0f);
				abilities[i] = AbilityButtonData.CreateAbilityButtonData(builder, (sbyte)i, 1, 0f, false);
			}
			var cardsVector = fb.PlayerData.CreateCardButtonsVector(builder, cards);
			var abilitiesVector = fb.PlayerData.CreateAbilityButtonsVector(builder, abilities);
			var equipped = fb.PlayerData.CreateEquippedCardsVector(builder, new Offset<fb.CardInst>[0]);
			players[team] = fb.PlayerData.CreatePlayerData(builder, ids[team], (sbyte)team, builder.CreateString("player" + team), hero, engine, equipped, 0, 0ul, 1, 1, ePlayerType.Player, false, 0, eAIPlayStyleType.None, 0f, cardsVector, abilitiesVector);
		}
		var playersVector = GameData.CreatePlayerDataVector(builder, players);
		var room = RoomData.CreateRoomData(builder, arenaId);
		var gameData = GameData.CreateGameData(builder, room, playersVector);
		builder.Finish(NetMultiJoinRoomResponse.CreateNetMultiJoinRoomResponse(builder, gameData, 20).Value);
		return NetMultiJoinRoomResponse.GetRootAsNetMultiJoinRoomResponse(builder.DataBuffer);
	}

	/// <summary>A game update as the match server writes it.</summary>
	class UpdateWriter
	{
		readonly MemoryStream _stream = new MemoryStream();
		readonly BinaryWriter _w;
		public UpdateWriter() { _w = new BinaryWriter(_stream); }

		// The two-byte form: 0.008 steps around 16383.
		void Compressed(float f) { _w.Write((short)(Mathf.RoundToInt(f / 0.008f) + 16383)); }
		void Vector(Vector3 v) { Compressed(v.x); Compressed(v.y); Compressed(v.z); }

		public UpdateWriter Count(int n) { _w.Write((byte)n); return this; }

		public UpdateWriter Unit(byte id, bool create, UnitType type, byte defId, byte team, Vector3 pos, float hp, float maxHp, ushort damage = 0, bool dead = false)
		{
			_w.Write(id);
			_w.Write((byte)(create ? 1 : 0));
			if (create)
			{
				_w.Write(defId); _w.Write((byte)1); _w.Write((byte)type); _w.Write(team);
			}
			_w.Write((byte)((dead ? 128 : 0) | (damage > 0 ? 4 : 0)));
			// Visible, max and current health, animation and position all sent.
			_w.Write((byte)(16 | 8 | 4 | 2 | 1));
			Vector(pos);
			_w.Write((byte)eSpineAnimationType.Idle);
			_w.Write(hp);
			_w.Write(maxHp);
			if (damage > 0)
			{
				_w.Write(damage); _w.Write(-1);
			}
			_w.Write(0f); _w.Write(1f);
			if (dead)
			{
				_w.Write(0.1f);
			}
			_w.Write((byte)0);
			return this;
		}

		public UpdateWriter Player(uint id, byte team, float mana)
		{
			for (int i = 0; i < 3; i++) { Compressed(0f); _w.Write((byte)1); _w.Write(true); }
			for (int i = 0; i < 3; i++) { _w.Write((byte)1); _w.Write(0f); _w.Write(true); }
			_w.Write(id); _w.Write(team); _w.Write(0f); _w.Write(0); Compressed(mana);
			// Next card 1, level 1, no deaths, three hero lives.
			_w.Write((ushort)(1 | (1 << 8) | (3 << 14)));
			_w.Write((byte)0);
			return this;
		}

		public UpdateWriter Projectile(byte id, bool create, byte team, byte owner, Vector3 pos, bool disposed)
		{
			_w.Write(id);
			_w.Write((byte)(create ? 1 : 0));
			if (create)
			{
				_w.Write(PROJECTILE_DEF); _w.Write(team); _w.Write(owner); _w.Write((byte)0);
			}
			Vector(pos);
			_w.Write((byte)(disposed ? 1 : 0));
			return this;
		}

		/// <summary>The projectile deaths: each id with where it ended (projectile 1 here, or none).</summary>
		public UpdateWriter ProjectileDeaths(byte count, Vector3 pos)
		{
			_w.Write(count);
			if (count > 0)
			{
				_w.Write((byte)1); Vector(pos);
			}
			return this;
		}

		public UpdateWriter Prop(byte id, byte team, Vector3 pos, bool disposed)
		{
			_w.Write(id); _w.Write(team); _w.Write(PROP_DEF); Vector(pos); _w.Write((byte)(disposed ? 1 : 0));
			return this;
		}

		public UpdateWriter EndData(int winner, uint kos0, uint kos1)
		{
			_w.Write(winner); _w.Write(true); _w.Write(false);
			_w.Write((byte)0); _w.Write(myId); _w.Write(kos0); _w.Write(winner == 0 ? 30 : -30);
			_w.Write((byte)1); _w.Write(myId + 1); _w.Write(kos1); _w.Write(winner == 1 ? 30 : -30);
			return this;
		}

		/// <summary>The packet as the match server sends it: type, packet id, state and state time, then the body.</summary>
		public byte[] Build(ushort packetId, eGameState state, float stateTime)
		{
			_w.Flush();
			var packet = new MemoryStream();
			var header = new BinaryWriter(packet);
			header.Write((byte)0); // PACKET_TYPE_GAMEUPDATE
			header.Write(packetId);
			header.Write((byte)state);
			header.Write(stateTime);
			header.Write(_stream.ToArray());
			return packet.ToArray();
		}
	}

	/// <summary>
	/// Units of both teams, a projectile and a prop for one tick: our princess at x, theirs and the
	/// two engines fixed.
	/// </summary>
	static byte[] Tick(ushort packetId, float time, bool create, float myX, float theirHp, ushort damage, bool projectileGone, bool propGone)
	{
		var w = new UpdateWriter().Count(4)
			.Unit(1, create, UnitType.Princess, PRINCESS_DEF, 0, new Vector3(myX, 0f, 0f), 1000f, 1000f)
			.Unit(2, create, UnitType.Princess, PRINCESS_DEF, 1, new Vector3(4f, 0f, 0f), theirHp, 1000f, damage)
			.Unit(3, create, UnitType.Engine, ENGINE_DEF, 0, new Vector3(-6f, 0f, 0f), 3000f, 3000f)
			.Unit(4, create, UnitType.Engine, ENGINE_DEF, 1, new Vector3(6f, 0f, 0f), 3000f, 3000f)
			.Count(2).Player(myId, 0, 2f).Player(myId + 1, 1, 2f)
			.Count(1).Projectile(1, create, 0, 1, new Vector3(myX + 1f, 1f, 0f), projectileGone)
			.ProjectileDeaths(projectileGone ? (byte)1 : (byte)0, new Vector3(myX + 1f, 1f, 0f))
			.Count(1).Prop(1, 0, new Vector3(0f, 0f, 2f), propGone)
			.Count(0);
		return w.Build(packetId, eGameState.Match, time);
	}

	[Fact]
	public void MatchUpdatesCreateMoveDamageAndRemoveTheBattlesObjectsUntilTheMatchEnds()
	{
		using (var run = new Tests.Jobs.GameRun())
		{
			run.StartNewPlayer();
			myId = PlayerManager.playerData.id;
			var arenaStars = ArenaStars.instance;
			// The room's packets reach Game through the join state, as TTServerConnection hands them on.
			var room = new JoinMultiServerState();
			var connection = new TTServerConnection { state = room };
			var game = new Game(connection, JoinRoomResponse(myId, myId + 1, 0));
			arenaStars.SetGameReferences(game);
			Assert.Equal(0, game.OurTeamId);
			Assert.Equal("player1", game.theirPlayerData.name);
			game.Load();

			// The first tick of the match creates every unit, the projectile and the prop.
			room.OnNetPacket(Tick(1, 0.05f, true, -4f, 1000f, 0, false, false));
			for (int i = 2; i <= 4; i++)
			{
				room.OnNetPacket(Tick((ushort)i, 0.05f * i, false, -4f + 0.5f * (i - 1), 1000f, 0, false, false));
			}
			for (int frame = 0; frame < 10; frame++)
			{
				EngineLoop.Tick(0.05f);
				game.Tick(0.05f);
			}
			Assert.Equal(eGameState.Match, game.gameState);
			Assert.Equal(4, game.GetUnits().Count);
			Assert.Same(game.GetUnit(1), Game.currentPrincessAvatar);
			Assert.Same(game.GetUnit(2), Game.opponentPrincessAvatar);
			Assert.Single(Game.currentProjs);
			Assert.Single(Game.currentProps);
			// Our princess walked from x = -4 towards -2.5 with the buffered ticks.
			float x = Game.currentPrincessAvatar.transform.position.x;
			Assert.True(x > -4f + 0.01f, "princess at " + x);

			// Their princess is hit for 250; the projectile ends (in the deaths list) and the prop is disposed.
			room.OnNetPacket(Tick(5, 0.25f, false, -2.5f, 750f, 250, true, true));
			room.OnNetPacket(Tick(6, 0.3f, false, -2.5f, 750f, 0, true, true));
			for (int frame = 0; frame < 10; frame++)
			{
				EngineLoop.Tick(0.05f);
				game.Tick(0.05f);
			}
			Assert.Equal(0.75f, Game.opponentPrincessAvatar.healthPercent, 2);
			Assert.Empty(Game.currentProjs);
			Assert.Empty(Game.currentProps);

			// The end: team 0 wins on their princess's last KO.
			var end = new UpdateWriter().Count(0).Count(2).Player(myId, 0, 0f).Player(myId + 1, 1, 0f).Count(0).Count(0).Count(0).Count(0).EndData(0, 3, 0)
				.Build(7, eGameState.PostMatch, 0.35f);
			room.OnNetPacket(end);
			Assert.Equal(eGameState.PostMatch, game.gameState);
			Assert.NotNull(game.results);
			Assert.Equal(0, game.results.WinningTeam);
			Assert.Equal(3u, game.results.Team0Data.HeroKOs);
			Assert.Equal(30, game.results.Team0Data.TrophyDelta);
		}
	}
}
