/*
 * Drives the persistence manager's load calls and its mock cloud sync through the engine loop,
 * checking the events they raise and the results they leave. Record subscribes to every
 * persistence event and logs each as a string, so a whole sequence is compared at once. The mock
 * cloud's Load, ResolveConflict and Save are timed by LoadTime and SaveTime, fed by
 * AvailableCloudSaves and steered by the will-succeed switches; a test sets these before each call
 * and then runs frames until the timed operation ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameState;
using GameState.Persistence;
using GameState.Persistence.Models;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// Cloud sync as far as the code reaches it: LoadGameMechanics never loads from the cloud (it is not on a cloud-capable
/// platform) and SaveGameMechanics' cloud feature is off, so the persistence manager's cloud load and choices resolve
/// on the local save, and MockCloudSyncBehaviour is driven as LoadGameMechanics would drive it.
/// </summary>
public class CloudSyncTests : GameTestBase
{
    /// <summary>The persistence manager's events in the order raised, with the source of a loaded save.</summary>
    static List<string> Record(PersistenceManagerBehaviour pm)
    {
        // Handlers are added and never removed, so calling Record twice on one manager would log
        // every event twice.
        var log = new List<string>();
        pm.StartCloudLoad += (s, e) => log.Add("StartCloudLoad");
        pm.FinishCloudLoad += (s, e) => log.Add("FinishCloudLoad");
        pm.CloudLoadTimeout += (s, e) => log.Add("CloudLoadTimeout");
        pm.NoData += (s, e) => log.Add("NoData");
        // A Loaded entry names where the save came from, for example "Loaded Local".
        pm.Loaded += (s, e) => log.Add("Loaded " + e.SavedGame.Source);
        pm.UseCloudDecision += (s, e) => log.Add("UseCloudDecision");
        pm.UseLocalOrCloudDecision += (s, e) => log.Add("UseLocalOrCloudDecision");
        pm.CloudConflict += (s, e) => log.Add("CloudConflict");
        return log;
    }

    [Test]
    public void ACloudLoadAndEachChoiceEndInTheLocalSaveOrNoData()
    {
        Boot();
        var pm = StartGameBehaviour.Instance.PersistenceManager;
        // The expected log below has no CloudLoadTimeout, so with a one-second timeout the cloud
        // load resolves before it fires.
        pm.CloudLoadTimeoutLength = 1f;
        var log = Record(pm);

        // The load and both choices are requested in the same frame; with no save on disk each
        // ends in FinishCloudLoad then NoData, so one StartCloudLoad is followed by three such
        // pairs.
        pm.StartLoad(true);
        pm.ChooseLocalData();
        pm.ChooseCloudData();
        EngineLoop.RunFrames(90);
        Assert.That(log, Is.EqualTo(new[] { "StartCloudLoad", "FinishCloudLoad", "NoData", "FinishCloudLoad", "NoData", "FinishCloudLoad", "NoData" }));

        // A flag and a save put a local save file on disk for the second round.
        Game.UIGameModel.SetFlag("saved", true);
        Game.UIGameModel.TrySaveGame();
        log.Clear();
        // With a save on disk the load gives "Loaded Local", ChooseNoData gives NoData, and both
        // data choices give the local save again; FinishCloudLoad entries are filtered out because
        // their number is not checked here.
        pm.StartLoad(true, true);
        pm.ChooseNoData();
        pm.ChooseLocalData();
        pm.ChooseCloudData();
        EngineLoop.RunFrames(90);
        Assert.That(log.Where(e => e != "FinishCloudLoad"), Is.EqualTo(new[] { "StartCloudLoad", "Loaded Local", "NoData", "Loaded Local", "Loaded Local" }));
    }

    [Test]
    public void ACloudLoadTimeoutIsStillReportedAfterAnEarlierLoadFinished()
    {
        Boot();
        var pm = StartGameBehaviour.Instance.PersistenceManager;
        var log = Record(pm);
        // An earlier, non-cloud load finishes before the cloud load starts.
        pm.StartLoad(false);

        log.Clear();
        // With a zero timeout the timeout is reported at once, right after FinishCloudLoad and
        // with no frames run, even though an earlier load had already finished.
        pm.CloudLoadTimeoutLength = 0f;
        pm.StartLoad(true);
        Assert.That(log.Take(3), Is.EqualTo(new[] { "StartCloudLoad", "FinishCloudLoad", "CloudLoadTimeout" }));
    }

    [Test]
    public void TheMockCloudLoadsOneSaveRaisesAConflictForSeveralAndSaves()
    {
        Boot();
        Game.UIGameModel.SetFlag("first", true);
        Game.UIGameModel.TrySaveGame();
        // Each snapshot reads the save file as text just after a save, so first holds only the
        // "first" flag and second holds both.
        var first = new TextAsset(File.ReadAllText(Path.Combine(DataFolder, "f13_save.sav")));
        Game.UIGameModel.SetFlag("second", true);
        Game.UIGameModel.TrySaveGame();
        var second = new TextAsset(File.ReadAllText(Path.Combine(DataFolder, "f13_save.sav")));

        var cloud = StartGameBehaviour.Instance.PersistenceManager.MockCloudSync;
        // Loads take half a second: 20 frames are not enough and 40 are, as the "still waiting"
        // check below shows.
        cloud.LoadTime = 0.5f;
        var loads = 0;
        Action loaded = () => loads++;
        // Reads the flag names from the save the mock cloud last produced.
        Func<string[]> flags = () => ((RawVersionedSaveFile)cloud.Output.SaveFile).Raw.Game.Flags.Select(f => f.Name).ToArray();

        // LoadWillSucceed is not yet set, so the load fails, yet the callback still runs once and
        // Result is Error.
        cloud.Load(loaded);
        EngineLoop.RunFrames(40);
        Assert.That(new object[] { loads, cloud.Result }, Is.EqualTo(new object[] { 1, FileOperationResult.Error }));

        // An empty cloud list loads successfully but ends in FileNotFound, and only after the full
        // half second.
        cloud.LoadWillSucceed = true;
        cloud.AvailableCloudSaves = new List<TextAsset>();
        cloud.Load(loaded);
        EngineLoop.RunFrames(20);
        Assert.That(loads, Is.EqualTo(1), "still waiting");
        EngineLoop.RunFrames(20);
        Assert.That(new object[] { loads, cloud.Result }, Is.EqualTo(new object[] { 2, FileOperationResult.FileNotFound }));

        // With one cloud save the load succeeds, and the loaded metadata's ID is "cloud".
        cloud.AvailableCloudSaves.Add(first);
        cloud.Load(loaded);
        EngineLoop.RunFrames(40);
        Assert.That(new object[] { loads, cloud.Result, cloud.Output.Metadata.ID }, Is.EqualTo(new object[] { 3, FileOperationResult.Success, "cloud" }));
        Assert.That(flags(), Is.EqualTo(new[] { "first" }));

        // With two cloud saves the load raises MultipleSaveGameConflict instead of calling back,
        // so loads stays at 3.
        cloud.AvailableCloudSaves.Add(second);
        List<SaveGameMetadata> conflict = null;
        cloud.MultipleSaveGameConflict += (s, e) => conflict = e.Saves;
        cloud.Load(loaded);
        EngineLoop.RunFrames(40);
        Assert.That(loads, Is.EqualTo(3));
        // The conflicting saves get IDs "0" and "1" in list order; choosing the second calls back
        // once and loads its flags.
        Assert.That(conflict.Select(m => m.ID), Is.EqualTo(new[] { "0", "1" }));
        cloud.ResolveConflict(conflict[1], new List<SaveGameMetadata> { conflict[0] });
        Assert.That(loads, Is.EqualTo(4));
        Assert.That(flags(), Is.EqualTo(new[] { "first", "second" }));

        var saves = new List<string>();
        cloud.SaveSuccess += (s, e) => saves.Add("success");
        cloud.SaveFail += (s, e) => saves.Add("fail");
        // Saves also take half a second; each call raises success or fail by the SaveWillSucceed
        // value set before it, and after both the mock cloud file holds the second flag.
        cloud.SaveTime = 0.5f;
        cloud.SaveWillSucceed = true;
        cloud.Save("f13_save.sav", cloud.Output.SaveFile, 0);
        EngineLoop.RunFrames(40);
        cloud.SaveWillSucceed = false;
        cloud.Save("f13_save.sav", cloud.Output.SaveFile, 0);
        EngineLoop.RunFrames(40);
        Assert.That(saves, Is.EqualTo(new[] { "success", "fail" }));
        Assert.That(File.ReadAllText(Path.Combine(DataFolder, "mock_cloud_save.sav")), Does.Contain("\"second\""));
    }
}
