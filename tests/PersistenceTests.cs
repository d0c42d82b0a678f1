/*
 * Tests of the save and load path: each test boots the game, changes the models or the save file
 * on disk, then reads the save back through LoadNow or restarts and checks what the boot rebuilt.
 * LoadNow subscribes to the persistence manager's Loaded event, runs StartLoad and unsubscribes.
 * It therefore returns a result only when Loaded is raised before StartLoad returns, and otherwise
 * gives the same null as no data. The tests share the data folder of GameTestBase. Inside a test,
 * order matters: the game must have saved, through TrySaveGame or a restart, before the file at
 * SavePath is edited or read.
 */
using System;
using System.IO;
using System.Linq;
using GameState;
using GameState.Persistence;
using GameState.Persistence.Compressors;
using NUnit.Framework;
using UnityEngine;

/// <summary>New game, reset, local saves in each compression, upgrades and unreadable saves, flags and play time.</summary>
public class PersistenceTests : GameTestBase
{
    /// <summary>
    /// Path of the local save in the test data folder. Tests read this file to see what was
    /// written, or overwrite it to plant an edited save.
    /// </summary>
    string SavePath { get { return Path.Combine(DataFolder, "f13_save.sav"); } }

    /// <summary>
    /// Development hooks of the game state, used to unlock everything, complete levels or add kills
    /// without playing.
    /// </summary>
    static GameState.Interfaces.IDevelopment Dev { get { return GameStateBehaviour.DevelopmentUseOnlyMuthafuckas; } }

    /// <summary>Loads the local save through the persistence manager as the boot does; null when it reports NoData.</summary>
    internal static PersistenceOutput LoadNow()
    {
        // Stays null unless Loaded is raised while StartLoad runs.
        PersistenceOutput result = null;
        var pm = StartGameBehaviour.Instance.PersistenceManager;
        // The handler is kept in a local so the same delegate can be removed after the load,
        // leaving no subscription behind for later calls.
        EventHandler<LoadedDataEventArgs> loaded = (s, e) => result = e.SavedGame;
        pm.Loaded += loaded;
        pm.StartLoad(false);
        pm.Loaded -= loaded;
        return result;
    }

    [Test]
    public void NewGameStartsFromTheConfig()
    {
        Boot();
        var config = StartGameBehaviour.Instance.GameConfig;
        var ui = Game.UIGameModel;
        // A new game begins in the first episode of the first series, so that episode's default
        // character and first level are the expected current ones.
        var firstEpisode = config.Series[0].Episodes[0];

        Assert.That(ui.CurrentCharacter.ID, Is.EqualTo(firstEpisode.DefaultCharacter.InternalID));
        Assert.That(ui.CurrentWeapon.ID, Is.EqualTo(config.StartingWeapon.InternalID));
        Assert.That(ui.PlayingLevel.ID, Is.EqualTo(firstEpisode.Levels[0].InternalID));
        Assert.That(ui.Weapons.Where(w => !w.Locked).Select(w => w.ID),
            Is.EqualTo(config.WeaponList.AllWeapons.Where(w => !w.Locked).Select(w => w.InternalID)));
        // Only the starting weapon is held: one unit in total across all weapons.
        Assert.That(ui.Weapons.Sum(w => w.Quantity), Is.EqualTo(1));
        Assert.That(ui.Series[0].Episodes.Select(e => e.Locked), Is.EqualTo(config.Series[0].Episodes.Select(e => e.Locked)));
        Assert.That(ui.TotalBodyCount, Is.Zero);
        // The bloodlust meter starts at the configured starting currency as a fraction of the
        // unlock amount; for example, 50 of 200 would read 0.25.
        Assert.That(ui.NormalizedBloodlustFillAmount, Is.EqualTo(config.Loot.StartingCurrency / (float)config.Loot.LootUnlockAmount));
    }

    [Test]
    public void ASaveTheConfigCannotTakeFallsBackToANewGame()
    {
        Boot();
        Game.UIGameModel.SetFlag("kept", true);
        // The restart writes the save holding the flag, so the file exists for the edit below.
        Restart();
        // Renames the saved character to an ID the config doesn't have, so the save can't be
        // applied.
        File.WriteAllText(SavePath, File.ReadAllText(SavePath).Replace("\"character_0\"", "\"character_gone\""));
        Restart();

        // The boot still reports a loaded state, but the flag is gone and character_0 is current:
        // the game started fresh instead of keeping the bad save.
        Assert.That(StartGameBehaviour.Instance.LoadedGameState, Is.Not.Null);
        Assert.That(Game.UIGameModel.GetFlag("kept"), Is.Null);
        Assert.That(Game.UIGameModel.CurrentCharacter.ID, Is.EqualTo("character_0"));
    }

