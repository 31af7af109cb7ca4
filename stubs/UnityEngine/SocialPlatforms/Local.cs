// Stand-in for the Unity engine (not the engine itself): the local social platform that Social uses until another is activated.
using System;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>There is no account on this device: sign-in does not sign in, reports fail.</summary>
    public partial class Local : ISocialPlatform
    {
        readonly LocalUser _user = new LocalUser();
        public ILocalUser localUser { get { return _user; } }
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback?.Invoke(false); }
        public void ReportScore(long score, string board, Action<bool> callback) { callback?.Invoke(false); }
        public void ShowAchievementsUI() { }
        public void ShowLeaderboardUI() { }
    }
}
