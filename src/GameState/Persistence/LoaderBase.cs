/*
 * Common frame for save loaders. The constructor requires a filename, and Load rejects a null
 * callback before passing it to the subclass's DoLoad. Result, Output and TimeLoaded have
 * protected setters for subclasses to fill. A subclass that finds several candidate saves calls
 * ConflictEncountered, which raises MultipleSaveGameConflict so the owner can answer through
 * ResolveConflict. Messages are logged only when ShowLog was set at construction.
 */
#region

using System;
using System.Collections.Generic;
using GameState.Persistence.Interfaces;
using GameState.Persistence.Models;
using UnityEngine;

#endregion

namespace GameState.Persistence
{
    public abstract class LoaderBase : ILoader
    {
        public abstract void ResolveConflict(SaveGameMetadata keepSaves, List<SaveGameMetadata> deleteSaves);

        protected abstract void DoLoad(Action loadCompleteCallback);

        public event EventHandler<ConflictEventArgs> MultipleSaveGameConflict;

        public string Filename { get; protected set; }
        public bool ShowLog { get; protected set; }
        public FileOperationResult Result { get; protected set; }
        public LoaderOutput Output { get; protected set; }
        public DateTime? TimeLoaded { get; protected set; }

        public LoaderBase(string filename, bool showLog = false)
        {
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentException("Filename is null or empty");
            }

            Filename = filename;
            ShowLog = showLog;
        }

        public void Load(Action loadCompleteCallback)
        {
            if (loadCompleteCallback == null)
            {
                throw new ArgumentNullException("Load complete callback is null");
            }
            DoLoad(loadCompleteCallback);
        }

        protected void ConflictEncountered(List<SaveGameMetadata> saves)
        {
            Log("Save game conflict encountered");
            // With no subscribers, a conflict is only logged and nothing else happens.
            if (MultipleSaveGameConflict != null)
            {
                MultipleSaveGameConflict(this, new ConflictEventArgs {Saves = saves});
            }
        }

        protected void Log(string message)
        {
            if (ShowLog)
            {
                Debug.Log(string.Format("{0}: {1}", GetType(), message));
            }
        }
    }
}
