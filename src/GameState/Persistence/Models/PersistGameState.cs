/*
 * Root object serialized to and from JSON for a whole save. Mapper fills every field, and
 * LoadGameMechanics treats the save as missing when Game is null.
 */
#region

using System;

#endregion

namespace GameState.Persistence.Models
{
    [Serializable]
    public class PersistGameState
    {
        public PersistGame Game;
        public PersistLoot Loot;
        public PersistDaily Daily;
        public PersistStore Store;
        public PersistSeries[] Series;
        public PersistEpisode[] Episodes;
        public PersistLevel[] Levels;
        public PersistWeapon[] Weapons;
        public PersistCharacter[] Characters;
    }
}
