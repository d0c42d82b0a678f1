/*
 * Saved progress for one episode, including the ID of the level it is currently on.
 */
#region

using System;

#endregion

namespace GameState.Persistence.Models
{
    [Serializable]
    public class PersistEpisode : PersistStructureBase
    {
        public bool ViewedUnlock;
        public bool ViewedCompleted;
        public string CurrentLevelID;
        public bool IsPurchased;
    }
}
