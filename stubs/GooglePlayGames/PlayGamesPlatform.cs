// Stands in for Google Play Games (GooglePlayGames, GooglePlayGames.BasicApi): sign-in succeeds; the player's best score per board is kept in the data folder (leaderboards.json) and printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform instance;
        private readonly LocalUser user = new LocalUser();

        public static PlayGamesPlatform Instance => instance ?? (instance = new PlayGamesPlatform());

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser => user;

        public void SignOut()
        {
            user.authenticated = false;
            Engine.Print("play games: signed out");
        }

        /// <summary>
        /// Keeps the best score in a local file and prints it, where the real client sends the
        /// score to Google Play Games.
        /// </summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            var scores = loadBoards();
            bool reported = user.authenticated && !string.IsNullOrEmpty(board);
            if (reported && (!scores.ContainsKey(board) || scores[board] < score))
            {
                scores[board] = score;
                File.WriteAllText(boardsFile(), JsonSerializer.Serialize(scores));
            }
            Engine.Print(reported
                ? "score reported: " + board + " " + score + " (best " + scores[board] + ")"
                : "score not reported: " + board + " " + score);
            if (callback != null) callback(reported);
        }

        /// <summary>
        /// Prints the stored scores where the real method opens the leaderboard screen.
        /// </summary>
        public void ShowLeaderboardUI()
        {
            var scores = loadBoards();
            Engine.Print("leaderboards: " + (scores.Count == 0
                ? "no scores"
                : string.Join(", ", scores.OrderBy(s => s.Key, StringComparer.Ordinal).Select(s => s.Key + " " + s.Value))));
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            long best;
            Engine.Print("leaderboard " + leaderboardId + ": " +
                         (tryGetBest(leaderboardId, out best) ? "1. you " + best : "no scores"));
        }

        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount,
            LeaderboardCollection collection, LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            long best = 0;
            bool valid = user.authenticated && tryGetBest(leaderboardId, out best);
            Engine.Print("scores loaded: " + leaderboardId + " " + (valid ? best.ToString() : "none"));
            callback(new LeaderboardScoreData(valid, valid ? new Score(best) : null));
        }

        private bool tryGetBest(string board, out long best)
        {
            best = 0;
            return !string.IsNullOrEmpty(board) && loadBoards().TryGetValue(board, out best);
        }

        private static string boardsFile()
        {
            Directory.CreateDirectory(Engine.DataPath);
            return Path.Combine(Engine.DataPath, "leaderboards.json");
        }

        private static Dictionary<string, long> loadBoards()
        {
            var file = boardsFile();
            return File.Exists(file)
                ? JsonSerializer.Deserialize<Dictionary<string, long>>(File.ReadAllText(file))
                : new Dictionary<string, long>();
        }

        private class LocalUser : ILocalUser
        {
            internal bool authenticated;

            /// <summary>
            /// Signs in at once with no screen and always succeeds, while the real sign-in can fail
            /// or be cancelled.
            /// </summary>
            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                Engine.Print("play games: signed in");
                callback(true);
            }
        }

        private class Score : IScore
        {
            public Score(long value) => this.value = value;
            public long value { get; }
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardStart
    {
        PlayerCentered = 2
    }

    public enum LeaderboardCollection
    {
        Public = 1
    }

    public enum LeaderboardTimeSpan
    {
        AllTime = 3
    }

    public class LeaderboardScoreData
    {
        internal LeaderboardScoreData(bool valid, IScore playerScore)
        {
            Valid = valid;
            PlayerScore = playerScore;
        }

        public bool Valid { get; }
        public IScore PlayerScore { get; }
    }
}
