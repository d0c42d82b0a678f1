/*
 * Declares a social-service contract: a connection flag, leaderboard and achievement reporting
 * (optionally queued), opening both UIs, and resetting achievements.
 */
namespace GameState.Interfaces
{
  public interface ISocial
  {
    bool IsConnected { get; }

    void ReportLeaderboardScore(Config.LeaderboardType leaderboardType, int score);
    void ReportAnyWonAchievements();
    void ReportUniqueAchievement(Config.AchievementType type, bool queueAchievement = false);
    void ReportQueuedAchievements();
    void ShowAchievementsUI();
    void ShowLeaderboardsUI();
    void ResetAchievements();
  }
}
