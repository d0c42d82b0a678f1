/*
 * Serializable envelope that is written out: config version, compressed data, total play seconds
 * and body count.
 */
using System;

namespace GameState.Persistence.Models
{
    [Serializable()]
    public class VersionedSaveFile
    {
        public int Version;
        public string Data;
        public int TotalTime;
        public int BodyCount = 0;
    }
}
