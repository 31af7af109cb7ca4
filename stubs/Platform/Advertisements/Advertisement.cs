// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad is ever filled.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
        public string gamerSid { get; set; }
    }

    /// <summary>
    /// Initializes, but no placement is ever ready: there is no ad to fill it. Show answers Failed
    /// through the options' callback at once, as the service does for a placement that isn't ready.
    /// </summary>
    public static class Advertisement
    {
        public static bool isSupported { get { return true; } }
        public static bool isInitialized { get; private set; }
        public static bool isShowing { get { return false; } }
        public static bool testMode { get; private set; }
        public static string gameId { get; private set; }

        public static void Initialize(string gameId) { Initialize(gameId, false); }

        public static void Initialize(string gameId, bool testMode)
        {
            Advertisement.gameId = gameId;
            Advertisement.testMode = testMode;
            isInitialized = true;
        }

        public static bool IsReady() { return false; }
        public static bool IsReady(string placementId) { return false; }

        public static void Show() { Show(null, null); }
        public static void Show(string placementId) { Show(placementId, null); }
        public static void Show(ShowOptions showOptions) { Show(null, showOptions); }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.Log("[Advertisement] No fill for placement " + (placementId ?? "(default)"));
            if (showOptions != null && showOptions.resultCallback != null)
                showOptions.resultCallback(ShowResult.Failed);
        }
    }
}
