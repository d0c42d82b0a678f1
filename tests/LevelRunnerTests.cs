using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameState;
using GameState.Interfaces;
using GameState.Levels;
using GameState.Levels.Events;
using GameState.UIModels;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using static UnityEngine.EngineLoop;

/// <summary>
/// The objects of the engine scenes (UIWorkflow, MainScene) that the code under test reads, made as those scenes
/// would hold them, and the game's log.
/// </summary>
static class Stage
{
    public static readonly List<string> Log = new List<string>();

    static Stage()
    {
        Application.logMessageReceived += (text, stack, type) => Log.Add(type + ": " + text);
    }

    /// <summary>
    /// Boots as the start does, then makes the audio manager and UIWorkflow's UIManager with every screen and popup
    /// (and their parts and names) present, hidden and asleep, as its hide pass leaves them: a screen shown is only
    /// marked active. The two blood transitions run for real.
    /// </summary>
    public static UIManager Start()
    {
        Assert.That(Program.Boot(), Is.True);
        Log.Clear();
        Live<AudioManagerBehaviour>(a =>
        {
            a._mixer = new AudioMixer();
            Fill(a);
        });
        var hidden = new GameObject("UIWorkflow");
        hidden.SetActive(false);
        var ui = UIManager._instance = hidden.AddComponent<UIManager>();
        Fill(ui, 2);
        Wake(ui._bloodTransitionCharacterSelectToLevelIntroNoText);
        Wake(ui._levelIntroScreen);
        return ui;
    }

    /// <summary>Moves a hidden part of the UI where it runs once shown.</summary>
    public static void Wake(Component part)
    {
        part.gameObject.SetActive(false);
        part.transform.SetParent(null);
    }

    /// <summary>Gives an object its parts (and theirs, to the depth given), as its scene or prefab does.</summary>
    public static void Fill(Component owner, int depth = 1)
    {
        foreach (FieldInfo f in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type type = f.FieldType;
            if (type == typeof(string) && f.GetValue(owner) == null)
            {
                f.SetValue(owner, f.Name);
            }
            bool component = typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !typeof(Transform).IsAssignableFrom(type);
            if ((type == typeof(GameObject) || component) && (f.GetValue(owner) as Object) == null)
            {
                var go = Child(owner, f.Name);
                f.SetValue(owner, component ? go.AddComponent(type) : (object)go);
                go.SetActive(!(f.GetValue(owner) is UIPopup));
                if (depth > 1 && component)
                {
                    Fill((Component)f.GetValue(owner), depth - 1);
                }
            }
        }
    }

    public static GameObject Child(Component parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    /// <summary>An active object holding T, its fields set by init before it wakes.</summary>
    public static T Live<T>(Action<T> init = null) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        T c = go.AddComponent<T>();
        init?.Invoke(c);
        go.SetActive(true);
        return c;
    }

    /// <summary>MainScene's board: an empty floor grid.</summary>
    public static MapBehaviour Board(int width, int height)
    {
        var map = Live<MapBehaviour>();
        map.SetSize(width, height);
        return map;
    }

    /// <summary>A character model as the character prefab holds it, its weapon anchor tagged for the cinematics.</summary>
    public static CharacterBehaviour Character()
    {
        return Live<CharacterBehaviour>(c =>
        {
            Fill(c);
            c.WeaponParent = Child(c, "WeaponParent").transform;
            c.WeaponParent.tag = "weapon";
            c.MaskedMeshList.Add(Child(c, "Mask"));
            c.UnmaskedMeshList.Add(Child(c, "Face"));
        });
    }

    public static void AssertNoErrors()
    {
        Assert.That(Log.Where(l => l.StartsWith("Error") || l.StartsWith("Exception")), Is.Empty);
    }
}

public class LevelRunnerTests : GameTestBase
{
    static ILevelRunner Runner => Game.LevelRunner;
    static f13LevelRunnerBehaviour F13 => (f13LevelRunnerBehaviour)Game.LevelRunner;
    static LevelUIModel[] Levels(int episode) => Game.UIGameModel.Series[0].Episodes[episode].Levels;

