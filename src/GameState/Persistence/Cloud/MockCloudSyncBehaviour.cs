/*
 * Stands in for a cloud save service as a Unity component, so that load and save can be exercised
 * with outcomes and delays set in the inspector. Load stores the caller's callback, waits LoadTime
 * real seconds in a coroutine, then picks a result from AvailableCloudSaves: no entries gives
 * FileNotFound, one entry is deserialized as the output, and two or more raise
 * MultipleSaveGameConflict with one metadata entry per asset. On the conflict path the stored
 * callback is not called right away; ResolveConflict later parses the chosen ID back into a list
 * index, sets the output and calls it. Save waits SaveTime, writes JSON to a fixed file and raises
 * SaveSuccess or SaveFail.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using GameState.Persistence.Interfaces;
using GameState.Persistence.Models;
using UnityEngine;

#endregion

namespace GameState.Persistence.Cloud
{
    // in a testing environment
    // we don't have access to any real
    // cloud service, so we just mock it
    public class MockCloudSyncBehaviour : MonoBehaviour, ILoader, ISaver
    {
        public bool UseMockCloudLoadOnStartup;
        public OverrideCloudSyncSetting CloudSyncSettingsMenuOverride;
        /// <summary>
        /// With LoadWillSucceed false, a load ends with Result = Error whatever the assets hold.
        /// LoadTime and SaveTime are delays in unscaled seconds.
        /// </summary>
        public bool LoadWillSucceed;
        public float LoadTime;
        public bool SaveWillSucceed;
        public float SaveTime;
        /// <summary>
        /// Each TextAsset holds save JSON. Its position in this list becomes the conflict ID that
        /// ResolveConflict parses back.
        /// </summary>
        public List<TextAsset> AvailableCloudSaves;

        public event EventHandler<ConflictEventArgs> MultipleSaveGameConflict;
        public event EventHandler SaveSuccess;
        public event EventHandler SaveFail;

        public LoaderOutput Output { get; protected set; }
        public DateTime? TimeLoaded { get; protected set; }
        public FileOperationResult Result { get; protected set; }

        /// <summary>
        /// Set when each load coroutine starts and invoked once the outcome is known; a second Load
        /// overwrites it.
        /// </summary>
        private Action _loadCompleteCallback;

        public void Load(Action loadCompleteCallback)
        {
            StartCoroutine(WaitBeforeMockCloudLoadCoroutine(loadCompleteCallback));
        }

        public void ResolveConflict(SaveGameMetadata keepSave, List<SaveGameMetadata> deleteSaves)
        {
            // IDs come from HandleMultipleSaves as list indexes, so "2" selects
            // AvailableCloudSaves[2]; a non-numeric ID such as "cloud" makes int.Parse throw.
            var indexOfSaveToKeep = int.Parse(keepSave.ID);
            var rawData = AvailableCloudSaves[indexOfSaveToKeep].text;
            SetOutput(keepSave, rawData);
            // Completes the load that HandleMultipleSaves left open, and it does so even when
            // SetOutput recorded Error.
            _loadCompleteCallback();
        }

        public void Save(string filename, VersionedSaveFile versionedSaveFile, int totalPlaySeconds)
        {
            // Arguments are checked before the coroutine starts, so bad input throws to the caller
            // right away rather than surfacing later as SaveFail.
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentNullException("Filename is null or empty");
            }

            if (versionedSaveFile == null)
            {
                throw new ArgumentNullException("Save File is null");
            }

            if (totalPlaySeconds < 0)
            {
                throw new ArgumentException("Total Play Seconds is negative");
            }

            StartCoroutine(MockCloudSaveCoroutine(versionedSaveFile));
        }

        private IEnumerator MockCloudSaveCoroutine(VersionedSaveFile versionedSaveFile)
        {
            // A realtime wait ignores Time.timeScale, so the delay still elapses while the game is
            // paused.
            yield return new WaitForSecondsRealtime(SaveTime);
            if (SaveWillSucceed)
            {
                var json = JsonUtility.ToJson(versionedSaveFile);
                // The path is fixed, so every mock save overwrites the same file in the persistent
                // data folder.
                var path = string.Format("{0}/mock_cloud_save.sav", Application.persistentDataPath);
                try
                {
                    // Any IO exception is reported as SaveFail instead of escaping the coroutine.
                    System.IO.File.WriteAllText(path, json);
                    SaveSucceeded();
                }
                catch (Exception)
                {
                    SaveFailed();
                }
            }
            else
            {
                SaveFailed();
            }
        }

        private IEnumerator WaitBeforeMockCloudLoadCoroutine(Action loadCompleteCallback)
        {
            // The callback is stored before the wait so that ResolveConflict can still reach it
            // after a conflict.
            _loadCompleteCallback = loadCompleteCallback;
            yield return new WaitForSecondsRealtime(LoadTime);
            MockCloudLoad();
        }

        private void MockCloudLoad()
        {
            // A forced failure skips the assets entirely and ends the load with Error.
            if (!LoadWillSucceed)
            {
                Result = FileOperationResult.Error;
                _loadCompleteCallback();
                return;
            }

            if (AvailableCloudSaves.Count == 0)
            {
                Result = FileOperationResult.FileNotFound;
                _loadCompleteCallback();
            }
            else if (AvailableCloudSaves.Count == 1)
            {
                // A single save gets fixed metadata rather than values read from the asset.
                var saveGameMetadata = new SaveGameMetadata
                {
                    ID = "cloud",
                    LastModifiedDate = new DateTime(2018, 03, 13),
                    Info = "01:23:14"
                };
                SetOutput(saveGameMetadata, AvailableCloudSaves[0].text);
                _loadCompleteCallback();
            }
            else
            {
                HandleMultipleSaves();
            }
        }

        private void HandleMultipleSaves()
        {
            // With no subscriber nothing is raised, and the stored load callback is not called.
            if (MultipleSaveGameConflict != null)
            {
                var conflictingSaves = new List<SaveGameMetadata>();
                for (var i = 0; i < AvailableCloudSaves.Count; i++)
                {
                    // Timestamps step back one hour per index: index 0 is one hour ago and index 2
                    // three hours ago, so the first asset looks newest.
                    var saveGameMetadata = new SaveGameMetadata
                    {
                        ID = i.ToString(),
                        LastModifiedDate = DateTime.Now.AddHours(-(i + 1)),
                        Info = "My device " + (i + 1)
                    };
                    conflictingSaves.Add(saveGameMetadata);
                }

                MultipleSaveGameConflict(this, new ConflictEventArgs {Saves = conflictingSaves});
            }
        }

        private void SetOutput(SaveGameMetadata saveGameMetadata, string rawData)
        {
            try
            {
                // Any deserialization or constructor exception only sets Result = Error, leaving
                // Output and TimeLoaded as they were.
                var deserializer = new GameDataDeserializer();
                var saveGameData = deserializer.DeserializeSaveGameData(rawData);
                Output = new LoaderOutput(saveGameMetadata, saveGameData);
                Result = FileOperationResult.Success;
                TimeLoaded = DateTime.Now;
            }
            catch (Exception)
            {
                Result = FileOperationResult.Error;
            }
        }

        /// <summary>
        /// The save events are raised only when someone has subscribed.
        /// </summary>
        private void SaveSucceeded()
        {
            if (SaveSuccess != null)
            {
                SaveSuccess(this, new EventArgs());
            }
        }

        private void SaveFailed()
        {
            if (SaveFail != null)
            {
                SaveFail(this, new EventArgs());
            }
        }
    }
}
