/*
 * Holds one loaded save: its metadata, the deserialized game state and the source it came from.
 * The constructor rejects null metadata or null state and the setters are private, so a consumer
 * can read SavedState and Metadata without null checks.
 */
using System;
using GameState.Persistence.Models;

namespace GameState.Persistence
{
    public class PersistenceOutput
    {
        public PersistenceOutput(SaveGameMetadata saveGameMetadata, PersistGameState persistedGameState, SaveGameSource source)
        {
            if(saveGameMetadata == null)
            {
                throw new NullReferenceException("Save Game Metadata is null");
            }
            if(persistedGameState == null)
            {
                throw new NullReferenceException("Persisted Game State is null");
            }
            this.Metadata = saveGameMetadata;
            this.SavedState = persistedGameState;
            this.Source = source;
        }

        public SaveGameMetadata Metadata { get; private set; }
        public PersistGameState SavedState { get; private set; }
        public SaveGameSource Source { get; private set; }
    }
}
