// Stand-in for Google Play Games sign-in and leaderboards: the local user always signs in (synchronously);
// reported scores and the leaderboard UI are log lines.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;
        readonly LocalUser user = new LocalUser();

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get { return instance ?? (instance = new PlayGamesPlatform()); }
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return user; } }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("[Leaderboard stand-in] reported " + score + " to " + board);
            if (callback != null)
            {
                callback(true);
            }
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("[Leaderboard stand-in] showing leaderboard");
        }

        sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                callback(true);
            }
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            /// <summary>
            /// Returns a default configuration; the real builder carries the options set on it,
            /// such as saved games or requested scopes, which this builder has no methods for.
            /// </summary>
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}
