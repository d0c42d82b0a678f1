/*
 * Boots the game, loads the UIWorkflow scene and records Unity's log, then checks how UIManager
 * moves between screens. LoadUI must run first in every test: it clears the captured messages,
 * boots, hooks the log handler and stores the UIManager in UI, which every helper and test reads.
 * The helpers act only through EngineLoop frames, UI button events and Rewired input, so each
 * change is checked after the frames that apply it. StartLevel needs UI to be set. StopLogging
 * removes the handler that LoadUI added.
 */
using System.Collections.Generic;
using GameState.Levels;
using NUnit.Framework;
using Rewired;
using UnityEngine;

/// <summary>Boots the game, loads UIWorkflow as the scene holds it and keeps what the game logs as errors.</summary>
public abstract class UITestBase : GameTestBase
{
    /// <summary>
    /// Messages logged as errors, exceptions or asserts, each followed by its stack trace after a
    /// newline; most tests end by asserting this is empty.
    /// </summary>
    protected readonly List<string> Errors = new List<string>();
    /// <summary>
    /// Every message text in arrival order, of any type; analytics lines are looked up here with
    /// Has.Member, which needs an exact match of the whole text.
    /// </summary>
    protected readonly List<string> Logs = new List<string>();
    /// <summary>
    /// Set by LoadUI and null until then, so the helpers that read it need LoadUI to have run.
    /// </summary>
    protected UIManager UI;

    void OnLog(string condition, string stackTrace, LogType type)
    {
        // Warnings and plain logs land only in Logs, so they never fail a test that checks Errors.
        Logs.Add(condition);
        if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
        {
            Errors.Add(condition + "\n" + stackTrace);
        }
    }

    protected UIManager LoadUI()
    {
        // NUnit keeps one fixture instance for all the tests in a class, so without this the lists
        // would still hold the previous test's messages.
        Errors.Clear();
        Logs.Clear();
        Boot();
        // Hooked after Boot, so only messages from the scene load onwards are recorded.
        // StopLogging removes it after each test; otherwise every later LoadUI would add another
        // handler and each message would be recorded once per earlier test.
        Application.logMessageReceived += OnLog;
        UI = UIWorkflowScene.Load();
        return UI;
    }

    [TearDown]
    public void StopLogging()
    {
        Application.logMessageReceived -= OnLog;
    }

    /// <summary>The animation playing on the animator runs to its end.</summary>
    protected static void Animate(Animator animator)
    {
        // One second of animator time is taken to cover the clip; the frame after lets scripts
        // react to the state the animator reached.
        animator.Update(1f);
        EngineLoop.RunFrame();
    }

    protected static void Press(InputManager.Action action)
    {
        // Rewired finds the action by the enum member's name, on player 0; the frame after lets UI
        // code read the press.
        ReInput.players.GetPlayer(0).RaiseButtonPressed(action.ToString());
        EngineLoop.RunFrame();
    }

    protected static GameState.UIModels.LevelUIModel FirstLevel
    {
        // Indexes the first series, episode and level, so the game data must hold at least one of
        // each or this throws.
        get { return Game.UIGameModel.Series[0].Episodes[0].Levels[0]; }
    }

    /// <summary>Starts the first level as the frontend does, then acts as MainScene's board: it is set up and shows the HUD.</summary>
    protected void StartLevel()
    {
        UI.StartPlay(FirstLevel);
        // The board's components give later code the map, camera, solution player and rewind
        // behaviours that tests reach through their Instance members.
        var board = new GameObject("Board");
        board.AddComponent<MapBehaviour>();
        board.AddComponent<CameraBehaviour>();
        board.AddComponent<SolutionPlayerBehaviour>();
        board.AddComponent<RewindBehaviour>();
        ((f13LevelRunnerBehaviour)Game.GameLevelRunner).StartingLevelSetup();
        // Shown only after the level setup; the frame after applies it.
        UI.ShowHud();
        EngineLoop.RunFrame();
    }
}

public class UIFlowTests : UITestBase
{
    [Test]
    public void LoadingHidesEveryPopupAndShowsTheSpawnedTitleScreenOverTheFrontendMusic()
    {
        LoadUI();
        // Two frames let the spawned title screen finish starting before its state is read.
        EngineLoop.RunFrames(2);

        Assert.That(Errors, Is.Empty);
        Assert.That(UI.ActiveScreen, Is.SameAs(UI._titleScreen).And.InstanceOf<UITitleScreenSteam>());
        Assert.That(UI._titleScreen.transform.parent, Is.SameAs(UI._titleScreenRoot.transform));
        Assert.That(UI._titleScreen.gameObject.activeInHierarchy && UI._frontendMusic.IsEnabled(), Is.True);
        Assert.That(UI._settingsPopup.transform.parent, Is.SameAs(UI._settingsRoot.transform));
        // Each popup's name is the failure message, so a failing run names the popup left active.
        foreach (UIPopup popup in new UIPopup[] { UI._settingsPopup, UI._episodeSelectScreen, UI._hudScreen, UI._pauseMenuPopup,
            UI._gameOverPopup, UI._bonusScreen, UI._levelIntroScreen, UI._weaponSelectPopup, UI._motherMessagePopup })
        {
            Assert.That(popup.gameObject.activeSelf, Is.False, popup.name);
        }
        Assert.That(UI._hudScreen.PopupType, Is.EqualTo(UIManager.PopupType.HudScreen));
        Assert.That(UI._settingGear.gameObject.activeSelf || UI._frontendBackButton.gameObject.activeSelf, Is.False);
    }

