/*
 * Bundles a loaded save's metadata with its versioned file. Both are required: a null throws
 * NullReferenceException at construction, so an output never holds just one half.
 */
#region

using System;
using GameState.Persistence.Models;

#endregion

namespace GameState.Persistence
{
    public class LoaderOutput
    {
        public SaveGameMetadata Metadata { get; private set; }
        public VersionedSaveFile SaveFile { get; private set; }

        public LoaderOutput(SaveGameMetadata saveGameMetadata, VersionedSaveFile saveFile)
        {
            if (saveGameMetadata == null)
            {
                throw new NullReferenceException("Save Game Metadata is null");
            }
            if (saveFile == null)
            {
                throw new NullReferenceException("Save Game Data is null");
            }

            Metadata = saveGameMetadata;
            SaveFile = saveFile;
        }
    }
}
