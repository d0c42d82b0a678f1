/*
 * Serializable per-level save record: play, fail, win and skip counts, last play date, seconds
 * played, solve time and recorded level events.
 */
using System;

namespace GameState.Persistence.Models
{
    [Serializable()]
    public class PersistLevel : PersistStructureBase
    {
        public int NumTimesPlayed;
        public int NumTimesFailed;
        public int NumTimesWon;
        public int NumTimesSkipped;
        public JsonDateTime LastPlayDate;
        public int TotalSecondsPlayed;
        public int SolveTime;
        public PersistGameEvent[] LevelGameEvents;
    }
}
