/*
 * Tests of level, episode and character progress that drive the game's models directly instead of
 * playing levels in the engine. ModelTestBase reads the game's private model through reflection.
 * Play repeats the order of calls the level runner makes for one level: set the level, start it,
 * add kills on a first win, end it, and move the runner to the next playing level. The tests then
 * check that the UI models reflect each step, and some restart to prove the progress was saved.
 */
using System.Linq;
using System.Reflection;
using Config;
using GameState;
using GameState.Models;
using GameState.UIModels;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// The booted game's model (which the game holds privately), and a level played to its end through the models as the
/// level runner calls them.
/// </summary>
public abstract class ModelTestBase : GameTestBase
{
    protected static GameModel Model
    {
        // Reads the private _gameModel field by reflection. If that field is renamed or moved,
        // every test that uses Model fails.
        get { return (GameModel)typeof(GameStateBehaviour).GetField("_gameModel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game); }
    }

    /// <summary>SetLevel, LevelStarted, the kills of a first win, LevelEnded, then the next level set, as the runner does.</summary>
    protected static void Play(LevelUIModel level, bool won, bool skipped = false, int kills = 0)
    {
        Game.LevelRunner.SetLevel(level);
        // The runner takes the UI model, but the start and end calls go to the level model found
        // by the same ID.
        var model = Model.FindLevel(level.ID);
        model.LevelStarted();
        // Kills are added only while the level has never been won, so a replayed win adds nothing
        // to the body count.
        if (won && model.NumTimesWon == 0)
        {
            Model.CurrentCharacter.AddToBodyCount(kills);
        }
        // Every play is recorded as 30 seconds.
        model.LevelEnded(won, skipped, 30f);
        // After a win or skip the model may have moved on. When it has no playing level, the
        // runner is left as it was.
        if ((won || skipped) && Model.PlayingLevel != null)
        {
            Game.LevelRunner.SetLevel(Model.PlayingLevel.ID);
        }
    }
}

public class ProgressTests : ModelTestBase
{
    [Test]
    public void WinsUnlockTheNextLevelThenTheEpisodesAndCharactersTheBodyCountPaysForAndCompleteEpisodeAndSeries()
    {
        Boot();
        var ui = Game.UIGameModel;
        var first = ui.DefaultSeries.Episodes[0];
        var second = ui.DefaultSeries.Episodes[1];
        Assert.That(first.Levels[1].Locked && second.Locked && second.DefaultCharacter.Locked, Is.True);

        // One kill short of the second episode's unlock price, so winning the first level opens
        // only the next level.
        Play(first.Levels[0], won: true, kills: second.KillsToUnlock - 1);
        Assert.That(first.Levels[0].Progress, Is.EqualTo(LevelProgressState.Won));
        Assert.That(first.Levels[1].Progress, Is.EqualTo(LevelProgressState.Open));
        Assert.That(first.SelectedLevel, Is.SameAs(first.Levels[1]));
        Assert.That(ui.PlayingLevel, Is.SameAs(first.Levels[1]));
        Assert.That(second.Locked, Is.True);

        // The one extra kill reaches the price, unlocking the second episode and its character
        // together, both pending their unlock view.
        Play(first.Levels[1], won: true, kills: 1);
        Assert.That(second.Locked || second.DefaultCharacter.Locked, Is.False);
        Assert.That(second.UnlockViewState, Is.EqualTo(UnlockViewState.PendingUnlock));
        Assert.That(second.DefaultCharacter.UnlockViewState, Is.EqualTo(UnlockViewState.PendingUnlock));
        Assert.That(ui.DefaultSeries.Episodes[2].Locked, Is.True);

        // Winning the remaining levels completes the first episode and leaves no level playing.
        foreach (var level in first.Levels.Skip(2))
        {
            Play(level, won: true);
        }
        Assert.That(ui.PlayingLevel, Is.Null);
        Assert.That(first.CompleteViewState, Is.EqualTo(CompleteViewState.PendingCompleted));
        // Completing an episode lets its own default character unmask, and no other character.
        Assert.That(first.DefaultCharacter.CanUnmask && !second.DefaultCharacter.CanUnmask, Is.True);
        first.CompleteSequenceViewed();
        Assert.That(first.CompleteViewState, Is.EqualTo(CompleteViewState.Completed));
        Assert.That(ui.DefaultSeries.Completed, Is.False);

        // Buys the locked episodes directly on the model, then wins every incomplete level. The
        // series reports complete only after that.
        foreach (var episode in Model.AllEpisodes.Where(e => e.Locked))
        {
            episode.Purchase();
        }
        foreach (var level in Model.AllEpisodicLevels.Where(l => !l.Completed))
        {
            level.LevelStarted();
            level.LevelEnded(true, false, 30f);
        }
        Assert.That(ui.DefaultSeries.Completed, Is.True);
    }

    [Test]
    public void ALossReplaysTheLevelASkipPassesItAndAWonLevelCanBeSelectedAndReplayed()
    {
        Boot();
        var ui = Game.UIGameModel;
        var episode = ui.DefaultSeries.Episodes[0];
        var levels = episode.Levels;

        // A loss leaves the level open and playing, and the next level stays locked.
        Play(levels[0], won: false);
        Assert.That(levels[0].Progress, Is.EqualTo(LevelProgressState.Open));
        Assert.That(ui.PlayingLevel, Is.SameAs(levels[0]));
        Assert.That(levels[1].Locked, Is.True);

        // A skip passes the level and moves play on, even though it isn't a win.
        Play(levels[0], won: false, skipped: true);
        Assert.That(levels[0].Progress, Is.EqualTo(LevelProgressState.Skipped));
        Assert.That(episode.LevelsSkipped, Is.EqualTo(new[] { levels[0] }));
        Assert.That(ui.PlayingLevel, Is.SameAs(levels[1]));
        // Level select stays hidden after only a skip and is shown once a level has been won.
        Assert.That(ui.ShowLevelSelect, Is.False);
        // Selecting a still-locked level, or a level of another episode, throws.
        Assert.That(() => episode.SelectLevel(levels[2]), Throws.ArgumentException);
        Assert.That(() => episode.SelectLevel(ui.DefaultSeries.Episodes[1].Levels[0]), Throws.ArgumentException);

        episode.SelectLevel(levels[0]);
        Play(levels[0], won: true);
        Assert.That(levels[0].Progress, Is.EqualTo(LevelProgressState.Won));
        Assert.That(ui.ShowLevelSelect, Is.True);
        var level = Model.FindLevel(levels[0].ID);

        episode.SelectLevel(levels[0]);
        Play(levels[0], won: true);
        // The counts cover all four plays of the first level: a loss, a skip and two wins. At 30
        // seconds each, that totals 120.
        Assert.That(level.NumTimesWon, Is.EqualTo(2));
        Assert.That(level.NumTimesPlayed, Is.EqualTo(4));
        Assert.That(level.TotalSecondsPlayed, Is.EqualTo(120));
        // After the replayed win, selection moves to the next level.
        Assert.That(episode.SelectedLevel, Is.SameAs(levels[1]));

        foreach (var l in levels.Skip(1))
        {
            Play(l, won: false, skipped: true);
        }
        // Skipping every remaining level completes the episode, but only the won level is listed
        // as complete.
        Assert.That(episode.Completed, Is.True);
        Assert.That(episode.LevelsComplete, Is.EqualTo(new[] { levels[0] }));
    }

    [Test]
    public void TheChosenCharacterWeaponAndMaskAreUsedAndKeptAcrossARestart()
    {
        Boot();
        var ui = Game.UIGameModel;
        var second = ui.DefaultSeries.Episodes[1];
        // Each character must have its own description ID.
        Assert.That(ui.Characters.Select(c => c.Description_BabelID), Is.Unique);
        // Using a still-locked character throws.
        Assert.That(() => ui.UseCharacter(second.DefaultCharacter), Throws.Exception);

        // Kills equal to the second episode's price unlock its character on this first win.
        Play(ui.DefaultSeries.Episodes[0].Levels[0], won: true, kills: second.KillsToUnlock);
        ui.UseCharacter(second.DefaultCharacter);
        Assert.That(ui.CurrentCharacter, Is.SameAs(second.DefaultCharacter));
        // The first start of an episode arms its default weapon; the player may then choose another or go unarmed.
        Play(second.Levels[0], won: false);
        Assert.That(ui.CurrentWeapon, Is.SameAs(second.DefaultWeapon));
        ui.UseWeapon(ui.UnarmedWeapon);
        Assert.That(ui.CurrentWeapon, Is.SameAs(ui.UnarmedWeapon));

        Assert.That(ui.CurrentCharacter.IsMaskOn, Is.True);
        ui.CurrentCharacter.SetMask(false);
        Assert.That(ui.CurrentCharacter.IsMaskOn, Is.False);
        // One more play follows the changes before the restart, which must then restore the
        // character, the unarmed choice and the mask.
        Play(second.Levels[0], won: false);
        Restart();

        ui = Game.UIGameModel;
        Assert.That(ui.CurrentCharacter.ID, Is.EqualTo(second.DefaultCharacter.ID));
        Assert.That(ui.CurrentWeapon, Is.SameAs(ui.UnarmedWeapon));
        Assert.That(ui.CurrentCharacter.IsMaskOn, Is.False);
    }

    [Test]
    public void ALevelsEventsFireAtItsStartOnceEachPlayOrOnceEverEvenAfterARestart()
    {
        Boot();
        // Fired events add children under this map, so the change in its child count gives the
        // number of events fired.
        var map = new GameObject("Map").AddComponent<MapBehaviour>();
        var level = Game.UIGameModel.DefaultSeries.Episodes.Last().Levels.Last();
        var model = Model.FindLevel(level.ID);
        System.Func<int> fire = () =>
        {
            int before = map.transform.childCount;
            level.FireGameEvent(TriggerType.LevelStart);
            return map.transform.childCount - before;
        };

        model.LevelStarted();
        // The level's start events add two objects the first time, and firing again within the
        // same play adds none.
        Assert.That(fire(), Is.EqualTo(2));
        Assert.That(fire(), Is.EqualTo(0));
        // After a level restart, or a new start, only one event fires again: one event fires every
        // play, the other once ever.
        model.RestartLevel();
        Assert.That(fire(), Is.EqualTo(1));
        model.LevelStarted();
        Assert.That(fire(), Is.EqualTo(1));
        model.LevelEnded(false, false, 30f);
        // The once-ever event stays spent across the game restart.
        Restart();

        // The restart gives new models, so the level is found again by ID and counted against a
        // new map.
        map = new GameObject("Map").AddComponent<MapBehaviour>();
        level = Game.UIGameModel.FindLevel(level.ID);
        Model.FindLevel(level.ID).LevelStarted();
        Assert.That(fire(), Is.EqualTo(1));
    }
}
