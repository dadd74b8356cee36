// Stand-in for Unity's engine: UnityEngine.SocialPlatforms (the local user of Unity's local platform, see Social.cs).
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }
}
