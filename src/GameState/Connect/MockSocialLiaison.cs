/*
 * Stands in for the platform social layer during development, recording everything in memory.
 * ReportUniqueAchievement gets an ID from the IAchiever and either reports it at once or queues it
 * until ReportQueuedAchievements is called. Report keeps each ID only once, so a repeated report
 * logs nothing. Scores are kept only for leaderboard types listed in the config, and none of this
 * state outlives the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Config;
using GameState.Connect.Achievements;
using GameState.Interfaces;
using GameState.Models;
using UnityEngine;

namespace GameState.Connect
{
    /// <summary>
    /// Social layer for development without a platform: always connected, it keeps the reported
    /// achievements and the best score of each leaderboard in memory and logs every report.
    /// </summary>
    public class MockSocialLiaison : ISocial
    {
        private readonly LeaderboardsConfig _leaderboards;
        private readonly IAchiever _achiever;
        /// <summary>
        /// Report relies on HashSet.Add returning false to skip IDs it has already reported.
        /// </summary>
        private readonly HashSet<string> _reportedAchievementIDs = new HashSet<string>();
        /// <summary>
        /// A list, so the same ID can be queued twice; Report then drops the second copy.
        /// </summary>
        private readonly List<string> _queuedAchievementIDs = new List<string>();
        private readonly Dictionary<LeaderboardType, int> _bestScores = new Dictionary<LeaderboardType, int>();

        /// <summary>
        /// The game model is not needed here: the achiever reads it.
        /// </summary>
        public MockSocialLiaison(GameModel gameModel, LeaderboardsConfig leaderboards, IAchiever achiever)
        {
            // Only these two arguments are checked, because gameModel is never stored or read.
            if (leaderboards == null)
            {
                throw new ArgumentNullException("leaderboards", "Leaderboards config is null");
            }
            if (achiever == null)
            {
                throw new ArgumentNullException("achiever", "Achiever is null");
            }

            _leaderboards = leaderboards;
            _achiever = achiever;
        }

        public bool IsConnected
        {
            get { return true; }
        }

        /// <summary>
        /// Keeps the higher of the new and the best score; a type with no leaderboard in the config
        /// is only logged.
        /// </summary>
        public void ReportLeaderboardScore(LeaderboardType leaderboardType, int score)
        {
            // If the config list is empty, All is true for every type, so every score is logged
            // and dropped.
            if (_leaderboards.List.All(l => l.Type != leaderboardType))
            {
                Debug.Log("MockSocialLiaison: no leaderboard of type " + leaderboardType);
                return;
            }

            int best;
            // The first score for a type is always stored, and a tie does not replace the best.
            // With best 50, a score of 40 logs "score 40, best 50".
            if (!_bestScores.TryGetValue(leaderboardType, out best) || score > best)
            {
                _bestScores[leaderboardType] = score;
            }
            Debug.Log(string.Format("MockSocialLiaison: {0} score {1}, best {2}", leaderboardType, score, _bestScores[leaderboardType]));
        }

        public void ReportAnyWonAchievements()
        {
            foreach (var id in _achiever.GetWonAchievementRuntimeIDs())
            {
                Report(id);
            }
        }

        public void ReportUniqueAchievement(AchievementType type, bool queueAchievement = false)
        {
            // If the achiever returns a null ID, the call ends with nothing reported or queued.
            var id = _achiever.MarkUniqueAchievementWon(type);
            if (id == null)
            {
                return;
            }

            if (queueAchievement)
            {
                _queuedAchievementIDs.Add(id);
            }
            else
            {
                Report(id);
            }
        }

        public void ReportQueuedAchievements()
        {
            foreach (var id in _queuedAchievementIDs)
            {
                Report(id);
            }
            // Cleared only after the loop, since Report never touches this list and the foreach
            // can finish safely.
            _queuedAchievementIDs.Clear();
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("MockSocialLiaison: achievements won: " + string.Join(", ", _reportedAchievementIDs.ToArray()));
        }

        public void ShowLeaderboardsUI()
        {
            Debug.Log("MockSocialLiaison: best scores: " + string.Join(", ", _bestScores.Select(s => s.Key + " " + s.Value).ToArray()));
        }

        public void ResetAchievements()
        {
            // Clears only this class's achievement sets. The best leaderboard scores stay, and the
            // achiever is not told.
            _reportedAchievementIDs.Clear();
            _queuedAchievementIDs.Clear();
            Debug.Log("MockSocialLiaison: achievements reset");
        }

        private void Report(string achievementID)
        {
            if (_reportedAchievementIDs.Add(achievementID))
            {
                Debug.Log("MockSocialLiaison: achievement won: " + achievementID);
            }
        }
    }
}
