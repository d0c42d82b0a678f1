/*
 * Contract for an achievement provider: its config, all runtime IDs, the won IDs, and marking one
 * achievement type won.
 */
using System.Collections.Generic;
using UnityEngine;


namespace GameState.Connect.Achievements
{
  public interface IAchiever
  {
    Config.AchievementsConfig AchievementsConfig { get; }
    string[] GetAllAchievementRuntimeIDs();
    List<string> GetWonAchievementRuntimeIDs();
    string MarkUniqueAchievementWon(Config.AchievementType type);
  }
}
