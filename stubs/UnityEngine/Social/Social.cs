// Stands in for UnityEngine's Social: hands each call to the active platform (PlayGamesPlatform once activated).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; }

        public static ILocalUser localUser => Active.localUser;

        public static void ReportScore(long score, string board, Action<bool> callback) =>
            Active.ReportScore(score, board, callback);

        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
    }
}
