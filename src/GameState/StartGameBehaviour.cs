/*
 * Singleton bootstrap. Awake keeps only the first instance, loads settings or writes the defaults,
 * sets the locale, initializes the PersistenceManager and starts a local-only load. IsReady turns
 * true when the load raises Loaded or NoData; LoadedGameState then holds the saved state, or null
 * for a new game.
 */
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using Config;
using GameState.Persistence;
using GameState.Persistence.Models;
using GameState.GameSettings;

namespace GameState
{
    public class StartGameBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; SaveGameMechanics and the test cloud UI read the PersistenceManager
        /// through it.
        /// </summary>
        public static StartGameBehaviour Instance;

        public GameConfig GameConfig;
        public List<GameConfig> PreviousConfigVersions;
        public PersistenceManagerBehaviour PersistenceManager;

        public PersistGameState LoadedGameState { get; protected set; }
        public SettingsBundle Settings { get; protected set; }
        public bool IsReady { get; protected set; }

        /// <summary>
        /// True while a scene named LoadingScene is among the loaded scenes.
        /// </summary>
        public bool IsStarting
        {
            get
            {
                return IsSceneLoaded("LoadingScene");
            }
        }

        /// <summary>
        /// Returns the standalone defaults on every platform.
        /// </summary>
        public SettingsConfig DefaultSettingsForPlatform
        {
            get
            {
                return GameConfig.StandaloneDefaultSettings;
            }
        }

        /// <summary>
        /// Compares scene names by exact, case-sensitive string match.
        /// </summary>
        public bool IsSceneLoaded(string scene)
        {
            var loadedScenes = new List<string>();
            for (var i = 0; i < SceneManager.sceneCount; i++)
            {
                loadedScenes.Add(SceneManager.GetSceneAt(i).name);
            }
            return loadedScenes.Contains(scene);
        }

        /// <summary>
        /// Null state with IsReady true signals that there is no save to restore.
        /// </summary>
        void PersistenceManager_NoData(object sender, EventArgs e)
        {
            IsReady = true;
            LoadedGameState = null;
        }

        void PersistenceManager_Loaded(object sender, LoadedDataEventArgs e)
        {
            IsReady = true;
            LoadedGameState = e.SavedGame.SavedState;
        }
        
        /// <summary>
        /// Unsubscribes first so that only one restart happens, then reloads with cloud off.
        /// </summary>
        void PersistenceManager_CloudLoadTimeout(object sender, EventArgs e)
        {
            PersistenceManager.CloudLoadTimeout -= PersistenceManager_CloudLoadTimeout;            
            PersistenceManager.StartLoad(false);
        }

        void Awake()
        {
            // A second copy is destroyed at once and returns early, so settings and loading run
            // only once.
            if (Instance != null)
            {
                DestroyImmediate(gameObject);
                return;
            }
            Instance = this;

            //for now, immediately load game
            if(PreviousConfigVersions == null)
            {
                PreviousConfigVersions = new List<GameConfig>();
            }

            Settings = new SettingsBundle(DefaultSettingsForPlatform);
            // When Load reports false, the defaults are written out so a settings file exists from
            // then on.
            if (!Settings.Load())
            {
                Settings.Save();
            }

            // Runs after settings are loaded, so the stored language is the one applied.
            LocalizationManager.Instance.SetLocale(Settings.Language.Value);

            // Init must come before StartLoad, which throws otherwise. The handlers are attached
            // before the load starts so that an immediate result is not missed.
            PersistenceManager.Init(GameConfig, PreviousConfigVersions);
            PersistenceManager.Loaded += PersistenceManager_Loaded;
            PersistenceManager.NoData += PersistenceManager_NoData;
            PersistenceManager.StartLoad(false);
        }
    }
}
