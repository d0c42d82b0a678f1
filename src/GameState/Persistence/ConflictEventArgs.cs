/*
 * Carries the metadata of each competing save when a loader reports more than one candidate.
 */
#region

using System;
using System.Collections.Generic;
using GameState.Persistence.Models;

#endregion

namespace GameState.Persistence
{
    public class ConflictEventArgs : EventArgs
    {
        public List<SaveGameMetadata> Saves;
    }
}
