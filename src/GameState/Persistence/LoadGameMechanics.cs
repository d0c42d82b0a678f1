/*
 * Drives one load of the saved game. StartLoad either runs a local load or, for a cloud-only
 * request on a capable platform, goes straight to the cloud loader, and each path ends in
 * LoadFinished. LoadFinished unpacks each loader's output into a PersistGameState, upgrades older
 * config versions through a transformer, fills LocalSavedGame and CloudSavedGame, and raises
 * FinishedLoading. When the cloud loader finds several saves, CloudConflictDetected is raised
 * instead; the caller answers with ResolveConflict, and the loader then calls back into
 * LoadFinished. CancelLoad sets a flag that every step checks, so later callbacks return without
 * raising events.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Config;
using GameState.Persistence.Cloud;
using GameState.Persistence.Compressors;
using GameState.Persistence.Interfaces;
using GameState.Persistence.Local;
using GameState.Persistence.Models;
using GameState.Persistence.SaveDataTransformers;
using UnityEngine;

#endregion

namespace GameState.Persistence
{
    public class LoadGameMechanics
    {
        private GameConfig _currentGameConfig;
        /// <summary>
        /// Searched by version to learn the compression type of a save that was written under an
        /// earlier GameConfigVersion.
        /// </summary>
        private List<GameConfig> _previousGameConfigs;

        private ILoader _localLoader;
        private ILoader _cloudLoader;

        private bool _cloudSyncFeatureEnabled;
        private bool _isOnCloudSyncCapablePlatform;
        private bool _isRunningInEditor;

        /// <summary>
        /// The constructor rejects null here even though the parameter defaults to null, so callers
        /// must always pass it.
        /// </summary>
        private MockCloudSyncBehaviour _mockCloudSync;
        public event EventHandler FinishedLoading;
        public event EventHandler<ConflictEventArgs> CloudConflictDetected;

        public PersistenceOutput LocalSavedGame { get; private set; }
        public PersistenceOutput CloudSavedGame { get; private set; }

        /// <summary>
        /// Checked at the start of every step and callback, and reset only by StartLoad.
        /// </summary>
        private bool _loadCancelled;

        public LoadGameMechanics(GameConfig config, List<GameConfig> previousConfigs,
            bool cloudSyncFeatureEnabled, MockCloudSyncBehaviour mockCloudSync = null)
        {
            if (config == null)
            {
                throw new ArgumentNullException("Game config is null");
            }

            if (mockCloudSync == null)
            {
                throw new ArgumentNullException("Mock Cloud Sync is null");
            }

            _currentGameConfig = config;
            _previousGameConfigs = previousConfigs;
            _cloudSyncFeatureEnabled = cloudSyncFeatureEnabled;
            _mockCloudSync = mockCloudSync;
        }

        public void StartLoad(bool cloudLoadOnly = false)
        {
            // Clearing both outputs first means a previous load's results never carry over into a
            // new one.
            _loadCancelled = false;
            LocalSavedGame = null;
            CloudSavedGame = null;

            // If game is configured for cloud saves AND
            // player selected cloud load during first time setup
            if (_isOnCloudSyncCapablePlatform
                && _cloudSyncFeatureEnabled && cloudLoadOnly)
            {
                // then don't load local. directly load cloud
                _localLoader = null;
                // With _localLoader null, TryUnpackData skips the local side, so only
                // CloudSavedGame can be filled.
                TryCloudLoad();
                return;
            }

            TryLocalLoad();
        }

        public void CancelLoad()
        {
            // Callbacks that are already pending still arrive but return early on this flag.
            // Unsubscribing keeps a late conflict event from reaching this instance.
            _loadCancelled = true;
            if (_cloudLoader != null)
            {
                _cloudLoader.MultipleSaveGameConflict -= OnCloudLoader_MultipleSaveGameConflict;
            }
        }

        public void ResolveConflict(SaveGameMetadata saveToKeep, List<SaveGameMetadata> savesToDelete)
        {
            // After cancellation the answer is dropped. Otherwise the cloud loader finishes the
            // load; the mock does so by calling the LoadFinished it stored.
            if (_loadCancelled)
            {
                return;
            }

            _cloudLoader.ResolveConflict(saveToKeep, savesToDelete);
        }

        private bool IsCloudSyncEnabledAndOn()
        {
            if (!_isOnCloudSyncCapablePlatform)
            {
                return false;
            }

            // if cloud sync feature is NOT enabled in the game config
            if (!_cloudSyncFeatureEnabled)
            {
                return false;
            }

            return false;
        }

        private void TryLocalLoad()
        {
            if (_loadCancelled)
            {
                return;
            }

            // A new local loader is created for each load and reads the configured save filename.
            _localLoader = new LocalGameLoader(_currentGameConfig.SaveGameFilename);
            var cloudSyncEnabledAndOn = IsCloudSyncEnabledAndOn();
            // Local completion either chains into the cloud load or finishes directly, so the
            // local and cloud loads run one after the other, not in parallel.
            var loadCompleteCallback = cloudSyncEnabledAndOn
                ? new Action(TryCloudLoad)
                : LoadFinished;

            try
            {
                _localLoader.Load(loadCompleteCallback);
            }
            catch (Exception e)
            {
                // A synchronous throw from Load still runs the same completion path, so
                // FinishedLoading is raised with whatever the loaders hold.
                Debug.Log("Exception caught during load, message: " + e.Message);
                loadCompleteCallback();
            }
        }

        private void TryCloudLoad()
        {
            if (_loadCancelled)
            {
                return;
            }

            if (_isOnCloudSyncCapablePlatform)
            {
                if (_isRunningInEditor)
                {
                    // In the editor, the mock component serves as the cloud loader.
                    _cloudLoader = _mockCloudSync;
                }

                // Subscribed before Load so that a conflict raised during the load reaches the
                // handler. Both the handler and LoadFinished unsubscribe it again.
                _cloudLoader.MultipleSaveGameConflict += OnCloudLoader_MultipleSaveGameConflict;

                try
                {
                    _cloudLoader.Load(LoadFinished);
                }
                catch (Exception e)
                {
                    // As with the local load, a throw still ends in LoadFinished and FinishedLoading.
                    Debug.Log("Exception caught while loading from cloud. Message: " + e.Message);
                    LoadFinished();
                }
            }
            else
            {
                // Without cloud support the load still finishes, and CloudSavedGame stays null.
                LoadFinished();
            }
        }

        private void OnCloudLoader_MultipleSaveGameConflict(object sender, ConflictEventArgs e)
        {
            // Unsubscribed first, so this handler runs at most once per subscription even if the
            // loader raises the event again.
            _cloudLoader.MultipleSaveGameConflict -= OnCloudLoader_MultipleSaveGameConflict;
            if (_loadCancelled)
            {
                return;
            }

            Log("Cloud Load multiple save game conflict");
            var savesOrderedByDateDescending =
                e.Saves.OrderByDescending(s => s.LastModifiedDate).ToArray();
            if (CloudConflictDetected != null)
            {
                // The load stays open at this point; FinishedLoading comes only after
                // ResolveConflict makes the loader call LoadFinished.
                CloudConflictDetected(this, e);
            }
        }

        private void LoadFinished()
        {
            if (_loadCancelled)
            {
                return;
            }

            if (_cloudLoader != null)
            {
                _cloudLoader.MultipleSaveGameConflict -= OnCloudLoader_MultipleSaveGameConflict;
            }

            // Each side goes through unpack and then upgrade, and a null at either step leaves
            // that output null. For example, a local save whose version matches no known config
            // gives LocalSavedGame == null, while the cloud side can still succeed.
            var localSavedGameData = TryUnpackData(_localLoader);
            var localSaveExists = localSavedGameData != null;
            Log("Local save exists: " + localSaveExists);
            var localData = TryUpgradeData(localSavedGameData);
            if (localData != null)
            {
                LocalSavedGame = new PersistenceOutput(
                    _localLoader.Output.Metadata,
                    localData,
                    SaveGameSource.Local);
            }

            var cloudSavedGameData = TryUnpackData(_cloudLoader);
            var cloudSaveExists = cloudSavedGameData != null;
            Log("Cloud save exists: " + cloudSaveExists);
            var cloudData = TryUpgradeData(cloudSavedGameData);
            if (cloudData != null)
            {
                CloudSavedGame = new PersistenceOutput(
                    _cloudLoader.Output.Metadata,
                    cloudData,
                    SaveGameSource.Cloud);
            }
            if (FinishedLoading != null)
            {
                FinishedLoading(this, new EventArgs());
            }
        }

        private PersistGameState TryUnpackData(ILoader loader)
        {
            // can't do anything in these conditions
            if (loader == null || loader.Result != FileOperationResult.Success)
            {
                return null;
            }

            GameConfig correctConfig = null;

            try
            {
                // Picks the config the save was written under: the current config when the
                // versions match, otherwise the one previous config with that version. No match,
                // or duplicate matches, make Single throw, and the save is treated as missing.
                correctConfig = loader.Output.SaveFile.Version == _currentGameConfig.GameConfigVersion
                    ? _currentGameConfig
                    : _previousGameConfigs.Single(v => v.GameConfigVersion == loader.Output.SaveFile.Version);
            }
            catch (Exception ex)
            {
                Debug.Log("Failed to match save file data to a game config version: " + ex.Message);
                return null;
            }
            string json = null;
            try
            {
                var fileCompressor = GetFileCompressor(correctConfig.SaveFileCompressionType);

                // Plain-text saves skip decompression, and the state is read from the Raw field of
                // the RawVersionedSaveFile. If SaveFile is any other type, the cast throws and the
                // save counts as missing.
                if (fileCompressor is PlainTextCompressor)
                {
                    return ((RawVersionedSaveFile) loader.Output.SaveFile).Raw;
                }

                // Other compression types keep encoded JSON in Data; for LZMA plus Base64,
                // Decompress turns it back into JSON text.
                json = fileCompressor.Decompress(loader.Output.SaveFile.Data);
            }
            catch (Exception)
            {
                return null;
            }

            try
            {
                // A parse failure is logged and treated as no save, so a corrupt file never stops
                // FinishedLoading.
                var data = JsonUtility.FromJson<PersistGameState>(json);
                return data;
            }
            catch (Exception)
            {
                Debug.Log("Failed to deserialize save data");
                // ignore, just return null
                return null;
            }
        }

        private ICompressor GetFileCompressor(CompressionType compressionType)
        {
            var compFactory = new CompressorFactory();
            var comp = compFactory.NewCompressor(compressionType);
            return comp;
        }

        private PersistGameState TryUpgradeData(PersistGameState originalSaveData)
        {
            // A save without a Game section is treated as missing, because the version used for
            // the upgrade check lives there.
            if (originalSaveData == null
                || originalSaveData.Game == null)
            {
                return null;
            }

            if (originalSaveData.Game.GameConfigVersion == _currentGameConfig.GameConfigVersion)
            {
                return originalSaveData;
            }

            var saveData = UpgradeSaveData(originalSaveData);
            return saveData;
        }

        private PersistGameState UpgradeSaveData(PersistGameState originalSaveData)
        {
            if (originalSaveData == null)
            {
                throw new Exception("No save game data to transform");
            }

            var factory = new SaveGameTransformerFactory();
            // The factory picks a transformer that goes from the save's version to the current
            // config. When there is none, the data is returned unchanged and keeps its old version
            // number.
            var transformer = factory.CreateTransformer(originalSaveData.Game.GameConfigVersion, _currentGameConfig);
            if (transformer == null)
            {
                // no transformer to do any save data update
                return originalSaveData;
            }
            var saveData = transformer.Transform(originalSaveData);

            return saveData;
        }

        private void Log(string message)
        {
            // Prefixes each message with the runtime type name so these lines can be told apart in
            // the Unity console.
            Debug.Log(string.Format("{0}: {1}", GetType(), message));
        }
    }
}
