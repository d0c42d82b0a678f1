/*
 * Base for savers. Save serializes the versioned file to JSON and passes the text to the
 * subclass's DoSave. The subclass reports its outcome by calling SaveSucceeded or SaveFailed,
 * which raise the public events that SaveGameMechanics relays.
 */
using System;
using DG.Tweening;
using UnityEngine;
using GameState;
using GameState.Persistence.Models;
using GameState.Persistence.Interfaces;

namespace GameState.Persistence
{
    public abstract class SaverBase : ISaver
    {
        public event EventHandler SaveSuccess;
        public event EventHandler SaveFail;

        protected string overridePath = null;

        public void Save(string filename, VersionedSaveFile versionedSaveFile, int totalPlaySeconds)
        {
            var saveData = JsonUtility.ToJson(versionedSaveFile);
            DoSave(filename, saveData, totalPlaySeconds);
        }

        /// <summary>
        /// Implementations must call SaveSucceeded or SaveFailed themselves, because nothing in
        /// this class raises those events.
        /// </summary>
        protected abstract void DoSave(string filename, string data, int totalPlaySeconds);

        protected void SaveSucceeded()
        {
            var s = SaveSuccess;
            if (s != null)
            {
                s(this, new EventArgs());
            }
        }

        protected void SaveFailed()
        {
            var s = SaveFail;
            if (s != null)
            {
                s(this, new EventArgs());
            }
        }

    }
}
