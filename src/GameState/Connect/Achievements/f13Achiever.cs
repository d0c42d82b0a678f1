using System;
using System.Collections.Generic;
using System.Linq;
using Config;
using GameState.Models;

namespace GameState.Connect.Achievements
{
    /// <summary>
    /// Works out which achievements the game state has won. An episode's achievement is won once
    /// the episode is completed; each threshold list is won when the matching count reaches the
    /// achievement's ValueInt; a unique achievement is won once it has been marked.
    /// </summary>
    public class f13Achiever : IAchiever
    {
        private readonly GameModel _gameModel;
        private readonly HashSet<AchievementType> _wonUniqueTypes = new HashSet<AchievementType>();

        public f13Achiever(GameModel gameModel, AchievementsConfig achievementsConfig)
        {
            if (gameModel == null)
            {
                throw new ArgumentNullException("gameModel", "Game model is null");
            }
            if (achievementsConfig == null)
            {
                throw new ArgumentNullException("achievementsConfig", "Achievements config is null");
            }

            _gameModel = gameModel;
            AchievementsConfig = achievementsConfig;
        }

        public AchievementsConfig AchievementsConfig { get; private set; }

        public string[] GetAllAchievementRuntimeIDs()
        {
            return AchievementsConfig.GetAllAchievements().Select(a => a.RuntimeID).ToArray();
        }

        public List<string> GetWonAchievementRuntimeIDs()
        {
            var loot = _gameModel.Loot;
            var won = new List<Achievement>();

            won.AddRange(_gameModel.AllEpisodes.Where(e => e.Completed && e.CompletedAchievement != null).Select(e => e.CompletedAchievement));
            won.AddRange(Reached(AchievementsConfig.BodyCounts, _gameModel.TotalBodyCount));
            // The bloodlust rank is one more than the number of loot drops earned.
            won.AddRange(Reached(AchievementsConfig.BloodLustRanks, loot.LootDropCount + 1));
            won.AddRange(Reached(AchievementsConfig.GrindSessionScores, loot.GrindHighScore));
            won.AddRange(Reached(AchievementsConfig.GrindTotalScores, loot.GrindTotalKills));
            won.AddRange(Reached(AchievementsConfig.WeaponCounts, _gameModel.GetCountUniqueOwnedWeapons()));
            if (AchievementsConfig.AllWeapons != null && _gameModel.AllWeapons.All(w => !w.Locked && w.Quantity > 0))
            {
                won.Add(AchievementsConfig.AllWeapons);
            }
            won.AddRange(AchievementsConfig.Unique.Where(a => _wonUniqueTypes.Contains(a.Type)));

            return won.Select(a => a.RuntimeID).Distinct().ToList();
        }

        /// <summary>
        /// Returns the runtime ID of the unique achievement of this type, or null when the config
        /// has none.
        /// </summary>
        public string MarkUniqueAchievementWon(AchievementType type)
        {
            var achievement = AchievementsConfig.Unique.FirstOrDefault(a => a.Type == type);
            if (achievement == null)
            {
                return null;
            }

            _wonUniqueTypes.Add(type);
            return achievement.RuntimeID;
        }

        private static IEnumerable<Achievement> Reached(List<Achievement> achievements, int count)
        {
            return achievements.Where(a => count >= a.ValueInt);
        }
    }
}
