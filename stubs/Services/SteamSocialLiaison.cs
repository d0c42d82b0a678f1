// Stand-in for the Steam achievements and leaderboards service: it never connects, so nothing is reported.
using Config;
using GameState.Connect.Achievements;
using GameState.Interfaces;
using GameState.Models;

public class SteamSocialLiaison : ISocial
{
    public SteamSocialLiaison(GameModel gameModel, LeaderboardsConfig leaderboards, IAchiever achiever)
    {
    }

    public bool IsConnected
    {
        get { return false; }
    }

    public void ReportLeaderboardScore(LeaderboardType leaderboardType, int score)
    {
    }

    public void ReportAnyWonAchievements()
    {
    }

    public void ReportUniqueAchievement(AchievementType type, bool queueAchievement = false)
    {
    }

    public void ReportQueuedAchievements()
    {
    }

    public void ShowAchievementsUI()
    {
    }

    public void ShowLeaderboardsUI()
    {
    }

    public void ResetAchievements()
    {
    }
}
