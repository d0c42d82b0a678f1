#region

using System;

#endregion

namespace GameState.Persistence.Models
{
    // helper struct for DateTime
    // since it can't be serialized by the new Unity JsonUtility
    [Serializable]
    public struct JsonDateTime
    {
        /// <summary>
        /// Stored as UTC file time, so the local time zone is lost in the round trip.
        /// </summary>
        public long Value;

        /// <summary>
        /// Conversion back always gives a UTC DateTime.
        /// </summary>
        public static implicit operator DateTime(JsonDateTime jdt)
        {
            return DateTime.FromFileTimeUtc(jdt.Value);
        }

        public static implicit operator JsonDateTime(DateTime dt)
        {
            return new JsonDateTime {Value = dt.ToFileTimeUtc()};
        }
    }
}
