// Stand-in for the Unity engine (not the engine itself): IUserProfile (UnityEngine.SocialPlatforms).
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        bool isFriend { get; }
        bool underage { get; }
    }
}
