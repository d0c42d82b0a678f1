/*
 * Checks a cold boot and a reboot. The first boot writes settings.dat, starts a new game with no
 * loaded state, loads the boot and UI scenes but not the loading scene, and leaves the level
 * runner waiting for a level. A flag set before Restart must come back from the save on the next
 * boot.
 */
using System.IO;
using GameState;
using NUnit.Framework;
using UnityEngine.SceneManagement;

public class BootTests : GameTestBase
{
    [Test]
    public void FirstBootStartsANewGameAndAChangeSavedOnQuitIsLoadedOnTheNextBoot()
    {
        Boot();

        // DataFolder is the test's data folder; settings.dat appears after the first boot alone,
        // and no game has been loaded yet.
        Assert.That(File.Exists(Path.Combine(DataFolder, "settings.dat")), Is.True);
        Assert.That(StartGameBehaviour.Instance.LoadedGameState, Is.Null);
        Assert.That(SceneManager.GetSceneByName("UIWorkflow").isLoaded, Is.True);
        Assert.That(SceneManager.GetSceneByName("BootScene").isLoaded, Is.True);
        Assert.That(SceneManager.GetSceneByName("LoadingScene").isLoaded, Is.False);
        Assert.That(Game.LevelRunner.State, Is.EqualTo(GameState.Levels.LevelState.AwaitingLevel));

        // The title screen takes today's date when it opens; that flags a save.
        Game.UIGameModel.UpdateCurrentDate();
        Game.UIGameModel.SetFlag("booted", true);
        Restart();

        // The save file, a non-null LoadedGameState and the flag reading true together show that
        // Restart wrote the game on the way down and read it on the way up.
        Assert.That(File.Exists(Path.Combine(DataFolder, "f13_save.sav")), Is.True);
        Assert.That(StartGameBehaviour.Instance.LoadedGameState, Is.Not.Null);
        Assert.That(Game.UIGameModel.GetFlag("booted"), Is.True);
    }
}