    [Test]
    public void ResetProgressKeepsOwnedWeaponsAndDropsProgress()
    {
        Boot();
        var ui = Game.UIGameModel;
        Dev.UnlockEverything();
        Dev.CompleteEpisodeToLvl12(1);
        // The development unlock provisions the DLC without a purchase: the next start's billing check revokes it.
        Restart();
        ui = Game.UIGameModel;
        // The unarmed weapon is left out of both snapshots, so only the other weapons' quantities
        // are compared.
        var unarmed = ui.UnarmedWeapon.ID;
        var owned = ui.Weapons.Where(w => w.ID != unarmed).ToDictionary(w => w.ID, w => w.Quantity);

        // The reload ends in UIManager.ReturnToFrontend: UIWorkflow is not written, so that last step is not reached.
        Game.ResetProgress();

        // The first pass checks the models right after the reset. The second pass checks them
        // after a restart, which proves the reset was also saved.
        foreach (var check in new[] { false, true })
        {
            if (check)
            {
                Restart();
                ui = Game.UIGameModel;
            }
            Assert.That(ui.Weapons.Where(w => w.ID != unarmed).ToDictionary(w => w.ID, w => w.Quantity), Is.EqualTo(owned));
            Assert.That(ui.Weapons.All(w => !w.Locked), Is.True);
            var episodes = ui.Series[0].Episodes;
            Assert.That(episodes.SelectMany(e => e.Levels).Any(l => l.Completed), Is.False);
            // The development unlock bought every episode the store sells: the reset keeps those purchases, and the
            // DLC that billing revoked stays locked.
            Assert.That(episodes.All(e => e.Locked == e.RequiresPurchase), Is.True);
            // Within the first episode, only the first level is left open.
            Assert.That(episodes[0].Levels.Skip(1).All(l => l.Locked), Is.True);
            Assert.That(ui.TotalBodyCount, Is.Zero);
            // Character selection returns to the first episode's default character.
            Assert.That(ui.SelectedCharacter.ID, Is.EqualTo(episodes[0].DefaultCharacter.ID));
        }
    }

    [Test]
    public void SavesInEachCompressionLoadBackToTheSameValues()
    {
        Boot();
        var config = StartGameBehaviour.Instance.GameConfig;
        var ui = Game.UIGameModel;
        // Seven kills give the save a nonzero body count to compare after both round trips.
        Dev.AddToCharacterBodyCount(ui.CurrentCharacter, 7);
        string previous = null;
        PersistenceOutput loaded = null;
        // The same state is saved first as plain text, then in the compressed form.
        foreach (var compression in new[] { CompressionType.PlainText, CompressionType.LzmaAndBase64 })
        {
            config.SaveFileCompressionType = compression;
            ui.SetFlag("kept", true);
            ui.TrySaveGame();

            // The character ID is readable in the file only when the save is stored as plain text.
            Assert.That(File.ReadAllText(SavePath).Contains("character_0"), Is.EqualTo(compression == CompressionType.PlainText));
            loaded = LoadNow();
            Assert.That(loaded.Source, Is.EqualTo(SaveGameSource.Local));
            var json = JsonUtility.ToJson(loaded.SavedState);
            // On the first pass previous is null, so the JSON is compared with itself. On the
            // second pass the compressed save must load to exactly the JSON of the plain one.
            Assert.That(json, Is.EqualTo(previous ?? json), compression.ToString());
            previous = json;
        }
        var state = loaded.SavedState;
        // The flag was set once in each pass, yet only a single entry is saved.
        Assert.That(state.Game.Flags.Single().Name, Is.EqualTo("kept"));
        Assert.That(state.Game.CurrentCharacterID, Is.EqualTo(ui.CurrentCharacter.ID));
        Assert.That(state.Characters.Sum(c => c.BodyCount), Is.EqualTo(7));
        Assert.That(state.Levels.Select(l => l.ID), Is.EqualTo(ui.Series[0].Episodes.SelectMany(e => e.Levels).Select(l => l.ID)));
        Assert.That(state.Weapons.Select(w => w.ID), Is.EqualTo(ui.Weapons.Select(w => w.ID)));
    }

