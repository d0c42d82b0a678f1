/*
 * Base for deleting a named save file and reporting the outcome through a bool callback. The
 * constructor rejects an empty filename or a null callback, so subclasses implementing
 * DeleteSaveGame can rely on both being set.
 */
#region

using System;

#endregion

namespace GameState.Persistence
{
    public abstract class DeleterBase
    {
        protected string _filename;
        protected Action<bool> _callback;

        public abstract void DeleteSaveGame();

        public DeleterBase(string filename, Action<bool> callback)
        {
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentNullException("Cloud save filename to delete is null or empty");
            }

            if (callback == null)
            {
                throw new ArgumentNullException("Callback after delete cloud save file is null");
            }

            _filename = filename;
            _callback = callback;
        }
    }
}
