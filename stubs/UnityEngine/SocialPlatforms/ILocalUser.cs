// Stand-in for the Unity engine (not the engine itself): ILocalUser (UnityEngine.SocialPlatforms).
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        void Authenticate(Action<bool, string> callback);
        bool authenticated { get; }
    }
}
