// The start: does what Unity's player does for the scene LoadingScene, and nothing more. It creates the scene's objects
// with the fields the scene sets, activates them in scene order, runs frames until the game has loaded, then quits.
using System;
using System.Collections.Generic;
using Config;
using GameState;
using GameState.Levels;
using GameState.Persistence;
using GameState.Persistence.Cloud;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    static LoadingScreenBehaviour _loadingScreen;

    /// <summary>One minute of frames at the engine's fixed step.</summary>
    public const int MaxBootFrames = 3600;

    public static int Main(string[] args)
    {
        try
        {
            if (!Boot())
            {
                Console.Error.WriteLine("The boot did not complete.");
                return 1;
            }
            Debug.Log("--> Boot completed; quitting");
            EngineLoop.SendApplicationQuit();
            return 0;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e);
            return 1;
        }
    }

    /// <summary>
    /// Loads LoadingScene and runs frames until the game has loaded; false when it did not in time. setFields, when
    /// given, sets more of GameStateBehaviour's inspector fields, as another build of the scene would.
    /// </summary>
    public static bool Boot(Action<GameStateBehaviour> setFields = null)
    {
        LoadLoadingScene(setFields);
        return EngineLoop.RunUntil(IsLoaded, MaxBootFrames);
    }

    /// <summary>
    /// LoadingScene's objects, inactive while their components are added and their inspector fields set, then
    /// activated in scene order so each Awake sees its fields, as in Unity.
    /// </summary>
    public static void LoadLoadingScene(Action<GameStateBehaviour> setFields = null)
    {
        SceneManager.LoadScene("LoadingScene");

        var startGame = new GameObject("StartGame");
        var persistence = new GameObject("PersistenceManager");
        var gameState = new GameObject("GameState");
        var loadingScreen = new GameObject("LoadingScreen");
        var scene = new[] { startGame, persistence, gameState, loadingScreen };
        foreach (var go in scene)
        {
            go.SetActive(false);
        }

        var startGameBehaviour = startGame.AddComponent<StartGameBehaviour>();
        var persistenceManager = persistence.AddComponent<PersistenceManagerBehaviour>();
        persistenceManager.MockCloudSync = persistence.AddComponent<MockCloudSyncBehaviour>();
        startGameBehaviour.GameConfig = new MockGameConfigCreator().CreateGameConfig(1);
        startGameBehaviour.PreviousConfigVersions = new List<GameConfig>();
        startGameBehaviour.PersistenceManager = persistenceManager;

        var gameStateBehaviour = gameState.AddComponent<GameStateBehaviour>();
        gameStateBehaviour.SteamPurchaser = gameState.AddComponent<SteamIAPPurchaserBehaviour>();
        gameStateBehaviour.UnityCloudBuildManifest = gameState.AddComponent<UnityCloudBuildManifestBehaviour>();
        gameStateBehaviour.GameLevelRunner = gameState.AddComponent<f13LevelRunnerBehaviour>();
        if (setFields != null)
        {
            setFields(gameStateBehaviour);
        }

        _loadingScreen = loadingScreen.AddComponent<LoadingScreenBehaviour>();
        _loadingScreen.ProgressBar = loadingScreen.AddComponent<Image>();

        // The game-state objects outlive LoadingScene, which the game unloads once UIWorkflow is in: the singletons
        // they hold serve every later scene, and they save on quit.
        UnityEngine.Object.DontDestroyOnLoad(startGame);
        UnityEngine.Object.DontDestroyOnLoad(persistence);
        UnityEngine.Object.DontDestroyOnLoad(gameState);

        foreach (var go in scene)
        {
            go.SetActive(true);
        }
    }

    /// <summary>
    /// The game has loaded: the game state is initialised, UIWorkflow and BootScene are in, the loading bar filled
    /// and LoadingScene is gone (with its loading screen).
    /// </summary>
    public static bool IsLoaded()
    {
        return GameStateBehaviour.Instance != null && GameStateBehaviour.Instance.UIGameModel != null
            && SceneManager.GetSceneByName("UIWorkflow").isLoaded
            && SceneManager.GetSceneByName("BootScene").isLoaded
            && (object)_loadingScreen != null && _loadingScreen.FinishedLoading
            && !SceneManager.GetSceneByName("LoadingScene").isLoaded;
    }
}
