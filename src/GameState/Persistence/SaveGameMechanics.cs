/*
 * Turns the game model into a versioned save file and hands it to the local saver and, when
 * enabled, a cloud saver, relaying their success and failure events as its own. Each Save maps the
 * model to a persist state and either compresses its JSON or, with the plain-text compressor,
 * keeps the object uncompressed in a RawVersionedSaveFile; it then stamps the version, play time
 * and body count. Saves run on each GameModel.SaveTriggered when the constructor registers for
 * them, or on demand through SaveLocally and SaveCloud. Cloud work is gated by
 * IsCloudSyncFeatureEnabled.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using GameState.Models;
using GameState.Persistence.Compressors;
using GameState.Persistence.Models;
using GameState.Persistence.Local;
using GameState.Persistence.Cloud;
using GameState.Persistence.Interfaces;
using Config;

namespace GameState.Persistence
{
    public class SaveGameMechanics
    {
        public event EventHandler LocalSaveSuccess;
        public event EventHandler LocalSaveFailed;
        public event EventHandler CloudSaveSuccess;
        public event EventHandler CloudSaveFailed;

        /// <summary>
        /// Returning false turns off TryCreateCloudSaver's setup and the cloud step in Save.
        /// </summary>
        public bool IsCloudSyncFeatureEnabled
        {
            get
            {
                return false;
            }
        }

        GameModel _gameModel;

        ISaver _localSaver;
        ISaver _cloudSaver;

        bool _isOnCloudSyncCapablePlatform;
        bool _isRunningInEditor;

        /// <summary>
        /// With registerForSaveTriggers set, every SaveTriggered on the model runs a full Save. The
        /// subscription lets the model reference this instance for as long as the model exists.
        /// </summary>
        public SaveGameMechanics(GameModel gameModel, bool registerForSaveTriggers = false)
        {
            if (gameModel == null)
            {
                throw new ArgumentNullException("Game model is null");
            }
            _gameModel = gameModel;

            if(registerForSaveTriggers)
            {
                _gameModel.SaveTriggered += OnSaveTriggered;
            }

            //Set up savers
            _localSaver = new LocalGameSaver();
            // The local saver's outcomes are relayed as LocalSaveSuccess and LocalSaveFailed.
            _localSaver.SaveFail += OnLocalSaver_SaveFail;
            _localSaver.SaveSuccess += OnLocalSaver_SaveSuccess;

            if (_isOnCloudSyncCapablePlatform)
            {
                TryCreateCloudSaver();
            }
        }

        /// <summary>
        /// In the editor, the cloud saver is the mock from the PersistenceManager singleton, so
        /// StartGameBehaviour.Instance must exist before this runs.
        /// </summary>
        void TryCreateCloudSaver()
        {
            if(_isOnCloudSyncCapablePlatform && IsCloudSyncFeatureEnabled)
            {
                if(_isRunningInEditor)
                {
                    _cloudSaver = StartGameBehaviour.Instance.PersistenceManager.MockCloudSync;
                }
                _cloudSaver.SaveFail += OnCloudSaver_SaveFail;
                _cloudSaver.SaveSuccess += OnCloudSaver_SaveSuccess;
            }
        }

        void OnSaveTriggered(object sender, EventArgs e)
        {
            Save();
        }

        /// <summary>
        /// Each flag turns off one destination. Setting both would save nothing, so that case only
        /// logs.
        /// </summary>
        void Save(bool forceDisableLocalSave = false, bool forceDisableCloudSave = false)
        {
            //Sanity check
            if(forceDisableLocalSave && forceDisableCloudSave)
            {
                Debug.Log("Local and cloud save force disable flags are both set. Cannot save game.");
                return;
            }

            Debug.Log("Saving the game...");

            var mapper = new Mapper();
            // Maps the current model state each time, so a save reflects the model at the moment
            // it is triggered.
            var persistData = mapper.MapToPersistGameState(_gameModel);

            var saveData = JsonUtility.ToJson(persistData);
            var compressor = GetFileCompressor(_gameModel.SaveFileCompressionType);
            VersionedSaveFile versionedSaveFile;

            //debugging, wanting to save uncompressed + readable still
            if (compressor is PlainTextCompressor)
            {
                // Data stays null and Raw holds the mapped object, so the written file keeps the
                // state uncompressed and readable.
                versionedSaveFile = new RawVersionedSaveFile()
                {
                    Data = null,
                    Raw = persistData,
                };
            }
            else
            {
                var compressedData = compressor.Compress(saveData);
                versionedSaveFile = new VersionedSaveFile()
                {
                    Data = compressedData,
                };
            }

            // Records the config version the save was written under, the number
            // SaveGameTransformerFactory compares to choose an upgrade step.
            versionedSaveFile.Version = _gameModel.GameConfigVersion;
            versionedSaveFile.TotalTime = _gameModel.TotalSecondsPlayed;
            versionedSaveFile.BodyCount = _gameModel.TotalBodyCount;

            // The same file object goes to both destinations, so local and cloud copies carry
            // identical data.
            if (!forceDisableLocalSave)
            {
                SaveToLocal(versionedSaveFile);
            }

            if(!forceDisableCloudSave && IsCloudSyncFeatureEnabled)
            {
                // The cloud saver is created on first use; SaveToCloud does nothing if it is still
                // null.
                if(_cloudSaver == null)
                {
                    TryCreateCloudSaver();
                }
                SaveToCloud(versionedSaveFile);
            }
        }
        
        /// <summary>
        /// Local only: the cloud step is turned off.
        /// </summary>
        public void SaveLocally()
        {
            Save(false, true);
        }

        /// <summary>
        /// Cloud only: the local write is turned off.
        /// </summary>
        public void SaveCloud()
        {
            Save(true, false);
        }

        /// <summary>
        /// Play seconds are passed separately as well as being stored in the file's TotalTime.
        /// </summary>
        void SaveToLocal(VersionedSaveFile versionedSaveFile)
        {
            _localSaver.Save(_gameModel.SaveGameFilename, versionedSaveFile, _gameModel.TotalSecondsPlayed);            
        }

        void OnLocalSaver_SaveSuccess(object sender, EventArgs e)
        {
            var s = LocalSaveSuccess;
            if(s != null)
            {
                s(this, new EventArgs());
            }
        }

        void OnLocalSaver_SaveFail(object sender, EventArgs e)
        {
            var s = LocalSaveFailed;
            if (s != null)
            {
                s(this, new EventArgs());
            }
        }

        /// <summary>
        /// Does nothing when no cloud saver exists.
        /// </summary>
        void SaveToCloud(VersionedSaveFile versionedSaveFile)
        {
            if(_cloudSaver != null)
            {
                _cloudSaver.Save(_gameModel.SaveGameFilename, versionedSaveFile, _gameModel.TotalSecondsPlayed);
            }
        }

        void OnCloudSaver_SaveFail(object sender, EventArgs e)
        {
            var s = CloudSaveFailed;
            if (s != null)
            {
                s(this, new EventArgs());
            }
        }

        void OnCloudSaver_SaveSuccess(object sender, EventArgs e)
        {
            var s = CloudSaveSuccess;
            if (s != null)
            {
                s(this, new EventArgs());
            }
        }

        /// <summary>
        /// A new factory is made on each save; the compression type is read from the model every
        /// time.
        /// </summary>
        ICompressor GetFileCompressor(CompressionType compressionType)
        {
            var compressorFactory = new CompressorFactory();
            var compressor = compressorFactory.NewCompressor(compressionType);
            return compressor;
        }
    }
}
