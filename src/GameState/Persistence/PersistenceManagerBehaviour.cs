/*
 * Drives loading of the saved game and reports the outcome through events. Init must run first;
 * each StartLoad builds a fresh LoadGameMechanics, subscribes to its finish and conflict events,
 * and for cloud loads starts a real-time timeout coroutine. The _cloudLoadInProgress flag is
 * shared by the finish and conflict handlers and the coroutine, so whichever clears or checks it
 * first decides between a normal result and a timeout. Every outcome raises FinishCloudLoad
 * (resetting LoadState to Idle) and then one of NoData, Loaded, UseCloudDecision,
 * UseLocalOrCloudDecision or CloudConflict. The decision events are answered through ChooseNoData,
 * ChooseLocalData, ChooseCloudData or ResolveCloudConflict.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameState.Persistence.Models;
using Config;
using GameState.Persistence.Cloud;

namespace GameState.Persistence
{
    public class PersistenceManagerBehaviour : MonoBehaviour
    {
        public event EventHandler StartCloudLoad;
        public event EventHandler FinishCloudLoad;
        public event EventHandler CloudLoadTimeout;
        public event EventHandler NoData;
        public event EventHandler<LoadedDataEventArgs> Loaded;
        public event EventHandler<LoadedDataEventArgs> UseCloudDecision;
        public event EventHandler<LocalVsCloudEventArgs> UseLocalOrCloudDecision;
        public event EventHandler<ConflictEventArgs> CloudConflict;

        /// <summary>
        /// Seconds of unscaled real time the coroutine waits for a cloud load before cancelling it.
        /// </summary>
        public float CloudLoadTimeoutLength;
        /// <summary>
        /// Passed to each LoadGameMechanics; SaveGameMechanics also reads it through the singleton
        /// when running in the editor.
        /// </summary>
        public MockCloudSyncBehaviour MockCloudSync;
        /// <summary>
        /// Optional; it is only initialized in Init when assigned.
        /// </summary>
        public UICloudSyncPopup CloudSyncPopup;

        GameConfig _gameConfig;
        List<GameConfig> _previousConfigVersions;
        LoadGameMechanics _loadMechanics;
        bool _useCloudLoad;
        bool _letPlayerChooseLocalVsCloud;

        /// <summary>
        /// Gates StartLoad so it cannot run before Init has stored a config.
        /// </summary>
        bool _initComplete = false;
        /// <summary>
        /// True from a cloud StartLoad until a finish, conflict or timeout clears it; the timeout
        /// coroutine stops waiting as soon as it is false.
        /// </summary>
        bool _cloudLoadInProgress = false;

        /// <summary>
        /// Loading from StartLoad until any outcome runs FireFinishCloudLoadEvent, which sets it
        /// back to Idle.
        /// </summary>
        public LoadState LoadState { get; private set; }

        /// <summary>
        /// Requires a non-null config and clears any previous load mechanics, so the Choose methods
        /// and ResolveCloudConflict need a StartLoad after this before they can be called.
        /// </summary>
        public void Init(GameConfig gameConfig, List<GameConfig> previousConfigVersions)
        {
            if(gameConfig == null)
            {
                throw new ArgumentNullException("Game Config is null");
            }
            _gameConfig = gameConfig;
            _previousConfigVersions = previousConfigVersions;
            _loadMechanics = null;
            _initComplete = true;

            if (CloudSyncPopup != null)
                CloudSyncPopup.Initialize();

            this.LoadState = LoadState.Idle;
        }
        
        /// <summary>
        /// May be called again after a timeout; each call replaces the load mechanics, and the
        /// handlers unsubscribe themselves from the old instance once it reports.
        /// </summary>
        public void StartLoad(bool useCloudLoad, bool letPlayerChooseLocalVsCloud = false)
        {
            if(!_initComplete)
            {
                throw new Exception("Cannot start loading game state before initializing PersistenceBehaviour");
            }

            // Set back to Idle when the load reports its outcome (FireFinishCloudLoadEvent).
            this.LoadState = LoadState.Loading;

            _useCloudLoad = useCloudLoad;
            _letPlayerChooseLocalVsCloud = letPlayerChooseLocalVsCloud;
            // Subscribed before _loadMechanics.StartLoad so that a result raised during that call
            // still reaches the handlers.
            _loadMechanics = new LoadGameMechanics(_gameConfig, _previousConfigVersions, useCloudLoad, MockCloudSync);
            _loadMechanics.FinishedLoading += _loadMechanics_OnFinishedLoading;
            _loadMechanics.CloudConflictDetected += _loadMechanics_OnCloudConflictDetected;

            if(useCloudLoad)
            {
                // Set before the coroutine starts, because the coroutine's loop and its timeout
                // check only run while this is true.
                _cloudLoadInProgress = true;
                var s = StartCloudLoad;
                if(s != null)
                {
                    s(this, new EventArgs());
                }
                StartCoroutine(CloudLoadTimeoutCoroutine());
            }

            _loadMechanics.StartLoad(false);
        }

        /// <summary>
        /// Forwards the player's pick after a CloudConflict event; the kept save and the ones to
        /// delete come from the UI.
        /// </summary>
        public void ResolveCloudConflict(SaveGameMetadata saveToKeep, List<SaveGameMetadata> savesToDelete)
        {
            _loadMechanics.ResolveConflict(saveToKeep, savesToDelete);
        }

        /// <summary>
        /// Answers a decision with a new game by raising NoData.
        /// </summary>
        public void ChooseNoData()
        {
            FireNoDataEvent();
        }

        /// <summary>
        /// Falls back to NoData when there is no local save.
        /// </summary>
        public void ChooseLocalData()
        {
            if(_loadMechanics.LocalSavedGame == null)
            {
                FireNoDataEvent();
                return;
            }
            FireLoadedEvent(_loadMechanics.LocalSavedGame);
        }

        /// <summary>
        /// Falls back through the local save to NoData: with no cloud save and no local save, the
        /// result is NoData; with only a local save, it is Loaded with the local game.
        /// </summary>
        public void ChooseCloudData()
        {
            if (_loadMechanics.CloudSavedGame == null)
            {
                ChooseLocalData();
                return;
            }
            FireLoadedEvent(_loadMechanics.CloudSavedGame);
        }

        /// <summary>
        /// Polls once per frame using realtimeSinceStartup, so a paused or slowed time scale does
        /// not stretch the wait. For example, with a length of 10 and a finish after 3 seconds, the
        /// loop exits on the flag and nothing fires here; with no finish, at 10 seconds the load is
        /// cancelled and FinishCloudLoad is raised, then CloudLoadTimeout.
        /// </summary>
        IEnumerator CloudLoadTimeoutCoroutine()
        {
            var startTime = Time.realtimeSinceStartup;
            var currTime = Time.realtimeSinceStartup;
            while (_cloudLoadInProgress && currTime - startTime < CloudLoadTimeoutLength)
            {
                yield return null;
                currTime = Time.realtimeSinceStartup;
            }
            // Still in progress means neither the finish nor the conflict handler ran within the
            // time limit.
            if(_cloudLoadInProgress)
            {
                _loadMechanics.CancelLoad();
                FireFinishCloudLoadEvent();
                var s = CloudLoadTimeout;
                if (s != null)
                {
                    s(this, new EventArgs());
                }
                _cloudLoadInProgress = false;
            }
        }

        /// <summary>
        /// Unsubscribes so that a second finish from the same mechanics is ignored, and clears the
        /// flag so the timeout coroutine stands down. When cloud is not used or no cloud save
        /// arrived, only the local result counts: a local save gives Loaded, and none gives NoData.
        /// </summary>
        void _loadMechanics_OnFinishedLoading(object sender, EventArgs e)
        {
            _loadMechanics.FinishedLoading -= _loadMechanics_OnFinishedLoading;
            _cloudLoadInProgress = false;

            if (!_useCloudLoad || _loadMechanics.CloudSavedGame == null)
            {
                if (_loadMechanics.LocalSavedGame == null)
                {
                    FireNoDataEvent();
                }
                else
                {
                    FireLoadedEvent(_loadMechanics.LocalSavedGame);
                }
                return;
            }

            //Case: Neither local nor cloud data exists
            if(_loadMechanics.LocalSavedGame == null && _loadMechanics.CloudSavedGame == null)
            {
                FireNoDataEvent();
            }
            //Case: Only local data exists. This could happen if cloud was just enabled or the user logged in on an old save
            else if (_loadMechanics.LocalSavedGame != null && _loadMechanics.CloudSavedGame == null)
            {
                FireLoadedEvent(_loadMechanics.LocalSavedGame);
            }
            //Case: Only cloud data exists. This could happen if the player deleted something, or is starting a new game
            else if (_loadMechanics.LocalSavedGame == null && _loadMechanics.CloudSavedGame != null)
            {
                FireUseCloudDecisionEvent(_loadMechanics.CloudSavedGame);
            }
            //Case: cloud and local data exist. The player chooses if allowed, otherwise the cloud data wins out.
            else if(_letPlayerChooseLocalVsCloud)
            {
                FireUseLocalOrCloudDecisionEvent();
            }
            else
            {
                FireLoadedEvent(_loadMechanics.CloudSavedGame);
            }
        }

        /// <summary>
        /// A conflict also ends the cloud load: it unsubscribes, stops the timeout and passes the
        /// same conflict args on unchanged.
        /// </summary>
        void _loadMechanics_OnCloudConflictDetected(object sender, ConflictEventArgs e)
        {
            _loadMechanics.CloudConflictDetected -= _loadMechanics_OnCloudConflictDetected;
            _cloudLoadInProgress = false;
           
            FireFinishCloudLoadEvent();
            var s = CloudConflict;
            if (s != null)
            {
                s(this, e);
            }
        }

        /// <summary>
        /// Each Fire method raises FinishCloudLoad first, so LoadState is Idle and finish listeners
        /// have run before the outcome event.
        /// </summary>
        void FireNoDataEvent()
        {
            FireFinishCloudLoadEvent();
            var s = NoData;
            if (s != null)
            {
                s(this, new EventArgs());
            }
        }

        /// <summary>
        /// Raised for local-only loads as well, with null event args.
        /// </summary>
        void FireFinishCloudLoadEvent()
        {
            this.LoadState = LoadState.Idle;
            if(FinishCloudLoad != null)
            {
                FinishCloudLoad(this, null);
            }
        }

        void FireLoadedEvent(PersistenceOutput savedGame)
        {
            FireFinishCloudLoadEvent();
            var s = Loaded;
            if (s != null)
            {
                s(this, new LoadedDataEventArgs() { SavedGame = savedGame });
            }
        }

        void FireUseCloudDecisionEvent(PersistenceOutput savedGame)
        {
            FireFinishCloudLoadEvent();
            var s = UseCloudDecision;
            if (s != null)
            {
                s(this, new LoadedDataEventArgs() { SavedGame = savedGame });
            }
        }

        /// <summary>
        /// Sends both saves so the listener can compare them before calling ChooseLocalData or
        /// ChooseCloudData.
        /// </summary>
        void FireUseLocalOrCloudDecisionEvent()
        {
            FireFinishCloudLoadEvent();
            var s = UseLocalOrCloudDecision;
            if(s != null)
            {
                s(this, new LocalVsCloudEventArgs() { LocalSavedGame = _loadMechanics.LocalSavedGame, CloudSavedGame = _loadMechanics.CloudSavedGame });
            }
        }

        void Awake()
        {

        }
    }
}
