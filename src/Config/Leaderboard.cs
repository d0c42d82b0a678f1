/*
 * Leaderboard entries carrying per-store IDs, gathered into a list held by a LeaderboardsConfig
 * asset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Config
{
    [System.Serializable]
    public class Leaderboard
    {
        public LeaderboardType Type;

        public string AppStoreID;

        public string GooglePlayID;

        /// <summary>
        /// Always returns an empty string; neither store ID is consulted.
        /// </summary>
        public string RuntimeID
        {
            get { return string.Empty; }
        }
    }

    [CreateAssetMenu(fileName = "New Leaderboard List", menuName = "Game Config/Leaderboard List", order = 100)]
    public class LeaderboardsConfig : ScriptableObject
    {
        public List<Leaderboard> List;
    }
}
