// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms.ILocalUser (Unity engine): the platform's
// game service without a server. Sign-in succeeds unless Application.internetReachability is NotReachable;
// a signed-in player's achievement reports succeed and their ids are kept in reportedAchievements.
// Log lines: "social: signed in" / "social: sign-in failed", "social: achievement <id> 100%",
// "social: achievements shown", "social: leaderboards shown". Engine.Reset clears it all.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> p_callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }

            public void Authenticate(Action<bool> p_callback)
            {
                authenticated = Application.internetReachability != NetworkReachability.NotReachable;
                Engine.Log(authenticated ? "social: signed in" : "social: sign-in failed");
                p_callback?.Invoke(authenticated);
            }
        }

        private static LocalUser s_localUser = new LocalUser();
        public static readonly List<string> reportedAchievements = new List<string>();

        static Social()
        {
            Engine.onReset += () => { s_localUser = new LocalUser(); reportedAchievements.Clear(); };
        }

        public static ILocalUser localUser => s_localUser;

        public static void ReportProgress(string p_achievementId, double p_progress, Action<bool> p_callback)
        {
            bool l_success = s_localUser.authenticated;
            if (l_success)
            {
                string l_progress = p_progress.ToString("0.##", CultureInfo.InvariantCulture);
                reportedAchievements.Add(p_achievementId);
                Engine.Log("social: achievement " + p_achievementId + " " + l_progress + "%");
            }
            p_callback?.Invoke(l_success);
        }

        public static void ShowAchievementsUI()
        {
            Engine.Log("social: achievements shown");
        }

        public static void ShowLeaderboardUI()
        {
            Engine.Log("social: leaderboards shown");
        }
    }
}
