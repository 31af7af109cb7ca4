// Stand-in for Google Play Games (GooglePlayGames): the platform Social hands on to; sign-in does not sign in.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    /// <summary>
    /// Activate makes it the platform behind Social. There is no Play Games account on this
    /// device: Authenticate answers false, the local user stays unauthenticated with an empty id,
    /// achievements and scores are not reported.
    /// </summary>
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform _instance;
        readonly PlayGamesLocalUser _localUser = new PlayGamesLocalUser();

        PlayGamesPlatform(PlayGamesClientConfiguration configuration) { this.configuration = configuration; }

        public static PlayGamesPlatform Instance { get { return _instance ?? (_instance = new PlayGamesPlatform(PlayGamesClientConfiguration.DefaultConfiguration)); } }
        public static bool DebugLogEnabled { get; set; }

        public PlayGamesClientConfiguration configuration { get; private set; }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { _instance = new PlayGamesPlatform(configuration); }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return _localUser; } }
        public bool IsAuthenticated() { return _localUser.authenticated; }
        public void SignOut() { }
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback?.Invoke(false); }
        public void ReportScore(long score, string board, Action<bool> callback) { callback?.Invoke(false); }
        public void ShowAchievementsUI() { }
        public void ShowLeaderboardUI() { }
    }
}
