// Stand-in for Ultimate Mobile's game services (leaderboards, achievements) and its Singleton pattern: each call reports a line.
using System;

namespace SA.Common.Pattern
{
    public abstract class Singleton<T> where T : class, new()
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null) instance = new T();
                return instance;
            }
        }
    }
}

public class UM_GameServiceManager : SA.Common.Pattern.Singleton<UM_GameServiceManager>
{
    public void Connect()
    {
        Console.WriteLine("[GameServices] connect");
    }

    public void SubmitScore(string leaderboardId, long score)
    {
        Console.WriteLine("[GameServices] score " + score + " submitted to " + leaderboardId);
    }

    public void UnlockAchievement(string achievementId)
    {
        Console.WriteLine("[GameServices] achievement " + achievementId + " unlocked");
    }

    public void ShowLeaderBoardsUI()
    {
        Console.WriteLine("[GameServices] leaderboards shown");
    }

    public void ShowAchievementsUI()
    {
        Console.WriteLine("[GameServices] achievements shown");
    }
}
