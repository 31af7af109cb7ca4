// Stand-in for the Unity engine (not the engine itself): the local platform's user, never signed in.
using System;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>A user that never gets signed in: Authenticate answers false, id stays empty.</summary>
    public partial class LocalUser : ILocalUser
    {
        public string userName { get { return string.Empty; } }
        public string id { get { return string.Empty; } }
        public bool isFriend { get { return false; } }
        public bool underage { get { return false; } }
        public bool authenticated { get { return false; } }
        public void Authenticate(Action<bool> callback) { callback?.Invoke(false); }
        public void Authenticate(Action<bool, string> callback) { callback?.Invoke(false, "No account is signed in on this device"); }
    }
}
