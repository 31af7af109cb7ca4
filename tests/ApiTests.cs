using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using PRIDALIN.ArenaStars;
using UnityEngine;
using Xunit;

/// <summary>
/// Runs the client's API code (TinyApiServer and the game's request classes) against the game
/// server stand-in, started in this process on a free loopback port.
/// </summary>
public abstract class ApiTestBase : IDisposable
{
	/// <summary>What TinyApiServer reports through ITinyApiServerCallbacks.</summary>
	public class Callbacks : ITinyApiServerCallbacks
	{
		public string versionMismatch;
		public SpecialCaseServerResponse serverError;
		public int invalidSessions;
		public void VersionMismatchCallback(string version) { versionMismatch = version; }
		public void ServerErrorCallback(SpecialCaseServerResponse specialResponse) { serverError = specialResponse; }
		public void InvalidSessionCallback() { invalidSessions++; }
		public void HighLoadCallback() { }
		public void InMaintenanceModeCallback() { }
		public void SetMaintenanceModeTime(int maintenanceModeUnixStartTime) { }
		public void SetNewVersionTime(int newVersionUnixStartTime) { }
		public void Banned(int playerId) { }
	}

	public const string CLIENT_VERSION = "0.9.2"; // the version ArenaStars.Start gives TinyApiServer

	readonly List<GameServer.ApiServer> servers = new List<GameServer.ApiServer>();
	protected readonly Callbacks callbacks = new Callbacks();

	protected GameServer.ApiServer StartServer(string acceptedVersion = CLIENT_VERSION, int port = 0)
	{
		var server = new GameServer.ApiServer(new GameServer.ServerOptions
		{
			port = port,
			version = acceptedVersion,
			defsFolder = GameServer.Program.FindDefs(),
			seed = 7,
		});
		server.Start();
		servers.Add(server);
		return server;
	}

	public void Dispose()
	{
		foreach (var server in servers) server.Dispose();
	}

	/// <summary>Ticks frames (WWW finishes on a thread) until the condition holds; false after 10 s.</summary>
	protected static bool RunUntil(Func<bool> condition)
	{
		return EngineLoop.RunUntil(condition, 2000, EngineLoop.DefaultDeltaTime, 5);
	}

	/// <summary>
	/// SendRequest, waiting for its answer (or, for a special case, which calls neither callback,
	/// for specialCase to hold); null when no normal answer came.
	/// </summary>
	protected static string Send(string endpoint, BaseServerRequest request, Func<bool> specialCase = null)
	{
		string answer = null;
		bool done = false;
		TinyApiServer.SendRequest(endpoint, request, json => { answer = json; done = true; }, error => { done = true; });
		RunUntil(() => done || (specialCase != null && specialCase()));
		return answer;
	}

	protected static int FreePort()
	{
		var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		listener.Start();
		int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	/// <summary>The client's reading of data.tar.gz: .json entries by name without ".json".</summary>
	protected static Dictionary<string, string> ReadTarGz(byte[] data)
	{
		var files = new Dictionary<string, string>();
		using (var ms = new MemoryStream(data))
		using (var gzip = new GZipInputStream(ms))
		using (var tar = new TarInputStream(gzip, Encoding.UTF8))
		{
			for (TarEntry entry = tar.GetNextEntry(); entry != null; entry = tar.GetNextEntry())
			{
				var bytes = new byte[entry.Size];
				int read = 0;
				while (read < bytes.Length) read += tar.Read(bytes, read, bytes.Length - read);
				if (entry.Name.Contains(".json")) files[entry.Name.Replace(".json", string.Empty)] = Encoding.UTF8.GetString(bytes);
			}
		}
		return files;
	}
}

/// <summary>
/// The client's connection to the API: version check, server list and definitions, the error and
/// special-case paths, and the chest timers on the synced clock.
/// </summary>
public class ApiTests : ApiTestBase
{
	/// <summary>
	/// The client's loading steps up to the definitions: version check, server list, then
	/// data.tar.gz from the static URL the list gives, unpacked as ArenaStars does.
	/// </summary>
	[Fact]
	public void VersionCheckServerListAndDefinitionsFromTheServer()
	{
		EngineLoop.ResetScene();
		var server = StartServer();
		TinyApiServer.Initialize(server.Url, CLIENT_VERSION, callbacks);

		bool connected = false;
		TinyApiServer.CheckVersion(response => connected = true, error => { });
		Assert.True(RunUntil(() => connected));
		Assert.Null(callbacks.versionMismatch);
		// The answer synced the client's clock to the server's.
		Assert.InRange(TinyApiServer.CurrentUnixTime, server.state.Now - 2, server.state.Now + 2);

		var list = JsonUtility.FromJson<GetServerListResponse>(Send("game/getServers", new BaseServerRequest()));
		Assert.True(list.success);
		TinyApiServer.SetStaticUrls(list.serverData.staticUrls);
		Assert.Equal(server.Url + "/v" + CLIENT_VERSION, TinyApiServer.StaticDataUrl);

		var download = new WWW(TinyApiServer.StaticDataUrl + "/data.tar.gz");
		Assert.True(RunUntil(() => download.isDone));
		Assert.Null(download.error);
		var files = ReadTarGz(download.bytes);
		var chests = TinyDefinition.LoadJSONFile<ChestDataFile>(files);
		Assert.True(chests.Validate().IsValid);
		Assert.Equal(File.ReadAllText(Path.Combine(GameServer.Program.FindDefs(), "CardDataFile.json")), files["CardDataFile"]);
	}

