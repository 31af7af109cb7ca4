using System;
using System.Collections;
using System.Collections.Generic;
using PRIDALIN.ArenaStars.fb;
using UnityEngine;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Runs the new player's tutorials. The scripted first battle is a game with no server behind
	/// it (ArenaStars' fake battle data), driven by the match updates this class hands it: the
	/// player's princess knocks down training dummies with her ability. Then, on the main screen,
	/// the chest that battle won is opened, and the name entry creates the account. The server
	/// hands out a tracking id for the tutorial (game/startTutorial); each step reached is logged
	/// against it.
	/// </summary>
	public class TutorialManager
	{
		[Serializable]
		public class StartTutorialRequest : BaseServerRequest
		{
		}

		[Serializable]
		public class StartTutorialResponse
		{
			public long tutorialId;
		}

		// The script: the training arena, the first hero and engine, three dummies that fall to two
		// hits of the ability.
		const int ARENA_DEF_ID = 0;
		const int HERO_CARD_DEF_ID = 1;
		const int ENGINE_CARD_DEF_ID = 7;
		static readonly int[] ABILITY_DEF_IDS = { 1, 2, 3 };
		static readonly Vector3[] DUMMY_POSITIONS = { new Vector3(-5f, 0f, -2f), new Vector3(-4f, 0f, 0f), new Vector3(-5f, 0f, 2f) };
		const float DUMMY_HEALTH = 100f;
		const float ABILITY_DAMAGE = 50f;
		const float PRE_MATCH_SECONDS = 3f;
		const float UPDATE_INTERVAL = 0.1f;
		const uint OUR_PLAYER_ID = 1;
		const uint THEIR_PLAYER_ID = 2;

		public static TutorialManager Instance;

		static bool _inScriptedBattle;
		static bool _inFirstChestOpen;
		static long _trackingId = -1;

		public readonly List<string> steps = new List<string>();
		private float _time;

		private Game _game;
		private eGameState _gameState = eGameState.NotInitialized;
		private float _stateTime;
		private float _updateTimer;
		private ushort _packetId;
		private readonly List<TutorialUnit> _dummies = new List<TutorialUnit>();

		public static bool InScriptedBattle { get { return _inScriptedBattle; } }
		public static bool InFirstChestOpen { get { return _inFirstChestOpen; } }
		public static long TrackingId { get { return _trackingId; } }

		public static void SetTutorialTrackingId(long id)
		{
			_trackingId = id;
		}

		public static void StartScriptedBattle()
		{
			_inScriptedBattle = true;
			Instance = new TutorialManager();
			UpdateScriptedBattleStep("scripted battle started");
			MonoBehaviorUtility.StartCR(Instance.ScriptedBattleCR());
		}

		/// <summary>
		/// The battle against the dummies, its chest on the main screen, then the name entry that
		/// creates the account, then the main screen with that account.
		/// </summary>
		IEnumerator ScriptedBattleCR()
		{
			// Until the account exists, the screens read a stand-in player that owns the battle's
			// team and the chest it wins.
			PlayerManager.Initialize(CreateTutorialPlayerData());

			_game = ArenaStars.CreateFakeGame(new List<PrincessPlayerData>()
			{
				CreateTutorialPlayer(OUR_PLAYER_ID, TinyLoc.GetText("tutorial_player_name"), 0),
				CreateTutorialPlayer(THEIR_PLAYER_ID, TinyLoc.GetText("tutorial_opponent_name"), 1)
			}, ARENA_DEF_ID);
			ArenaStars.instance.LoadGame();
			yield return new WaitWhile(() => !TinyUI.IsShowingUI<ScreenGame>() || TinyUI.TransitionInProgress());

			SetGameState(eGameState.PreMatch);
			yield return new WaitForSeconds(PRE_MATCH_SECONDS);
			SetGameState(eGameState.Match);
			UpdateScriptedBattleStep("battle started");

			for (int i = 0; i < DUMMY_POSITIONS.Length; ++i)
			{
				TutorialUnit dummy = TinyObjectPooling.Spawn(_game.tutorialUnitPrefab, DUMMY_POSITIONS[i]);
				dummy.SetContent(DUMMY_HEALTH);
				_dummies.Add(dummy);
			}
			yield return WaitForDialogCR(new List<DialogData> { new DialogData("tutorial_intro_0"), new DialogData("tutorial_intro_1"), new DialogData("tutorial_battle_0") }, false);

			// The ability button is worked by the script: each hit waits for the pointer's tap.
			CmpAbilityButton abilityButton = ScreenGame.instance.AbilityButtons[0];
			abilityButton.TutorialInitialize();
			while (_dummies.Exists(d => d.health > 0f))
			{
				abilityButton.TutorialActivate();
				yield return ScreenOverlay.instance.WaitForAreaTapCR(PointerPosition(abilityButton.transform), new Vector2(150f, 150f), abilityButton.AbilitySprite_TinyButton);
				abilityButton.TutorialClicked();
				_dummies.ForEach(d => d.TakeDamage(ABILITY_DAMAGE));
				UpdateScriptedBattleStep("ability used");
				yield return new WaitForSeconds(1f);
			}
			yield return WaitForDialogCR(new List<DialogData> { new DialogData("tutorial_battle_1") }, false);
			_dummies.ForEach(d => TinyObjectPooling.Despawn(d));
			_dummies.Clear();

			// The win: the match's end as the server would send it, then the results.
			_game.results = new MatchUpdate.MatchEndData()
			{
				WinningTeam = 0,
				timeLimitReached = true,
				Team0Data = new MatchUpdate.MatchEndTeamData() { Team = 0, PlayerId = OUR_PLAYER_ID },
				Team1Data = new MatchUpdate.MatchEndTeamData() { Team = 1, PlayerId = THEIR_PLAYER_ID }
			};
			SetGameState(eGameState.PostMatch);
			UpdateScriptedBattleStep("battle won");
			yield return new WaitWhile(() => !TinyUI.IsShowingUI<PopupMatchResults>());
			yield return new WaitWhile(() => TinyUI.IsShowingUI<PopupMatchResults>() || !ScreenMain.instance.NOT_IN_TRANSITION());
			_game = null;

			// The chest won: the pointer asks for it, and it opens to the starting chest's rewards.
			CmpChestSlot chestSlot = InnerScreenHome.instance.GetFakeTutorialChestSlot();
			yield return WaitForDialogCR(new List<DialogData> { new DialogData("tutorial_chest_0") }, false);
			yield return ScreenOverlay.instance.WaitForAreaTapCR(PointerPosition(chestSlot.transform), new Vector2(200f, 250f), chestSlot.chestBorder_TinyButton);
			yield return chestSlot.FakeChestTutorialUnlock();
			UpdateScriptedBattleStep("chest opened");

			var naming = new List<DialogData> { new DialogData("tutorial_name_0") };
			yield return WaitForDialogCR(naming, true);
			UpdateScriptedBattleStep("account created");

			// The main screen is up already: its pages are laid out again from the new account.
			EndTutorials();
			ScreenMain.instance.Init();
			ArenaStars.instance.ShowMainScreen(eMainSelectionType.Home);
		}

		/// <summary>Where the pointer goes to point at a UI object: its place in the overlay.</summary>
		static Vector3 PointerPosition(Transform target)
		{
			return ScreenOverlay.instance.TutorialContainer_Transform.parent.InverseTransformPoint(target.position);
		}

		/// <summary>
		/// A player of the scripted battle: the first hero and engine, the starting troops, and the
		/// abilities the script uses.
		/// </summary>
		static PrincessPlayerData CreateTutorialPlayer(uint playerId, string name, int team)
		{
			var troops = new List<int>(DefManager.globalGameDefs.startingEquippedCardDefIds);
			var equipped = new List<int>(troops) { HERO_CARD_DEF_ID, ENGINE_CARD_DEF_ID };
			int iconId = DefManager.globalGameDefs.profileIconDefs[0].id;
			return ArenaStars.CreateFakePlayerData(playerId, name, team, 1, iconId, 0, new CardInst(HERO_CARD_DEF_ID), new CardInst(ENGINE_CARD_DEF_ID),
				ArenaStars.CreateFakeEquippedCards(equipped.ToArray()), ArenaStars.CreateFakeCardButtonsData(troops.GetRange(0, 3).ToArray()),
				ArenaStars.CreateFakeAbilityButtonsData(ABILITY_DEF_IDS));
		}

		/// <summary>
		/// The player the screens read until the account exists: the battle's team, no currency,
		/// and the chest the battle wins (id -1, a chest the server never made).
		/// </summary>
		static PlayerClientData CreateTutorialPlayerData()
		{
			var cards = new List<CardInst>() { new CardInst(HERO_CARD_DEF_ID), new CardInst(ENGINE_CARD_DEF_ID) };
			foreach (int id in DefManager.globalGameDefs.startingEquippedCardDefIds)
			{
				cards.Add(new CardInst(id));
			}
			var team = new TeamInst() { teamIndex = 0, princessCardDefId = HERO_CARD_DEF_ID, engineCardDefId = ENGINE_CARD_DEF_ID, equippedCardsDefIds = DefManager.globalGameDefs.startingEquippedCardDefIds };
			var chest = new ChestInst() { id = -1, chestDefId = DefManager.globalGameDefs.startingInventoryChest.chestDefId, openedAfterUnixTime = -1 };
			return new PlayerClientData()
			{
				clientWriteKeyEncoded = string.Empty,
				serverWriteKeyEncoded = string.Empty,
				name = string.Empty,
				settings = ArenaStars.localSettings,
				level = 1,
				profileIconId = DefManager.globalGameDefs.profileIconDefs[0].id,
				ownedProfileIconIds = new int[0],
				cards = cards.ToArray(),
				teams = new TeamInst[] { team },
				chests = new ChestInst[] { chest },
				purchases = new PlayerPurchaseData[0],
				offerData = new PlayerOfferData[0],
				packageData = new PlayerPackageData[0],
				dailyStoreData = new PlayerDailyStoreData() { items = new PlayerDailyStoreItem[0] },
				dailyCrownsData = new PlayerDailyCrownData(),
				quests = new PlayerQuestInst[0],
				stats = new PlayerStat[0]
			};
		}

		/// <summary>Moves the game to a state; the updates that follow carry it.</summary>
		void SetGameState(eGameState state)
		{
			_gameState = state;
			_stateTime = 0f;
			_updateTimer = 0f;
			SendUpdate();
		}

		/// <summary>
		/// One match update as the server would send it: both princesses and engines where they
		/// stand, created by the first.
		/// </summary>
		void SendUpdate()
		{
			_stateTime += UPDATE_INTERVAL;
			var update = new MatchUpdate() { gameState = _gameState, stateTime = _stateTime, packetId = ++_packetId };
			int heroDefId = TinyDefinition.LookupDefinition<CardDef>(HERO_CARD_DEF_ID).typeDefId;
			int engineDefId = TinyDefinition.LookupDefinition<CardDef>(ENGINE_CARD_DEF_ID).typeDefId;
			ArenaDefinition arena = TinyDefinition.LookupDefinition<ArenaDefinition>(ARENA_DEF_ID);
			for (int team = 0; team < 2; ++team)
			{
				Vector3 princessPos = arena.spawnInfo[team].princessPosition;
				Vector3 enginePos = princessPos + new Vector3(team == 0 ? -4f : 4f, 0f, 0f);
				eUnitFacingDirection facing = team == 0 ? eUnitFacingDirection.Right : eUnitFacingDirection.Left;
				update.units.Add(ArenaStars.CreateFakeUnitUpdate((uint)(team * 2 + 1), team, UnitType.Princess, heroDefId, 1000f, 1000f, princessPos, facing, eSpineAnimationType.Idle));
				update.units.Add(ArenaStars.CreateFakeUnitUpdate((uint)(team * 2 + 2), team, UnitType.Engine, engineDefId, 3000f, 3000f, enginePos, facing, eSpineAnimationType.Idle));
			}
			for (int i = 0; i < update.units.Count; ++i)
			{
				update.units[i].serializedState.createFrame = _packetId == 1;
			}
			_game.ReceiveServerGameUpdate(update);
		}

		public static void StartFirstChestOpening()
		{
			_inFirstChestOpen = true;
			if (Instance == null)
			{
				Instance = new TutorialManager();
			}
			MonoBehaviorUtility.StartCR(Instance.FirstChestOpeningCR());
		}

		/// <summary>
		/// The chest of the first won training battle: the pointer asks for it, it unlocks (its
		/// slot hides the rush and ignores taps meanwhile), then it asks again and the chest opens
		/// to its rewards. New offers wait until it is over.
		/// </summary>
		IEnumerator FirstChestOpeningCR()
		{
			yield return new WaitWhile(() => !TinyUI.IsTopUI<ScreenMain>() || !ScreenMain.instance.NOT_IN_TRANSITION());
			CmpChestSlot chestSlot = InnerScreenHome.instance.GetFirstTutorialChestSlot();
			yield return WaitForDialogCR(new List<DialogData> { new DialogData("tutorial_first_chest_0") }, false);
			yield return ScreenOverlay.instance.WaitForAreaTapCR(PointerPosition(chestSlot.transform), new Vector2(200f, 250f), chestSlot.chestBorder_TinyButton);
			// The tap on the chest: its unlock, unless another chest is unlocking already.
			chestSlot.chestBorder_TinyButton.RunButtonCode();
			yield return new WaitWhile(() => InnerScreenHome.curChestServerAction != InnerScreenHome.eChestServerAction.None);
			if (chestSlot.chest != null && chestSlot.chest.CurrentState != ChestState.Locked)
			{
				yield return new WaitWhile(() => chestSlot.chest.CurrentState != ChestState.Unlocked);
				yield return WaitForDialogCR(new List<DialogData> { new DialogData("tutorial_first_chest_1") }, false);
				yield return ScreenOverlay.instance.WaitForAreaTapCR(PointerPosition(chestSlot.transform), new Vector2(200f, 250f), chestSlot.chestBorder_TinyButton);
				chestSlot.chestBorder_TinyButton.RunButtonCode();
				yield return new WaitWhile(() => !TinyUI.IsShowingUI<ScreenChestUnlock>());
				yield return new WaitWhile(() => TinyUI.IsShowingUI<ScreenChestUnlock>());
			}
			EndTutorials();
			ArenaStars.instance.CheckForNewOffers();
		}

		/// <summary>
		/// Records a step of the scripted battle (only while one runs), with the time since it
		/// began.
		/// </summary>
		public static void UpdateScriptedBattleStep(string step)
		{
			if (!_inScriptedBattle || Instance == null)
			{
				return;
			}
			string entry = Instance._time.ToString("0.00") + "s " + step;
			Instance.steps.Add(entry);
			Debug.Log("[Tutorial " + _trackingId + "] " + entry);
		}

		public static void EndTutorials()
		{
			_inScriptedBattle = false;
			_inFirstChestOpen = false;
			Instance = null;
		}

		/// <summary>While the scripted battle is on, a match update goes to it every UPDATE_INTERVAL.</summary>
		public void Tick(float dt)
		{
			_time += dt;
			if (_game == null || (_gameState != eGameState.PreMatch && _gameState != eGameState.Match))
			{
				return;
			}
			_updateTimer += dt;
			while (_updateTimer >= UPDATE_INTERVAL)
			{
				_updateTimer -= UPDATE_INTERVAL;
				SendUpdate();
			}
		}

		/// <summary>
		/// Shows the tutorial dialogue with the given lines and waits until it is closed and gone
		/// (its transition out gives the overlay back as it found it).
		/// </summary>
		public static IEnumerator WaitForDialogCR(List<DialogData> dialog, bool waitForNewAccount)
		{
			PopupTutorialDialogContent content = new PopupTutorialDialogContent()
			{
				dialog = dialog,
				waitForNewAccount = waitForNewAccount,
				tutorialTrackingId = _trackingId
			};
			TinyUI.Show<PopupTutorialDialog>(false, true, content);
			yield return null;
			while (TinyUI.IsShowingUI<PopupTutorialDialog>() || PopupTutorialDialog.instance != null)
			{
				yield return null;
			}
		}
	}
}
