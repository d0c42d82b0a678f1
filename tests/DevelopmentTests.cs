/*
 * Tests the development tools reached through the IDevelopment instance, the inspector switches on
 * GameStateBehaviour read at start-up, and the mock game. Most tests boot through the base class
 * and turn DevelopmentMode on before calling a tool, since EnterCode and the start-up switches
 * have no effect without it. BootWith instead passes a callback to Program.Boot so that fields are
 * set before the behaviours wake. A second boot in the same test needs the quit message, cleared
 * instances and engine-loop reset shown in DevelopmentSwitchesAtTheStartUnlockAndComplete.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameState;
using GameState.Interfaces;
using GameState.Levels;
using GameState.Mocks;
using GameState.Persistence;
using GameState.Persistence.Cloud;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>The development tools of IDevelopment, the inspector switches read at the start, and the mock game.</summary>
public class DevelopmentTests : GameTestBase
{
    /// <summary>
    /// The development tools through their interface, read from GameStateBehaviour's static
    /// property on every access so that a reboot yields the new instance.
    /// </summary>
    static IDevelopment Dev { get { return GameStateBehaviour.DevelopmentUseOnlyMuthafuckas; } }

    /// <summary>
    /// LoadingScene as Program.LoadLoadingScene builds it, with the GameStateBehaviour's inspector fields set by
    /// the test before the objects wake; runs frames until the game state is initialised and LoadingScene is gone.
    /// </summary>
    static void BootWith(Action<GameStateBehaviour> inspector)
    {
        Assert.That(Program.Boot(inspector), Is.True, "the boot did not complete");
    }

    [Test]
    public void EnterCodeSetsTheDayOnlyInDevelopmentMode()
    {
        Boot();
        var ui = Game.UIGameModel;
        // Outside development mode the code is refused and no mock date is set.
        Assert.That(Game.EnterCode("20240315"), Is.False);
        Assert.That(Dev.IsUsingMockDate, Is.False);

        Game.DevelopmentMode = true;
        // A code containing a non-digit is refused.
        Assert.That(Game.EnterCode("2024031x"), Is.False);
        Assert.That(Game.EnterCode("20240315"), Is.True);
        ui.UpdateCurrentDate();
        Assert.That(ui.GetDailyDeathLevel().ID, Is.EqualTo("daily_2024_mar15"));
        // "timeflies" returns false yet steps the mock date on by one day, from 15 to 16 March.
        Assert.That(Game.EnterCode("timeflies"), Is.False);
        ui.UpdateCurrentDate();
        Assert.That(ui.GetDailyDeathLevel().ID, Is.EqualTo("daily_2024_mar16"));
    }

    [Test]
    public void UnlockAndCompleteToolsOpenAndFinishTheGame()
    {
        Boot();
        Game.DevelopmentMode = true;
        var ui = Game.UIGameModel;
        var episodes = ui.Series[0].Episodes;
        Dev.UnlockEverything();
        Assert.That(ui.Weapons.All(w => !w.Locked && w.Quantity > 0), Is.True);
        Assert.That(ui.Characters.Count(c => !c.Locked), Is.GreaterThan(1));
        // In this config, UnlockEverything leaves a total body count of 300.
        Assert.That(ui.TotalBodyCount, Is.EqualTo(300));

        Dev.CompleteEpisodeToLvl12(1);
        // Expected completion is true for every level of the first episode except the last one.
        Assert.That(episodes[0].Levels.Select(l => l.Completed), Is.EqualTo(episodes[0].Levels.Select((l, i) => i < episodes[0].Levels.Length - 1)));

        // Episodes after the first cost body count (500 each in the config): UnlockEverything's 300 does not open them.
        Dev.AddToCharacterBodyCount(ui.CurrentCharacter, 10000);
        Assert.That(ui.CurrentCharacter.BodyCount, Is.EqualTo(10300));
        // UnlockEverything is called again now that the body count covers the later episodes, so
        // that CompleteEverything can complete their levels too.
        Dev.UnlockEverything();
        Dev.CompleteEverything();
        Assert.That(episodes.SelectMany(e => e.Levels).All(l => l.Completed), Is.True);
        Assert.That(episodes.All(e => e.CompleteViewState == GameState.UIModels.CompleteViewState.Completed), Is.True);
    }

    [Test]
    public void CurrencyStreakAndWeaponTools()
    {
        Boot();
        var ui = Game.UIGameModel;
        Game.DevelopmentMode = true;
        Dev.FillCurrency();
        // FillCurrency leaves the bloodlust bar just short of full, at 0.99.
        Assert.That(ui.NormalizedBloodlustFillAmount, Is.EqualTo(0.99f).Within(1e-4));

        Game.EnterCode("20240301");
        // Starting from 1 March, FillStreak leaves the streak one short of full and moves the mock
        // date on, so today's daily ends up being 13 March.
        Dev.FillStreak();
        Assert.That(ui.CurrentStreak, Is.EqualTo(ui.StreakLength - 1));
        ui.UpdateCurrentDate();
        Assert.That(ui.GetDailyDeathLevel().ID, Is.EqualTo("daily_2024_mar13"));

        var weapon = ui.Weapons[1];
        // The three vectors overwrite the weapon's UI presentation position, rotation and scale,
        // which are read back through the concrete f13WeaponAssets.
        Dev.RefreshWeaponFromConfig(weapon, Vector3.one, Vector3.up, 2 * Vector3.one);
        var assets = (GameState.Weapons.f13WeaponAssets)weapon.WeaponAssets;
        Assert.That(assets.UIPresentationPosition, Is.EqualTo(Vector3.one));
        Assert.That(assets.UIPresentationRotation, Is.EqualTo(Vector3.up));
        Assert.That(assets.UIPresentationScale, Is.EqualTo(2 * Vector3.one));
    }

    [Test]
    public void SaveToolsDeleteAndReloadTheSave()
    {
        Boot();
        var ui = Game.UIGameModel;
        var save = Path.Combine(DataFolder, "f13_save.sav");
        Game.DevelopmentMode = true;
        // Starts with no save, so the flag round trip below shows that the reload reads what
        // TrySaveGame wrote.
        Dev.DeleteSaveGame();
        ui.SetFlag("saved", true);
        ui.TrySaveGame();
        ui.SetFlag("saved", false);
        Dev.ReloadGameState();
        Assert.That(ui.GetFlag("saved"), Is.True);
        ui.SetFlag("saved", false);
        // The flag was cleared again, so the true read after TryCloudLoad comes from the loaded
        // data.
        Dev.TryCloudLoad();
        Assert.That(ui.GetFlag("saved"), Is.True);

        Dev.DeleteSaveGame();
        Assert.That(File.Exists(save), Is.False);
        // After deletion the main save file is gone, but exactly one other file matching
        // f13_save*.sav remains.
        Assert.That(Directory.GetFiles(DataFolder, "f13_save*.sav").Length, Is.EqualTo(1));

        var assets = Environment.GetEnvironmentVariable("GAME_ASSETS_PATH");
        // GenerateLevelLocalizationFile writes under GAME_ASSETS_PATH, so the variable is pointed
        // at the test data folder and restored in the finally block.
        Environment.SetEnvironmentVariable("GAME_ASSETS_PATH", DataFolder);
        try
        {
            Directory.CreateDirectory(Path.Combine(DataFolder, "Resources", "Locales"));
            Dev.GenerateLevelLocalizationFile();
            var lines = File.ReadAllLines(Path.Combine(DataFolder, "Resources", "Locales", "BlankLevelLocalization.json"));
            // Expects two lines per level across all episodes plus two more, with index 2 holding
            // level 0_0_0's hint set to the placeholder text.
            Assert.That(lines.Length, Is.EqualTo(2 * ui.Series[0].Episodes.Sum(e => e.Levels.Length) + 2));
            Assert.That(lines[2], Is.EqualTo("\"hint_level_0_0_0\": \"PlaceholderHint\""));
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_ASSETS_PATH", assets);
        }
    }

    [Test]
    public void DevelopmentSwitchesAtTheStartUnlockAndComplete()
    {
        BootWith(g => { g.DevelopmentMode = true; g.CompleteEpisodeToLvl12 = true; });
        var levels = Game.UIGameModel.Series[0].Episodes[0].Levels;
        Assert.That(Game.UIGameModel.Weapons.All(w => !w.Locked), Is.True);
        Assert.That(levels.Count(l => l.Completed), Is.EqualTo(levels.Length - 1));
        // Tears the first boot down with a quit message, cleared singletons and a reset engine
        // loop, so the second BootWith starts fresh.
        EngineLoop.SendApplicationQuit();
        GameStateBehaviour.Instance = null;
        StartGameBehaviour.Instance = null;
        EngineLoop.Reset();

        // Without DevelopmentMode the same switches do nothing.
        BootWith(g => { g.CompleteEpisodeToLvl12 = true; g.CompleteEverything = true; });
        Assert.That(Game.UIGameModel.Weapons.Count(w => !w.Locked), Is.EqualTo(1));
        Assert.That(Game.UIGameModel.Series[0].Episodes[0].Levels.Any(l => l.Completed), Is.False);
    }

    [Test]
    public void TheMockGameBootsAndPlays()
    {
        BootWith(g =>
        {
            // The mock game state gets its default character and weapon from a generated config,
            // and the mock level runner replaces the real one.
            var mock = g.gameObject.AddComponent<Test1MockGameBehaviour>();
            var assets = new MockGameConfigCreator().CreateGameConfig(1);
            mock.DefaultCharacterConfig = assets.Characters[0];
            mock.DefaultWeaponConfig = assets.WeaponList.Tier1[0];
            g.UseMock = true;
            g.MockGameState = mock;
            g.MockLevelRunner = g.gameObject.AddComponent<MockLevelRunnerBehaviour>();
        });
        var ui = Game.UIGameModel;
        Assert.That(ui.Series[0].Episodes.Length, Is.EqualTo(10));
        Assert.That(ui.Series[0].Episodes.All(e => e.Levels.Length == 10), Is.True);
        Assert.That(ui.Characters.Length, Is.EqualTo(12));
        Assert.That(ui.Weapons.Length, Is.EqualTo(108));
        Assert.That(ui.TotalBodyCount, Is.EqualTo(41));

        var runner = Game.LevelRunner;
        Assert.That(runner, Is.InstanceOf<MockLevelRunnerBehaviour>());
        runner.SetLevel(ui.Series[0].Episodes[0].Levels[0]);
        runner.StartPlay();
        // After 70 frames MainScene must be loaded, the mock runner must be in play, and exactly
        // one second must be counted as played.
        EngineLoop.RunFrames(70);
        Assert.That(SceneManager.GetSceneByName("MainScene").isLoaded, Is.True);
        Assert.That(runner.State, Is.EqualTo(LevelState.InPlay));
        Assert.That(ui.TotalSecondsPlayed, Is.EqualTo(1));

        // UIWorkflow wakes on the mock game's store.
        Stage.Log.Clear();
        // The log is cleared first, so AssertNoErrors checks only what the workflow scene logs
        // while it wakes.
        UIWorkflowScene.Load();
        Stage.AssertNoErrors();
    }
}