    [Test]
    public void EpisodicLevelRunsThroughItsEventsPauseFailRestartWinSkipAndLeave()
    {
        var ui = Stage.Start();
        var map = Stage.Board(3, 3);
        var levels = Levels(0);
        var events = new List<PlayEventArgs>();
        Runner.PlayEvent += (s, e) => events.Add(e);

        Runner.SetLevel(levels[0]);
        Assert.That(Runner.State == LevelState.ReadyToPlay && Runner.LevelType == LevelType.Level, Is.True);
        Runner.StartPlay();
        Assert.That(Runner.State == LevelState.InPlay && SceneManager.GetSceneByName("MainScene").isLoaded, Is.True);
        Assert.That(((f13LevelAssets)Runner.LevelAssets).FinalVictimDesign.FinalVictimText, Is.Not.Empty);

        // The board reports the level's course.
        int bodyCount = Game.UIGameModel.TotalBodyCount;
        F13.StartingLevelSetup();
        F13.LevelSetupCompleted();
        F13.CountdownLevelStarted(5);
        F13.TurnCompleted(4);
        F13.Kill(2);
        F13.CorpsePlaced(2, false, map.NewActor(1, 1, ActorType.Victim1, false));
        Assert.That(events.Select(e => e.Type), Is.EqualTo(Enum.GetValues(typeof(PlayEventType))));
        Assert.That(events.Take(5).Skip(2).Select(e => ((PlayEventArgsGeneric<int>)e).Value), Is.EqualTo(new[] { 5, 4, bodyCount + 2 }));
        var corpse = ((PlayEventArgsGeneric<CorpsePlacedInfo>)events[5]).Value;
        Assert.That(corpse.ContributesToBodyCount && corpse.CurrentBodyCount == bodyCount + 2, Is.True);

        // Time counts in play only; a pause stops the clock, and a weapon changed in the pause menu goes to the
        // character on resume.
        var character = Stage.Character();
        F13.SetInGameCharacter(character);
        int resumed = 0;
        F13.ResumeGameplay += (s, e) => resumed++;
        RunFrames(30);
        Runner.Pause();
        Assert.That(Time.timeScale, Is.EqualTo(0f));
        Runner.Resume();
        Assert.That(character.CharacterAnimator.parameters, Is.Empty, "the weapon did not change");
        Game.UIGameModel.UseWeapon(Game.UIGameModel.Weapons[1]);
        Runner.Pause();
        RunFrames(30);
        Assert.That(Runner.IsPaused && F13.LevelTime > 0.45f && F13.LevelTime < 0.55f, Is.True);
        ui.OnWeaponChanged(Game.UIGameModel.UnarmedWeapon);
        Runner.Resume();
        Assert.That(Time.timeScale == 1f && resumed == 2 && Runner.State == LevelState.InPlay, Is.True);
        Assert.That(character.CharacterAnimator.GetBool("WeaponIs" + Game.UIGameModel.UnarmedWeapon.Type), Is.True);

        // Death shows the game over with its cause; a restart plays the level again from the start.
        ui._gameOverPopup._deathTypeLocID_Fire = "death_fire";
        ui._gameOverPopup.Initialize();
        Runner.Fail(MapBehaviour.DeathType.Fire);
        Assert.That(Runner.State == LevelState.Failed && ui._gameOverPopup.gameObject.activeSelf, Is.True);
        Assert.That(ui._gameOverPopup._deathText.text, Is.EqualTo("death_fire"));
        Runner.Restart();
        Assert.That(Runner.State == LevelState.InPlay && F13.LevelTime == 0f && F13.NumRestarts == 1, Is.True);

        // A win counts the level's kills once, goes to the bonus kill and readies the next level.
        map.NumKills = 3;
        Runner.WinLevel();
        Assert.That(Runner.State == LevelState.ReadyToPlay && Runner.LevelID == levels[1].ID && Runner.LastLevelID == levels[0].ID, Is.True);
        Assert.That(Game.UIGameModel.TotalBodyCount == bodyCount + 3 && ui.ActiveScreen == ui._bonusScreen, Is.True);
        Assert.That(levels[0].Progress, Is.EqualTo(GameState.Models.LevelProgressState.Won));
        Runner.SetLevel(levels[0]);
        Runner.StartPlay();
        Runner.WinLevel();
        Assert.That(Game.UIGameModel.TotalBodyCount, Is.EqualTo(bodyCount + 3), "a replay adds no kills");

        // A skip readies the next level behind the level intro.
        Runner.StartPlay();
        ui._levelIntroScreen._subtitleLocID = "[current]/[max]";
        Runner.SkipLevel();
        Assert.That(Runner.State == LevelState.ReadyToPlay && Runner.LevelID == levels[2].ID, Is.True);
        Assert.That(levels[1].Progress, Is.EqualTo(GameState.Models.LevelProgressState.Skipped));
        Assert.That(ui._levelIntroScreen._levelText.text + " " + ui._levelIntroScreen._subtitle.text, Is.EqualTo(levels[2].Name_BabelID + " 3/" + levels.Length));

        // Leaving goes back to the title screen.
        Runner.StartPlay();
        Runner.Pause();
        Runner.Leave();
        Assert.That(Runner.State == LevelState.Left && Time.timeScale == 1f && ui.ActiveScreen == ui._titleScreen, Is.True);
        Assert.That(Stage.Log.Count(l => l.Contains("UnityAnalytics LevelFinished") && l.Contains("quit=True")), Is.EqualTo(1));
        Stage.AssertNoErrors();
    }

