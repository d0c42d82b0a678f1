/*
 * Serializable save record for currency, loot drop count and grind-mode plays, total kills and
 * high score.
 */
using System;

namespace GameState.Persistence.Models
{
    [Serializable()]
    public class PersistLoot : PersistableObjectBase
    {
        public int Currency;
        public int LootDropCount;
        public int GrindTimesPlayed;
        public int GrindTotalKills;
        public int GrindHighScore;
    }
}
