// Stands in for UnityEngine.SocialPlatforms: the platform, local user and score interfaces behind Social.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowLeaderboardUI();
    }

    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }

    public interface IScore
    {
        long value { get; }
    }
}