    [Test]
    public void PreCinematicPlaysBeforeTheLevelAndADailyLevelCannotBeSkippedAndEndsOnItsWin()
    {
        var ui = Stage.Start();
        var map = Stage.Board(3, 3);
        var cinematics = Stage.Live<CinematicManager>();
        var levels = Levels(0);
        // The level's config names its pre-cinematic: a one-second timeline.
        var prefab = CinematicTests.Asset("Intro");
        prefab.AddComponent<Cinematic>()._playableDirector = CinematicTests.Director(prefab);
        StartGameBehaviour.Instance.GameConfig.Series[0].Episodes[0].Levels[0].PreCinematic = prefab;

        Runner.SetLevel(levels[0]);
        Runner.StartPlay();
        Assert.That(Runner.State == LevelState.ReadyToPlay && cinematics.IsCutsceneRunning() && ui._cinematicOverlayPopup.gameObject.activeSelf, Is.True);
        Assert.That(RunUntil(() => Runner.State == LevelState.InPlay, 90), Is.True);
        Assert.That(Runner.LevelAssets.LevelID == levels[0].ID && !cinematics.IsCutsceneRunning() && !ui._cinematicOverlayPopup.gameObject.activeSelf, Is.True);
        Runner.Leave();

        // Today's daily level: its corpses and kills do not count, it cannot be skipped, and a win ends on it.
        Game.UIGameModel.UpdateCurrentDate();
        var daily = Game.UIGameModel.GetDailyDeathLevel();
        int bodyCount = Game.UIGameModel.TotalBodyCount;
        Runner.SetLevel(daily);
        Runner.StartPlay();
        Assert.That(Runner.LevelType, Is.EqualTo(LevelType.Daily));
        var events = new List<PlayEventArgs>();
        Runner.PlayEvent += (s, e) => events.Add(e);
        F13.CorpsePlaced(1, false, map.NewActor(1, 1, ActorType.Victim1, false));
        Assert.That(((PlayEventArgsGeneric<CorpsePlacedInfo>)events[0]).Value.ContributesToBodyCount, Is.False);
        Assert.Throws<Exception>(() => Runner.SkipLevel());
        map.NumKills = 2;
        Runner.WinLevel();
        Assert.That(Runner.State == LevelState.WonLevel && Runner.LastLevelID == daily.ID && ui.ActiveScreen == ui._bonusScreen, Is.True);
        Assert.That(Game.UIGameModel.TotalBodyCount == bodyCount && !Game.UIGameModel.IsDailyDeathLevelAvailable, Is.True);
        Stage.AssertNoErrors();
    }

    [Test]
    public void LastLevelEndsTheEpisodeTheCreditsEpisodeEndsTheGameAndMurderMarathonNeedsNoLevel()
    {
        var ui = Stage.Start();
        var map = Stage.Board(3, 3);

        // Skipping the last level of the first episode completes it: back to episode select.
        var levels = Levels(0);
        Runner.SetLevel(levels[0]);
        foreach (var level in levels)
        {
            Runner.StartPlay();
            Runner.SkipLevel();
        }
        Assert.That(Runner.State == LevelState.WonEpisode && Runner.LevelID == null && ui.ActiveScreen == ui._episodeSelectScreen, Is.True);
        Assert.That(Stage.Log.Count(l => l.Contains("UnityAnalytics EpisodeFinished: episode=1, levelsWon=0, levelsNotWon=" + levels.Length)), Is.EqualTo(1));

        // Winning the last level of the credits episode (all unlocked) ends the episode; the board then wins it: the end game.
        GameStateBehaviour.DevelopmentUseOnlyMuthafuckas.UnlockEverything();
        var credits = Game.UIGameModel.Series[0].Episodes.Last().Levels;
        Runner.SetLevel(credits[0]);
        foreach (var level in credits)
        {
            Runner.StartPlay();
            Runner.WinLevel();
        }
        Assert.That(Runner.State == LevelState.EndingEpisode && !ui._endGamePopup.gameObject.activeSelf, Is.True);
        Runner.WinEpisode();
        Assert.That(Runner.State == LevelState.WonEpisode && ui._endGamePopup.gameObject.activeSelf, Is.True);
        Assert.That(Game.UIGameModel.Series[0].Episodes.Last().LevelsComplete.Length, Is.EqualTo(credits.Length));

        // Murder marathon runs on the bonus screen, behind blood transitions, with no level set.
        ui.StartMurderMarathon();
        Assert.That(RunUntil(() => AudioManagerBehaviour.Instance._finalKillMusicAudioSource.isPlaying, 10), Is.True);
        Assert.That(ui.ActiveScreen, Is.SameAs(ui._bonusScreen));
        ui.EndMurderMarathon();
        Assert.That(RunUntil(() => ui.ActiveScreen == ui._murderMarathonScreen, 10) && Runner.State == LevelState.WonEpisode, Is.True);
        Stage.AssertNoErrors();
    }
}
