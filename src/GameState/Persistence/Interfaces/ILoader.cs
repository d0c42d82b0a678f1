using System;
using System.Collections.Generic;
using GameState.Persistence.Models;

namespace GameState.Persistence.Interfaces
{
    /// <summary>
    /// Loads one save. Load returns at once or later; the callback runs when Result and Output are
    /// set, unless several saves conflict, in which case MultipleSaveGameConflict is raised and the
    /// callback waits for ResolveConflict.
    /// </summary>
    public interface ILoader
    {
        event EventHandler<ConflictEventArgs> MultipleSaveGameConflict;

        FileOperationResult Result { get; }
        LoaderOutput Output { get; }
        DateTime? TimeLoaded { get; }

        void Load(Action loadCompleteCallback);
        void ResolveConflict(SaveGameMetadata keepSave, List<SaveGameMetadata> deleteSaves);
    }
}
