// Stand-in for Google Play Games sign-in and leaderboards: the local user always signs in (synchronously);
// reported scores are kept per board in PlayGamesPlatform.ReportedScores; the leaderboard UI is a log line.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        // Every score reported, per board id, in order.
        public static readonly Dictionary<string, List<long>> ReportedScores = new Dictionary<string, List<long>>();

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
            List<long> scores;
            if (!ReportedScores.TryGetValue(board, out scores))
            {
                ReportedScores[board] = scores = new List<long>();
            }
            scores.Add(score);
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
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}