    [Test]
    public void AnOlderVersionSaveIsUpgradedOnLoad()
    {
        Boot();
        var config = StartGameBehaviour.Instance.GameConfig;
        // The earlier config, numbered 100, is the one the loader must find for the save's version
        // once the current config moves on to 101.
        var older = new MockGameConfigCreator().CreateGameConfig(1);
        older.GameConfigVersion = 100;
        older.SaveFileCompressionType = CompressionType.LzmaAndBase64;
        config.GameConfigVersion = 100;
        config.SaveFileCompressionType = CompressionType.LzmaAndBase64;
        Game.UIGameModel.SetFlag("old", true);
        Game.UIGameModel.TrySaveGame();
        var levelCount = config.Series.SelectMany(s => s.Episodes).Sum(e => e.Levels.Count);

        // Moving the current config to 101 and plain text makes the save older than the config.
        // The save was written with LZMA, which the older config also names.
        config.GameConfigVersion = 101;
        config.SaveFileCompressionType = CompressionType.PlainText;
        // Registers the earlier config so the loader can look up the one matching the save's
        // version.
        StartGameBehaviour.Instance.PreviousConfigVersions.Add(older);
        var state = LoadNow().SavedState;

        // The loaded state still carries the version it was saved under.
        Assert.That(state.Game.GameConfigVersion, Is.EqualTo(100));
        Assert.That(state.Game.Flags.Single().Name, Is.EqualTo("old"));
        // The test expects one level more than the config counted at save time. The entry at index
        // 2 must carry the ID of the first episode's fourth level and must not be completed.
        Assert.That(state.Levels.Length, Is.EqualTo(levelCount + 1));
        Assert.That(state.Levels[2].ID, Is.EqualTo(config.Series[0].Episodes[0].Levels[3].InternalID));
        Assert.That(state.Levels[2].Completed, Is.False);
    }

    [Test]
    public void UnreadableOrMissingSavesGiveNoDataAndTheBootStartsANewGame()
    {
        Boot();
        var config = StartGameBehaviour.Instance.GameConfig;
        // No save has been written yet, so the load finds no data.
        Assert.That(LoadNow(), Is.Null, "missing");

        Game.UIGameModel.SetFlag("saved", true);
        Game.UIGameModel.TrySaveGame();
        // With no config of version 2 known, the version-1 save isn't read.
        config.GameConfigVersion = 2;
        Assert.That(LoadNow(), Is.Null, "no config of the save's version");
        config.GameConfigVersion = 1;
        // A plain-text save isn't read while the config asks for LZMA, so the loader doesn't try
        // the other format.
        config.SaveFileCompressionType = CompressionType.LzmaAndBase64;
        Assert.That(LoadNow(), Is.Null, "not in the config's compression");
        config.SaveFileCompressionType = CompressionType.PlainText;
        // With both settings restored the same file loads again, so the failures above came from
        // the settings alone.
        Assert.That(LoadNow(), Is.Not.Null);

        // JSON cut off inside a string.
        File.WriteAllText(SavePath, "{\"Version\":1,\"Data\":\"not a save");
        Assert.That(LoadNow(), Is.Null, "corrupt");
        // Booting over the corrupt file gives no loaded state and none of the saved flags.
        Restart();
        Assert.That(StartGameBehaviour.Instance.LoadedGameState, Is.Null);
        Assert.That(Game.UIGameModel.GetFlag("saved"), Is.Null);
    }

    [Test]
    public void FlagsAndPlayTimeAreKeptInTheSave()
    {
        Boot();
        var ui = Game.UIGameModel;
        var runner = Game.LevelRunner;
        // An unset flag reads as null, which is distinct from a flag set to false.
        Assert.That(ui.GetFlag("seen"), Is.Null);
        ui.SetFlag("seen", false);
        Assert.That(ui.GetFlag("seen"), Is.False);

        runner.SetLevel(ui.PlayingLevel);
        runner.StartPlay();
        // 150 frames of play must count as 2 whole seconds.
        EngineLoop.RunFrames(150);
        Assert.That(ui.TotalSecondsPlayed, Is.EqualTo(2));
        runner.Pause();
        // While paused, 120 more frames add nothing to the play time.
        EngineLoop.RunFrames(120);
        Assert.That(ui.TotalSecondsPlayed, Is.EqualTo(2));

        // Both the false flag and the play time must survive the restart.
        Restart();
        Assert.That(Game.UIGameModel.GetFlag("seen"), Is.False);
        Assert.That(Game.UIGameModel.TotalSecondsPlayed, Is.EqualTo(2));
    }
}
