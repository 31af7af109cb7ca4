/*
 * Runs the client side of a networked battle. Server packets are decoded into MatchUpdate objects,
 * and the avatars for units, projectiles and props are kept in step with them. During Match and
 * Overtime, updates are buffered in packet-id order, and each Tick interpolates avatars from the
 * oldest buffered update toward the next one; in other states each newer update is applied
 * directly. Local taps, summons and ability uses go back to the server as FlatBuffers messages,
 * while pooled visual effects are ticked and despawned, the camera follows the princesses, and
 * end-of-match sequences run as coroutines. The constructor must run before Load, Load before
 * Tick, and Cleanup releases all avatars and the server-event subscription.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Linq;
using FlatBuffers;
using PRIDALIN.ArenaStars.fb;

namespace PRIDALIN.ArenaStars
{
	public class Game
	{
		public const float UPDATE_FRAME_BUFFER_LENGTH = .1f;
		/// <summary>
		/// Set by the constructor to the most recently created Game; static helpers such as
		/// TimeSinceLastUpdate read through it.
		/// </summary>
		public static Game instance;


		// Int value for how updates are sorted visually (ordered from lowest to highest in the list)
		static readonly Dictionary<UnitType, int> _unitVisualSortOrder = new Dictionary<UnitType, int>()
		{
			{ UnitType.Manakin, 0 },
			{ UnitType.Minion, 1 },
			{ UnitType.TeamFighter, 2 },
			{ UnitType.Engine, 3 },
			{ UnitType.Princess, 4 }
		};

		public const float MAX_ERROR_SNAP_DISTANCE = 2.0f;
		public const float OFFSET_ERROR_RELAX_RATE = 1.0f;

		/// <summary>
		/// Compared with a squared distance, so the real radius is about 0.316 world units (the
		/// square root of 0.1).
		/// </summary>
		public const float SQR_CLICK_DISTANCE = .1f;
		/// <summary>
		/// In seconds; a new tap is sent only if more than this has passed since the last sent tap
		/// or the tap moved beyond the click radius.
		/// </summary>
		public const float LAST_CLICK_TIMEOUT = 1f;
		/// <summary>
		/// Reset on each non-UI press and advanced by dt on every Tick whatever the state; a hold
		/// force-moves once it reaches gameDef.holdToForceMoveTime.
		/// </summary>
		public float clickNHoldTimer = 0f;
		/// <summary>
		/// True from a non-UI press until release or until the hold force-move fires, so one press
		/// sends at most one force move.
		/// </summary>
		public bool clickHeld = false;
		public TutorialUnit tutorialUnitPrefab;
		public UnitAvatar unitPrefab;
		public EngineAvatar enginePrefab;
		public ProjectileAvatar projectilePrefab;
		public PropAvatar propPrefab;
		public Arena arenaPrefab;
		public GameDef gameDef;
		/// <summary>
		/// Id of the latest game update packet read, as the ushort from its header.
		/// </summary>
		public ushort packetId;
		/// <summary>
		/// Mirrors the server's state; it changes only in ChangeGameState, when an incoming update
		/// carries a different state.
		/// </summary>
		public eGameState gameState;
		/// <summary>
		/// Server state time. It gates direct updates outside the match, is taken from the older
		/// update at each BeginNextLerp, and is reset to 0 on entering Overtime.
		/// </summary>
		public float stateTime;
		/// <summary>
		/// Both princess references are assigned by team in CreateUnit; the camera and the final KO
		/// sequence read them.
		/// </summary>
		public static UnitAvatar currentPrincessAvatar;
		public static UnitAvatar opponentPrincessAvatar;
		/// <summary>
		/// These static lists mirror the id lookups below and are what Tick iterates; every create
		/// or remove path updates both.
		/// </summary>
		public static List<UnitAvatar> currentUnits = new List<UnitAvatar>();
		public static List<ProjectileAvatar> currentProjs = new List<ProjectileAvatar>();
		public static List<PropAvatar> currentProps = new List<PropAvatar>();
		/// <summary>
		/// Buffer kept sorted by ascending packetId; Tick consumes its head only while two or more
		/// entries exist.
		/// </summary>
		public List<MatchUpdate> matchUpdates = new List<MatchUpdate>();
		public List<EngineAvatar> engines = new List<EngineAvatar>();
		/// <summary>
		/// Keyed by unit id; used for lookups, draw-order sorting, rejoin reconciliation and
		/// cleanup.
		/// </summary>
		private Dictionary<uint, UnitAvatar> _unitLookup = new Dictionary<uint, UnitAvatar>();
		private Dictionary<uint, ProjectileAvatar> _projLookup = new Dictionary<uint, ProjectileAvatar>();
		private Dictionary<uint, PropAvatar> _propLookup = new Dictionary<uint, PropAvatar>();
		/// <summary>
		/// Ids passed to DestroyUnit; CreateUnit returns null for these, so a late create frame
		/// cannot revive a destroyed unit.
		/// </summary>
		private HashSet<uint> _deadUnits = new HashSet<uint>();
		/// <summary>
		/// Advances by dt during the match and is snapped to the older update's stateTime at each
		/// lerp; it drives round changes and MatchTime.
		/// </summary>
		private float _localMatchTimer;
		/// <summary>
		/// Time since the current lerp began. BeginNextLerp subtracts the previous pair's gap and
		/// clamps at 0, so 0.12 elapsed with a 0.1 gap leaves 0.02.
		/// </summary>
		private float _deltaTimer;
		private GenEffect _genEffectPrefab;
		private ParticleSystem _unitDeathParticlePrefab;
		/// <summary>
		/// Each active-effect list is scanned every Tick, and finished entries are despawned back
		/// to the pool.
		/// </summary>
		private List<GenEffect> _activeGenEffects = new List<GenEffect>();
		private List<PrefabEffect> _activePrefabEffects = new List<PrefabEffect>();
		private List<TracerEffect> _activeTracerEffects = new List<TracerEffect>();
		private List<ParticleSystem> _activeParticleSystems = new List<ParticleSystem>();
		private List<SpineBoneParticleJunction> _particleJunctions = new List<SpineBoneParticleJunction>();

		/// <summary>
		/// Older update of the pair currently being interpolated; _nextFrame is the newer one.
		/// </summary>
		public MatchUpdate lastFrame;
		private MatchUpdate _nextFrame;
		private bool _bufferComplete;
		/// <summary>
		/// Time gap between lastFrame and _nextFrame, subtracted from _deltaTimer when the next
		/// lerp begins.
		/// </summary>
		private float _currentBufferDelta;
		/// <summary>
		/// Starts at float.MaxValue so the first tap always passes the timeout test.
		/// </summary>
		private float lastClickTime = float.MaxValue;
		private Vector3 lastClickPos = default(Vector3);
		/// <summary>
		/// Both spawn points are filled from the arena definition in CreateArena.
		/// </summary>
		public Vector3 princessOneSpawn;
		public Vector3 princessTwoSpawn;

		/// <summary>
		/// Only one tap marker exists at a time; it is killed before a new one is made.
		/// </summary>
		private GenEffect _tapGroundEffect;
		public GenEffectDef tapGroundEffectDef;

		/// <summary>
		/// May be null, as in the scripted battle; SendClientLoaded returns early in that case.
		/// </summary>
		private TTServerConnection _connection;
		/// <summary>
		/// Copied from the first update that carries match-end data and not overwritten afterwards;
		/// the end sequences read WinningTeam and finalKO from it.
		/// </summary>
		public MatchUpdate.MatchEndData results;
		private Arena _arena;
		public PrincessRoomData roomData;
		public List<PrincessPlayerData> playerData;
		public PrincessPlayerData myPlayerData;
		/// <summary>
		/// Team of the player identified as local in CreateInitialState; TheirTeamId assumes teams
		/// 0 and 1.
		/// </summary>
		private int _myTeamId;
		public PrincessPlayerData theirPlayerData;
		/// <summary>
		/// Set by SetVisuallyFlipped and passed to the arena so the board renders mirrored.
		/// </summary>
		public bool visuallyFlip = false;

		public bool debugInit;
		public bool debugCheck;

		/// <summary>
		/// Stops repeated Disconnect events from starting more reconnects; a Connect event clears
		/// it.
		/// </summary>
		private bool _attemptingReconnect;
		/// <summary>
		/// Raised by the connection callback and consumed by the next match update, which kills
		/// avatars missing from that update.
		/// </summary>
		private bool _rejoinedRoom;

		/// <summary>
		/// Server tick rate taken from the join response.
		/// </summary>
		public int packetSendFrequency;
		/// <summary>
		/// Camera position after flipping. UpdateCamera adds it to the follow point, Cleanup
		/// restores it, and the KO zoom scales it.
		/// </summary>
		private Vector3 _initialCameraOffset;

		public bool aIDisabled;
		public bool princessGodMode;
		public bool engineGodMode;
		public bool teamFighterGodMode;
		public bool infiniteMana;
		public bool noCoolDown;
		public bool noTimeLimit;
		public bool noKillLimit;
		public bool noRespawn;

		/// <summary>
		/// Centered on the origin and sized by the arena's camera bounds; set in Load and used to
		/// clamp the camera target.
		/// </summary>
		private Bounds _camGroundBounds;
		private Vector3 _targetCameraPos = Vector3.zero;
		private Vector3 _currentCameraPos = Vector3.zero;

		/// <summary>
		/// Reassigned while the match timer passes round start times; onLastRound tells whether it
		/// is the final round entry.
		/// </summary>
		public MatchRoundData currentRound;
		public bool onLastRound;

		/// <summary>
		/// The order matters. Listeners are hooked first, then instance is published and prefabs
		/// loaded, and CreateInitialState fills the player data and team id that Load needs. The
		/// server-event subscription is made only if ArenaStars.instance exists, and Cleanup
		/// removes it.
		/// </summary>
		public Game(TTServerConnection connection, NetMultiJoinRoomResponse joinRoomMsg)
		{
			SetConnection(connection);
			packetSendFrequency = joinRoomMsg.TickRate;
			instance = this;
			_genEffectPrefab = TinyRes.LoadRes<GenEffect>("GenEffect");
			GenEffectDef.LoadAndCacheGenEffectDef(eGenEffectType.GETapGroundEffect, ref tapGroundEffectDef);
			GameObject particlePrefab = TinyRes.LoadResFromBundle<GameObject>(eAssetBundleType.fx, "SparklesParticles_Sys");
			_unitDeathParticlePrefab = particlePrefab.GetComponent<ParticleSystem>();
			CreateInitialState(joinRoomMsg);
			if (ArenaStars.instance != null)
			{
				ArenaStars.instance.OnServerEvent += OnServerEvent;
			}

			currentRound = null;
			onLastRound = false;
		}

		public TTServerConnection Connection
		{
			get { return _connection; }
		}

		public TeamColorDef OurTeamColor
		{
			get { return gameDef.ourColors; }
		}

		/// <summary>
		/// Any own team id other than 0 maps the opponent to 0.
		/// </summary>
		public int TheirTeamId
		{
			get { return _myTeamId == 0 ? 1 : 0; }
		}

		public int OurTeamId
		{
			get { return _myTeamId; }
		}

		public TeamColorDef TheirTeamColor
		{
			get { return gameDef.theirColors; }
		}

		/// <summary>
		/// Any id not equal to ours, including -1, gets the opponent's colors.
		/// </summary>
		public TeamColorDef GetTeamColor(int teamId)
		{
			return teamId == _myTeamId ? OurTeamColor : TheirTeamColor;
		}

		public float MatchTime
		{
			get { return _localMatchTimer; }
		}


		/// <summary>
		/// A Disconnect that arrives while a reconnect is pending is ignored; only a Connect
		/// re-arms the next reconnect attempt.
		/// </summary>
		void OnServerEvent(eServerConnectionEvent e, ConnectionState state)
		{
			if (e == eServerConnectionEvent.Connect)
			{
				_attemptingReconnect = false;
			}
			else if (e == eServerConnectionEvent.Disconnect && !_attemptingReconnect)
			{
				_attemptingReconnect = true;
				ArenaStars.instance.ReconnectToMultiServer();
			}
		}

		/// <summary>
		/// Detaching from the old connection first means its state stops calling into this game
		/// before the new one is hooked.
		/// </summary>
		public void SetConnection(TTServerConnection connection)
		{
			RemoveConnectionListeners();
			_connection = connection;
			HookupConnectionListeners();
		}

		/// <summary>
		/// Setting NotInitialized makes Tick skip all match logic. The screen and game are then
		/// torn down, the home screen shown and a lost-connection popup queued.
		/// </summary>
		public void OnGamePlayLostConnection()
		{
			gameState = eGameState.NotInitialized;
			ScreenGame.instance.CleanupButtons();
			ArenaStars.instance.CleanupGame();
			ArenaStars.instance.ShowMainScreen(eMainSelectionType.Home);
			ArenaStars.QueuePopupDialogue(new PopupDialogueContent()
			{
				title = TinyLoc.GetText("ui_connection_lost_title"),
				message = TinyLoc.GetText("ui_connection_lost_message"),
				buttonText = TinyLoc.GetText("ui_common_ok")
			});
		}

		/// <summary>
		/// Flips when team 0 prefers the left side or team 1 does not; for example team 1 with
		/// preferLeftSide false gives a flip. A flipped camera ends at positive z with yaw 180, an
		/// unflipped one at non-positive z with yaw 0, and pitch is kept.
		/// </summary>
		public void SetVisuallyFlipped(int myTeamId)
		{
			bool baseFlip = ArenaStars.localSettings.preferLeftSide;
			visuallyFlip = myTeamId == 0 && baseFlip || myTeamId == 1 && !baseFlip;
			Camera c = ArenaStars.BattleCamera;
			bool flipNeeded = visuallyFlip ? c.transform.position.z < 0f : c.transform.position.z > 0f;
			if (flipNeeded)
			{
				c.transform.position = c.transform.position.SetZ(c.transform.position.z*-1f);
			}
			float flipYValue = visuallyFlip ? 180f : 0f;
			c.transform.rotation = Quaternion.Euler(c.transform.rotation.eulerAngles.x, flipYValue, 0f);
			// Captured after the flip, so every later camera placement is relative to the flipped
			// position.
			_initialCameraOffset = c.transform.position;
		}

		/// <summary>
		/// Copies the FlatBuffers join data into local player objects. Every nullable entry is read
		/// with .Value, which throws if the entry is absent, so the server must send complete
		/// records.
		/// </summary>
		private void CreateInitialState(NetMultiJoinRoomResponse msg)
		{
			roomData = new PrincessRoomData();
			roomData.arenaId = msg.GameData.Value.RoomData.Value.ArenaId;
			playerData = new List<PrincessPlayerData>();
			for (int index = 0, count = msg.GameData.Value.PlayerDataLength; index < count; index++)
			{
				PlayerData? maybePlayerInfo = msg.GameData.Value.PlayerData(index);
				PrincessPlayerData localData = new PrincessPlayerData(DefManager.battleDefsFile.playerDef);
				localData.playerId = maybePlayerInfo.Value.Id;
				localData.team = maybePlayerInfo.Value.Team;
				localData.name = maybePlayerInfo.Value.Name;
				localData.trophies = maybePlayerInfo.Value.Trophies;
				localData.playerLevel = maybePlayerInfo.Value.PlayerLevel;
				localData.profileIconId = maybePlayerInfo.Value.ProfileIconId;
				localData.heroCard = new CardInst();
				localData.heroCard.cardDefId = maybePlayerInfo.Value.HeroCardInst.Value.CardDefId;
				localData.heroCard.level = maybePlayerInfo.Value.HeroCardInst.Value.Level;

				localData.equippedCards = new List<CardInst>();
				for (int i = 0, len = maybePlayerInfo.Value.EquippedCardsLength; i < len; i++)
				{
					fb.CardInst? cardInstMaybe = maybePlayerInfo.Value.EquippedCards(i);
					CardInst newInst = new CardInst();
					newInst.cardDefId = cardInstMaybe.Value.CardDefId;
					newInst.level = cardInstMaybe.Value.Level;
					localData.equippedCards.Add(newInst);
				}
				localData.cardButtons = new List<ArenaStarCardButtonData>();
				for (int i = 0, len = maybePlayerInfo.Value.CardButtonsLength; i < len; i++)
				{
					CardButtonData? cardButtonMaybe = maybePlayerInfo.Value.CardButtons(i);
					ArenaStarCardButtonData arenaStarCardButtonData = new ArenaStarCardButtonData();
					arenaStarCardButtonData.cardDefId = cardButtonMaybe.Value.CardDefId;
					arenaStarCardButtonData.slotIndex = cardButtonMaybe.Value.SlotIndex;
					arenaStarCardButtonData.cooldown = cardButtonMaybe.Value.Cooldown;
					// Card buttons start unusable, while ability buttons take the server's CanUse
					// value.
					arenaStarCardButtonData.canUse = false;
					localData.cardButtons.Add(arenaStarCardButtonData);
				}
				localData.abilityButtons = new List<PrincessAbilityButtonData>();
				for(int i = 0; i < maybePlayerInfo.Value.AbilityButtonsLength; i++)
				{
					AbilityButtonData? abilityButtonMaybe = maybePlayerInfo.Value.AbilityButtons(i);
					var abilityData = new PrincessAbilityButtonData
					{
						abilityDefId = abilityButtonMaybe.Value.AbilityDefId,
						slotIndex = abilityButtonMaybe.Value.SlotIndex,
						cooldown = abilityButtonMaybe.Value.Cooldown,
						canUse = abilityButtonMaybe.Value.CanUse
					};
					localData.abilityButtons.Add(abilityData);
				}
				playerData.Add(localData);
			}
			// The entry matching the local player id becomes myPlayerData and sets _myTeamId;
			// every other entry becomes theirPlayerData, so with more than two players the last
			// one wins. Load needs myPlayerData to be set here.
			for (int i = 0; i < playerData.Count; i++)
			{
				PrincessPlayerData local = playerData[i];
				bool isMyData = false;
				if (TutorialManager.InScriptedBattle == true)
				{
					isMyData = i==0;//If we are in the scrited tutorial, we cannot identify ourselves by UID, so just assume its the first player for now.
				}
				else
				{
					isMyData = local.playerId == PlayerManager.playerData.id;
				}
				if (isMyData)
				{
					myPlayerData = local;
					_myTeamId = local.team;
				}
				else
				{
					theirPlayerData = local;
				}
			}
		}

		/// <summary>
		/// Team 0 gets the first spawn; any other id gets the second.
		/// </summary>
		public Vector3 PrincessSpawnPos(int teamId)
		{
			return teamId == 0 ? princessOneSpawn : princessTwoSpawn;
		}

		/// <summary>
		/// The handlers are assigned rather than added, replacing whatever that state held. Nothing
		/// is hooked unless the state is a JoinMultiServerState.
		/// </summary>
		public void HookupConnectionListeners()
		{
			if (_connection != null && _connection.state is JoinMultiServerState)
			{
				JoinMultiServerState jss = _connection.state as JoinMultiServerState;
				jss.OnReceiveNetPacket = OnNetPacket;
				jss.OnRejoinedRoom = OnRejoinedRoom;
				jss.OnSummonTeamFighter = OnSummonTeamFighter;
			}
		}

		public void RemoveConnectionListeners()
		{
			if (_connection != null && _connection.state is JoinMultiServerState)
			{
				JoinMultiServerState jss = _connection.state as JoinMultiServerState;
				jss.OnReceiveNetPacket = null;
				jss.OnRejoinedRoom = null;
				jss.OnSummonTeamFighter = null;
			}
		}

		/// <summary>
		/// The flip must come before CreateArena because the arena reads visuallyFlip, and the
		/// camera bounds need the arena definition.
		/// </summary>
		public void Load()
		{
			SetVisuallyFlipped(myPlayerData.team);
			CreateArena((int)roomData.arenaId);
			_camGroundBounds = new Bounds(Vector3.zero, _arena.arenaDef.cameraBounds);
			MatchUpdate.PreCacheAll();
		}

		public void SendClientLoaded()
		{
			// A game with no connection (the scripted battle) has nobody to tell.
			if (_connection == null)
			{
				return;
			}
			// The ready request has no fields. It is wrapped in a NetMessageTable inside a
			// one-entry message vector with the connection's timestamp and message version.
			FlatBufferBuilder builder = new FlatBufferBuilder(1024);
			ClientReadyRequest.StartClientReadyRequest(builder);
			Offset<ClientReadyRequest> offset = ClientReadyRequest.EndClientReadyRequest(builder);
			builder.Finish(offset.Value);
			Offset<NetMessageTable> netMessageTable = NetMessageTable.CreateNetMessageTable(builder, NetMessageType.ClientReadyRequest, offset.Value);
			VectorOffset messageVector = NetMessage.CreateMessageVector(builder, new Offset<NetMessageTable>[] { netMessageTable });
			Offset<NetMessage> message = NetMessage.CreateNetMessage(builder, _connection.GetLocalTimeStamp(), _connection.GetMessageVersion(), messageVector);
			builder.Finish(message.Value);
			byte[] data = builder.SizedByteArray();
			_connection.Send(data, 0, true);
		}

		public void Disconnect()
		{
			_connection.ForceDisconnect();
		}

		private void OnRejoinedRoom()
		{
			_rejoinedRoom = true;
		}

		/// <summary>
		/// Dropped if no game screen exists.
		/// </summary>
		void OnSummonTeamFighter(SummonTeamFighterResponse msg)
		{
			if (ScreenGame.instance != null)
			{
				ScreenGame.instance.HandleSummonTeamFighterResponse(msg);
			}
		}

		/// <summary>
		/// Returns true for a duplicate packet id or for a packet older than the buffer head; an
		/// empty buffer accepts anything. Create frames in an older packet are queued on it so the
		/// caller can still spawn them. For example, with a head of 40, a packet 38 that carries a
		/// projectile create frame queues that projectile and is rejected.
		/// </summary>
		private bool ShouldIgnoreGameUpdate(MatchUpdate gameUpdate)
		{
			if (matchUpdates.Count == 0)
			{
				return false;
			}
			if (matchUpdates.Contains(a => a.packetId == gameUpdate.packetId))
			{
				Debug.LogWarning("Packet duplication detected");
				return true;
			}
			if (gameUpdate.packetId < matchUpdates[0].packetId)
			{
				foreach (MatchUpdate.Projectile proj in gameUpdate.projectiles)
				{
					if (proj.createFrame)
					{
						Debug.Log("OUT OF ORDER CREATE FRAME!!");
						gameUpdate.creationProjectiles.Add(proj);
					}
				}
				foreach (MatchUpdate.Unit unit in gameUpdate.units)
				{
					if (unit.serializedState.createFrame)
					{
						Debug.Log("OUT OF ORDER CREATE FRAME!!");
						gameUpdate.creationUnits.Add(unit);
					}
				}
			}
			return gameUpdate.packetId < matchUpdates[0].packetId;
		}

		/// <summary>
		/// The state change runs first so the new state decides how this update is handled.
		/// </summary>
		public void ReceiveServerGameUpdate(MatchUpdate gameUpdate)
		{
			if (gameState != gameUpdate.gameState)
			{
				ChangeGameState(gameUpdate);
			}
			if (gameState == eGameState.Match || gameState == eGameState.Overtime)
			{
				if (!ShouldIgnoreGameUpdate(gameUpdate))
				{
					// Sorting after each insert keeps the head the oldest; a buffer of 10, 12
					// receiving 11 becomes 10, 11, 12.
					matchUpdates.Add(gameUpdate);
					if (matchUpdates.Count > 1)
					{
						// Casting each id to int before subtracting keeps the difference signed,
						// so 11 against 12 gives -1.
						matchUpdates.Sort((a, b) => (int)a.packetId - (int)b.packetId);
					}
				}
				else
				{
					// A rejected packet still spawns the create frames queued by
					// ShouldIgnoreGameUpdate.
					DoCreateUnits(gameUpdate);
				}
				if (_rejoinedRoom)
				{
					_rejoinedRoom = false;
					// Works on a copy so reconciliation never edits the live lookup; a unit left
					// in it after the loop was absent from the post-rejoin update and plays its
					// death.
					Dictionary<uint, UnitAvatar> unitsLeftToKill = new Dictionary<uint, UnitAvatar>(_unitLookup);
					for (int i = 0; i < gameUpdate.units.Count; i++)
					{
						MatchUpdate.Unit upd = gameUpdate.units[i];
						if (unitsLeftToKill.ContainsKey(upd.unitId))
						{
							unitsLeftToKill.Remove(upd.unitId);
						}
					}
					foreach (UnitAvatar unit in unitsLeftToKill.Values)
					{
						unit.PlayDeathAnimation(false);
					}
				}
			}
			else if (gameUpdate.stateTime > stateTime)
			{
				UpdatePlayerData(gameUpdate);
				for (int i = 0; i < gameUpdate.units.Count; i++)
				{
					MatchUpdate.Unit newFrame = gameUpdate.units[i];
					UnitAvatar currentUnit = null;
					if (!_unitLookup.TryGetValue(newFrame.unitId, out currentUnit))
					{
						// Units are created only from a create frame of a living unit; projectiles
						// below need a create frame, while props are created whenever unknown.
						if (newFrame.serializedState.createFrame && newFrame.deathTimestamp <= 0f)
						{
							CreateUnit(newFrame, gameUpdate.packetId);
						}
					}
					else
					{
						currentUnit.DirectUpdate(newFrame, gameUpdate.packetId);
					}
				}

				for (int i = 0; i < gameUpdate.projectiles.Count; i++)
				{
					MatchUpdate.Projectile projFrame = gameUpdate.projectiles[i];
					ProjectileAvatar currentProj = null;
					if (!_projLookup.TryGetValue(projFrame.id, out currentProj))
					{
						if (projFrame.createFrame)
						{
							currentProj = CreateProjectile(projFrame);
							_projLookup.Add(projFrame.id, currentProj);
							currentProjs.Add(currentProj);
						}
					}
					else
					{
						currentProj.DirectUpdate(projFrame);
					}
				}
				for (int i = 0; i < gameUpdate.props.Count; i++)
				{
					MatchUpdate.Prop propFrame = gameUpdate.props[i];
					PropAvatar currentProp = null;
					if (!_propLookup.TryGetValue(propFrame.id, out currentProp))
					{
						currentProp = CreateProp(propFrame);
						_propLookup.Add(propFrame.id, currentProp);
						currentProps.Add(currentProp);
					}
					else
					{
						currentProp.DirectUpdate(propFrame);
					}
				}
			}
		}

		/// <summary>
		/// Header layout: a ushort packet id, one state byte and a float state time, read
		/// little-endian by BinaryReader, then the body through Serialize. The MatchUpdate object
		/// comes from a reuse cache.
		/// </summary>
		private void OnNetGameUpdate(BinaryReader readerStream)
		{
			packetId = readerStream.ReadUInt16();
			eGameState serverGameState = (eGameState)readerStream.ReadByte();
			float serverTime = readerStream.ReadSingle();
			MatchUpdate matchUpdate = MatchUpdate.GetFromCacheList(ref MatchUpdate.cachedMatchUpdates);
			matchUpdate.packetId = packetId;
			matchUpdate.gameState = serverGameState;
			matchUpdate.stateTime = serverTime;
			matchUpdate.Serialize(readerStream);
			if (matchUpdate.matchEndData != null && results == null)
			{
				results = new MatchUpdate.MatchEndData(matchUpdate.matchEndData);
			}
			ReceiveServerGameUpdate(matchUpdate);
		}

		/// <summary>
		/// The first byte selects the packet type; any type other than a game update is ignored.
		/// </summary>
		private void OnNetPacket(byte[] buffer)
		{
			MemoryStream stream = new MemoryStream(buffer);
			BinaryReader readerStream = new BinaryReader(stream);

			ePacketTypes packetType = (ePacketTypes)readerStream.ReadByte();
			switch (packetType)
			{
			case ePacketTypes.PACKET_TYPE_GAMEUPDATE:
				OnNetGameUpdate(readerStream);
				break;
			default:
				break;
			}
		}

		public void CreateArena(int arenaId)
		{
			ArenaDefinition arenaDef = TinyDefinition.LookupDefinition<ArenaDefinition>(arenaId);
			_arena = CreateArena(arenaDef);
			_arena.SetFlip(visuallyFlip);
			arenaDef.ApplyRenderSettings(_arena);
		}

		/// <summary>
		/// Effects tick in every state. Match and Overtime advance the timers, the camera and the
		/// interpolation, while PostMatch and Ended only run unit damage timers.
		/// </summary>
		public void Tick(float dt)
		{
			TickGenEffects(dt);
			TickUnitDeathParticles(dt);
			TickPrefabEffects(dt);
			TickTracers(dt);

			clickNHoldTimer += dt;

			switch (gameState)
			{
			case eGameState.NotInitialized:
				break;
			case eGameState.LoadingMatch:
				break;
			case eGameState.PreMatch:
				foreach (UnitAvatar unit in _unitLookup.Values)
				{
					unit.PreMatchTick(dt);
				}
				break;
			case eGameState.Match:
			case eGameState.Overtime:
				ClickCheck();
				_localMatchTimer += dt;
				_deltaTimer += dt;
				lastClickTime += dt;
				// Each frame, every round whose start time has passed and that is not current
				// becomes current in turn, so after the loop currentRound is the last passed round
				// in list order. The mana banner shows once because of the screen flag.
				for (int i = 0; i < DefManager.battleDefsFile.roundData.Count; i++)
				{
					MatchRoundData rData = DefManager.battleDefsFile.roundData[i];
					if (_localMatchTimer > rData.roundTime && currentRound != rData)
					{
						currentRound = rData;
						onLastRound = i == DefManager.battleDefsFile.roundData.Count - 1;
						if (onLastRound && !ScreenGame.instance.shownIncreasedManaEffect)
						{
							ScreenGame.instance.shownIncreasedManaEffect = true;
							float bannerOffset = ScreenGame.instance.SpineAnim_Transform.LocalYRelativeTo(ScreenOverlay.instance.TimerLabel_Transform);
							PlaySound(eSoundFXType.ExtraManaBell);
							GAME.RunCR(ScreenGame.instance.ShowBannerCR(TinyLoc.GetText("ui_increased_mana"), bannerOffset - 180f, eSoundFXType.UI_Ready));
						}
					}
				}

				UpdateCamera(dt);

				// With no new pair, unscaledTime stays dt and no lerp restarts.
				float unscaledTime = dt;
				bool newUpdate = false;
				// Needing two entries leaves one update in the buffer as the next interpolation
				// target; the pair's time gap becomes the lerp duration.
				if (matchUpdates.Count > 1)
				{
					BeginNextLerp(matchUpdates[0], matchUpdates[1]);
					matchUpdates.RemoveAt(0);
					newUpdate = true;
					unscaledTime = MatchUpdate.GetTimeDifference(_nextFrame, lastFrame);
				}
				for (int i = 0; i < currentUnits.Count; i++)
				{
					UnitAvatar cu = currentUnits[i];
					cu.Tick(dt);
					if (newUpdate)
					{
						cu.LerpUpdates(unscaledTime);
					}
					if (cu.removeForNoRecentUpdates)
					{
						cu.CleanupForNotUpdated();
					}
				}
				for (int i = 0; i < currentProjs.Count; i++)
				{
					ProjectileAvatar cp = currentProjs[i];
					cp.Tick(dt);
					if (newUpdate)
					{
						cp.LerpUpdates(unscaledTime);
					}
				}

				// Disposed props are collected first and removed after the loop, so the list is
				// not changed while it is indexed.
				List<PropAvatar> disposedProps = new List<PropAvatar>();
				for (int i = 0; i < currentProps.Count; i++)
				{
					PropAvatar cp = currentProps[i];
					cp.Tick(dt);
					if (newUpdate)
					{
						cp.LerpUpdates(unscaledTime);
					}
					if (cp.disposed)
					{
						disposedProps.Add(cp);
					}
				}
				for (int i = 0; i < disposedProps.Count; i++)
				{
					_propLookup.Remove(disposedProps[i].propId);
					currentProps.Remove(disposedProps[i]);
				}
				// Draw order sorts by the type table (Manakin lowest), then higher z first, then
				// id. Every unit type must appear in the table, because the dictionary indexer
				// throws for a missing key.
				List<UnitAvatar> unitsToSort = new List<UnitAvatar>(_unitLookup.Values);
				// Sort by UnitType, Z, and lastly ID
				unitsToSort = unitsToSort
					.OrderBy(u => _unitVisualSortOrder[u.UnitType])
					.ThenByDescending(u => u.transform.position.z)
					.ThenBy(u => u.UnitId)
					.ToList();

				// Passed by reference so each unit's HP bar takes the depth after the previous
				// one.
				int hpBarDepth = 0;
				for (int i = 0; i < unitsToSort.Count; i++)
				{
					UnitAvatar unit = unitsToSort[i];
					unit.SetHpBarDepth(ref hpBarDepth);
				}

				for (int i = 0; i < playerData.Count; i++)
				{
					playerData[i].Tick(dt);
				}
				break;
			case eGameState.PostMatch:
			case eGameState.Ended:
				for (int i = 0; i < currentUnits.Count; i++)
				{
					currentUnits[i].TickDamageTimer(dt);
				}
				break;
			}
		}

		/// <summary>
		/// The target is the midpoint of both princesses, or our princess when only the opponent is
		/// disposed, or otherwise the arena center. The camera moves a fraction speed*dt of the
		/// remaining gap each frame: with a speed of 2 and dt of 0.016, 3.2 percent of the gap.
		/// </summary>
		void UpdateCamera(float dt)
		{
			if (currentPrincessAvatar != null && !currentPrincessAvatar.Disposed && opponentPrincessAvatar != null && !opponentPrincessAvatar.Disposed)
			{
				_targetCameraPos = (currentPrincessAvatar.transform.position + opponentPrincessAvatar.transform.position) / 2f;
			}
			else if (currentPrincessAvatar != null && !currentPrincessAvatar.Disposed && opponentPrincessAvatar != null && opponentPrincessAvatar.Disposed )
			{
				_targetCameraPos = currentPrincessAvatar.transform.position;
			}
			else
			{
				_targetCameraPos = _arena.transform.position;
			}

			_targetCameraPos = _camGroundBounds.ClampedPositionInBounds(_targetCameraPos);
			Vector3 dir = _targetCameraPos - _currentCameraPos;
			_currentCameraPos = _currentCameraPos + (dir * gameDef.battleCameraSpeed * dt);
			ArenaStars.BattleCamera.transform.position = _currentCameraPos + _initialCameraOffset;
		}

		/// <summary>
		/// Returns null when the id is unknown.
		/// </summary>
		public UnitAvatar GetUnit(uint id)
		{
			UnitAvatar u = null;
			_unitLookup.TryGetValue(id, out u);
			return u;
		}

		public bool TryGetUnit(uint id, out UnitAvatar unit)
		{
			return _unitLookup.TryGetValue(id, out unit);
		}

		/// <summary>
		/// Returns a new list, so callers may change it without touching the lookup.
		/// </summary>
		public List<UnitAvatar> GetUnits()
		{
			return _unitLookup.Values.ToList();
		}

		void CleanupAllProjectiles()
		{
			foreach(ProjectileAvatar projectile in _projLookup.Values)
			{
				projectile.Cleanup();
			}
			_projLookup.Clear();
			currentProjs.Clear();
		}
		
		/// <summary>
		/// Resets the camera, kills the tap marker and every effect list, and cleans up the arena,
		/// then the units, projectiles and props. Both lookups and the static lists are cleared,
		/// and the server-event handler is removed.
		/// </summary>
		public void Cleanup()
		{
			ArenaStars.BattleCamera.transform.position = _initialCameraOffset;
			GenEffect.Kill(ref _tapGroundEffect);
			CleanupPrefabEffects();
			CleanupGenEffects();
			CleanupTracers();
			CleanupUnitDeathParticles();
			if (_arena != null)
			{
				_arena.Cleanup();
				_arena = null;
			}
			foreach (UnitAvatar unit in _unitLookup.Values)
			{
				unit.Cleanup();
			}

			_unitLookup.Clear();
			currentUnits.Clear();
			CleanupAllProjectiles();
			foreach (PropAvatar prop in _propLookup.Values)
			{
				prop.Cleanup();
			}
			_propLookup.Clear();
			currentProps.Clear();
			ArenaStars.instance.OnServerEvent -= OnServerEvent;
		}

		public void AddSpineParticleJunction(SpineBoneParticleJunction spineParticles)
		{
			_particleJunctions.Add(spineParticles);
		}

		public void RemoveSpineParticleJunction(SpineBoneParticleJunction spineParticles)
		{
			_particleJunctions.Remove(spineParticles);
		}

		public void RemoveParticleSystem(ParticleSystem system)
		{
			TinyObjectPooling.Despawn(system);
			_activeParticleSystems.Remove(system);
		}

		/// <summary>
		/// Reads the current instance, so a Game must have been constructed.
		/// </summary>
		public static float TimeSinceLastUpdate()
		{
			return instance._deltaTimer;
		}

		/// <summary>
		/// PreMatch starts the intro music and Match notifies every unit. Overtime also zeroes
		/// stateTime, and PostMatch refreshes stats, stops units, clears projectiles and starts the
		/// end coroutine.
		/// </summary>
		void ChangeGameState(MatchUpdate gameUpdate)
		{
			gameState = gameUpdate.gameState;
			switch (gameState)
			{
			case eGameState.PreMatch: //The match is about to start, play SFX, whatever else
				ScreenGame.instance.OnGameReady();
				MonoBehaviorUtility.StartCR(PlayBattleStartMusic());
				break;
			case eGameState.Match:
				foreach(UnitAvatar unit in _unitLookup.Values)
				{
					unit.OnMatchStart();
				}
				break;
			case eGameState.Overtime:
				ScreenGame.instance.ShowOvertime();
				stateTime = 0f;
				TinyAudio.PlayMusic((int)eMusicType.MusicOvertime, true, 0.5f, true, 1f);
				break;
			case eGameState.PostMatch: //The match has ended, show results, and play again button
				UpdatePlayerData(gameUpdate);//Call once more to get stats
				foreach(UnitAvatar unit in _unitLookup.Values)
				{
					unit.OnPostMatch();
				}
				CleanupAllProjectiles();
				MonoBehaviorUtility.StartCR(GameFinishedCR(gameUpdate));
				break;
			}
		}

		/// <summary>
		/// WinningTeam -1 plays the draw, a final KO plays the zoom sequence, and anything else
		/// plays time-up. Then there is a two-second scaled wait before the screen's finish
		/// routine. Needs results to be set.
		/// </summary>
		private IEnumerator GameFinishedCR(MatchUpdate gameUpdate)
		{
			if (results.WinningTeam == -1)
			{
				yield return GameDrawSequenceCR();
			}
			else if (results.finalKO)
			{
				yield return ShowFinalKOSequenceCR(gameUpdate);
			}
			else
			{
				yield return ShowTimesUpSequenceCR();
			}
			yield return new WaitForSeconds(2f);
			yield return ScreenGame.instance.OnGameFinishCR();
		}

		/// <summary>
		/// Units idle through the time-up and draw banners, then switch to defeat animations under
		/// the defeat loop.
		/// </summary>
		private IEnumerator GameDrawSequenceCR()
		{
			foreach (UnitAvatar u in _unitLookup.Values)
			{
				if (!u.Disposed)
				{
					u.SetAnimation(eSpineAnimationType.Idle, 0f, 1f, u.FacingDirection());
				}
			}
			PlaySound(eSoundFXType.TimesUp);
			yield return ScreenGame.instance.ShowBannerCR(TinyLoc.GetText("ui_battle_times_up"));
			PlaySound(eSoundFXType.UI_Ready);
			yield return ScreenGame.instance.ShowBannerCR(TinyLoc.GetText("ui_battle_draw"));
			StopMusic();
			PlayMusic(eMusicType.DefeatLoop);
			foreach (UnitAvatar u in _unitLookup.Values)
			{
				if (!u.Disposed)
				{
					u.SetAnimation(eSpineAnimationType.Defeat, 0f, 1f, u.FacingDirection());
				}
			}
		}

		/// <summary>
		/// The local outcome picks a star or a defeat banner. Units then play victory or defeat
		/// after random delays, and our princess speaks a victory or final-KO line.
		/// </summary>
		private IEnumerator ShowTimesUpSequenceCR()
		{
			foreach (UnitAvatar u in _unitLookup.Values)
			{
				if (!u.Disposed)
				{
					u.SetAnimation(eSpineAnimationType.Idle, 0f, 1f, u.FacingDirection());
				}
			}
			PlaySound(eSoundFXType.TimesUp);
			yield return ScreenGame.instance.ShowBannerCR(TinyLoc.GetText("ui_battle_times_up"));
			PlaySound(eSoundFXType.UI_Ready);
			if (results.WinningTeam == myPlayerData.team)
			{
				yield return ScreenGame.instance.ShowStarCR(TinyLoc.GetText("ui_screen_game_victory"));
			}
			else
			{
				yield return ScreenGame.instance.ShowBannerCR(TinyLoc.GetText("ui_screen_game_defeat"));
			}
			StopMusic();
			eMusicType endMusic = eMusicType.None;

			//Scripted Battle uses a neutral victory track
			if (TutorialManager.InScriptedBattle)
			{
				endMusic = eMusicType.VictoryFanFare;
			}
			else if (results.WinningTeam == -1)
			{
				endMusic = eMusicType.DefeatLoop;
			}
			else
			{
				endMusic = results.WinningTeam == _myTeamId ? eMusicType.MusicVictoryLoopActual : eMusicType.DefeatLoop;
			}

			// The fanfare is followed by the victory loop as its next track; every other track
			// plays alone.
			if (endMusic == eMusicType.VictoryFanFare)
			{
				PlayMusic(endMusic, null, eMusicType.MusicVictoryLoopActual, false, false, true);
			}
			else
			{
				PlayMusic(endMusic);
			}

			foreach (UnitAvatar unit in _unitLookup.Values)
			{
				if (!unit.Disposed)
				{
					eSpineAnimationType endAnim = unit.TeamId == results.WinningTeam ? eSpineAnimationType.Victory : eSpineAnimationType.Defeat;
					if (unit.princessDef != null && _myTeamId == unit.TeamId)
					{
						if (_myTeamId == results.WinningTeam)
						{
							unit.princessDef.PlayVoice(PrincessVoiceType.Victory);
						}
						else
						{
							unit.princessDef.PlayVoice(PrincessVoiceType.FinalKO);
						}
					}
					float animDelay = UnityEngine.Random.Range(gameDef.gameOverAnimationMinDelay, gameDef.gameOverAnimationMaxDelay);
					MonoBehaviorUtility.StartCR(unit.PlayDelayedAnimation(endAnim, animDelay));
				}
			}
		}

		/// <summary>
		/// Removes the left and right info bits from the current overlay mask and applies the
		/// slow-motion time scale; PlayLastKOZoomInEffect later sets the scale back to 1.
		/// </summary>
		public void HideUIAndSetTimeScale()
		{
			LastKOData lastKO = gameDef.lastKOData;
			OverlayElementType overlayMask = ScreenOverlay.currentMask;
			overlayMask &= ~OverlayElementType.leftInfo;
			overlayMask &= ~OverlayElementType.rightInfo;
			GAME.ShowOverlayBits(overlayMask);
			Time.timeScale = lastKO.slowMoTimeScale;
		}

		/// <summary>
		/// The dying princess is the loser's. Her damage comes from this update's dead-unit
		/// entries, and when it is positive it shakes her HP bar by a 0 to 1 factor and shows a
		/// damage number.
		/// </summary>
		private IEnumerator ShowFinalKOSequenceCR(MatchUpdate gameUpdate)
		{
			HideUIAndSetTimeScale();
			UnitAvatar dyingPrincess = results.WinningTeam == myPlayerData.team ? opponentPrincessAvatar : currentPrincessAvatar;
			int damage = 0;
			for (int i = 0; i < gameUpdate.deadUnits.Count; i++)
			{
				MatchUpdate.DeadUnitInfo info = gameUpdate.deadUnits[i];
				if (info.unitId == dyingPrincess.UnitId)
				{
					damage = info.damageTaken;
					break;
				}
			}

			//for some reason death frame does not keep track of the full damage taken, we must record the last amount dealt
			if (damage > 0)
			{
				float shakeT = Mathf.Clamp01((damage-gameDef.minTroopDmgHpShake) / (gameDef.maxTroopDmgHpShake-gameDef.minTroopDmgHpShake));
				ScreenGame.ShakePrincessHPBar(dyingPrincess, shakeT);
				// Passes 1 for a number on our princess and 2 for the opponent's.
				GAME.DamageNumber(damage, Color.black, dyingPrincess.transform, dyingPrincess.TeamId == OurTeamId ? 1 : 2);
			}
			dyingPrincess.PlayDeathAnimation();
			yield return PlayLastKOZoomInEffect(dyingPrincess.transform.position, dyingPrincess.TeamId);
		}

		/// <summary>
		/// The camera zooms toward the target using the scaled offset, then pauses in real time so
		/// slow motion does not stretch the pause. The loser's units, other than princess and
		/// engine, die nearest first after i times the delay; with a delay of 0.1 the third nearest
		/// dies at 0.2 seconds. The camera then returns and time scale resets.
		/// </summary>
		public IEnumerator PlayLastKOZoomInEffect(Vector3 targetPosition, int dyingTeamId)
		{
			LastKOData lastKOData = gameDef.lastKOData;
			Vector3 startCameraPos = ArenaStars.BattleCamera.transform.position;
			Vector3 cameraOffset = _initialCameraOffset * lastKOData.zoomInFactor;
			Vector3 endCameraPos = targetPosition + cameraOffset;
			yield return TinyCR.Move(ArenaStars.BattleCamera.transform, startCameraPos, endCameraPos, lastKOData.zoomInTime, TinyUI.CurrentSettings.curves.reallyFastToSlow);
			yield return new WaitForSecondsRealtime(lastKOData.zoomInPauseTime);
			List<UnitAvatar> dyingTeamUnits = new List<UnitAvatar>();
			foreach(UnitAvatar unit in _unitLookup.Values)
			{
				if (unit.TeamId == dyingTeamId && unit.UnitType != UnitType.Princess && unit.UnitType != UnitType.Engine && !unit.Disposed)
				{
					dyingTeamUnits.Add(unit);
				}
			}
			dyingTeamUnits.Sort((a, b) =>
			{
				float distA = (a.transform.position - targetPosition).magnitude;
				float distB = (b.transform.position - targetPosition).magnitude;
				if (distA < distB)
				{
					return -1;
				}
				if(distA > distB)
				{
					return 1;
				}
				return 0;
			});
			for (int i = 0; i < dyingTeamUnits.Count; i++)
			{
				UnitAvatar unitAvatar = dyingTeamUnits[i];
				float delay = i * lastKOData.losingTeamDeathDelay;
				MonoBehaviorUtility.StartCR(unitAvatar.PlayEndGameDeathAnimationCR(delay));
			}
			yield return TinyCR.Move(ArenaStars.BattleCamera.transform, endCameraPos, _initialCameraOffset, lastKOData.zoomOutTime, TinyUI.CurrentSettings.curves.reallyFastToSlow);
			Time.timeScale = 1f;
			foreach (UnitAvatar u in _unitLookup.Values)
			{
				if (!u.Disposed)
				{
					u.SetAnimation(eSpineAnimationType.Idle, 0f, 1f, u.FacingDirection());
				}
			}
			StopMusic();
			eMusicType endMusic = eMusicType.None;
			if (TutorialManager.InScriptedBattle)
			{
				endMusic = eMusicType.VictoryFanFare;
			}
			else if (results.WinningTeam == -1)
			{
				endMusic = eMusicType.DefeatLoop;
			}
			else
			{
				endMusic = results.WinningTeam == _myTeamId ? eMusicType.MusicVictoryLoopActual : eMusicType.DefeatLoop;
			}

			if (endMusic == eMusicType.VictoryFanFare)
			{
				PlayMusic(endMusic, null, eMusicType.MusicVictoryLoopActual, false, false, true);
			}
			else
			{
				PlayMusic(endMusic);
			}

			// Winners play victory animations; engines are left out.
			foreach (UnitAvatar u in _unitLookup.Values)
			{
				if (results != null && u.TeamId == results.WinningTeam && !u.Disposed && !(u is EngineAvatar))
				{
					PlayVictoryAnimation(u);
				}
			}
		}

		/// <summary>
		/// Gives a stellar victory when we won and our team slot shows 3 hero KOs against 0; either
		/// results slot may hold our team. Otherwise the princess plays her usual victory voice.
		/// </summary>
		public void PlayVictoryAnimation(UnitAvatar winningUnit)
		{
			float animDelay = UnityEngine.Random.Range(gameDef.gameOverAnimationMinDelay, gameDef.gameOverAnimationMaxDelay);
			MonoBehaviorUtility.StartCR(winningUnit.PlayDelayedAnimation(eSpineAnimationType.Victory, animDelay));
			if (winningUnit.princessDef != null )
			{
				if (results != null && results.WinningTeam == OurTeamId && ((results.Team0Data.Team == OurTeamId && results.Team0Data.HeroKOs == 3 && results.Team1Data.HeroKOs == 0) || (results.Team1Data.Team == OurTeamId && results.Team1Data.HeroKOs == 3 && results.Team0Data.HeroKOs == 0)))
				{
					//Stellar Victory!
					GAME.RunCR(ScreenGame.instance.ShowStellarVictoryCR(TinyLoc.GetText("ui_stellar_victory"), 0f, eSoundFXType.None));
					PlayVoice(eSoundFXType.ArenaMaster_StellarVictory);
				}
				else
				{
					winningUnit.princessDef.PlayVoice(PrincessVoiceType.Victory);
				}
			}
		}

		/// <summary>
		/// Waits for the intro clip's returned duration before switching to the arena's own track.
		/// </summary>
		private IEnumerator PlayBattleStartMusic()
		{
			StopMusic();
			float musicTime = PlayMusic(eMusicType.battle_start);
			yield return new WaitForSeconds(musicTime);
			PlayMusic(_arena.arenaDef.musicTrack);
		}

		/// <summary>
		/// Entries are matched by team and player id. Mana and oldMana both take the server value
		/// before the rest of the info is applied.
		/// </summary>
		private void UpdatePlayerData(MatchUpdate update)
		{
			for (int i = 0; i < update.playerInfos.Count; i++)
			{
				MatchUpdate.PlayerInfo info = update.playerInfos[i];
				for (int j = 0; j < playerData.Count; j++)
				{
					PrincessPlayerData local = playerData[j];
					if (local.team == info.teamId && local.playerId == info.playerId)
					{
						local.mana = info.mana;
						local.oldMana = info.mana;
						local.Update(info);
						break;
					}
				}
			}
		}

		/// <summary>
		/// The arena is created at the origin, and its definition must have at least two spawn
		/// entries.
		/// </summary>
		private Arena CreateArena(ArenaDefinition arenaDef)
		{
			Arena arena = MonoBehaviour.Instantiate(arenaPrefab, Vector3.zero, Quaternion.identity);

			arena.SetContent(arenaDef);

			princessOneSpawn = arenaDef.spawnInfo[0].princessPosition;
			princessTwoSpawn = arenaDef.spawnInfo[1].princessPosition;
			return arena;
		}


		/// <summary>
		/// Spawns the create frames queued from a rejected older packet. Units already dead by
		/// timestamp are skipped, and CreateUnit returns null for destroyed ids.
		/// </summary>
		private void DoCreateUnits(MatchUpdate matchUpdate)
		{
			if (!matchUpdate.creationUnits.IsNullOrEmpty())
			{
				foreach (MatchUpdate.Unit qUpd in matchUpdate.creationUnits)
				{
					if (qUpd.deathTimestamp <= 0f)
					{
						UnitAvatar unit = CreateUnit(qUpd, matchUpdate.packetId);
						if (unit != null)
						{
							unit.MoveToNewUpdate(qUpd, matchUpdate.packetId);
							unit.lastFrame = qUpd;
						}
					}
				}
				matchUpdate.creationUnits.Clear();
			}
			if (!matchUpdate.creationProjectiles.IsNullOrEmpty())
			{
				foreach (MatchUpdate.Projectile qProj in matchUpdate.creationProjectiles)
				{
					ProjectileAvatar proj = CreateProjectile(qProj);
					if (proj != null)
					{
						_projLookup.Add(qProj.id, proj);
						currentProjs.Add(proj);
						proj.lastFrame = qProj;
					}
				}
			}
		}

		/// <summary>
		/// Moves interpolation to the next pair. It rebases the timers, creates avatars for create
		/// frames in the old update and sets each avatar's lastFrame and nextFrame. It also applies
		/// projectile deaths, reconciles props and tracers, and starts the player-stat lerps.
		/// </summary>
		private void BeginNextLerp(MatchUpdate oldUpdate, MatchUpdate newUpdate)
		{
			_deltaTimer = Mathf.Max(0f, _deltaTimer - _currentBufferDelta);
			stateTime = oldUpdate.stateTime;
			_localMatchTimer = stateTime;
			lastFrame = oldUpdate;
			_nextFrame = newUpdate;
			_currentBufferDelta = MatchUpdate.GetTimeDifference(newUpdate, oldUpdate);
			for (int i = 0; i < oldUpdate.units.Count; i++)
			{
				MatchUpdate.Unit ou = oldUpdate.units[i];
				UnitAvatar unit = null;
				if (!_unitLookup.TryGetValue(ou.unitId, out unit))
				{
					if (ou.serializedState.createFrame)
					{
						unit = CreateUnit(ou, oldUpdate.packetId);
					}
				}
				if (unit != null)
				{
					unit.MoveToNewUpdate(ou, oldUpdate.packetId);
					unit.lastFrame = ou;
				}
			}
			for (int i = 0; i < newUpdate.units.Count; i++)
			{
				MatchUpdate.Unit nu = newUpdate.units[i];
				UnitAvatar unit = null;
				if (_unitLookup.TryGetValue(nu.unitId, out unit))
				{
					unit.nextFrame = nu;
				}
			}
			for (int i = 0; i < oldUpdate.projectiles.Count; i++)
			{
				MatchUpdate.Projectile oproj = oldUpdate.projectiles[i];
				ProjectileAvatar proj = null;
				if (!_projLookup.TryGetValue(oproj.id, out proj))
				{
					if (oproj.createFrame)
					{
						proj = CreateProjectile(oproj);
						_projLookup.Add(oproj.id, proj);
						currentProjs.Add(proj);
					}
				}
				if (proj != null)
				{
					proj.lastFrame = oproj;
				}
			}
			// A dying projectile is snapped to its server death position before its death plays,
			// then removed from both collections.
			foreach (KeyValuePair<uint, Vector3> projRemoveData in newUpdate.projectileDeathPositions)
			{
				uint projDeathId = projRemoveData.Key;
				ProjectileAvatar proj = null;
				if (_projLookup.TryGetValue(projDeathId, out proj))
				{

					proj.transform.position = projRemoveData.Value;
					proj.OnDeath(false);
					currentProjs.Remove(proj);
					_projLookup.Remove(projDeathId);

				}
			}
			for (int i = 0; i < newUpdate.projectiles.Count; i++)
			{
				MatchUpdate.Projectile nproj = newUpdate.projectiles[i];
				ProjectileAvatar proj = null;
				if (_projLookup.TryGetValue(nproj.id, out proj))
				{
					proj.nextFrame = nproj;
					// Resetting the counter marks the projectile as still present in server data.
					proj.notUpdated = 0;
				}
			}

			// A prop known locally but absent from the old update, or flagged disposed there, is
			// removed; processed holds the ids that survive.
			List<uint> processed = new List<uint>();
			for (int i = 0; i < oldUpdate.props.Count; i++)
			{
				MatchUpdate.Prop oprop = oldUpdate.props[i];
				PropAvatar prop = null;
				if (!_propLookup.TryGetValue(oprop.id, out prop) && !oprop.disposed)
				{
					prop = CreateProp(oprop);
					_propLookup.Add(oprop.id, prop);
					currentProps.Add(prop);
				}
				if (oprop.disposed && prop != null)
				{
					prop.OnDeath();
					_propLookup.Remove(oprop.id);
					currentProps.Remove(prop);
				}
				else if (prop != null)
				{
					processed.Add(oprop.id);
					prop.lastFrame = oprop;
				}
			}
			List<uint> staleProps = new List<uint>();
			List<uint> knownProps = new List<uint>(_propLookup.Keys);
			foreach(uint id in knownProps)
			{
				if (!(processed.Contains(id)))
				{
					staleProps.Add(id);
				}
			}
			foreach (uint id in staleProps)
			{
				PropAvatar staleAvatar = null;
				if (_propLookup.TryGetValue(id, out staleAvatar))
				{
					staleAvatar.OnDeath();
				}
				_propLookup.Remove(id);
				if (staleAvatar != null)
				{
					currentProps.Remove(staleAvatar);
				}
			}

			// Each trace pair holds an attacker id and then a defender id.
			for (int i = 0; i< oldUpdate.traces.Count; i++)
			{
				CreateTracer(oldUpdate.traces[i][0], oldUpdate.traces[i][1]);
			}

			//Player stat interpolation
			for (int i = 0; i < oldUpdate.playerInfos.Count; i++)
			{
				// Infos are paired by index, so both updates must list players in the same order
				// and count.
				MatchUpdate.PlayerInfo oinfo = oldUpdate.playerInfos[i];
				MatchUpdate.PlayerInfo ninfo = newUpdate.playerInfos[i];
				for (int j = 0; j < playerData.Count; j++)
				{
					PrincessPlayerData local = playerData[j];
					if (local.team == oinfo.teamId && local.playerId == oinfo.playerId)
					{
						float timeDiff = MatchUpdate.GetTimeDifference(newUpdate, oldUpdate);
						local.BeginNextLerp(timeDiff, oinfo, ninfo);
						break;
					}
				}
			}
		}

		/// <summary>
		/// A non-UI press starts the hold timer, and taps only act while our princess is alive. The
		/// ray reaches 400 units and the hit point is pulled inside the arena. A marker appears on
		/// every hit, but a tap is sent only after the timeout or a move beyond the radius: two
		/// taps 0.2 apart within half a second give 0.04, under 0.1, so the second is not sent.
		/// </summary>
		void ClickCheck()
		{
			// Mouse Click
			if (Input.GetMouseButtonDown(0) && !TinyUI.DidClickUiElement())
			{
				clickHeld = true;
				clickNHoldTimer = 0f;
				if (currentPrincessAvatar == null || currentPrincessAvatar.Disposed)
				{
					return;
				}
				Vector3 mousePos = Input.mousePosition;
				Ray mouseRay = Camera.main.ScreenPointToRay(mousePos);
				RaycastHit rayInfo;
				if (Physics.Raycast(mouseRay, out rayInfo, 400f))
				{
					Vector3 finalClickPosition = _arena.KeepRadiallyBound(rayInfo.point, 0f);
					GenEffect.Kill(ref _tapGroundEffect);
					_tapGroundEffect = instance.CreateGenEffect(tapGroundEffectDef, finalClickPosition);
					if (lastClickTime > LAST_CLICK_TIMEOUT || (finalClickPosition - lastClickPos).sqrMagnitude > SQR_CLICK_DISTANCE)
					{
						lastClickPos = finalClickPosition;
						lastClickTime = 0f;
						PrincessDef pd = TinyDefinition.LookupDefinition<PrincessDef>(PlayerManager.CurrentPrincessCardDef.typeDefId);
						SendClickData(finalClickPosition, false);
						
						// Moves the local princess toward the tap right away, before the server
						// confirms it.
						Vector3 predictedMovedir = finalClickPosition - currentPrincessAvatar.transform.position;
						if (predictedMovedir.sqrMagnitude > 0)
						{
							currentPrincessAvatar.PredictionMove(predictedMovedir.normalized);
						}
					}
				}
			}

			if (Input.GetMouseButtonUp(0))
			{
				clickHeld = false;
			}

			// Once the hold time is reached, a force move is sent only if the pointer still hits
			// within the click radius of the last sent position.
			if (Input.GetMouseButton(0) && clickHeld && clickNHoldTimer >= gameDef.holdToForceMoveTime)
			{
				clickHeld = false;
				Vector3 mousePos = UnityEngine.Input.mousePosition;
				Ray mouseRay = Camera.main.ScreenPointToRay(mousePos);
				RaycastHit rayInfo;
				if (Physics.Raycast(mouseRay, out rayInfo, 400f))
				{
					Vector3 finalClickPosition = _arena.KeepRadiallyBound(rayInfo.point, 0f);
					GenEffect.Kill(ref _tapGroundEffect);
					_tapGroundEffect = instance.CreateGenEffect(tapGroundEffectDef, finalClickPosition);
					if ((finalClickPosition - lastClickPos).sqrMagnitude <= SQR_CLICK_DISTANCE)
					{
						lastClickPos = finalClickPosition;
						lastClickTime = 0f;
						SendClickData(finalClickPosition, true);
					}
				}
			}
		}

		/// <summary>
		/// Returns null for destroyed ids. Engines come from their own cache and are tracked in
		/// engines, and princesses are recorded by team. SetContent must run before the lookup
		/// insert because the key is the avatar's UnitId; Add throws on a duplicate, so callers
		/// check the lookup first.
		/// </summary>
		public UnitAvatar CreateUnit(MatchUpdate.Unit unitData, ulong packetId)
		{
			if (_deadUnits.Contains(unitData.unitId))
			{
				return null;
			}
			string unitName = (unitData.teamId == 0 ? "UT1-" : "UT2-");
			unitName += unitData.unitId.ToString() + "-" + unitData.unitType.ToString();
			UnitAvatar unit = null;
			if (unitData.unitType == UnitType.Engine)
			{
				EngineAvatar engineAvatar = ArenaStars.instance.GetCachedEngine();
				engines.Add(engineAvatar);
				unit = engineAvatar;
			}
			else
			{
				unit = ArenaStars.instance.GetCachedUnit();
			}
			if (unitData.unitType == UnitType.Princess)
			{
				if (unitData.teamId == _myTeamId)
				{
					currentPrincessAvatar = unit;
				}
				else
				{
					opponentPrincessAvatar = unit;
				}
			}
			unit.SetContent(unitData, packetId);
			unit.gameObject.SetActive(true);
			unit.name = unitName;
			_unitLookup.Add(unit.UnitId, unit);
			currentUnits.Add(unit);
			return unit;
		}

		/// <summary>
		/// Hides the unit, blocks its id from being recreated, removes it from both collections and
		/// returns it to the cache that matches its type.
		/// </summary>
		public void DestroyUnit(UnitAvatar unit)
		{
			if (unit == null)
			{
				return;
			}
			unit.gameObject.SetActive(false);
			_deadUnits.Add(unit.UnitId);
			_unitLookup.Remove(unit.UnitId);
			currentUnits.Remove(unit);
			if (unit is EngineAvatar)
			{
				ArenaStars.instance.ReturnEngineToCache(unit as EngineAvatar);
			}
			else
			{
				ArenaStars.instance.ReturnUnitToCache(unit);
			}
		}

		/// <summary>
		/// Spawned from the pool at the projectile's server position and named with its team, id
		/// and definition.
		/// </summary>
		ProjectileAvatar CreateProjectile(MatchUpdate.Projectile projData)
		{
			string projName = (projData.teamId == 0 ? "PJ-T1-" : "PJ-T2-");
			projName += projData.id.ToString() + "-" + projData.defId.ToString();
			ProjectileAvatar projectile = TinyObjectPooling.Spawn(projectilePrefab.gameObject, projName, projData.position, default(Quaternion), null).GetComponent<ProjectileAvatar>();
			projectile.SetContent(projData);
			return projectile;
		}

		PropAvatar CreateProp(MatchUpdate.Prop propData)
		{
			string propName = (propData.teamId == 0 ? "PROP-T1-" : "PROP-T2-");
			propName += propData.id.ToString() + "-" + propData.defId.ToString();
			PropAvatar prop = TinyObjectPooling.Spawn(propPrefab.gameObject, propName, propData.position, default(Quaternion), null).GetComponent<PropAvatar>();
			prop.SetContent(propData);
			return prop;
		}

		public void CleanupUnitDeathParticles()
		{
			for (int i = 0; i < _activeParticleSystems.Count; i++)
			{
				ParticleSystem particle = _activeParticleSystems[i];
				particle.Stop();
				TinyObjectPooling.Despawn(particle);
			}
			_activeParticleSystems.Clear();
		}

		/// <summary>
		/// Reading renderer.material gives that renderer its own material instance, so the tint
		/// does not reach other renderers.
		/// </summary>
		public static void SetRendererTintColor(Renderer renderer, Color c)
		{
			if (Application.isPlaying)
			{
				renderer.material.SetColor("_TintColor", c);
			}
		}

		public void CreateUnitDeathParticles(Vector3 position, TeamColorDef teamColors)
		{
			ParticleSystem addedParticleSystem = TinyObjectPooling.Spawn(_unitDeathParticlePrefab, position, Quaternion.identity);
			ParticleSystemRenderer particleRenderer = addedParticleSystem.transform.GetComponent<ParticleSystemRenderer>();
			SetRendererTintColor(particleRenderer, teamColors.unitDeathSparklesColor);
			_activeParticleSystems.Add(addedParticleSystem);
		}

		/// <summary>
		/// The rotation and prefab come from the lookup entry for this type; the system is tinted
		/// and tracked so Tick can despawn it once it is no longer alive.
		/// </summary>
		public ParticleSystem CreateParticleSystem(eParticleSystemType particleType, Vector3 position, Color color)
		{
			ParticleSystemLookupEntry particleSystemLookupEntry = gameDef.ParticleSystemPrefab(particleType);
			Quaternion rotation = Quaternion.Euler(particleSystemLookupEntry.rotation.x, particleSystemLookupEntry.rotation.y, particleSystemLookupEntry.rotation.z);
			ParticleSystem addedParticleSystem = TinyObjectPooling.Spawn(particleSystemLookupEntry.particleSystemPrefab.GetComponent<ParticleSystem>(), position, rotation);
			ParticleSystemRenderer particleRenderer = addedParticleSystem.transform.GetComponent<ParticleSystemRenderer>();
			SetRendererTintColor(particleRenderer, color);
			_activeParticleSystems.Add(addedParticleSystem);
			return addedParticleSystem;
		}
		
		/// <summary>
		/// The decrement after RemoveAt makes the loop revisit the index that the next entry has
		/// shifted into.
		/// </summary>
		public void TickUnitDeathParticles(float dt)
		{
			for (int i = 0; i < _activeParticleSystems.Count; i++)
			{
				ParticleSystem particle = _activeParticleSystems[i];
				if (!particle.IsAlive())
				{
					TinyObjectPooling.Despawn(particle);
					_activeParticleSystems.RemoveAt(i);
					--i;
				}
			}
		}

		public GenEffect CreateGenEffect(GenEffectDef effectDef, Vector3 position, GenEffectSpineData spineData = null, GenEffectScriptData scriptData = null, IDirectional directionalOwner = null)
		{
			GenEffect genEffect = TinyObjectPooling.Spawn(_genEffectPrefab, position, Quaternion.identity);
			genEffect.SetContent(effectDef, spineData, scriptData, directionalOwner);
			_activeGenEffects.Add(genEffect);
			return genEffect;
		}

		/// <summary>
		/// Effects for the opposing team use the reversed prefab variant. The euler built from the
		/// arguments, with 180 added to yaw when flipped, is kept only when overrideEulers is set.
		/// A billboard's x scale is 1 when flipped and -1 otherwise.
		/// </summary>
		public PrefabEffect CreatePrefabEffect(ePrefabEffectType effectType, Vector3 position, bool xFlipped = false, float xRot = 0f, float yRot = 0f, float zRot = 0f, bool overrideEulers = false, int teamId = 0, bool billboard = false)
		{
			Vector3 euler = new Vector3(xRot, yRot + (xFlipped ? 180 : 0f), zRot);
			PrefabEffects effectMetadata = gameDef.GetEffectDef(effectType);
			PrefabEffect effectPrefab = gameDef.GetEffectPrefab(effectType, teamId != OurTeamId).GetComponent<PrefabEffect>();
			if (!overrideEulers)
			{
				euler = effectPrefab.eulers;
			}
			PrefabEffect effect = TinyObjectPooling.Spawn(effectPrefab, position);
			effect.SetContent(effectMetadata);
			effect.Eulers = euler;
			if (billboard)
			{
				effect.transform.localScale = new Vector3(xFlipped ? 1f : -1f, effect.transform.localScale.y, effect.transform.localScale.z);
			}
			effect.BillBoard = billboard;
			_activePrefabEffects.Add(effect);
			return effect;
		}

		/// <summary>
		/// Spawns count copies of each variant far away at x 10000 and despawns them at once, so
		/// the pool already holds instances. The reversed variant is used only when it exists.
		/// </summary>
		public static void PreloadPrefabEffect(ePrefabEffectType effectDef, int count = 1)
		{
			GameDef game = ArenaStars.GameDefinition;
			PrefabEffect prefab = game.GetEffectPrefab(effectDef, false);
			PrefabEffect prefabReversed = game.GetEffectPrefab(effectDef, true);
			Stack<PrefabEffect> processDestroyStack = new Stack<PrefabEffect>();
			for (int i = 0; i < count; i++)
			{
				PrefabEffect effect = TinyObjectPooling.Spawn(prefab, new Vector3(10000, 0), Quaternion.identity);
				effect.isAPreloading = true;
				processDestroyStack.Push(effect);
				if (prefabReversed != null)
				{
					effect = TinyObjectPooling.Spawn(prefabReversed, new Vector3(10000, 0), Quaternion.identity);
					processDestroyStack.Push(effect);
				}
			}
			while (processDestroyStack.Count > 0)
			{
				PrefabEffect effect = processDestroyStack.Pop();
				effect.gameObject.SetActive(false);
				TinyObjectPooling.Despawn(effect);
				PrefabEffect.Kill(ref effect);
			}
		}

		/// <summary>
		/// Needs both units to exist. The offset's x is mirrored when the attacker does not face
		/// right, and the start is the tracer bone when one is set, or the unit's position
		/// otherwise.
		/// </summary>
		public void CreateTracer(uint attackerId, uint defenderId)
		{
			UnitAvatar a = instance.GetUnit(attackerId);
			UnitAvatar d = instance.GetUnit(defenderId);
			if (a != null && d != null)
			{
				Vector3 offset = (a.FacingDirection() == eUnitFacingDirection.Right) ? a.UnitDef.tracerOffset : new Vector3(a.UnitDef.tracerOffset.x * -1, a.UnitDef.tracerOffset.y, a.UnitDef.tracerOffset.z);
				Vector3 pos = (a.UnitDef.tracerBone != eSpineBoneType.None) ? a.GetBonePosition(a.UnitDef.tracerBone) + offset : a.transform.position + offset;

				TracerEffect tracer = TinyObjectPooling.Spawn(gameDef.tracerPrefab, pos, Quaternion.identity);
				tracer.SetContent(a.TeamId, d);
				_activeTracerEffects.Add(tracer);
			}
		}
		
		/// <summary>
		/// A tracer's Tick returns true when it has finished.
		/// </summary>
		private void TickTracers(float dt)
		{
			for (int i = 0; i < _activeTracerEffects.Count; i++)
			{
				TracerEffect tracer = _activeTracerEffects[i];
				if (tracer.Tick(dt))
				{
					TinyObjectPooling.Despawn(tracer);
					_activeTracerEffects.RemoveAt(i);
					--i;
				}
			}
		}

		public void TickPrefabEffects(float dt)
		{
			for (int i = 0; i < _activePrefabEffects.Count; i++)
			{
				PrefabEffect effect = _activePrefabEffects[i];
				if(effect.Tick(dt))
				{
					TinyObjectPooling.Despawn(effect);
					_activePrefabEffects.RemoveAt(i);
					--i;
				}
			}
		}

		public void CleanupPrefabEffects()
		{
			for (int i = 0; i < _activePrefabEffects.Count; i++)
			{
				PrefabEffect effect = _activePrefabEffects[i];
				TinyObjectPooling.Despawn(effect);
			}
			_activePrefabEffects.Clear();
		}
		
		private void CleanupTracers()
		{
			for (int i = 0; i < _activeTracerEffects.Count; i++)
			{
				TracerEffect effect = _activeTracerEffects[i];
				TinyObjectPooling.Despawn(effect);
			}
			_activeTracerEffects.Clear();
		}

		/// <summary>
		/// An effect flagged dead is cleaned up and despawned on the next pass; live ones are
		/// ticked.
		/// </summary>
		public void TickGenEffects(float dt)
		{
			for (int i = 0; i < _activeGenEffects.Count; i++)
			{
				GenEffect genEffect = _activeGenEffects[i];
				if (genEffect.dead)
				{
					genEffect.Cleanup();
					TinyObjectPooling.Despawn(genEffect);
					_activeGenEffects.RemoveAt(i);
					--i;
				}
				else
				{
					genEffect.Tick(dt);
				}
			}
		}

		/// <summary>
		/// Also clears the GenEffectDef cache.
		/// </summary>
		public void CleanupGenEffects()
		{
			for (int i = 0; i < _activeGenEffects.Count; i++)
			{
				GenEffect genEffect = _activeGenEffects[i];
				genEffect.Cleanup();
				TinyObjectPooling.Despawn(genEffect);
			}
			_activeGenEffects.Clear();
			GenEffectDef.Cleanup();
		}

		/// <summary>
		/// None plays nothing and returns a duration of 0; a loopCount of -1 is the default passed
		/// through.
		/// </summary>
		public static float PlaySound(eSoundFXType soundEffect, Func<float, bool> loopCondition = null, int loopCount = -1 )
		{
			//Defaults to a play sound function
			float soundDuration = 0f;
			if (soundEffect != eSoundFXType.None)
			{
				soundDuration = TinyAudio.PlaySound(TinyAudio.LookupSound, (int)soundEffect, 0f, 0f, 0f, loopCondition,null,null,null,loopCount);
			}
			return soundDuration;
		}

		public static float PlayVoice(eSoundFXType soundEffect)
		{
			float soundDuration = 0f;
			if (soundEffect != eSoundFXType.None)
			{
				soundDuration = TinyAudio.PlaySound(TinyAudio.LookupVoice, (int)soundEffect, 0f, 0f, 0f, null, null, null, null, -1);
			}
			return soundDuration;
		}

		/// <summary>
		/// Plays the given screen shake for all of battle.
		/// </summary>
		public static void ScreenShake (eScreenShake type)
		{
			// Chest applies the medium shake directly to the battle camera; any other value does
			// nothing.
			switch (type)
			{
			case eScreenShake.Small: 
				GAME.SmallCamShake(); 
				break;
			case eScreenShake.Medium: 
				GAME.MedCamShake(); 
				break;
			case eScreenShake.Large: 
				GAME.LargeCamShake(); 
				break;
			case eScreenShake.Chest: 
				GAME.Shake(ArenaStars.instance.battleCamera.transform, ArenaStars.GameDefinition.mediumCamShake); 
				break;
			}
		}

		/// <summary>
		/// Returns the track duration, or 0 for None, which PlayBattleStartMusic uses as its wait.
		/// </summary>
		public static float PlayMusic(eMusicType music, AudioClip loadedClip = null, eMusicType nextMusic = eMusicType.None, bool crossFade = false, bool crossFadeNext = false, bool fadeOutCurrent = false)
		{
			float duration = 0f;
			if (music != eMusicType.None)
			{
				duration = TinyAudio.PlayMusic((int)music, crossFade,-1f, true, 1f, false, loadedClip, (int)nextMusic, crossFadeNext, fadeOutCurrent);
			}
			return duration;
		}

		public static void StopMusic()
		{
			TinyAudio.StopMusic();
		}

		/// <summary>
		/// Without a client peer the widget is hidden at zero alpha. Otherwise its alpha eases
		/// toward 1 when round trip reaches warningPing and the extra condition holds, and toward 0
		/// when it does not; the result is returned.
		/// </summary>
		public static bool TryShowConnectionWarning(UIWidget w, ref float alphaV, bool additionalBool = true)
		{
			bool show = false;
			if (w == null) { return false; }

			if (ArenaStars.instance.serverConnection != null && ArenaStars.instance.serverConnection.clientPeer != null)
			{
				w.gameObject.SetActiveIfNot(true);
				int roundTrip = ArenaStars.instance.serverConnection.clientPeer.roundTripTime;
				float packetLoss = ArenaStars.instance.serverConnection.clientPeer.packetLoss / 65536f;
				float minValueToShow = ArenaStars.GameDefinition.warningPing;
				show = roundTrip >= minValueToShow && additionalBool;
				float warningTarget = show ? 1f : 0f;
				float newAlpha = w.alpha.SmoothTo(warningTarget, ref alphaV, 0.3f);
				w.alpha = newAlpha;
			}
			else
			{
				w.gameObject.SetActiveIfNot(false);
				w.alpha = 0f;
			}
			return show;
		}

		private void SendClickData(Vector3 vec, bool forceMove)
		{
			FlatBufferBuilder builder = new FlatBufferBuilder(1024);
			GameInput.StartGameInput(builder);
			// Only the ground-plane x and z are sent, packed as a vec2.
			GameInput.AddClickPos(builder, vec2.Createvec2(builder, vec.x, vec.z));
			GameInput.AddInputType(builder, eGameInputType.Click);
			GameInput.AddForceMove(builder, forceMove);
			Offset<GameInput> offset = GameInput.EndGameInput(builder);
			builder.Finish(offset.Value);
			Offset<NetMessageTable> netMessageTable = NetMessageTable.CreateNetMessageTable(builder, NetMessageType.GameInput, offset.Value);
			VectorOffset messageVector = NetMessage.CreateMessageVector(builder, new Offset<NetMessageTable>[] { netMessageTable });
			Offset<NetMessage> message = NetMessage.CreateNetMessage(builder, _connection.GetLocalTimeStamp(), _connection.GetMessageVersion(), messageVector);
			builder.Finish(message.Value);
			if (_connection != null)
			{
				byte[] data = builder.SizedByteArray();
				_connection.Send(data, 0, true);
			}
		}

		/// <summary>
		/// Sends the team-fighter slot index as a summon input in the same envelope as clicks.
		/// </summary>
		public void SendSummonData(int summonIndex)
		{
			FlatBufferBuilder builder = new FlatBufferBuilder(1024);
			GameInput.StartGameInput(builder);
			GameInput.AddTeamFighterIndex(builder, summonIndex);
			GameInput.AddInputType(builder, eGameInputType.SummonTeamFighter);
			Offset<GameInput> offset = GameInput.EndGameInput(builder);
			builder.Finish(offset.Value);
			Offset<NetMessageTable> netMessageTable = NetMessageTable.CreateNetMessageTable(builder, NetMessageType.GameInput, offset.Value);
			VectorOffset messageVector = NetMessage.CreateMessageVector(builder, new Offset<NetMessageTable>[] { netMessageTable });
			Offset<NetMessage> message = NetMessage.CreateNetMessage(builder, _connection.GetLocalTimeStamp(), _connection.GetMessageVersion(), messageVector);
			builder.Finish(message.Value);
			if (_connection != null)
			{
				byte[] data = builder.SizedByteArray();
				_connection.Send(data, 0, true);
			}
		}

		/// <summary>
		/// Sends the ability slot index as a use-ability input in the same envelope.
		/// </summary>
		public void SendAbilityData(int abilityIndex)
		{
			FlatBufferBuilder builder = new FlatBufferBuilder(1024);
			GameInput.StartGameInput(builder);
			GameInput.AddAbilityIndex(builder, abilityIndex);
			GameInput.AddInputType(builder, eGameInputType.UseAbility);
			Offset<GameInput> offset = GameInput.EndGameInput(builder);
			builder.Finish(offset.Value);
			Offset<NetMessageTable> netMessageTable = NetMessageTable.CreateNetMessageTable(builder, NetMessageType.GameInput, offset.Value);
			VectorOffset messageVector = NetMessage.CreateMessageVector(builder, new Offset<NetMessageTable>[] { netMessageTable });
			Offset<NetMessage> message = NetMessage.CreateNetMessage(builder, _connection.GetLocalTimeStamp(), _connection.GetMessageVersion(), messageVector);
			builder.Finish(message.Value);
			if (_connection != null)
			{
				byte[] data = builder.SizedByteArray();
				_connection.Send(data, 0, true);
			}
		}
	}
}
