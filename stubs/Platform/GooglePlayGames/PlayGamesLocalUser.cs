// Stand-in for Google Play Games (GooglePlayGames): the local user, who is never signed in.
using System;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        public string userName { get { return string.Empty; } }
        public string id { get { return string.Empty; } }
        public bool isFriend { get { return false; } }
        public bool underage { get { return false; } }
        public bool authenticated { get { return false; } }
        public void Authenticate(Action<bool> callback) { callback?.Invoke(false); }
        public void Authenticate(Action<bool, string> callback) { callback?.Invoke(false, "Sign-in is not available on this device"); }
    }
}