	/// <summary>An out-of-date client is told the server's version and its callback is not called.</summary>
	[Fact]
	public void OutdatedClientGetsVersionMismatch()
	{
		EngineLoop.ResetScene();
		var server = StartServer("1.0.0");
		TinyApiServer.Initialize(server.Url, CLIENT_VERSION, callbacks);

		bool completed = false;
		TinyApiServer.CheckVersion(response => completed = true, error => completed = true);
		Assert.True(RunUntil(() => callbacks.versionMismatch != null));
		Assert.Equal("1.0.0", callbacks.versionMismatch);
		Assert.False(completed);

		// A request under the old version's path gets the same answer, and the queue goes on.
		callbacks.versionMismatch = null;
		Assert.Null(Send("game/getServers", new BaseServerRequest(), () => callbacks.versionMismatch != null));
		Assert.Equal("1.0.0", callbacks.versionMismatch);
	}

	/// <summary>
	/// With the server down the version check ends in errorCallback (where CheckInternetConnectionCR
	/// offers a retry); the retry reaches the server once it is up.
	/// </summary>
	[Fact]
	public void ServerDownGivesTheErrorPathAndTheRetryConnects()
	{
		EngineLoop.ResetScene();
		int port = FreePort();
		TinyApiServer.Initialize("http://127.0.0.1:" + port, CLIENT_VERSION, callbacks);

		bool checking = true, connected = false;
		string error = null;
		TinyApiServer.CheckVersion(response => { checking = false; connected = true; }, e => { checking = false; error = e; });
		Assert.True(RunUntil(() => !checking));
		Assert.False(connected);
		Assert.False(string.IsNullOrEmpty(error));

		StartServer(CLIENT_VERSION, port);
		checking = true;
		TinyApiServer.CheckVersion(response => { checking = false; connected = true; }, e => { checking = false; });
		Assert.True(RunUntil(() => !checking));
		Assert.True(connected);
	}

	/// <summary>
	/// Settings saved with the player's session reach the account; a wrong token is an invalid
	/// session, which stops before the completion callback.
	/// </summary>
	[Fact]
	public void SaveSettingsNeedsAValidSession()
	{
		EngineLoop.ResetScene();
		var server = StartServer();
		TinyApiServer.Initialize(server.Url, CLIENT_VERSION, callbacks);
		var account = server.state.Locked(() => server.state.CreateAccount("device-1", null, "Tester", null));

		TinyApiServer.SetPlayerIdAndToken(account.data.id, account.data.authToken);
		var request = new SaveSettingsRequestData { musicEnabled = false, soundEnabled = true, language = (int)eTinyLocLanguage.French, initialLanguageSelected = true };
		var response = JsonUtility.FromJson<BaseServerResponse>(Send("player/saveSettings", request));
		Assert.True(response.success);
		Assert.False(account.data.settings.musicEnabled);
		Assert.Equal((int)eTinyLocLanguage.French, account.data.settings.language);
		Assert.Equal(0, callbacks.invalidSessions);

		TinyApiServer.SetPlayerIdAndToken(account.data.id, "stale-token");
		Assert.Null(Send("player/saveSettings", new SaveSettingsRequestData { musicEnabled = true }, () => callbacks.invalidSessions > 0));
		Assert.Equal(1, callbacks.invalidSessions);
		Assert.False(account.data.settings.musicEnabled);
	}

	/// <summary>
	/// ChestInst's timing on the server-synced clock: a locked chest shows its whole open time and
	/// costs that time in gems; an unlocking one counts down and costs what is left; then it is
	/// unlocked.
	/// </summary>
	[Fact]
	public void ChestTimersRunOnTheServerClock()
	{
		EngineLoop.ResetScene();
		var server = StartServer();
		TinyApiServer.Initialize(server.Url, CLIENT_VERSION, callbacks);
		bool connected = false;
		TinyApiServer.CheckVersion(response => connected = true, error => { });
		Assert.True(RunUntil(() => connected));
		var files = ReadTarGz(GameServer.ApiServer.PackDefs(GameServer.Program.FindDefs()));
		TinyDefinition.FlushAllDefs();
		DefManager.chestDataFile = TinyDefinition.LoadJSONFile<ChestDataFile>(files);

		var chest = new ChestInst { id = 1, chestDefId = 1, openedAfterUnixTime = -1 };
		int openTime = chest.Def.openTime;
		float perSecond = DefManager.chestDataFile.GetChestGemCostPerSecond();
		Assert.Equal(ChestState.Locked, chest.CurrentState);
		Assert.Equal(openTime, (int)chest.CurrentUnlockTimespan.TotalSeconds);
		Assert.Equal(Mathf.CeilToInt(perSecond * openTime), chest.SpeedUpUnlockingGemCost);
		Assert.Equal(chest.SpeedUpUnlockingGemCost, chest.OpenImmediatelyGemCost);
		Assert.Equal(string.Empty, chest.GetCountdownTimeLeft());

		chest.openedAfterUnixTime = TinyApiServer.CurrentUnixTime + 600;
		Assert.Equal(ChestState.Unlocking, chest.CurrentState);
		Assert.Equal("10:00", chest.GetCountdownTimeLeft());
		Assert.Equal(Mathf.CeilToInt(perSecond * 600), chest.SpeedUpUnlockingGemCost);

		EngineLoop.Run(599.5f, 0.5f);
		Assert.Equal(ChestState.Unlocking, chest.CurrentState);
		Assert.Equal(1, chest.SpeedUpUnlockingGemCost); // never below one gem
		EngineLoop.Run(2f, 0.5f); // well past the unlock second, clear of the float clock's rounding
		Assert.Equal(ChestState.Unlocked, chest.CurrentState);
	}
}
