// Stand-in for the Unity engine (not the engine itself): Social, the entry point to the active social platform.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static partial class Social
    {
        static ISocialPlatform _active;

        /// <summary>The platform that handles the calls; the local one until a platform activates itself.</summary>
        public static ISocialPlatform Active
        {
            get { return _active ?? (_active = new Local()); }
            set { _active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}
