using System;
using System.IO;
using GameState;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// Each test starts on a clean engine and its own data folder, then boots the game through the start's own code.
/// </summary>
public abstract class GameTestBase
{
    protected string DataFolder;

    [SetUp]
    public void ResetEngine()
    {
        DataFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataFolder);
        NewProcess();
    }

    /// <summary>The engine and the game's singletons as a new run of the program finds them.</summary>
    static void NewProcess()
    {
        EngineLoop.Reset();
        Rewired.ReInput.Reset();
        UnityEngine.Random.InitState(0);
        GameStateBehaviour.Instance = null;
        GameStateBehaviour.DevelopmentUseOnlyMuthafuckas = null;
        StartGameBehaviour.Instance = null;
        LoadingScreenBehaviour.Instance = null;
        UIManager._instance = null;
        typeof(AudioManagerBehaviour).GetProperty("Instance").SetValue(null, null);
    }

    /// <summary>Boots as the start does; fails the test when the boot does not complete.</summary>
    protected static void Boot()
    {
        Assert.That(Program.Boot(), Is.True, "the boot did not complete");
    }

    /// <summary>Quits as the start does, then boots again on the same data folder.</summary>
    protected static void Restart()
    {
        EngineLoop.SendApplicationQuit();
        NewProcess();
        Boot();
    }

    protected static GameStateBehaviour Game
    {
        get { return (GameStateBehaviour)GameStateBehaviour.Instance; }
    }
}
