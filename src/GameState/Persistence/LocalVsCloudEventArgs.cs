/*
 * Event payload that holds the local and cloud loaded saves together, so a handler can compare
 * them.
 */
#region

using System;

#endregion

namespace GameState.Persistence
{
    public class LocalVsCloudEventArgs : EventArgs
    {
        public PersistenceOutput LocalSavedGame;
        public PersistenceOutput CloudSavedGame;
    }
}
