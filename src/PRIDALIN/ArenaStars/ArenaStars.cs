/*
 * Boots the client, keeps one server connection and the current battle, and holds the static
 * helpers the rest of the game calls. Start sets the static instance and starts the core
 * subsystems, then LoadingCR runs in order: language, connectivity and server list, login, asset
 * bundles, definitions, object caches and store setup, ending in either the scripted tutorial
 * battle or the main screen. The static _state follows the app through loading, match search, the
 * main screen and battle. A battle goes ConnectToServer, then OnJoinedRoom builds the Game,
 * LoadGame shows it and CleanupGame tears it down. Update ticks the UI, audio, connection, game
 * and tutorial each frame, and focus changes schedule local notifications. Team and settings saves
 * are debounced through restartable coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.GZip;
using System.Text.RegularExpressions;
using System.Linq;
using UnityEngine.Purchasing;
using FlatBuffers;
using PRIDALIN.ArenaStars.fb;

namespace PRIDALIN.ArenaStars
{
	/// <summary>
	/// Scene component that is used through the static instance set in Start; most static members
	/// below read that instance or the static state, so they are only valid once Start has run.
	/// </summary>
	public class ArenaStars : MonoBehaviour, ITinyApiServerCallbacks, ITinyLocalNotifHandler
	{
		/// <summary>
		/// Created on demand by CreateServerConnection and kept for the life of the component; a
		/// disconnect only unhooks its listeners, it does not discard the object.
		/// </summary>
		public TTServerConnection serverConnection;
		/// <summary>
		/// Guards against subscribing the handlers twice. CleanupServerConnection clears it so the
		/// next HookupConnectionListeners subscribes again.
		/// </summary>
		bool _listenersHookedUp = false;

		/// <summary>
		/// Raised from OnTTServerEvent for every event from the connection, before any terminal
		/// event unhooks the listeners.
		/// </summary>
		public event Action<eServerConnectionEvent, ConnectionState> OnServerEvent;
		public event Action<ConnectionState, ConnectionState> OnServerStateChange;

		/// <summary>
		/// 24 * 60 * 60; turns the day counts in the notification defs into the seconds the
		/// notification manager takes.
		/// </summary>
		public const int SECONDS_IN_A_DAY = 86400;

		public Camera battleCamera;
		public GameObject diorama;
		public Renderers dioramaRenderers;
		public Animator dioramaAnimator;
		/// <summary>
		/// The target state of the diorama fade, not its current alpha; EnableDiorama only starts a
		/// fade when the requested state differs from this.
		/// </summary>
		public static bool showingDiorama = false;
		public const float DIORAMA_FADE_TIME = .4f;

		public static List<System.Action> debugGizmoActions = new List<System.Action>();

		public List<ServerSettings> matchMakingServers;

		public static ArenaStars instance;

		/// <summary>
		/// Set to Loading in Start, SearchingForMatch in ConnectToServer, MainScreen by
		/// ShowMainScreen and SuccessfullyLeftMatchMaking, and InBattle by LoadGame.
		/// </summary>
		static ApplicationState _state;

		public static ApplicationState State
		{ get { return _state; } }

		public static bool InBattle { get { return _state == ApplicationState.InBattle; } }

		/// <summary>
		/// Loaded from disk in LoadingCR, or created with defaults if the file is missing.
		/// InitializePlayerData later swaps in the server copy.
		/// </summary>
		public static ArenaStarPlayerSettings localSettings;

		/// <summary>
		/// The running battle. It is null outside battle and set by OnJoinedRoom or CreateFakeGame.
		/// </summary>
		Game _game = null;
		/// <summary>
		/// FIFO caches of inactive avatars. The Get methods take from the front, and the Return
		/// methods deactivate and append.
		/// </summary>
		List<EngineAvatar> _cachedEngines = new List<EngineAvatar>();
		List<UnitAvatar> _cachedUnits = new List<UnitAvatar>();
		/// <summary>
		/// Countdown in seconds until a time sync may be sent on refocus. Update lowers it each
		/// frame, and OnApplicationFocus resets it to 15 when it sends a sync.
		/// </summary>
		float _syncServerTime = 15.0f;
		long _tutorialTrackId = -1;

		public TutorialUnit tutorialUnitPrefab;
		public UnitAvatar unitPrefab;
		public EngineAvatar enginePrefab;
		public ProjectileAvatar projectilePrefab;
		public PropAvatar propPrefab;
		public Arena arenaPrefab;
		public GameDef gameDef;
		/// <summary>
		/// Static copy of the inspector gameDef, filled in Start so static code can reach it
		/// without the instance.
		/// </summary>
		static GameDef _gameDef;

		/// <summary>
		/// Returns the stored definition, or null before Start has copied it in.
		/// </summary>
		public static GameDef GameDefinition
		{
			get
			{
				if (_gameDef != null)
				{
					return _gameDef;
				}
				return null;
			}
		}

		public static Camera BattleCamera
		{
			// Goes through instance, so calling it before Start throws a NullReferenceException.
			get { return instance.battleCamera; }
		}

		public static bool IsDebug
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// instance and _gameDef are set first so the static accessors work for everything started
		/// below. TinyApiServer is initialised before LoadingCR starts, because that coroutine
		/// sends requests right away.
		/// </summary>
		void Start()
		{
			instance = this;
			_gameDef = gameDef;

			dioramaRenderers = diorama.GetComponent<Renderers>();

			TinyUI.Init(TinyUI.CurrentSettings);
			TinyAudio.Init(gameObject);
			TinyLocalNotifManager.Init(this, (int)eTinyLocalNotifType.Count);

			// Set the official server
			string serverUrl = string.Empty;
			// The environment variable, when set and non-empty, replaces this default. An unset or
			// empty variable keeps the default.
			serverUrl = "https://api.arena-game.example";
			// ARENA_API_URL points the client at another API server (the local stand-in).
			string apiUrlSetting = Environment.GetEnvironmentVariable("ARENA_API_URL");
			if (!string.IsNullOrEmpty(apiUrlSetting))
			{
				serverUrl = apiUrlSetting;
			}
			TinyApiServer.Initialize(serverUrl, "0.9.2", this);
			TinyRes.Initialize();

			// Stays Loading until ShowMainScreen runs at the end of LoadingCR, or until a later
			// state change.
			_state = ApplicationState.Loading;

			// Only creates the connection object and subscribes to it; nothing connects to a match
			// server until ConnectToServer.
			CreateServerConnection();

			// Keeps the device screen from dimming or sleeping while the game runs.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;

			StartCoroutine(LoadingCR());
		}

		/// <summary>
		/// Does nothing if no connection object exists. Listeners are hooked again first, because a
		/// terminal event in OnTTServerEvent unsubscribes them.
		/// </summary>
		public void ConnectToServer()
		{
			if (serverConnection != null)
			{
				HookupConnectionListeners();

				_state = ApplicationState.SearchingForMatch;

				string deviceServerData = string.Empty;
				// The device data string is passed empty, and the networking mode is sent as its
				// integer value.
				serverConnection.ConnectToBestServer(matchMakingServers, deviceServerData, (int)NetworkingMode.MultiPlayer);
			}
		}

		public void CreateServerConnection()
		{
			if (serverConnection == null)
			{
				serverConnection = new TTServerConnection();
			}

			HookupConnectionListeners();
		}

		void HookupConnectionListeners()
		{
			// Both checks together make this idempotent: a second call while already subscribed
			// adds nothing.
			if (serverConnection != null && !_listenersHookedUp)
			{
				serverConnection.OnServerEvent += OnTTServerEvent;
				serverConnection.OnStateChange += OnStateChange;
				_listenersHookedUp = true;
			}
		}

		/// <summary>
		/// Expects serverConnection and _game to exist already. It switches the connection into a
		/// rejoin state and hands the same connection back to the running game.
		/// </summary>
		public void ReconnectToMultiServer()
		{
			HookupConnectionListeners();
			serverConnection.SetState(new JoinMultiServerState(true));
			_game.SetConnection(serverConnection);
		}

		/// <summary>
		/// Unsubscribes but keeps the connection object. The flag is cleared even when the
		/// connection is null.
		/// </summary>
		public void CleanupServerConnection()
		{
			if (serverConnection != null)
			{
				serverConnection.OnServerEvent -= OnTTServerEvent;
				serverConnection.OnStateChange -= OnStateChange;
			}
			_listenersHookedUp = false;
		}

        /// <summary>
        /// Relays the event to subscribers first and only then unhooks on disconnect, timeout,
        /// failed connection or leaving matchmaking, so subscribers still hear the terminal event.
        /// ConnectToServer or ReconnectToMultiServer subscribes again later.
        /// </summary>
        void OnTTServerEvent(eServerConnectionEvent e, ConnectionState state)
        {
            OnServerEvent(e, state);

			switch (e)
			{
				case eServerConnectionEvent.Disconnect:
				case eServerConnectionEvent.ConnectTimeout:
				case eServerConnectionEvent.FailedToConnect:
				case eServerConnectionEvent.LeftMatchMaking:
					CleanupServerConnection();
					break;
			}
		}

		void OnStateChange(ConnectionState newState, ConnectionState oldState)
		{
			// Forwarded as (new, old), in the same order the connection reports it.
			OnServerStateChange.SafeInvoke(newState, oldState);
		}

		/// <summary>
		/// Each yield finishes before the next step starts. Settings load first because the
		/// language comes from them. Login runs before definitions, caching needs the prefabs and
		/// definitions, and store setup comes last. _shouldStartTutorial is decided inside LoginCR.
		/// </summary>
		IEnumerator LoadingCR()
		{
			string path = GetLocalSettingsFilePath();
			localSettings = TinyUtils.LoadDataFile<ArenaStarPlayerSettings>(path);
			if (localSettings == null)
			{
				localSettings = new ArenaStarPlayerSettings();
			}
			// ApplySettings and LoadLanguage run before any loading UI is shown, so the first
			// screen already uses the saved options and language.
			localSettings.ApplySettings();
			TinyLoc.LoadLanguage(localSettings.language);

			TinyUI.AddOverlayUI<ScreenOverlay>();
			TinyUI.Show<ScreenLoading>();
			ScreenOverlay.instance.ShowPurchasingClickShield(false);

			// ============= Detect Language ============= //
			yield return AutoDetectLanguageCR();

			// ============= Check Connection ============= //
			yield return CheckInternetConnectionCR();

			// ============== Request defs ================ //
			yield return LoginCR();

			// The bundle cache is initialised before the bundle loads that use it.
			TinyPlatform.InitBundleCache();

			// The callback runs once per loaded bundle type and reports it as a scripted-battle
			// progress step.
			yield return TinyRes.LoadInBundlesCR((eAssetBundleType assetBundleType) =>
			{
				TutorialManager.UpdateScriptedBattleStep("Asset bundle '" + assetBundleType + "' loaded");
			});

			yield return LoadDefsCR();
			TutorialManager.UpdateScriptedBattleStep("Loaded data.tar.gz");

			// Runs only after bundles and definitions are in, because the avatars and preloaded
			// components spawn from them.
			CacheUnits();

			// ======== Request defs that rely on other defs ========== //
			yield return LoadIAPDefsCR();
			TutorialManager.UpdateScriptedBattleStep("Loaded IAP Shop defs");

			// ============== Upate UI =============== //
			if (_shouldStartTutorial)
			{
				// Skip the main screen tap for the first battle, don't check blackboard for tutorial battle
				TutorialManager.StartScriptedBattle();
			}
			else
			{
				ShowMainScreen(eMainSelectionType.Home);
			}
		}

		/// <summary>
		/// The wait ends on the success callback, the failure callback, or an exception from
		/// Initialize, so a store that fails to start does not hold up loading.
		/// </summary>
		IEnumerator LoadIAPDefsCR()
		{
			bool iapInitialized = false;
			string errorMessage = string.Empty;
            try
            {
				TinyIAP.Initialize(()=>
				{
					iapInitialized = true;
				}, (InitializationFailureReason error) =>
				{
					errorMessage = "[IAP] Failed to initialize IAP, error type: " + error;
					iapInitialized = true;
				});
            }
            catch (Exception e)
            {
				errorMessage = "[TinyIAP] Exception: " + e;
				Debug.Log(errorMessage);
				iapInitialized = true;
            }

			// Polls the flag each frame; one of the three paths above must set it.
			yield return new WaitWhile(() => { return !iapInitialized; });
		}

		/// <summary>
		/// Warms the caches by taking objects out and putting them straight back. At startup the
		/// caches are empty, so 2 engines and 20 units are spawned from the pool and then held
		/// inactive. The UI components and prefab effects are preloaded in the counts given.
		/// </summary>
		void CacheUnits()
		{
			// Cache enough engines to allow for two of
			// each arena theme to be in use at the same time
			List<EngineAvatar> engines = new List<EngineAvatar>();
			// With empty caches, both calls fall through to TinyObjectPooling.Spawn, and the
			// return loop below leaves _cachedEngines holding 2 engines.
			for (int i = 0; i < 2; ++i)
			{
				engines.Add(GetCachedEngine());
			}
			for (int i = 0; i < engines.Count; ++i)
			{
				ReturnEngineToCache(engines[i]);
			}

			// Cache enough fighters for a few players leveling
			// up all at the same time
			List<UnitAvatar> units = new List<UnitAvatar>();
			for (int i = 0; i < 20; ++i)
			{
				units.Add(GetCachedUnit());
			}
			for (int i = 0; i < units.Count; ++i)
			{
				ReturnUnitToCache(units[i]);
			}

			// preload cmps
			CmpChestPip.PreloadTinyCmps(() => { return CmpChestPip.Spawn(null, null, Vector2.zero, null, null, Color.white, null, -1f, null, null, 1f, false, 0); }, 30);
			CmpText.PreloadTinyCmps(() => { return CmpText.Spawn(TinyUI.uiOverlayT, Vector2.zero, null, null); }, 2);
			CmpKOStar.PreloadTinyCmps(() => { return CmpKOStar.Spawn(null, null, Vector2.zero, null); }, 1);
			CmpHpBar.PreloadTinyCmps(() => { return CmpHpBar.Spawn(null); }, 3);
			CmpDamage.PreloadTinyCmps(() => { return CmpDamage.Spawn(null, null, null, 0f, Color.white, 1, string.Empty); }, 4);

			Game.PreloadPrefabEffect(ePrefabEffectType.Revive);
			Game.PreloadPrefabEffect(ePrefabEffectType.Death);
			Game.PreloadPrefabEffect(ePrefabEffectType.RankUp);
			Game.PreloadPrefabEffect(ePrefabEffectType.Engine);
			Game.PreloadPrefabEffect(ePrefabEffectType.EngineExplosion);
			Game.PreloadPrefabEffect(ePrefabEffectType.Explosion_Small, 2);
			Game.PreloadPrefabEffect(ePrefabEffectType.Explosion_Medium, 2);
			Game.PreloadPrefabEffect(ePrefabEffectType.Explosion_Large, 2);
			Game.PreloadPrefabEffect(ePrefabEffectType.SmallScorchEffect, 2);
			Game.PreloadPrefabEffect(ePrefabEffectType.MediumScorchEffect, 2);
		}

		/// <summary>
		/// Takes the oldest cached engine, or spawns a new one from the pool when the cache is
		/// empty. A cached engine comes back deactivated, as ReturnEngineToCache left it.
		/// </summary>
		public EngineAvatar GetCachedEngine()
		{
			EngineAvatar eng = null;
			if (_cachedEngines.Count > 0)
			{
				eng = _cachedEngines[0];
				_cachedEngines.RemoveAt(0);
			}
			else
			{
				eng = TinyObjectPooling.Spawn(enginePrefab.gameObject).GetComponent<EngineAvatar>();
			}
			return eng;
		}

		/// <summary>
		/// Each engine must be returned only once; the list does not check for duplicates, so a
		/// second return would let it be handed out twice.
		/// </summary>
		public void ReturnEngineToCache(EngineAvatar engine)
		{
			engine.SetActive(false);
			_cachedEngines.Add(engine);
		}

		/// <summary>
		/// Same FIFO scheme as GetCachedEngine, for unit avatars.
		/// </summary>
		public UnitAvatar GetCachedUnit()
		{
			UnitAvatar unit = null;
			if (_cachedUnits.Count > 0)
			{
				unit = _cachedUnits[0];
				_cachedUnits.RemoveAt(0);
			}
			else
			{
				unit = TinyObjectPooling.Spawn(unitPrefab.gameObject).GetComponent<UnitAvatar>();
			}
			return unit;
		}

		/// <summary>
		/// Deactivates and appends. Like the engine cache, it does not check for duplicates.
		/// </summary>
		public void ReturnUnitToCache(UnitAvatar unit)
		{
			unit.SetActive(false);
			_cachedUnits.Add(unit);
		}

		/// <summary>
		/// On first launch the loading screen runs language detection and the coroutine waits until
		/// the player has picked one. Later launches only show the loading labels.
		/// </summary>
		IEnumerator AutoDetectLanguageCR()
		{
			ScreenLoading loadingScreen = ScreenLoading.instance;
			if (!localSettings.initialLanguageSelected)
			{
				loadingScreen.DetectLanguage();
				yield return new WaitWhile(() => { return !loadingScreen.languageSelected; });
			}
			else
			{
				loadingScreen.ShowLoadingLabels(true);
			}

			yield return null;
		}

		/// <summary>
		/// Keeps calling CheckVersion until one call succeeds; each failure shows a retry popup and
		/// waits for the button. It then fetches the server list, which also sets the static URLs
		/// that LoadDefsFromServer builds its download address from.
		/// </summary>
		IEnumerator CheckInternetConnectionCR()
		{
			// 1: Checking connection...
			ScreenLoading.instance.SetLoadingMessage(TinyLoc.GetText("ui_loading_checking_connection"));

			// Check for internet
			bool connectedToInternet = false;
			// Loops for as long as every attempt fails; there is no limit on retries.
			while (connectedToInternet == false)
			{
				bool checkingConnection = true;
				bool connectionError = false;
				TinyApiServer.CheckVersion(response =>
				{
					checkingConnection = false;
					connectedToInternet = true;
				}, errorText =>
				{
					checkingConnection = false;
					connectionError = true;
				});

				// Either callback clears checkingConnection, so the wait ends on success or error.
				yield return new WaitWhile(() => { return checkingConnection; });

				if (connectionError)
				{
					bool retryClicked = false;

					QueuePopupDialogue(new PopupDialogueContent()
					{
						title = TinyLoc.GetText("ui_initial_connection_error_title"),
						message = TinyLoc.GetText("ui_initial_connection_error_message"),
						buttonText = TinyLoc.GetText("ui_common_retry"),
						buttonCallback = () => { retryClicked = true; }
					});

					yield return new WaitWhile(() => { return !retryClicked; });
				}
			}

			// Get server list from server
			bool waitingForServerList = true;
			var serverListRequest = new BaseServerRequest();
			// Only a success callback is given. The matchmaking list used by ConnectToServer and
			// the static URLs are both set here.
			TinyApiServer.SendRequest("game/getServers", serverListRequest, jsonData =>
			{
				var serverListResponse = JsonUtility.FromJson<GetServerListResponse>(jsonData);

				matchMakingServers = new List<ServerSettings>(serverListResponse.serverData.matchMakingServers);

				TinyApiServer.SetStaticUrls(serverListResponse.serverData.staticUrls);

				waitingForServerList = false;
			}, null);

			yield return new WaitWhile(() => { return waitingForServerList; });
		}

		/// <summary>
		/// In the editor, definitions are read synchronously from the server repository on disk; on
		/// devices, the archive is downloaded.
		/// </summary>
		IEnumerator LoadDefsCR()
		{
			// 2: Loading server definitions...
			ScreenLoading.instance.SetLoadingMessage(TinyLoc.GetText("ui_loading_downloading_defs"));

			if (Application.isEditor)
			{
				EditorLoadDefsFromDisk();
			}
			else
			{
				yield return LoadDefsFromServer();
			}

			yield return null;
		}

		/// <summary>
		/// Collects every .json file under the server defs folder, two levels above the Assets
		/// folder, keyed by its path relative to that folder without the extension. A file at
		/// &lt;defs&gt;/arena/arenas.json becomes "arena/arenas", the same key shape as the tar
		/// entries.
		/// </summary>
		public static void EditorLoadDefsFromDisk()
		{
			var jsonFileContentByName = new Dictionary<string, string>();

			string serverDefsPath = Application.dataPath + "/../../server/defs/";

			string[] paths = System.IO.Directory.GetFiles(serverDefsPath, "*", SearchOption.AllDirectories);
			for (int i = 0; i < paths.Length; ++i)
			{
				string s = paths[i];
				// Backslashes become forward slashes so the prefix stripped below, which uses
				// forward slashes, matches on every platform.
				s = Regex.Replace(s, @"\\", "/");
				if (s.EndsWith(".json"))
				{
					string content = System.IO.File.ReadAllText(s);
					string keyStr = s.Replace(".json", string.Empty);
					keyStr = keyStr.Replace(serverDefsPath, string.Empty);

					jsonFileContentByName[keyStr] = content;
				}
			}

			LoadJSONDefs(jsonFileContentByName);
		}

		/// <summary>
		/// Downloads data.tar.gz from the static data URL, retrying behind a popup for as long as
		/// the request reports an error, then unpacks it and loads the definitions.
		/// </summary>
		IEnumerator LoadDefsFromServer()
		{
			// lets download r data.tar.gz file from the server
			string url = TinyApiServer.StaticDataUrl + "/data.tar.gz";

			WWW defDataRequest = new WWW(url);
			yield return new WaitWhile(() => { return !defDataRequest.isDone; });
			// A new request replaces the failed one each time, and the loop checks the new
			// request's error.
			while (!string.IsNullOrEmpty(defDataRequest.error))
			{
				bool retryClicked = false;

				QueuePopupDialogue(new PopupDialogueContent()
				{
					title = TinyLoc.GetText("ui_initial_connection_error_title"),
					message = TinyLoc.GetText("ui_initial_connection_error_message"),
					buttonText = TinyLoc.GetText("ui_common_retry"),
					buttonCallback = () => { retryClicked = true; }
				});

				yield return new WaitWhile(() => { return !retryClicked; });

				defDataRequest = new WWW(url);
				yield return new WaitWhile(() => { return !defDataRequest.isDone; });
			}

            // Decompress the data to memory
            var jsonFileContentByName = ReadDataFromTarGzFile(defDataRequest.bytes);

			LoadJSONDefs(jsonFileContentByName);
		}

		/// <summary>
		/// Unpacks gzip, then tar, entirely in memory. Each entry is read as text, and only entries
		/// whose name contains ".json" are kept, keyed by name with ".json" removed. A repeated
		/// name overwrites the earlier entry.
		/// </summary>
		static Dictionary<string, string> ReadDataFromTarGzFile(byte[] tarGzData)
		{
			// Decompress the data to memory
			Dictionary<string, string> defsByName = new Dictionary<string, string>();

			using (MemoryStream ms = new MemoryStream(tarGzData))
			using (GZipInputStream gzipInput = new GZipInputStream(ms))
			using (TarInputStream tarInput = new TarInputStream(gzipInput))
			{
				TarEntry tarEntry = tarInput.GetNextEntry();
				while (tarEntry != null)
				{
					using (MemoryStream dataStream = new MemoryStream())
					{
						// The tar entry size is cast to int, which sets the buffer length for this
						// entry.
						int size = (int)tarEntry.Size;
						byte[] data = new byte[size];
						tarInput.Read(data, 0, size);
						dataStream.Write(data, 0, size);
						StreamReader streamReader = new StreamReader(dataStream);
						// Write leaves the stream at its end, so the position is rewound before
						// ReadToEnd, or the read would return an empty string.
						dataStream.Position = 0;
						string contents = streamReader.ReadToEnd();
						if (tarEntry.Name.Contains(".json"))
						{
							// the JSON files are the definitions. these are the
							// files that we actually want to keep.
							string keyStr = tarEntry.Name.Replace(".json", string.Empty);
							defsByName[keyStr] = contents;
						}
					}
					tarEntry = tarInput.GetNextEntry();
				}
			}

			return defsByName;
		}

		/// <summary>
		/// Fills every DefManager table from the same name-to-JSON map. The initialized flag is set
		/// only after all of them are assigned and the overlay has checked notifications.
		/// </summary>
		static void LoadJSONDefs(Dictionary<string, string> jsonFileContentByName)
		{
			DefManager.localNotifDefs = TinyDefinition.LoadJSONFile<TinyLocalNotifDataFile>(jsonFileContentByName);
			DefManager.teamFighterData = TinyDefinition.LoadJSONFile<TeamFighterDataFile>(jsonFileContentByName);
			DefManager.minionData = TinyDefinition.LoadJSONFile<MinionDataFile>(jsonFileContentByName);
			DefManager.manakinData = TinyDefinition.LoadJSONFile<ManakinDataFile>(jsonFileContentByName);
			DefManager.princessData = TinyDefinition.LoadJSONFile<PrincessDataFile>(jsonFileContentByName);
			DefManager.abilityData = TinyDefinition.LoadJSONFile<AbilityDataFile>(jsonFileContentByName);
			DefManager.arenaDefs = TinyDefinition.LoadJSONFile<ArenaDataFile>(jsonFileContentByName);
			DefManager.engineData = TinyDefinition.LoadJSONFile<EngineDataFile>(jsonFileContentByName);
			DefManager.projectileData = TinyDefinition.LoadJSONFile<ProjectileDataFile>(jsonFileContentByName);
			DefManager.propData = TinyDefinition.LoadJSONFile<PropDataFile>(jsonFileContentByName);
			DefManager.statusEffectData = TinyDefinition.LoadJSONFile<StatusEffectDataFile>(jsonFileContentByName);
			DefManager.chestDataFile = TinyDefinition.LoadJSONFile<ChestDataFile>(jsonFileContentByName);
			DefManager.spineAnimationDataFile = TinyDefinition.LoadJSONFile<ProcessedSpineAnimationDataFile>(jsonFileContentByName);
			DefManager.globalGameDefs = TinyDefinition.LoadJSONFile<GlobalGameDefs>(jsonFileContentByName);
			DefManager.battleDefsFile = TinyDefinition.LoadJSONFile<BattleDefsFile>(jsonFileContentByName);
			DefManager.shopDefsFile = TinyDefinition.LoadJSONFile<ShopDefsFile>(jsonFileContentByName);
			DefManager.unitProgressionFile = TinyDefinition.LoadJSONFile<UnitProgressionsFile>(jsonFileContentByName);
			DefManager.cardDataFile = TinyDefinition.LoadJSONFile<CardDataFile>(jsonFileContentByName);
			DefManager.aiDataFile = TinyDefinition.LoadJSONFile<AIDataFile>(jsonFileContentByName);
			DefManager.newsDataFile = TinyDefinition.LoadJSONFile<NewsDataFile>(jsonFileContentByName);
			DefManager.questDataFile = TinyDefinition.LoadJSONFile<QuestDataFile>(jsonFileContentByName);
			DefManager.achievementDataFile = TinyDefinition.LoadJSONFile<AchievementDataFile>(jsonFileContentByName);

			if(ScreenOverlay.instance != null)
			{
				ScreenOverlay.instance.CheckNewNotifs();
			}
			DefManager.initialized = true;
		}

        /// <summary>
        /// Set only by the startTutorial response in InitializeTutorialCR, and read at the end of
        /// LoadingCR to pick the tutorial battle over the main screen.
        /// </summary>
        bool _shouldStartTutorial = false;
		/// <summary>
		/// Excluded from serialization, so it always starts false. LoginCR sets it true when a
		/// social account has no linked player account.
		/// </summary>
		[NonSerialized]
		public bool shouldLinkNewAccount = false;

		/// <summary>
		/// A fresh install or a linked save tries social login first. With no save and a social id,
		/// the server is asked for a linked account: if one is found, a save is created from it and
		/// login is skipped; otherwise shouldLinkNewAccount is set. Whenever there is still no
		/// save, the tutorial is started; otherwise a normal login runs, and a null result falls
		/// back to the tutorial.
		/// </summary>
		IEnumerator LoginCR()
		{
			// 3: Loading account...
			ScreenLoading.instance.SetLoadingMessage(TinyLoc.GetText("ui_loading_loading_account"));

			// Initialize local storage
			TinyPlatform.Initialize();

			bool justLinkedAccount = false;
			// An existing save that is not linked skips social login and goes straight to the
			// normal login below.
			if (TinyPlatform.saveData == null || TinyPlatform.saveData.linked)
			{
				// Check if the player is logged into a social platform.
				// This currently authenticates the player with Google Play or Game Center
				bool socialAuthDone = false;
				TinyPlatform.SocialLogin(() => 
				{
					socialAuthDone = true;
				});

				while (!socialAuthDone)
				{
					yield return null;
				}

				// An empty platform id means the player is not signed in to any social platform.
				bool isLoggedIntoSocialAccount = !String.IsNullOrEmpty(TinyPlatform.GetPlatformId());
				if (TinyPlatform.saveData == null && isLoggedIntoSocialAccount)
				{
					// Ask the server if there is a linked account for the currently logged in social account
					// This doesn't actually activate the linked account. This just gives us the information we need to load it later.
					bool doneCheckingForLinkedAccount = false;
					PlayerClientData linkedPlayerClientData = null;
					string linkedGuid = string.Empty;
					TinyPlatform.CheckForAccount((pcd, guid) => 
					{
						linkedPlayerClientData = pcd;
						linkedGuid = guid;
						doneCheckingForLinkedAccount = true;
					});

					while (!doneCheckingForLinkedAccount)
					{
						yield return null;
					}

					// All three checks must pass: data returned, a positive player id, and a
					// non-empty guid. Anything less is treated as no linked account.
					if (linkedPlayerClientData != null &&
						linkedPlayerClientData.id > 0 &&
						String.IsNullOrEmpty(linkedGuid) == false)
					{
						// Found a linked account ID and plaer token.
                        TinyPlatform.CreateNewSaveFile(linkedGuid, true);
						InitializePlayerData(linkedPlayerClientData);
						justLinkedAccount = true;
					}
					else
					{
						// The logged in social account is not linked to an Arena Stars player account.
						// Create a new player account for this social account.
                        shouldLinkNewAccount = true;
					}
				}
				else // Not logged into a social account
				{
					// login with device id
                    shouldLinkNewAccount = false;
				}
			}

			// Example: first launch with no social sign-in leaves saveData null, so this branch
			// runs and the tutorial is set up before any account exists.
			if (TinyPlatform.saveData == null)
			{
				// Initialize the tutorial first, as the server will not have any record of us
				yield return InitializeTutorialCR();
			}
			else if (justLinkedAccount == false)
			{
				// Normal login
				bool doneLoadingAccount = false;
				bool shouldStartTutorial = false;
				// A null result means login failed; it is treated as a new account and leads to
				// the tutorial setup below.
				TinyPlatform.Login((pcd) => 
				{
					doneLoadingAccount = true;
					if (pcd != null)
					{
						// Login success
						InitializePlayerData(pcd);
					}
					else
					{
						// Login failed, tell the server we are a new account and create the tutorial
						shouldStartTutorial = true;
					}
				});

				while (!doneLoadingAccount)
				{
					yield return null;
				}

				if (shouldStartTutorial)
				{
					yield return InitializeTutorialCR();
				}
			}
		}

		/// <summary>
		/// Only a success callback is given; on success it stores the tracking id and marks the
		/// tutorial to start.
		/// </summary>
		IEnumerator InitializeTutorialCR()
		{
			bool gotTutorialTrackingId = false;
			var request = new TutorialManager.StartTutorialRequest();
			TinyApiServer.SendRequest("game/startTutorial", request, jsonResponse =>
			{
				var response = JsonUtility.FromJson<TutorialManager.StartTutorialResponse>(jsonResponse);
				TutorialManager.SetTutorialTrackingId(response.tutorialId);
				gotTutorialTrackingId = true;
				_shouldStartTutorial = true;
			}, null);

			while (!gotTutorialTrackingId) { yield return null; }
		}

		// Save the player data returned from the login. This makes it available to the
		// entire app.
		void InitializePlayerData(PlayerClientData pcd)
		{
			// Store the auth token and player ID
			TinyApiServer.SetPlayerIdAndToken(pcd.id, pcd.authToken);

			// The id and token are stored before PlayerManager starts, so any requests made from
			// there on are authenticated.
			PlayerManager.Initialize(pcd);

			// Now read in the player settings. Keep a couple preexisting settings
			bool enabledPing = localSettings.enableShowPing;
			// The ping toggle and tip data are kept from the local copy; every other setting is
			// replaced by the server's, then applied and written to disk.
			TipData td = localSettings.tipData;
			localSettings = pcd.settings;
			localSettings.enableShowPing = enabledPing;
			localSettings.tipData = td;
			localSettings.ApplySettings();

			SaveSettingsLocally();
		}

		/// <summary>
		/// Marks loading complete on the diorama animator, sets the MainScreen state and shows the
		/// main screen at the requested tab, then runs the first-chest and offer checks.
		/// </summary>
		public void ShowMainScreen(eMainSelectionType startingScreen)
		{
			dioramaAnimator.SetBool("LoadingComplete", true);
			_state = ApplicationState.MainScreen;

			var content = new ScreenMainContent()
			{
				startingScreen = startingScreen
			};
			TinyUI.Show<ScreenMain>(true, true, content);

			CheckForFirstChestTutorial();

			// Offer popups are held back during the scripted battle, during the first chest
			// opening, and while a tier unlock is waiting to be shown.
			if (!TutorialManager.InScriptedBattle &&
				!TutorialManager.InFirstChestOpen &&
				!PlayerManager.persistentDeviceData.showUnlockedTier)
			{
				CheckForNewOffers();
			}
		}

		/// <summary>
		/// After exactly one training win in the training arena, the first slot holding a locked
		/// tutorial chest with a positive id starts the first-chest tutorial, and the search stops
		/// there.
		/// </summary>
		void CheckForFirstChestTutorial()
		{
			if (PlayerManager.InTrainingArena &&
				!TutorialManager.InFirstChestOpen &&
				PlayerManager.playerData.trainingBattlesWon == 1)
			{
				for (int i = 0; i < InnerScreenHome.instance.chestSlots.Count; ++i)
				{
					CmpChestSlot slot = InnerScreenHome.instance.chestSlots[i];
					if (slot.chest != null &&
						slot.chest.chestDefId == ChestDef.ID_TUTORIAL_CHEST &&
						slot.chest.id > 0 &&
						slot.chest.CurrentState == ChestState.Locked)
					{
						TutorialManager.StartFirstChestOpening();
						return;
					}
				}
			}
		}

		public void CheckForNewOffers()
		{
			MonoBehaviorUtility.StartCR(CheckForNewOffersCR());
		}

		/// <summary>
		/// Blocks clicks while a screen transition runs, then queues one popup for each offer
		/// flagged as a new tier bundle. The flag is cleared before queueing, so each flagged offer
		/// is queued once.
		/// </summary>
		IEnumerator CheckForNewOffersCR()
		{
			ScreenOverlay.instance.EnableTutorialClickShield(true);
			while (ScreenOverlay.instance.inScreenTransition)
			{
				yield return null;
			}
			ScreenOverlay.instance.EnableTutorialClickShield(false);

			List<PlayerOfferData> offers = PlayerManager.offerData.GetList();
			for (int i = 0; i < offers.Count; ++i)
			{
				PlayerOfferData offer = offers[i];
				if (offer.newTierBundle)
				{
					offer.newTierBundle = false;
					var content = new PopupNewTierBundleContent()
					{
						offerDef = TinyDefinition.LookupDefinition<IAPOfferDef>(offer.offerId),
						playerOfferData = offer
					};
					TinyUI.Queue<PopupNewTierBundle>(true, content);
				}
			}
		}

		//============================//
		// TinyApiServer Callbacks    //
		//============================//
		void ITinyApiServerCallbacks.VersionMismatchCallback(string version)
		{
			// Hides the overlay, then shows a popup that cannot be closed; its only button opens
			// the store listing.
			GAME.ShowOverlayBits(OverlayElementType.None);

			QueuePopupDialogue(new PopupDialogueContent()
			{
				title = TinyLoc.GetText("ui_api_version_mismatch_title"),
				message = TinyLoc.GetText("ui_api_version_mismatch_message"),
				showButton = true,
				buttonText = TinyLoc.GetText("ui_common_update"),
				buttonCallback = () => { Application.OpenURL("market://details?id=com.example.arena"); },
				showCloseButton = false,
				canCloseWithEscape = false
			});
		}

		void ITinyApiServerCallbacks.ServerErrorCallback(SpecialCaseServerResponse specialResponse)
		{
			if (specialResponse.error)
			{
				// Localize the error text if needed
				string messageText = string.Empty;
				if (specialResponse.localizedMessage)
				{
					messageText = TinyLoc.GetText(specialResponse.message);
				}
				else
				{
					messageText = specialResponse.message;
				}
			}
		}

		void ITinyApiServerCallbacks.InvalidSessionCallback()
		{
			// The popup has no buttons and cannot be closed, so the app stays blocked behind it.
			GAME.ShowOverlayBits(OverlayElementType.None);

			QueuePopupDialogue(new PopupDialogueContent()
			{
				title = TinyLoc.GetText("ui_session_expired_popup_title"),
				message = TinyLoc.GetText("ui_session_expired_popup_body"),
				showButton = false,
				showCloseButton = false,
				canCloseWithEscape = false
			});
		}

		void ITinyApiServerCallbacks.HighLoadCallback()
		{

		}

		void ITinyApiServerCallbacks.InMaintenanceModeCallback()
		{
			// Same blocking popup as for an invalid session, with the maintenance texts.
			GAME.ShowOverlayBits(OverlayElementType.None);

			QueuePopupDialogue(new PopupDialogueContent()
			{
				title = TinyLoc.GetText("ui_maintenance_mode_popup_title"),
				message = TinyLoc.GetText("ui_maintenance_mode_popup_message"),
				showButton = false,
				showCloseButton = false,
				canCloseWithEscape = false
			});
		}

		void ITinyApiServerCallbacks.SetMaintenanceModeTime(int maintenanceModeUnixStartTime)
		{
			// Passes the server-provided Unix start time to the overlay.
			ScreenOverlay.instance.SetMaintenanceModeStartTime(maintenanceModeUnixStartTime);
		}

		void ITinyApiServerCallbacks.SetNewVersionTime(int newVersionUnixStartTime)
		{
			ScreenOverlay.instance.SetNewVersionStartTime(newVersionUnixStartTime);
		}

		void ITinyApiServerCallbacks.Banned(int playerId)
		{
			// Fills the {EMAIL} and {PLAYER_ID} placeholders, so globalGameDefs must already be
			// loaded.
			string message = TinyLoc.GetText("ui_banned_popup_message");
			message = message.Replace("{EMAIL}", DefManager.globalGameDefs.supportEmail);
			message = message.Replace("{PLAYER_ID}", playerId.ToString());

			GAME.ShowOverlayBits(OverlayElementType.None);

			// Show popup
			QueuePopupDialogue(new PopupDialogueContent()
			{
				title = TinyLoc.GetText("ui_banned_popup_title"),
				message = message,
				showButton = false,
				showCloseButton = false,
				canCloseWithEscape = false
			});
		}

		/// <summary>
		/// Ignored during any screen or UI transition and while the level-up screen is up, and acts
		/// only on the main screen. ShowOptions and ShowNews use the same guards.
		/// </summary>
		public static void ShowPlayerProfile()
		{
			if (ScreenOverlay.instance.inScreenTransition || TinyUI.TransitionInProgress() ||
				TinyUI.IsShowingUI<ScreenLevelUp>())
			{
				return;
			}

			if (_state == ApplicationState.MainScreen)
			{
				TinyUI.Show<PopupProfile>(false);
			}
		}

		public static void ShowOptions()
		{
			if (ScreenOverlay.instance.inScreenTransition || TinyUI.TransitionInProgress() ||
				TinyUI.IsShowingUI<ScreenLevelUp>())
			{
				return;
			}

			if (_state == ApplicationState.MainScreen)
			{
				TinyUI.Show<PopupOptions>(false);
			}
		}

		public static void ShowNews()
		{
			if (ScreenOverlay.instance.inScreenTransition || TinyUI.TransitionInProgress() ||
				TinyUI.IsShowingUI<ScreenLevelUp>())
			{
				return;
			}

			if (_state == ApplicationState.MainScreen)
			{
				// News is queued behind any open popups rather than shown at once.
				TinyUI.Queue<PopupDevNews>(true, null);
			}
		}

		public int GetMaxActiveNotification()
		{
			// Reads the notification defs, so it needs the definitions to be loaded.
			return DefManager.localNotifDefs.maxActiveNotifications;
		}

		public bool AreNotificationsAllowed()
		{
			return !localSettings.notificationsDisabled;
		}

		/// <summary>
		/// Returns early if the definitions or player data are not loaded yet. Otherwise it queues
		/// news, miss-you, chest and daily-crown notifications from the current player state.
		/// </summary>
		public void SetClosingNotifications()
		{
			if(DefManager.localNotifDefs == null ||
			   PlayerManager.playerData == null)
			{
				return;
			}

			// News
			PlayerManager.persistentDeviceData.PruneExpiredPersistentNews();
			for (int i = 0; i < PlayerManager.persistentDeviceData.persistentNews.Count; ++i)
			{
				var persistentNews = PlayerManager.persistentDeviceData.persistentNews[i];
				if (persistentNews.SecondsRemaining() > 0)
				{
					ScheduleNewsNotification(persistentNews);
				}
			}

			// We Miss You
			ScheduleWeMissYou();

			// Chest Unlocked
			bool hasLockedChest = false;
			bool hasUnlockingChest = false;
			int unlockingTime = 0;
			ChestInst unlockingChest = null;
			// The scan stops at the first unlocking chest. Example: [Locked, Unlocking with 600 s
			// left] gives hasLocked and hasUnlocking both true and a time of 600, so only the
			// chest-ready notification is queued.
			foreach (var chest in PlayerManager.playerData.chests)
			{
				ChestState state = chest.CurrentState;
				if (state == ChestState.Locked)
				{
					hasLockedChest = true;
				} 
				else if (state == ChestState.Unlocking)
				{
					hasUnlockingChest = true;
					unlockingTime = TinyApiServer.GetSecondsUntil(chest.openedAfterUnixTime);
					unlockingChest = chest;
					break;
				}
			}

			// Forgot Chests
			if(hasLockedChest && !hasUnlockingChest)
			{
				ScheduleForgotChest();
			}
            else if (hasUnlockingChest && unlockingTime >= 0)
			{
				ScheduleChestUnlocked(unlockingChest.Def.rarity, unlockingTime);
			}

			// Daily Crowns
			var dailyCrownsData = PlayerManager.playerData.dailyCrownsData;
			// Crowns reached but not collected queues the forgot reminder. Once collected, it
			// schedules the new-crowns notice for when the current period ends.
			if (dailyCrownsData.collected == false && dailyCrownsData.currentCrowns >= dailyCrownsData.requiredCrowns)
			{
				TinyLocalNotifManager.QueueLocalNotification((int)eTinyLocalNotifType.ForgotDailyCrownChest, DefManager.localNotifDefs.forgotDailyCrownsSeconds);
			}
			else if (dailyCrownsData.collected == true)
			{
				int unlockingDailyCrownTime = TinyApiServer.GetSecondsUntil(dailyCrownsData.endUnixTimestamp);
				TinyLocalNotifManager.QueueLocalNotification((int)eTinyLocalNotifType.NewDailyCrownsAvailable, unlockingDailyCrownTime);
			}
		}

		/// <summary>
		/// Queues two reminders. With firstMissYouDays set to 3, the first fires after 3 * 86400 =
		/// 259200 seconds.
		/// </summary>
		public static void ScheduleWeMissYou()
		{
			// We Miss You
			TinyLocalNotifManager.QueueLocalNotification((int)eTinyLocalNotifType.MissYou, DefManager.localNotifDefs.firstMissYouDays * SECONDS_IN_A_DAY);
			TinyLocalNotifManager.QueueLocalNotification((int)eTinyLocalNotifType.WeMissYou, DefManager.localNotifDefs.secondMissYouDays * SECONDS_IN_A_DAY);
		}

		public static void ScheduleNewsNotification(PersistentNewsNotif newsNotif)
		{
			TinyLocalNotifManager.QueueNewsNotification(newsNotif);
		}

		/// <summary>
		/// Picks the rarity-specific ready notification; any other rarity keeps the generic
		/// ChestReady type.
		/// </summary>
		public static void ScheduleChestUnlocked(eRarityType rarity, int time)
		{
			eTinyLocalNotifType notifType = eTinyLocalNotifType.ChestReady;
			switch (rarity)
			{
				case eRarityType.Common: notifType = eTinyLocalNotifType.CommonChestReady; break;
				case eRarityType.Rare: notifType = eTinyLocalNotifType.RareChestReady; break;
				case eRarityType.Epic: notifType = eTinyLocalNotifType.EpicChestReady; break;
				case eRarityType.Legendary: notifType = eTinyLocalNotifType.LegendaryChestReady; break;
				case eRarityType.Heroic: notifType = eTinyLocalNotifType.HeroicChestReady; break;
			}

			TinyLocalNotifManager.QueueLocalNotification((int)notifType, time);
		}

		public static void ScheduleForgotChest()
		{
			TinyLocalNotifManager.QueueLocalNotification((int)eTinyLocalNotifType.ChestForgotten, DefManager.localNotifDefs.noChestsSeconds);
		}

		public void TinyPluginMessage(string message)
		{
			TinyPlugin.HandleJavaMessage(message);
		}

		/// <summary>
		/// The frame delta is shared with MonoBehaviorUtility. Each frame the connection ticks
		/// before the game, and the tutorial ticks last.
		/// </summary>
		public void Update()
		{
			float dt = Time.deltaTime;

			TinyUI.Tick(dt);
			TinyAudio.Tick(dt);
			CmpParticleEffect.TickCurrent(dt);
			MonoBehaviorUtility.dt = dt;

			_syncServerTime -= dt;

			if (serverConnection != null)
			{
				serverConnection.Tick(dt);
			}

			if (_game != null)
			{
				_game.Tick(dt);
			}

			if (TutorialManager.Instance != null)
			{
				TutorialManager.Instance.Tick(dt);
			}
		}

		/// <summary>
		/// Regaining focus restarts the notification manager; losing it asks the manager to queue
		/// the closing notifications.
		/// </summary>
		void OnApplicationFocus(bool hasFocus)
		{
			if (hasFocus)
			{
				TinyLocalNotifManager.Init(this, (int)eTinyLocalNotifType.Count);
			}
			else
			{
				TinyLocalNotifManager.SetClosingNotifications();
			}

			// A sync is sent only on regaining focus, once the countdown has reached zero and the
			// player has an id. The response is ignored.
			if (hasFocus && _syncServerTime <= 0f && PlayerManager.PlayerId > 0)
			{
				_syncServerTime = 15.0f;
				var request = new AuthenticatedServerRequest();
				TinyApiServer.SendRequest("game/timeSync", request, json => { }, null);
			}
		}

		/// <summary>
		/// Fades from the renderers' current alpha, so a fade that is cut short carries on from
		/// where it stopped. Calls that do not change showingDiorama do nothing.
		/// </summary>
		public static void EnableDiorama(bool show)
		{
			if (showingDiorama && !show)
			{
				showingDiorama = false;

				GAME.RunCR(TinyCR.Fade((alpha) =>
				{
					instance.SetDioramaAlpha(alpha);
				}, instance.dioramaRenderers.currentAlpha, 0f, DIORAMA_FADE_TIME, TinyUI.curves.fastToSlow));
			}
			else if (!showingDiorama && show)
			{
				showingDiorama = true;

				GAME.RunCR(TinyCR.Fade((alpha) =>
				{
					instance.SetDioramaAlpha(alpha);
				}, instance.dioramaRenderers.currentAlpha, 1f, DIORAMA_FADE_TIME, TinyUI.curves.fastToSlow));
			}
		}

		public void SetDioramaAlpha(float alpha)
		{
			dioramaRenderers.SetAlpha(alpha);
		}

		public static void JoinRandomRoom( int arenaId )
		{
		}

		public static void JoinOrCreateRoom(string roomName, int arenaId)
		{
		}

		/// <summary>
		/// Cancels in whatever way the current connection state supports; any other state does
		/// nothing.
		/// </summary>
		public void LeaveMatchMaking()
		{
			if (serverConnection.state is ConnectToMatchServerState)
			{
				var state = serverConnection.state as ConnectToMatchServerState;
				state.SendLeaveMatchMaking();
			}
			else if (serverConnection.state is PingServersState)
			{
				var state = serverConnection.state as PingServersState;
				state.CancelPing();
			}
			else if (serverConnection.state is JoinMultiServerState)
			{
				var state = serverConnection.state as JoinMultiServerState;
				state.OnLeaveJoin();
			}
		} 

		public void SuccessfullyLeftMatchMaking()
		{
			// Returns the state to MainScreen once leaving has been confirmed.
			_state = ApplicationState.MainScreen;
		}

		public static Coroutine teamSaveCR = null;

		/// <summary>
		/// Debounced: every call restarts the one-second timer, so three edits 0.3 s apart send a
		/// single update one second after the last. Real time is used, so time scale does not
		/// affect it.
		/// </summary>
		public static void SaveCurrentTeam()
		{
			if (teamSaveCR != null)
			{
				MonoBehaviorUtility.StopCR(teamSaveCR);
				teamSaveCR = null;
			}
			teamSaveCR = MonoBehaviorUtility.StartCR(SaveCurrentTeamCR());
		}

		static IEnumerator SaveCurrentTeamCR()
		{
			yield return new WaitForSecondsRealtime(1f);

			var team = PlayerManager.CurrentTeam;

			// Tell the server to update our team
			PlayerDataMediator.UpdateTeamInstRequest(team);
		}

		/// <summary>
		/// Writes the current localSettings to the same file LoadingCR reads at startup.
		/// </summary>
		public static void SaveSettingsLocally()
		{
			string path = GetLocalSettingsFilePath();
			TinyUtils.SaveDataFile(path, localSettings);
		}

		public static string GetLocalSettingsFilePath()
		{
			return Application.persistentDataPath + "/settings.dat";
		}

		public static string GetDevicePersistentDataPath()
		{
			return Application.persistentDataPath + "/newFlags.dat";
		}

		static Coroutine _saveSettingsToServerCR;
		/// <summary>
		/// Same debounce as SaveCurrentTeam, but with a five-second delay before the settings are
		/// sent.
		/// </summary>
		public static void QueueSaveSettingsToServer()
		{
			if (_saveSettingsToServerCR != null)
			{
				MonoBehaviorUtility.StopCR(_saveSettingsToServerCR);
				_saveSettingsToServerCR = null;
			}

			_saveSettingsToServerCR = MonoBehaviorUtility.StartCR(SaveSettingsToServerCR());
		}

		static IEnumerator SaveSettingsToServerCR()
		{
			yield return new WaitForSecondsRealtime(5f);

			var settings = ArenaStars.localSettings;
			// Only these fields go to the server; the language enum is sent as an int.
			var data = new SaveSettingsRequestData()
			{
				musicEnabled = settings.musicEnabled,
				soundEnabled = settings.soundEnabled,
				preferLeftSide = settings.preferLeftSide,
				enableTapFx = settings.enableTapFx,
				notificationsDisabled = settings.notificationsDisabled,
				initialLanguageSelected = settings.initialLanguageSelected,
				language = (int)settings.language
			};

			TinyApiServer.SendRequest("player/saveSettings", data, null, null);
		}

		public static void SetRendererTintColor(Renderer renderer, Color c)
		{
			// The tint is applied only in play mode, where Renderer.material gives this renderer
			// its own material instance.
			if (Application.isPlaying)
			{
				renderer.material.SetColor("_TintColor", c);
			}
		}

		/// <summary>
		/// Builds the battle from the room join message on the live connection. LoadGame must
		/// follow to load and show it.
		/// </summary>
		public void OnJoinedRoom(fb.NetMultiJoinRoomResponse msg)
		{
			_game = new Game(serverConnection, msg);

			SetGameReferences(_game);
		}

		public void SetGameReferences(Game game)
		{
			game.tutorialUnitPrefab = tutorialUnitPrefab;
			game.unitPrefab = unitPrefab;
			game.enginePrefab = enginePrefab;
			game.arenaPrefab = arenaPrefab;
			game.projectilePrefab = projectilePrefab;
			game.propPrefab = propPrefab;
			game.gameDef = GameDefinition;
		}

		/// <summary>
		/// Needs _game to be set. It loads the game, switches to InBattle, hides the diorama and
		/// management view, makes the battle camera the main camera, and shows the game screen with
		/// a cleared UI stack.
		/// </summary>
		public void LoadGame()
		{
			_game.Load();
			_state = ApplicationState.InBattle;

			EnableDiorama(false);
			ScreenMain.ShowManagementArenaAndUnits(false);
			MakeBattleCameraMainCamera();
			TinyUI.Show<ScreenGame>(clearStack: true, uiContent: new ScreenGameContent()
			{
				game = _game
			});
		}

		/// <summary>
		/// Safe to call with no game. It always restores the management arena, units and camera.
		/// </summary>
		public void CleanupGame()
		{
			if (_game != null)
			{
				_game.Cleanup();
				_game = null;
			}
			ScreenMain.UpdateManagementArena();
			ScreenMain.ShowManagementArenaAndUnits(true);
			MakeManagementCameraMainCamera();
		}

		public void SendClientLoaded()
		{
			// Does nothing when no game exists.
			if (_game != null)
			{
				_game.SendClientLoaded();
			}
		}

		public static void OnRewardReceived(RewardData reward, int chestDefId, eMainSelectionType mainScreenTab)
		{
			ScreenOverlay.instance.ShowRewards(reward, chestDefId, mainScreenTab);
		}

        public static void ChestsUpdated(ChestInst[] chests)
        {
            // A null array is logged and reported to the home screen as a failed chest action;
            // otherwise it replaces the player's chests and refreshes the slots.
            if (chests != null)
            {
				PlayerManager.SetChests(chests);
				InnerScreenHome.instance.UpdateChests();
            }
            else
            {
                Debug.LogError("Chests returned from server was null");
				InnerScreenHome.instance.ChestActionFailed();
            }
        }

		// ====================== Management Screen ============================ //
		public void MakeManagementCameraMainCamera()
		{
			// Camera.main returns the camera tagged MainCamera, so these two methods swap the tag
			// so that only one of the two cameras carries it.
			battleCamera.gameObject.tag = "Untagged";
			if (ScreenMain.managementCamera != null)
			{
				ScreenMain.managementCamera.gameObject.tag = "MainCamera";
			}
		}

		public void MakeBattleCameraMainCamera()
		{
			battleCamera.gameObject.tag = "MainCamera";
			if (ScreenMain.managementCamera != null)
			{
				ScreenMain.managementCamera.gameObject.tag = "Untagged";
			}
		}

		public static void QueuePopupDialogue(PopupDialogueContent content)
		{
			TinyUI.Queue<PopupDialogue>(true, content);
		}

		public static void QueuePopupConfirm(YesNoContent content)
		{
			TinyUI.Queue<PopupConfirmChoice>(true, content);
		}

		public static void HardCurrencySpendInterrupt(long amount, Action doIfYes)
		{
			// Runs the action only when the player can afford the amount; otherwise nothing
			// happens.
			if (PlayerManager.CanAffordHardCurrencyCost(amount))
			{
				doIfYes();
			}
		}

		// ====================== Fake battle data ============================ //
		public static List<PrincessAbilityButtonData> CreateFakeAbilityButtonsData(int[] defIds)
		{
			// One button per def id, placed in slots by index, all unusable with no cooldown.
			List<PrincessAbilityButtonData> buttons = new List<PrincessAbilityButtonData>();
			for (int i = 0; i < defIds.Length; ++i)
			{
				var button = new PrincessAbilityButtonData()
				{
					abilityDefId = defIds[i],
					canUse = false,
					cooldown = 0f,
					elapsed = 0f,
					lerpDelta = 0f,
					lerping = false,
					nextCooldown = 0f,
					slotIndex = i
				};
				buttons.Add(button);
			}
			return buttons;
		}

		public static List<ArenaStarCardButtonData> CreateFakeCardButtonsData(int[] defIds)
		{
			List<ArenaStarCardButtonData> buttons = new List<ArenaStarCardButtonData>();
			for (int i = 0; i < defIds.Length; ++i)
			{
				var button = new ArenaStarCardButtonData()
				{
					canUse = false,
					cooldown = 0f,
					slotIndex = i,
					cardDefId = defIds[i]
				};
				buttons.Add(button);
			}
			return buttons;
		}

		public static List<CardInst> CreateFakeEquippedCards(int[] defIds)
		{
			List<CardInst> cards = new List<CardInst>();
			for (int i = 0; i < defIds.Length; ++i)
			{
				cards.Add(new CardInst(defIds[i]));
			}
			return cards;
		}

		public static PrincessPlayerData CreateFakePlayerData(uint playerId, string name, int team, uint playerLevel, int profileIconId, ulong trophies, CardInst heroCard, CardInst engineCard, List<CardInst> equippedCards, List<ArenaStarCardButtonData> teamFighterButtons, List<PrincessAbilityButtonData> abilityButtons)
		{
			// Builds a level 1 player with no mana or xp, 3 hero lives and no next card.
			return new PrincessPlayerData(DefManager.battleDefsFile.playerDef)
			{
				playerId = playerId,
				team = team,
				name = name,
				playerLevel = playerLevel,
				profileIconId = profileIconId,
				trophies = trophies,
				heroCard = heroCard,
				engineCard = engineCard,
				equippedCards = equippedCards,
				cardButtons = teamFighterButtons,
				abilityButtons = abilityButtons,
				playLevelUp = false,
				nextCardDefId = -1,
				nextCardChanged = false,
				mana = 0f,
				level = 1,
				xp = 0,
				heroLives = 3
			};
		}

		public static Game CreateFakeGame(List<PrincessPlayerData> playerDatasList, int arenaDefId)
		{
			// Needs at least two players, each with at least 3 card buttons, 3 ability buttons and
			// 6 equipped cards. The message is built bottom-up, because FlatBuffers needs child
			// tables, strings and vectors written before the table that points to them.
			FlatBufferBuilder builder = new FlatBufferBuilder(1024);
			Offset<fb.PlayerData>[] playerDataOffsets = new Offset<fb.PlayerData>[2];
			for (int i = 0; i < 2; ++i)
			{
				PrincessPlayerData playerData = playerDatasList[i];
				Offset<fb.CardInst> heroCard = fb.CardInst.CreateCardInst(builder, playerData.heroCard.cardDefId, playerData.heroCard.level, 0);
				Offset<fb.CardInst> engineCard = fb.CardInst.CreateCardInst(builder, playerData.engineCard.cardDefId, playerData.engineCard.level, 0);

				Offset<fb.CardButtonData>[] cardButtons = new Offset<fb.CardButtonData>[3];
				for (int j = 0; j < 3; ++j)
				{
					ArenaStarCardButtonData button = playerData.cardButtons[j];
					// Card button slots use the loop index, while ability buttons below use their
					// stored slotIndex.
					cardButtons[j] = fb.CardButtonData.CreateCardButtonData(builder, (sbyte)j, button.cardDefId, button.cooldown);
				}
				VectorOffset cardButtonsVector = fb.PlayerData.CreateCardButtonsVector(builder, cardButtons);

				Offset<fb.AbilityButtonData>[] abilityButtons = new Offset<fb.AbilityButtonData>[3];
				for (int j = 0; j < 3; ++j)
				{
					PrincessAbilityButtonData ability = playerData.abilityButtons[j];
					abilityButtons[j] = fb.AbilityButtonData.CreateAbilityButtonData(builder, (sbyte)ability.slotIndex, ability.abilityDefId, ability.cooldown, ability.canUse);
				}
				VectorOffset abilityButtonsVector = fb.PlayerData.CreateAbilityButtonsVector(builder, abilityButtons);

				Offset<fb.CardInst>[] equippedCards = new Offset<fb.CardInst>[6];
				for (int j = 0; j < 6; ++j)
				{
					CardInst card = playerData.equippedCards[j];
					equippedCards[j] = fb.CardInst.CreateCardInst(builder, card.cardDefId, card.level, 0);
				}
				VectorOffset equippedCardsVector = fb.PlayerData.CreateEquippedCardsVector(builder, equippedCards);

				// The name string is created inline, before the PlayerData table it belongs to.
				// The zeros, false and None fill the unused fields.
				playerDataOffsets[i] = fb.PlayerData.CreatePlayerData(builder, playerData.playerId, (sbyte)playerData.team, builder.CreateString(playerData.name), heroCard, engineCard, equippedCardsVector, 0, 0ul, playerData.profileIconId, playerData.playerLevel, fb.ePlayerType.Player, false, 0, eAIPlayStyleType.None, 0f, cardButtonsVector, abilityButtonsVector);
			}

			VectorOffset playerDataVector = fb.GameData.CreatePlayerDataVector(builder, playerDataOffsets);
			Offset<fb.RoomData> roomData = fb.RoomData.CreateRoomData(builder, (ushort)arenaDefId);
			Offset<fb.GameData> gameData = fb.GameData.CreateGameData(builder, roomData, playerDataVector);
			Offset<fb.NetMultiJoinRoomResponse> response = fb.NetMultiJoinRoomResponse.CreateNetMultiJoinRoomResponse(builder, gameData, 0);
			// Finish closes the buffer on the root offset, and the message is then read back from
			// the builder's buffer.
			builder.Finish(response.Value);

			fb.NetMultiJoinRoomResponse msg = fb.NetMultiJoinRoomResponse.GetRootAsNetMultiJoinRoomResponse(builder.DataBuffer);
			// The fake game has no server connection. It is built only from the message the
			// builder just finished, and becomes the game LoadGame shows.
			Game game = new Game(null, msg);
			instance._game = game;
			instance.SetGameReferences(game);
			// The fake game is drawn from team 0's point of view.
			game.SetVisuallyFlipped(0);
			return game;
		}

		public static MatchUpdate.Unit CreateFakeUnitUpdate(uint unitId, int team, UnitType unitType, int defId, float health, float maxHealth, Vector3 position, eUnitFacingDirection facing, eSpineAnimationType animation)
		{
			// A unit at rest with full fields: level 0, no velocity or damage, normal animation
			// speed and no status effects.
			var unit = new MatchUpdate.Unit()
			{
				unitId = unitId,
				teamId = team,
				unitType = unitType,
				unitDefID = defId,
				level = 0,
				transmutated = false,
				position = position,
				velocity = Vector3.zero,
				curHealth = health,
				maxHealth = maxHealth,
				damageTaken = 0,
				facing = facing,
				animationId = animation,
				animationTimestamp = 0f,
				animationSpeed = 1f,
				deathTimestamp = 0f,
				timeUntilNextSpawn = 0f,
				hitFrame = false,
				teamOnePrincessTarget = false,
				teamTwoPrincessTarget = false,
				statusEffects = new List<MatchUpdate.StatusEffectInst>(),
				princessMovingTowardsDestination = false,
				princessDestination = Vector3.zero
			};
			return unit;
		}

		/// <summary>
		/// For each reward, picks an icon, target, gradient and callbacks, then spawns pips 0.05 s
		/// apart that fly from start to the target. Reward types not listed in the switch keep an
		/// empty icon and spawn no pips.
		/// </summary>
		public static void SpawnVisualRewards(RewardData data, Transform start, int countOverride = -1)
		{
			GameDef def = GameDefinition;
			for (int i = 0; i < data.rewards.Length; ++i)
			{
				RewardInst reward = data.rewards[i];
				int count = reward.amount;
				string icon = string.Empty;
				UIAtlas atlas = def.uiAtlas;
				eRarityType rarity = eRarityType.Null;
				Gradient grad = def.GetRarityColorGrad(eRarityType.Common);
				Vector2 endPos = ScreenMain.instance.teamButton_Transform.position;
				Action onDeath = null;
				Action additionalOnDeath = null;
				ChestPipArgs args = def.currencyPipArgs;

				switch (reward.rewardType)
				{
					case eRewardType.HardCurrency:
						ScreenOverlay.instance.pauseCurrencyUpdates = true;
						endPos = ScreenOverlay.instance.hardCurIcon_Transform.position;
						icon = "Currency_Star_Icon";
						// Currency pips show a tenth of the amount, with at least one: 250 gives
						// 25 pips and 5 gives 1.
						count = Mathf.Max(1, count / 10);
						grad = def.hardCurrencyGradient;
						onDeath = () =>
						{
							ScreenOverlay.instance.CountUpCurrentCurrency();
							TinyCR.Pop(ScreenOverlay.instance.hardCurIcon_TinyButton.transform, 0.1f, 0.3f);
							ScreenOverlay.instance.hardCurIcon_TinyButton.TryHighlight(GameDefinition.fullFlashHighlight, true);
						};
						break;
					case eRewardType.SoftCurrency:
						ScreenOverlay.instance.pauseCurrencyUpdates = true;
						endPos = ScreenOverlay.instance.softCurIcon_Transform.position;
						icon = "Currency_Coin_Icon";
						count = Mathf.Max(1, count / 10);
						grad = def.softCurrencyGradient;
						onDeath = () =>
						{
							ScreenOverlay.instance.CountUpCurrentCurrency();
							TinyCR.Pop(ScreenOverlay.instance.softCurIcon_TinyButton.transform, 0.1f, 0.3f);
							ScreenOverlay.instance.softCurIcon_TinyButton.TryHighlight(GameDefinition.fullFlashHighlight, true);
						};
						break;
					case eRewardType.Card:
						CardDef cardDef = TinyDefinition.LookupDefinition<CardDef>(reward.defId);
						icon = cardDef.IconName;
						rarity = cardDef.rarity;
						atlas = cardDef.Atlas;
						grad = def.GetRarityColorGrad(rarity);
						MainNavigationButton navButton = ScreenMain.instance.GetNavButton(eMainSelectionType.Team);
						onDeath = () =>
						{
							TinyCR.Pop(navButton.button.transform, 0.1f, 0.3f);
							navButton.button.TryHighlight(GameDefinition.fullFlashHighlight, true);
						};
						additionalOnDeath = () =>
						{
							ScreenOverlay.instance.ShowScrollingText("+" + count + " " + cardDef.Name, endPos, eLabelColorType.White, null, null);
						};
						args = def.cardPipArgs;
						break;
				}

				// Epic and legendary card rewards also burst a chest explosion at the start
				// position.
				if (rarity == eRarityType.Epic)
				{
					CmpParticleEffect.Spawn(def.epicChestExplosion, (Vector2)start.position, false, null);
				}
				if (rarity == eRarityType.Legendary)
				{
					CmpParticleEffect.Spawn(def.legChestExplosion, (Vector2)start.position, false, null);
				}

				// The override replaces the computed pip count. The lambdas capture count and run
				// later, so they see the overridden value, including the "+count" text.
				if (countOverride != -1)
				{
					count = countOverride;
				}

				if (!string.IsNullOrEmpty(icon))
				{
					for (int pip = 0; pip < count; ++pip)
					{
						// A per-iteration copy, because the delayed lambda would otherwise read
						// the shared loop variable after the loop had moved on.
						int pipIndex = pip;
						MonoBehaviorUtility.DelayedFunction(() =>
						{
							// Only the last pip adds the extra action. Combining with a null
							// delegate leaves just the other one, so currency rewards run only
							// onDeath.
							Action pipOnDeath = pipIndex == count - 1 ? onDeath + additionalOnDeath : onDeath;
							CmpChestPip.Spawn(args, start, endPos, grad, grad, Color.white, pipOnDeath, 0.5f, icon, atlas, 1f, true, pipIndex);
						}, pip * 0.05f);
					}
				}
			}
		}
	}
}
