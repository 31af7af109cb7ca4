/*
 * Sends JSON requests to the game's web API and routes the replies back through callbacks. Game
 * requests and tool requests each have their own queue, with at most one request in flight per
 * queue. Game requests finish in a coroutine that waits on the WWW, while tool requests advance
 * only when UpdateToolsRequests is polled. Each reply passes through ProcessResponse, where
 * special-case flags cut the normal path short. Ordinary replies refresh the server clock, the
 * maintenance and new-version times and the auth token before the completion callback runs.
 * Initialize must run before any game request or CheckVersion, because it creates the game queue.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using System.Diagnostics;
using System.Security.Cryptography;
using Debug = UnityEngine.Debug;
using System.Text;

using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using UnityEngine.Serialization;


public static class TinyApiServer
{
	public const float SERVER_SYNC_TIME = 15f;
	
	#region Internal Variables
	/// <summary>
	/// Shared by both queues, so game and tool requests draw ids from one increasing sequence.
	/// </summary>
	private static int               _currentRequestId;
	private static BaseServerRequest _currentRequest;
	private static Queue<BaseServerRequest> _queuedRequests;
	private static WWW               _currentWWW;
	
	private static uint       _playerId;
	public static uint PlayerId { get { return _playerId; } }

	public static string AuthToken { get { return _authToken; } }

	private static string     _rootGatewayUrl;
	private static string     _gameGatewayUrl;
	private static string     _version;
	
	private static List<string> _staticUrls;
	/// <summary>
	/// Returns only the first entry, so SetStaticUrls must have been called with at least one url.
	/// </summary>
	public static string StaticDataUrl { get { return _staticUrls[0]; } }
	
	// Tool server
	private static string                       _toolGatewayUrl;
	private static ITinyApiServerCallbacks      _callback;
	private static Action<SpecialCaseServerResponse> _toolServerErrorCallback;
	private static BaseServerRequest            _currentToolsRequest;
	private static Queue<BaseServerRequest>     _queuedToolsRequests;
	private static WWW                          _currentToolsWWW;

	public static float DEBUG_NetworkDelay;
	#endregion

	/// <summary>
	/// Starts empty and is replaced by SetPlayerIdAndToken or by any reply that carries
	/// newAuthToken.
	/// </summary>
	private static string _authToken = string.Empty;

	#region tool server
	public static void InitializeForTools(string toolUrl, Action<SpecialCaseServerResponse> serverErrorCallback)
	{
		if (_queuedToolsRequests == null)
		{
			_queuedToolsRequests = new Queue<BaseServerRequest>();
		}
		// Overwrites the version that is also stamped on game requests.
		_version                = "0.9.2";
		_toolGatewayUrl         = toolUrl;
		_toolServerErrorCallback = serverErrorCallback;
	}

	public static void SendRequestFromTools(string endpoint, BaseServerRequest request, Action<string> completeCallback, Action<string> errorCallback = null)
	{
		// Example: "shop/buy" gives function "buy". A trailing slash is handled first so that the
		// last segment is not empty.
		int lastSlashIdx = endpoint.LastIndexOf("/");
		if (lastSlashIdx == endpoint.Length - 1)
		{
			endpoint = endpoint.RemoveLastOccurance("/");
		}
		string[] endpointArr = endpoint.Split('/');
		request.function = endpointArr[endpointArr.Length - 1];

		request.endpoint = endpoint;
		request.completeCallback = completeCallback;
		request.errorCallback = errorCallback;
		_queuedToolsRequests.Enqueue(request);

		TrySendingToolsRequest();
	}
	
	private static void TrySendingToolsRequest()
	{
		// Only one tool request is outstanding at a time; the next one is started from
		// UpdateToolsRequests once the current one completes.
		if (_currentToolsRequest != null) {
			return;
		}
		if (_queuedToolsRequests.Count == 0) {
			return;
		}
		
		_currentToolsRequest           = _queuedToolsRequests.Dequeue();
		_currentToolsRequest.requestId = ++_currentRequestId;
		_currentToolsRequest.version   = _version;
		
		var url = _toolGatewayUrl + "/" + _currentToolsRequest.endpoint;
		
		_currentToolsWWW               = CreateWWWRequest(url, _currentToolsRequest);
	}

	public static void UpdateToolsRequests()
	{
		// Must be called regularly, for example each frame, because nothing else notices when a
		// tool request finishes. The slot is cleared before the next queued request is started.
		if (_currentToolsWWW != null && _currentToolsWWW.isDone) {
			ProcessResponse(_currentToolsWWW, _currentToolsRequest);
			_currentToolsRequest = null;
			_currentToolsWWW = null;
			TrySendingToolsRequest();
		}
	}
	#endregion

	#region Server Time
	private static int _lastServerTime;
	private static float _lastTimeSinceLevelLoad;
	public static int CurrentUnixTime
	{
		get
		{
			// The server time from the last reply plus the level time elapsed since then,
			// truncated. With serverTime 1000 and a reading 2.7 s later, the result is 1002.
			float elapsedTimeSinceServerUpdate = Time.timeSinceLevelLoad - _lastTimeSinceLevelLoad;
			return _lastServerTime + (int)elapsedTimeSinceServerUpdate;
		}
	}
    public static DateTime CurrentDateTime
    {
        get
        {
            return CurrentUnixTime.UnixTimeSecondsToDateTime();
        }
    }
    
    public static bool StartAndEndWithinCurrentTime(DateTime start, DateTime end)
    {
        var time = CurrentDateTime;
        // Both bounds are exclusive, so a start equal to the current time does not count as
        // inside.
        return start < time && end > time;
    }
    
    public static TimeSpan GetTimeSpanLeft(DateTime end)
    {
        // The int cast drops fractional seconds before the remaining span is measured.
        var endUnixTime = (int)((end - TinyStringExtensions.EpochTime).TotalSeconds);
        return GetTimeSpanUntil(endUnixTime);
    }
    
    /// <summary>
    /// The absolute Unix time of end, not the seconds remaining.
    /// </summary>
    public static int ToUnixTime(DateTime end)
    {
        var endUnixTime = (int)((end - TinyStringExtensions.EpochTime).TotalSeconds);
        return endUnixTime;
    }
    
    public static TimeSpan GetTimeSpanUntil(int unixTimestamp)
    {
        // Negative once the timestamp has passed.
        return TimeSpan.FromSeconds(unixTimestamp - CurrentUnixTime);
    }
    public static int GetSecondsUntil(int unixTimestamp)
    {
        return unixTimestamp - CurrentUnixTime;
    }

    public static TimeSpan GetTimeSpanFrom(int unixTimestamp)
    {
        return TimeSpan.FromSeconds(CurrentUnixTime - unixTimestamp);
    }
    #endregion
	
	#region Initialization
	/// <summary>
	/// True once Initialize has created the game queue; InitializeForTools does not affect it.
	/// </summary>
	public static bool IsInitialized { get { return _queuedRequests != null; } }
	
	public static void Initialize(string url, string version, ITinyApiServerCallbacks callback)
	{
		_callback          = callback;
		_rootGatewayUrl    = url;
		// Game requests go to a versioned path (root + "/v" + version), while CheckVersion uses
		// the unversioned root.
		_gameGatewayUrl    = url + "/v" + version;
		_version           = version;
		_queuedRequests    = new Queue<BaseServerRequest>();
	}
	
	public static void SetStaticUrls( string[] staticUrls )
	{
		_staticUrls = new List<string>();
		for (int i = 0; i < staticUrls.Length; i++)
		{
			var staticUrl = staticUrls[i];
			// Reads _version, so Initialize must run first; otherwise each url ends in "/v" with
			// no version.
			_staticUrls.Add(staticUrl + "/v" + _version);
		}
	}

	public static void SetPlayerIdAndToken(uint playerId, string authToken)
	{
		_playerId  = playerId;
		_authToken = authToken;
	}
	#endregion
	
	#region check version
	public static void CheckVersion(Action<string> completeCallback,
	                                Action<string> errorCallback)
	{
		BaseServerRequest request = new BaseServerRequest();
		// Unlike SendRequest, this uses the root gateway and sets no function.
		request.url               = _rootGatewayUrl;
		request.endpoint          = "version.php";
		request.completeCallback  = completeCallback;
		request.errorCallback     = errorCallback;
		_queuedRequests.Enqueue(request);
		
		TrySendingRequest();
	}
	#endregion
	
	#region Send Request
	public static void SendRequest(string endpoint,
	                               BaseServerRequest request,
	                               Action<string> completeCallback,
	                               Action<string> errorCallback = null)
	{
		int lastSlashIdx = endpoint.LastIndexOf("/");
		if (lastSlashIdx == endpoint.Length - 1)
		{
			endpoint = endpoint.RemoveLastOccurance("/");
		}
		string[] endpointArr = endpoint.Split('/');
		request.function = endpointArr[endpointArr.Length - 1];
		
		request.url              = _gameGatewayUrl;
		request.endpoint         = endpoint;
		request.completeCallback = completeCallback;
		request.errorCallback    = errorCallback;
		_queuedRequests.Enqueue(request);
		
		TrySendingRequest();
	}
	
	private static void TrySendingRequest()
	{
		if (_currentRequest != null) {
			return;
		}
		if (_queuedRequests.Count == 0) {
			return;
		}
		
		_currentRequest           = _queuedRequests.Dequeue();
		// The id and version are stamped when the request is sent, not when it is queued.
		_currentRequest.requestId = ++_currentRequestId;
		_currentRequest.version   = _version;
		
		var url = _currentRequest.url + "/" + _currentRequest.endpoint;
		_currentWWW = CreateWWWRequest(url, _currentRequest);
		
		// The coroutine finishes this request and starts the next one, so game requests need no
		// polling.
		MonoBehaviorUtility.StartCR(WaitForWWW());
	}
	
	public static bool GetResponseOfType<T>(string response, out T responseObj) 
		where T : BaseServerResponse, new()
	{
		var result = true;
		responseObj = JsonUtility.FromJson<T>(response);
		if (responseObj == null)
		{
			// Returns false and logs when the text does not parse into T, in which case
			// responseObj is null.
			result = false;
			Debug.LogError("[ServerManager] ==> GetResponseOfType Failed Type:" + typeof(T).Name);
		}
		return result;
	}
	
	private static IEnumerator WaitForWWW()
	{
		// Yielding a WWW resumes the coroutine once the download ends, whether or not it failed.
		yield return _currentWWW;

		ProcessResponse(_currentWWW, _currentRequest);
		
		// The slot must be cleared before TrySendingRequest runs; otherwise that call returns at
		// once and the queue stalls.
		_currentRequest = null;
		_currentWWW = null;
		TrySendingRequest();
	}
	#endregion
	
	#region WWW Request Building Code
	private static WWW CreateWWWRequest(string url,
	                                    BaseServerRequest request)
	{
		// Authenticated requests get the current id and token at send time, so a token refreshed
		// by an earlier reply is used.
		var authRequest = request as AuthenticatedServerRequest;
		if ( authRequest != null )
		{
			authRequest.playerId = _playerId;
			authRequest.authToken = _authToken;
		}

		var json       = JsonUtility.ToJson(request);
		// UTF-8 encoding keeps non-ASCII characters in the JSON intact.
		var byteData   = Encoding.UTF8.GetBytes(json.ToCharArray());
		var headerVars = new Dictionary<string, string>();
		headerVars.Add("Content-Type", "application/json");
		// Passing a body makes WWW issue a POST carrying the JSON content type.
		var www        = new WWW(url, byteData, headerVars);
		return www;
	}
	#endregion
	
	
	#region Handling response
	private static void ProcessResponse(WWW wwwRequest, BaseServerRequest request)
	{
		// A transport error goes to the request's errorCallback, or is logged if there is none,
		// and the rest of the processing is skipped.
		if (!string.IsNullOrEmpty(wwwRequest.error))
		{
			if (request.errorCallback != null) {
				request.errorCallback(wwwRequest.error);
			} else
				Debug.LogError(wwwRequest.error);
		}
		else if (!string.IsNullOrEmpty(wwwRequest.text))
		{
			// Reached only for a non-empty body; an empty body with no error calls neither
			// callback.
			string result = wwwRequest.text;
			
			// A special case consumes the reply, so the completion callback does not run and the
			// server clock is not updated.
			if (HandleSpecialCases(result)) {
				return;
			}
			
			BaseServerResponse serverResponse = JsonUtility.FromJson<BaseServerResponse>(result);
			
			// Each ordinary reply resets the base that CurrentUnixTime counts forward from.
			_lastServerTime         = serverResponse.serverTime;
			_lastTimeSinceLevelLoad = Time.timeSinceLevelLoad;
			// -1 marks an unset time; any other value is passed on when a callback object exists.
			if (serverResponse.maintenanceStartUnixTime != -1) {
				if (_callback != null) _callback.SetMaintenanceModeTime(serverResponse.maintenanceStartUnixTime);
			}
			if (serverResponse.newVersionStartUnixTime != -1) {
				if (_callback != null) _callback.SetNewVersionTime(serverResponse.newVersionStartUnixTime);
			}
			// A non-empty newAuthToken replaces the token used by the next authenticated request.
			if ( !serverResponse.newAuthToken.IsNullOrEmpty() )
			{
				_authToken = serverResponse.newAuthToken;
			}

			if (request.completeCallback != null) {
				request.completeCallback(result);
			}
		}
	}
	
	private static bool HandleSpecialCases(string responseText)
	{
		SpecialCaseServerResponse serverResponse = JsonUtility.FromJson<SpecialCaseServerResponse>(responseText);
		// Flags are checked in this order and only the first one set is handled, so a reply that
		// is both in maintenance and banned reports maintenance.
		if (serverResponse.inMaintenance) {
			if (_callback != null) _callback.InMaintenanceModeCallback();
			return true;
		}
		if (serverResponse.highLoad) {
			_callback.HighLoadCallback();
			return true;
		}
		if (serverResponse.versionMismatch) {
			_callback.VersionMismatchCallback(serverResponse.currentServerVersion);
			return true;
		}
		if (serverResponse.error) {
			// Checked for null, because in tool-only use no game callback is
			// set.
			if (_callback != null) {
				_callback.ServerErrorCallback(serverResponse);
			}
			// Tool callers learn of server errors only here, because their errorCallback receives
			// transport errors alone.
			if (_toolServerErrorCallback != null) {
				_toolServerErrorCallback.SafeInvoke(serverResponse);
			}
			return true;
		}
		if (serverResponse.invalidSession)
		{
			_callback.InvalidSessionCallback();
			return true;
		}
		if (serverResponse.banned) {
			_callback.Banned(serverResponse.bannedPlayerId);
			return true;
		}
		return false;
	}
	#endregion
	
	#region Util Stuff
	public static string GetTimeLeftString(int finalEndUnixTime)
	{
		// Measured against the extrapolated server clock through GetTimeSpanUntil before
		// ToHMSTimeLeftString formats it.
		return GetTimeSpanUntil(finalEndUnixTime
		                       ).ToHMSTimeLeftString();
	}
	#endregion
}
