/*
 * Saved daily state, including the last win time. That time is stored as JsonDateTime because
 * JsonUtility cannot serialize DateTime, and its time-zone offset is kept beside it.
 */
using System;


namespace GameState.Persistence.Models
{
    [Serializable]
    public class PersistDaily : PersistableObjectBase
    {
        public int StreakCounter;
        public PersistLevel CurrentDailyLevel;
        public JsonDateTime LastWin;
        public int LastWinTimeZoneOffset;
    }
}
