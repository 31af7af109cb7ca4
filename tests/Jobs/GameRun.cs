using System;
using System.IO;
using System.Reflection;
using PRIDALIN.ArenaStars;
using UnityEngine;

namespace Tests.Jobs
{
    /// <summary>
    /// The program as the player starts it: the game server stand-in (API and match server) on
    /// free loopback ports, then the scene with the ArenaStars object, run frame by frame. Taps go
    /// through UICamera as the host's do.
    /// </summary>
    public sealed class GameRun : IDisposable
    {
        public readonly GameServer.ApiServer api;
        public readonly GameServer.MatchServer match;
        public readonly string dataFolder;
        public ArenaStars arena;

        public GameRun(string dataFolder = null)
        {
            this.dataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "arena-job-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.dataFolder);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", this.dataFolder);

            var options = new GameServer.ServerOptions { port = 0, defsFolder = GameServer.Program.FindDefs(), seed = 3, startingHardCurrency = 500, startingSoftCurrency = 1000 };
            options.matchServers.Add(new GameServer.ServerSettingsDto { serverAddress = "127.0.0.1", serverPort = 0 });
            api = new GameServer.ApiServer(options);
            api.Start();
            match = new GameServer.MatchServer(api.state, options.defsFolder, new GameServer.MatchOptions { port = 0, speed = 8f, botWaitSeconds = 0.5f });
            match.Start();
            options.matchServers[0].serverPort = (ushort)match.Port;
            Environment.SetEnvironmentVariable("ARENA_API_URL", api.Url);
        }

        /// <summary>Builds the scene afresh (a restart of the app keeps the data folder).</summary>
        public void Start()
        {
            if (arena != null) WaitForApiIdle();
            EngineLoop.ResetScene();
            // Statics a real restart clears: the game's object pools held objects of the last
            // scene, and the slide of a scene gone would block every later slide.
            foreach (var pool in typeof(TinyObjectPooling).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
                ((System.Collections.IDictionary)pool.GetValue(null)).Clear();
            InnerScreenTeam.currentPrincessSlideoutCR = null;
            CmpIAPRewardAd.fetchedInitialData = CmpIAPRewardAd.waitingOnRequest = false;
            arena = PlayerScene.Build(PlayerScene.ParseServers("127.0.0.1:" + match.Port));
        }

        /// <summary>Frames of 1/30 s, with a short real pause for the network, until the condition holds.</summary>
        public bool RunUntil(Func<bool> condition, float seconds = 60f)
        {
            return EngineLoop.RunUntil(condition, (int)(seconds * 30), 1f / 30f, 2);
        }

        public void Run(float seconds)
        {
            RunUntil(() => false, seconds);
        }

        /// <summary>Taps the named object once it is there and can be tapped; false if it never is.</summary>
        public bool Tap(string name, float seconds = 20f)
        {
            if (!RunUntil(() => UICamera.Tap(name), seconds)) return false;
            return true;
        }

        public static bool Showing<T>() where T : UIBase { return TinyUI.IsShowingUI<T>(); }

        /// <summary>
        /// A match from the play button to its results: a fighter on every tap the mana allows, at a
        /// faster match clock, against a slow bot (so the taps' win does not hang on the frame rate).
        /// </summary>
        public bool PlayAMatchByTaps()
        {
            if (!Tap("PlayButton") || !RunUntil(() => ArenaStars.InBattle && Game.instance.gameState == PRIDALIN.ArenaStars.fb.eGameState.Match, 30f)) return false;
            match.options.speed = 30f;
            match.options.botSummonSeconds = 60f;
            return RunUntil(() => { UICamera.Tap("TeamFighterSprite"); return Showing<PopupMatchResults>(); }, 600f);
        }

        /// <summary>
        /// A new player's first launch by taps: the scripted battle (the guide's lines, the pointer's
        /// taps, the results), its chest, the name entry, then the main screen. Each tap's target is
        /// handed to watch first, and null on every frame between.
        /// </summary>
        public void StartNewPlayer(string name = "Tester", Action<string> watch = null)
        {
            Start();
            // The name field is tapped only once the guide asks for the name.
            string[] targets = { "TapButton", "continueButton", "OffscreenAutomatedTestButton" };
            Func<string> next = () => TutorialManager.Instance != null && TutorialManager.Instance.steps.Exists(s => s.EndsWith("slideout hidden"))
                ? (UICamera.IsTappable("EnterNameButton") ? "EnterNameButton" : null)
                : Array.Find(targets, UICamera.IsTappable);
            string target = null;
            while (RunUntil(() =>
            {
                if (watch != null) watch(null);
                return OnMainScreen() || (target = next()) != null;
            }, 60f))
            {
                if (OnMainScreen()) return;
                if (watch != null) watch(target);
                if (target == "EnterNameButton") UICamera.Type("EnterNameLabel", name);
                UICamera.Tap(target);
                Run(0.5f);
            }
        }

        static bool OnMainScreen()
        {
            return ScreenMain.instance != null && ScreenMain.instance.gameObject.activeInHierarchy && !TutorialManager.InScriptedBattle;
        }

        /// <summary>
        /// Frames until no request of the client's is under way or queued: its statics outlive the
        /// scene within one process (a real restart clears them), so a scene must not go mid-request.
        /// </summary>
        public bool WaitForApiIdle()
        {
            var current = typeof(TinyApiServer).GetField("_currentRequest", BindingFlags.NonPublic | BindingFlags.Static);
            var queued = typeof(TinyApiServer).GetField("_queuedRequests", BindingFlags.NonPublic | BindingFlags.Static);
            return RunUntil(() => current.GetValue(null) == null
                && (queued.GetValue(null) == null || ((System.Collections.ICollection)queued.GetValue(null)).Count == 0), 10f);
        }

        public void Dispose()
        {
            if (arena != null) WaitForApiIdle();
            EngineLoop.ResetScene();
            match.Dispose();
            api.Dispose();
            Environment.SetEnvironmentVariable("ARENA_API_URL", null);
        }
    }
}
