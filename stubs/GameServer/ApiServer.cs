// Stand-in for the game's servers (not the real ones): the HTTP API that TinyApiServer calls, on 127.0.0.1, and the static data URL.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

namespace GameServer
{
    /// <summary>The server's settings: from arguments or environment variables (see Program).</summary>
    public class ServerOptions
    {
        public int port;
        /// <summary>The client version the server accepts; another one gets versionMismatch.</summary>
        public string version = "0.9.2";
        public string defsFolder;
        public long startingSoftCurrency = 100;
        public long startingHardCurrency = 50;
        /// <summary>The arena tier a new account starts in (0, the training arena).</summary>
        public int startingTier;
        /// <summary>Match servers handed out by game/getServers (the match stand-in's address).</summary>
        public List<ServerSettingsDto> matchServers = new List<ServerSettingsDto>();
        /// <summary>Moves the server clock, e.g. to let a chest timer run out.</summary>
        public int timeOffsetSeconds;
        public int? seed;
        /// <summary>Seconds from the server's start to the maintenance (every request then answered inMaintenance), or -1 for none.</summary>
        public int maintenanceStartSeconds = -1;
        /// <summary>Seconds from the server's start to the new version's start, or -1 for none.</summary>
        public int newVersionStartSeconds = -1;
        /// <summary>The name of a player whose requests are answered banned.</summary>
        public string bannedName;
    }

    /// <summary>
    /// Routes: POST /version.php (the version check, at the root), POST /v{version}/{area}/{function}
    /// (the game's requests), GET /data.tar.gz and /v{version}/data.tar.gz (server/defs packed).
    /// Every answer is JSON with status 200, as the client reads it: the response class, or a
    /// special case (in maintenance, invalid session, version mismatch, error with a message, banned).
    /// </summary>
    public class ApiServer : IDisposable
    {
        public readonly ServerOptions options;
        public readonly GameState state;
        public readonly Defs defs;
        readonly HttpListener listener = new HttpListener();
        Task loop;
        /// <summary>The server clock at its start, from which the maintenance and new version are timed.</summary>
        readonly int startTime;

        static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true, DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull };

        public ApiServer(ServerOptions options)
        {
            this.options = options;
            defs = new Defs(options.defsFolder);
            state = new GameState(defs, options);
            startTime = state.Now;
        }

        int StartTimeOf(int seconds) { return seconds < 0 ? -1 : startTime + seconds; }

        public string Url { get { return "http://127.0.0.1:" + options.port; } }

        /// <summary>Starts listening; port 0 takes a free loopback port.</summary>
        public void Start()
        {
            if (options.port == 0) options.port = FreePort();
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            loop = Task.Run(Loop);
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            try
            {
                string path = context.Request.Url.AbsolutePath.TrimEnd('/');
                if (path.EndsWith("/data.tar.gz"))
                {
                    Send(context, 200, "application/gzip", PackDefs(defs.folder));
                    return;
                }
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                object answer = Answer(path, body);
                if (answer == null) { Send(context, 404, "text/plain", Encoding.UTF8.GetBytes("no such route")); return; }
                Send(context, 200, "application/json", JsonSerializer.SerializeToUtf8Bytes(answer, answer.GetType(), json));
            }
            catch (Exception e)
            {
                try { Send(context, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); } catch (Exception) { }
            }
        }

