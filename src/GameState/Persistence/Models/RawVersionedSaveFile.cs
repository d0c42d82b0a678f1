/*
 * Save file variant that carries the mapped game state object itself instead of compressed text.
 */
using System;

namespace GameState.Persistence.Models
{
    [Serializable()]
    public class RawVersionedSaveFile : VersionedSaveFile
    {
        public PersistGameState Raw;
    }
}