    [Test]
    public void ShowingAScreenHidesTheActiveOneAndSetsTheSharedButtonsFromTheNewOne()
    {
        LoadUI();
        var title = UI._titleScreen;
        // All three shared elements are switched on for episode select, so its Show must set the
        // back button, the gear and the body count.
        UI._episodeSelectScreen.showFrontendBackArrow = UI._episodeSelectScreen.showSettingsGear = UI._episodeSelectScreen.showBodyCount = true;
        // The "7" expected below holds only if this character's body count was zero before.
        GameState.GameStateBehaviour.DevelopmentUseOnlyMuthafuckas.AddToCharacterBodyCount(Game.UIGameModel.Characters[0], 7);

        UI._episodeSelectScreen.Show();
        EngineLoop.RunFrame();

        Assert.That(UI.ActiveScreen, Is.SameAs(UI._episodeSelectScreen));
        Assert.That(UI.PreviousScreen, Is.SameAs(title));
        Assert.That(title.gameObject.activeSelf, Is.False);
        Assert.That(UI._frontendBackButton.gameObject.activeSelf && UI._settingGear.gameObject.activeSelf, Is.True);
        Assert.That(UI._sharedTopBar.activeSelf, Is.False);
        Assert.That(UI._bodyCount._value.text, Is.EqualTo("7"));

        // Invoking onClick calls the listeners at once, without a frame, so the return to the
        // previous screen is checked straight after.
        UI._frontendBackButton.onClick.Invoke();

        Assert.That(UI.ActiveScreen, Is.SameAs(title));
        Assert.That(UI._frontendBackButton.gameObject.activeSelf, Is.False);
    }

    [Test]
    public void LeavingALevelReturnsToTheTitleScreenOrToEpisodeSelectWithTheInGameUIHidden()
    {
        LoadUI();
        StartLevel();
        Assert.That(UI._hudScreen.gameObject.activeSelf && UI._motherMessagePopup.gameObject.activeSelf, Is.True);
        // The frames give the frontend music's fade-out time to finish after play starts.
        EngineLoop.RunFrames(31);
        Assert.That(UI._frontendMusic.IsEnabled(), Is.False, "the music fades out as play starts");
        // Game over is opened so the return below is shown to close it as well.
        UI._gameOverPopup.Show();

        UI.ReturnToEpisodeSelect();
        EngineLoop.RunFrames(40);

        Assert.That(UI.ActiveScreen, Is.SameAs(UI._episodeSelectScreen));
        Assert.That(UI._hudScreen.gameObject.activeSelf || UI._gameOverPopup.gameObject.activeSelf || UI._settingGear.gameObject.activeSelf, Is.False);
        Assert.That(UI._frontendMusic.IsEnabled(), Is.True);
        // The frontend music is on again, yet its source is still silent after these frames.
        Assert.That(AudioManagerBehaviour.Instance._musicAudioSource.volume, Is.EqualTo(0f));

        UI.ReturnToFrontend();

        Assert.That(UI.ActiveScreen, Is.SameAs(UI._titleScreen));
        Assert.That(Errors, Is.Empty);
    }

    [Test]
    public void APopupOverPlayPausesTheLevelUntilItCloses()
    {
        LoadUI();
        StartLevel();
        Assert.That(Game.LevelRunner.State, Is.EqualTo(LevelState.InPlay));

        // The pause action does nothing while the gear is hidden; the gear opens the pause menu over the HUD.
        Press(InputManager.Action.Gameplay_Pause);
        Assert.That(UI._pauseMenuPopup.gameObject.activeSelf, Is.False);
        // Showing the gear by hand is what lets the same pause press open the menu.
        UI._settingGear.gameObject.SetActive(true);
        Press(InputManager.Action.Gameplay_Pause);

        Assert.That(UI._pauseMenuPopup.gameObject.activeSelf, Is.True);
        Assert.That(Game.LevelRunner.State, Is.EqualTo(LevelState.Paused));
        // Pausing also sets Time.timeScale to 0, so continuing is checked to bring it back to 1 as
        // well as to resume the runner.
        Assert.That(Time.timeScale, Is.EqualTo(0f));

        UI._pauseMenuPopup._continueButton.onClick.Invoke();
        // Two frames let the popup finish closing before the runner is read.
        EngineLoop.RunFrames(2);

        Assert.That(Game.LevelRunner.State, Is.EqualTo(LevelState.InPlay));
        Assert.That(Time.timeScale, Is.EqualTo(1f));

        // While a hint plays the gear is refused.
        SolutionPlayerBehaviour.Instance.PlayingHint = true;
        UI._settingGear.onClick.Invoke();
        Assert.That(UI._pauseMenuPopup.gameObject.activeSelf, Is.False);
        Assert.That(Errors, Is.Empty);
    }
}
