/*
 * Event payload that carries one loaded save.
 */
#region

using System;

#endregion

namespace GameState.Persistence
{
    public class LoadedDataEventArgs : EventArgs
    {
        public PersistenceOutput SavedGame;
    }
}