        static void Send(HttpListenerContext context, int status, string type, byte[] data)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = type;
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.OutputStream.Close();
        }

        /// <summary>The answer to a POST at the path, or null when no route matches.</summary>
        public object Answer(string path, string body)
        {
            int maintenance = StartTimeOf(options.maintenanceStartSeconds);
            if (maintenance != -1 && state.Now >= maintenance) return new SpecialCaseResponse { inMaintenance = true };
            if (path == "/version.php")
            {
                var request = Read<BaseRequest>(body);
                if (request.version != options.version) return new SpecialCaseResponse { versionMismatch = true, currentServerVersion = options.version };
                return Stamp(new BaseResponse { success = true });
            }
            string prefix = "/v" + options.version + "/";
            if (!path.StartsWith(prefix))
            {
                if (path.StartsWith("/v")) return new SpecialCaseResponse { versionMismatch = true, currentServerVersion = options.version };
                return null;
            }
            string endpoint = path.Substring(prefix.Length);
            try
            {
                lock (state)
                {
                    var response = Route(endpoint, body);
                    return response == null ? null : Stamp(response);
                }
            }
            catch (SpecialCaseException e) { return e.response; }
            catch (FailException) { return Stamp(new BaseResponse { success = false }); }
        }

        BaseResponse Stamp(BaseResponse response)
        {
            response.serverTime = state.Now;
            response.maintenanceStartUnixTime = StartTimeOf(options.maintenanceStartSeconds);
            response.newVersionStartUnixTime = StartTimeOf(options.newVersionStartSeconds);
            return response;
        }

        static T Read<T>(string body) where T : new()
        {
            if (string.IsNullOrWhiteSpace(body)) return new T();
            return JsonSerializer.Deserialize<T>(body, json) ?? new T();
        }

        BaseResponse Route(string endpoint, string body)
        {
            int slash = endpoint.IndexOf('/');
            string area = slash < 0 ? endpoint : endpoint.Substring(0, slash);
            string function = slash < 0 ? string.Empty : endpoint.Substring(slash + 1);
            switch (area)
            {
                case "android":
                case "ios":
                case "editor":
                    return Platform(area, function, body);
                case "game":
                    switch (function)
                    {
                        case "getServers":
                            return new GetServerListResponse { success = true, serverData = new ServerDataDto { matchMakingServers = options.matchServers.ToArray(), staticUrls = new[] { Url } } };
                        case "startTutorial": return new StartTutorialResponse { success = true, tutorialId = state.StartTutorial() };
                        case "timeSync": state.Authenticate(Read<AuthRequest>(body)); return new BaseResponse { success = true };
                    }
                    return null;
                case "player": return Player(function, body);
                case "store":
                    {
                        switch (function)
                        {
                            case "purchaseGoldItem":
                                {
                                    var r = Read<PurchaseGoldItemRequest>(body);
                                    var a = state.Authenticate(r);
                                    state.PurchaseGoldItem(a, r.id);
                                    return new PurchaseGoldItemResponse { success = true, newHardCurrencyBalance = a.data.hardCurrency, newSoftCurrencyBalance = a.data.softCurrency };
                                }
                            case "purchaseIapChest":
                                {
                                    var r = Read<PurchaseIapChestRequest>(body);
                                    return new RewardResponse { success = true, rewardData = state.PurchaseStoreChest(state.Authenticate(r), r.iapChestDefId) };
                                }
                        }
                        return null;
                    }
                case "leaderboard":
                    if (function != "getLeaderboardData") return null;
                    return state.Leaderboard(state.Authenticate(Read<AuthRequest>(body)));
                case "rewardedAds":
                    {
                        var a = state.Authenticate(Read<AuthRequest>(body));
                        if (function == "getRewardedAdData") return new AdDataResponse { success = true, ourEntry = state.AdData(a) };
                        if (function == "watchedAd") { var reward = state.WatchedAd(a); return new AdDataResponse { success = true, ourEntry = state.AdData(a), rewardData = reward }; }
                        return null;
                    }
            }
            return null;
        }

        /// <summary>Account routes, alike for android/, ios/ and editor/: accounts are found by the guid the client keeps.</summary>
        BaseResponse Platform(string area, string function, string body)
        {
            switch (function)
            {
                case "createPlayer":
                    {
                        var r = Read<AccountRequest>(body);
                        if (state.FindByGuid(r.guid) != null) return new CreateAccountResponse { success = true, alreadyExists = true, guid = r.guid };
                        string error = state.NameError(r.name);
                        if (error != null) return new CreateAccountResponse { success = true, nameErrorToken = error };
                        var a = state.CreateAccount(r.guid, r.googlePlayId ?? r.gameCenterId, r.name, r.settings);
                        return new CreateAccountResponse { success = true, guid = a.guid, playerData = state.Login(a) };
                    }
                case "login":
                    {
                        var a = state.FindByGuid(Read<AccountRequest>(body).guid);
                        if (a == null) return new LoadPlayerResponse { success = true, notFound = true };
                        return new LoadPlayerResponse { success = true, playerData = state.Login(a) };
                    }
                case "checkForAccount":
                    {
                        var r = Read<AccountRequest>(body);
                        var a = state.FindByPlatformId(r.googlePlayId ?? r.gameCenterId);
                        if (a == null) return new CheckForAccountResponse { success = true };
                        return new CheckForAccountResponse { success = true, foundAccount = true, guid = a.guid, playerData = state.Login(a) };
                    }
                case "linkAccount":
                    {
                        var r = Read<LinkRequest>(body);
                        var a = state.Authenticate(r);
                        var other = state.FindByPlatformId(r.googlePlayId);
                        if (other != null && other != a) return new LinkAccountResponse { success = false, platformIdInUse = true };
                        a.platformId = r.googlePlayId;
                        a.data.connectedWithPlatform = !string.IsNullOrEmpty(r.googlePlayId);
                        return new LinkAccountResponse { success = a.data.connectedWithPlatform };
                    }
                case "unlinkAccount":
                    {
                        var a = state.Authenticate(Read<LinkRequest>(body));
                        a.platformId = null;
                        a.data.connectedWithPlatform = false;
                        return new BaseResponse { success = true };
                    }
                case "verifyPurchase":
                    // No store receipt can be checked here: every purchase is unpaid.
                    return new VerifyPurchaseResponse { success = false, purchaseResult = new PurchaseResult { success = false } };
            }
            return null;
        }

        BaseResponse Player(string function, string body)
        {
            switch (function)
            {
                case "saveSettings":
                    {
                        var r = Read<SaveSettingsRequest>(body);
                        state.SaveSettings(state.Authenticate(r), r);
                        return new BaseResponse { success = true };
                    }
                case "setCurrentTeam":
                    {
                        var r = Read<SetCurrentTeamRequest>(body);
                        return new BaseResponse { success = state.SetCurrentTeam(state.Authenticate(r), r.teamIndex) };
                    }
                case "saveTeam":
                    {
                        var r = Read<SaveTeamRequest>(body);
                        var team = state.SaveTeam(state.Authenticate(r), r);
                        return new SaveTeamResponse { success = team != null, team = team };
                    }
                case "changeProfileIcon":
                    {
                        var r = Read<ChangeProfileIconRequest>(body);
                        return new ChangeProfileIconResponse { success = true, finalIconId = state.ChangeProfileIcon(state.Authenticate(r), r.newId) };
                    }
                case "upgradeCard":
                    {
                        var r = Read<UpgradeCardRequest>(body);
                        var a = state.Authenticate(r);
                        var card = state.UpgradeCard(a, r.cardDefId);
                        return new UpgradeCardResponse { success = true, card = card, newSoftCurrencyBalance = a.data.softCurrency, newLevel = a.data.level, newXp = a.data.xp, stats = a.data.stats };
                    }
                case "unlockChest":
                    {
                        var r = Read<ChestRequest>(body);
                        var a = state.Authenticate(r);
                        state.UnlockChest(a, r.chestId);
                        return new ChestResponse { success = true, chests = a.data.chests };
                    }
                case "openChest":
                case "rushChest":
                    {
                        var r = Read<ChestRequest>(body);
                        var a = state.Authenticate(r);
                        var reward = state.OpenChest(a, r.chestId, function == "rushChest" || r.purchasedOpen);
                        return new ChestRewardResponse { success = true, chests = a.data.chests, rewardData = reward, hardCurrencyBalance = a.data.hardCurrency };
                    }
                case "abandonChest":
                    {
                        var a = state.Authenticate(Read<AuthRequest>(body));
                        state.AbandonExtraChests(a);
                        return new ChestResponse { success = true, chests = a.data.chests };
                    }
                case "collectQuestReward":
                    {
                        var r = Read<CollectQuestRequest>(body);
                        return new RewardResponse { success = true, rewardData = state.CollectQuest(state.Authenticate(r), r.questId) };
                    }
                case "collectDailyCrownsReward":
                    {
                        var a = state.Authenticate(Read<AuthRequest>(body));
                        var reward = state.CollectDailyCrowns(a);
                        return new DailyCrownsResponse { success = true, rewardData = reward, dailyCrownsData = a.data.dailyCrownsData };
                    }
                case "checkMatchResults":
                    return state.CheckMatchResults(state.Authenticate(Read<AuthRequest>(body)));
            }
            return null;
        }

        /// <summary>The definition files packed as the client unpacks them: a gzip'd tar of the .json files.</summary>
        public static byte[] PackDefs(string folder)
        {
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipOutputStream(output) { IsStreamOwner = false })
                using (var tar = new TarOutputStream(gzip, Encoding.UTF8) { IsStreamOwner = false })
                {
                    foreach (var path in Directory.GetFiles(folder, "*.json"))
                    {
                        byte[] data = File.ReadAllBytes(path);
                        var entry = TarEntry.CreateTarEntry(Path.GetFileName(path));
                        entry.Size = data.Length;
                        tar.PutNextEntry(entry);
                        tar.Write(data, 0, data.Length);
                        tar.CloseEntry();
                    }
                }
                return output.ToArray();
            }
        }

        public void Dispose()
        {
            if (listener.IsListening) listener.Stop();
            listener.Close();
        }
    }
}
