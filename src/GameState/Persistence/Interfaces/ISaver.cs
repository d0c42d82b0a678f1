using System;
using GameState.Persistence.Models;

namespace GameState.Persistence.Interfaces
{
    /// <summary>
    /// Writes one save and reports the outcome through SaveSuccess or SaveFail.
    /// </summary>
    public interface ISaver
    {
        event EventHandler SaveSuccess;
        event EventHandler SaveFail;

        void Save(string filename, VersionedSaveFile versionedSaveFile, int totalPlaySeconds);
    }
}
