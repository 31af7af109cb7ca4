// Stand-in for the game's servers (not the real ones): starts the HTTP API on 127.0.0.1 and prints its address.
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// Settings, each an argument or else an environment variable:
    /// --port N / GAME_SERVER_PORT (default 5080; 0 takes a free port),
    /// --version V / GAME_SERVER_VERSION (the client version accepted, default the client's 0.9.2),
    /// --defs DIR / GAME_SERVER_DEFS (default server/defs, looked for upwards from here and the program),
    /// --match HOST:PORT / GAME_SERVER_MATCH (a match server handed out by game/getServers; repeatable),
    /// --gold N / GAME_SERVER_START_GOLD and --gems N / GAME_SERVER_START_GEMS (a new account's currencies),
    /// --tier N / GAME_SERVER_START_TIER (the arena tier a new account starts in, default 0: training),
    /// --maintenance S / GAME_SERVER_MAINTENANCE and --new-version S / GAME_SERVER_NEW_VERSION (seconds from
    /// the server's start to the maintenance, from which every request is answered inMaintenance, and to the
    /// new version's start; every response carries both), --ban NAME / GAME_SERVER_BAN (a player, by name,
    /// whose requests are answered banned).
    /// The match server (ENet on 127.0.0.1): --match-port N / GAME_SERVER_MATCH_PORT (default the first
    /// --match address's port; without either no match server runs; 0 takes a free port),
    /// --match-tick N / GAME_SERVER_MATCH_TICK (match updates a second, default 10),
    /// --match-speed X / GAME_SERVER_MATCH_SPEED (match seconds a real second, default 1),
    /// --bot-wait S / GAME_SERVER_BOT_WAIT (seconds a player searches before a bot is given, default 5).
    /// The client reaches it with ARENA_API_URL set to the printed address.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = new ServerOptions
            {
                port = int.Parse(Setting(args, "--port", "GAME_SERVER_PORT") ?? "5080"),
                version = Setting(args, "--version", "GAME_SERVER_VERSION") ?? "0.9.2",
                defsFolder = Setting(args, "--defs", "GAME_SERVER_DEFS") ?? FindDefs(),
            };
            var gold = Setting(args, "--gold", "GAME_SERVER_START_GOLD");
            if (gold != null) options.startingSoftCurrency = long.Parse(gold);
            var gems = Setting(args, "--gems", "GAME_SERVER_START_GEMS");
            if (gems != null) options.startingHardCurrency = long.Parse(gems);
            var tier = Setting(args, "--tier", "GAME_SERVER_START_TIER");
            if (tier != null) options.startingTier = int.Parse(tier);
            var maintenance = Setting(args, "--maintenance", "GAME_SERVER_MAINTENANCE");
            if (maintenance != null) options.maintenanceStartSeconds = int.Parse(maintenance);
            var newVersion = Setting(args, "--new-version", "GAME_SERVER_NEW_VERSION");
            if (newVersion != null) options.newVersionStartSeconds = int.Parse(newVersion);
            options.bannedName = Setting(args, "--ban", "GAME_SERVER_BAN");
            for (int i = 0; i < args.Length - 1; i++)
                if (args[i] == "--match") options.matchServers.Add(ParseServerAddress(args[i + 1]));
            var envMatch = Environment.GetEnvironmentVariable("GAME_SERVER_MATCH");
            if (options.matchServers.Count == 0 && !string.IsNullOrEmpty(envMatch))
                foreach (var m in envMatch.Split(',')) options.matchServers.Add(ParseServerAddress(m));
            if (options.defsFolder == null || !Directory.Exists(options.defsFolder))
            {
                Console.Error.WriteLine("No definitions folder found; give --defs DIR");
                return 1;
            }

            var matchPort = Setting(args, "--match-port", "GAME_SERVER_MATCH_PORT");
            if (matchPort == null && options.matchServers.Count > 0) matchPort = options.matchServers[0].serverPort.ToString();
            var matchOptions = new MatchOptions { version = options.version };
            var tick = Setting(args, "--match-tick", "GAME_SERVER_MATCH_TICK");
            if (tick != null) matchOptions.tickRate = int.Parse(tick);
            var speed = Setting(args, "--match-speed", "GAME_SERVER_MATCH_SPEED");
            if (speed != null) matchOptions.speed = float.Parse(speed, System.Globalization.CultureInfo.InvariantCulture);
            var botWait = Setting(args, "--bot-wait", "GAME_SERVER_BOT_WAIT");
            if (botWait != null) matchOptions.botWaitSeconds = float.Parse(botWait, System.Globalization.CultureInfo.InvariantCulture);

            using (var server = new ApiServer(options))
            {
                server.Start();
                Console.WriteLine("Game server (API) listening on " + server.Url + " (version " + options.version + ", defs " + options.defsFolder + ")");
                MatchServer match = null;
                if (matchPort != null)
                {
                    matchOptions.port = int.Parse(matchPort);
                    match = new MatchServer(server.state, options.defsFolder, matchOptions);
                    match.Start();
                    // A first --match address with port 0 hands out the port the match server took.
                    if (options.matchServers.Count > 0 && options.matchServers[0].serverPort == 0) options.matchServers[0].serverPort = (ushort)match.Port;
                    Console.WriteLine("Match server (ENet) listening on " + match.Address + ":" + match.Port);
                }
                var quit = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
                AppDomain.CurrentDomain.ProcessExit += (s, e) => quit.Set();
                quit.Wait();
                if (match != null) match.Dispose();
            }
            return 0;
        }

        static ServerSettingsDto ParseServerAddress(string hostPort)
        {
            int colon = hostPort.LastIndexOf(':');
            return new ServerSettingsDto { serverAddress = hostPort.Substring(0, colon), serverPort = ushort.Parse(hostPort.Substring(colon + 1)) };
        }

        static string Setting(string[] args, string name, string env)
        {
            for (int i = 0; i < args.Length - 1; i++)
                if (args[i] == name) return args[i + 1];
            var value = Environment.GetEnvironmentVariable(env);
            return string.IsNullOrEmpty(value) ? null : value;
        }

        /// <summary>server/defs in the current folder or one above it, or above the program.</summary>
        public static string FindDefs()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    var candidate = Path.Combine(dir.FullName, "server", "defs");
                    if (Directory.Exists(candidate)) return candidate;
                }
            }
            return null;
        }
    }
}
