// Stand-in for Unity's engine: UnityEngine.Social with Unity's local platform (the one a player
// has without a social plug-in): the local user signs in, achievements progress is kept here.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        private sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }
            public string id { get { return authenticated ? "1000" : "0"; } }
            public string userName { get { return authenticated ? "Lerpz" : string.Empty; } }

            public void SignOut() { authenticated = false; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                if (callback != null) callback(true);
            }
        }

        private static readonly LocalUser s_User = new LocalUser();
        private static readonly Dictionary<string, double> s_Progress = new Dictionary<string, double>();

        public static ILocalUser localUser { get { return s_User; } }

        internal static void Reset()
        {
            s_User.SignOut();
            s_Progress.Clear();
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!s_User.authenticated)
            {
                Debug.Log("Not authenticated");
                if (callback != null) callback(false);
                return;
            }
            double old;
            if (!s_Progress.TryGetValue(achievementID, out old) || progress > old) s_Progress[achievementID] = progress;
            if (callback != null) callback(true);
        }

        public static void ShowAchievementsUI() { Debug.Log("ShowAchievementsUI not implemented"); }
    }
}
