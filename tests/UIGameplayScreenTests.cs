/*
 * Checks the in-play UI: the bonus kill slider game with its bloodlust meter and the murder
 * marathon, then the level intro, HUD, death markers, turn countdown, pause menu and game over.
 * Tests start with LoadUI and mostly StartLevel, then raise game events on the level runner
 * (WinLevel, Fail, CorpsePlaced, TurnCompleted) or act on buttons and input, running EngineLoop
 * frames while an animation or timer passes. UIBonusKillTests keeps the bonus screen in a field
 * set by LayOutSlider, which TapSlider and AddValueNow read, so LayOutSlider must run first.
 * Animators are forced to Idle with Play so their end-of-animation handling runs without playing
 * the clips.
 */
using System.Linq;
using GameState.Levels;
using NUnit.Framework;
using UnityEngine;

public class UIBonusKillTests : UITestBase
{
    /// <summary>
    /// Set by LayOutSlider and null until it runs.
    /// </summary>
    UIBonusKillScreen _bonus;

    /// <summary>The slider bar and kill zone as the scene lays them out (left pivots, a 400 unit bar), then shown.</summary>
    void LayOutSlider()
    {
        _bonus = UI._bonusScreen;
        var slider = _bonus._uiBonusSlider;
        // A 400 unit bar with left pivots gives the skull a sweep from the bar's left edge to 400
        // units right of it.
        slider._sliderBarRectTransform.sizeDelta = new Vector2(400, 40);
        slider._sliderBarRectTransform.pivot = slider._killZone.pivot = new Vector2(0, 0.5f);
        // A half-second bounce keeps each sweep short in frames.
        slider._bounceTime = 0.5f;
        slider.Initialize();
    }

    /// <summary>The slider animation shows the slider and the scene; the player taps when the skull is in the kill zone (or out of it).</summary>
    void TapSlider(bool inZone)
    {
        var slider = _bonus._uiBonusSlider;
        slider.gameObject.SetActive(true);
        // The slider and the scene root are switched on here, as the bonus animation would do.
        _bonus._cinematicRoot.SetActive(true);
        // Frames run until the skull is inside the zone, or outside for a miss, for at most 600
        // frames; the assert fails the test if that never happens.
        Assert.That(EngineLoop.RunUntil(() => slider.IsSuccesful() == inZone, 600), Is.True);
        // The tap is a press of the left mouse button.
        Input.PressMouseButton(0);
        EngineLoop.RunFrame();
        // The hit or miss scene ends.
        _bonus._animator.Play(_bonus._animState_Idle);
        EngineLoop.RunFrame();
    }

    /// <summary>The bloodlust animation shows the meter, then reaches the moment it adds the round's worth.</summary>
    void AddValueNow()
    {
        // Waits at most 10 frames for the meter to be active, then one more frame before the
        // animation event is called by hand.
        EngineLoop.RunUntil(() => _bonus._bloodLustMeter.isActiveAndEnabled, 10);
        EngineLoop.RunFrame();
        _bonus.OnAddValueNowCallback();
    }

    [Test]
    public void AHitBonusKillWithGoreOnPlaysTheWeaponsSceneFillsTheBloodlustMeterThenStartsTheNextLevel()
    {
        LoadUI();
        StartLevel();
        LayOutSlider();
        Game.Settings.GoreOn.OnChange(true);
        var episode = Game.UIGameModel.Series[0].Episodes[0];

        Game.LevelRunner.WinLevel();
        // Winning shows the bonus screen at once and hides the HUD.
        Assert.That(UI.ActiveScreen, Is.SameAs(_bonus));
        Assert.That(UI._hudScreen.gameObject.activeSelf, Is.False);
        // Taps while the screen fades in from black do not count.
        Input.PressMouseButton(0);
        // After 61 frames the fade-in has passed, and the early press has not set the hit trigger.
        EngineLoop.RunFrames(61);
        Assert.That(_bonus._animator.GetBool(_bonus._animTrigger_ShowHit), Is.False);

        // The bonus on the first level uses a Tier1 cinematic, found even while inactive.
        Assert.That(_bonus._cinematicRoot.GetComponentInChildren<BonusKillCinematic>(true).name, Does.StartWith("BonusKill_Tier1"));
        TapSlider(true);
        // A hit colours the skull red at 131/255 with no green or blue and full alpha.
        Assert.That(_bonus._uiBonusSlider._skull.color, Is.EqualTo(new Color(131 / 255f, 0, 0, 1)));
        Assert.That(Logs, Has.Member("UnityAnalytics MenuInteraction: screen=BonusScreen, interaction=BonusGame_Hit, detail=1"));

        AddValueNow();
        EngineLoop.RunFrames(2);
        // The meter ends within 1e-5 of the model's normalized bloodlust fill, and above zero, so
        // the hit did add to it.
        Assert.That(_bonus._bloodLustMeter._value, Is.EqualTo(Game.UIGameModel.NormalizedBloodlustFillAmount).Within(1e-5));
        Assert.That(_bonus._bloodLustMeter._value, Is.GreaterThan(0f));
        // These frames let the bonus screen close and the next level start.
        EngineLoop.RunFrames(120);

        Assert.That(Game.LevelRunner.State, Is.EqualTo(LevelState.InPlay));
        // The next level is the episode's second, and the first is marked completed.
        Assert.That(Game.LevelRunner.LevelID, Is.EqualTo(episode.Levels[1].ID));
        Assert.That(episode.Levels[0].Completed && !_bonus.gameObject.activeSelf, Is.True);
        Assert.That(Errors, Is.Empty);
    }

    [Test]
    public void TheMurderMarathonWithGoreOnGoesOnAfterEachHitAndEndsOnTheSecondMissWithTheKillCount()
    {
        LoadUI();
        LayOutSlider();
        Game.Settings.GoreOn.OnChange(true);
        // The only judgement entry has score 3; the final count of 2 shows its loc id.
        _bonus._murderMarathonScoreLocIds.Add(new UIBonusKillScreen.MurderMarathonScoreLocId { _locId = "judgement_low", _score = 3 });
        UI.StartMurderMarathon();
        // These frames carry the marathon's opening past its fade-in before the first tap.
        EngineLoop.RunFrames(62);

        TapSlider(true);
        EngineLoop.RunFrames(2);
        TapSlider(true);
        EngineLoop.RunFrames(2);
        TapSlider(false);
        Assert.That(Logs, Has.Member("UnityAnalytics MenuInteraction: screen=BonusScreen, interaction=BonusGame_Miss, detail=1"));
        // The first miss logs BonusGame_Miss with detail 1 but does not show the kill count; the
        // marathon goes on.
        Assert.That(_bonus._animator.GetBool(_bonus._animTrigger_MurderMarathonKillCount), Is.False);
        EngineLoop.RunFrames(2);
        // The second miss ends the run with two hits counted.
        TapSlider(false);

        Assert.That(_bonus._murderMarathonKillCountValue.text, Is.EqualTo("2"));
        Assert.That(_bonus._murderMarathonKillCountJudgement.text, Is.EqualTo("judgement_low"));
        AddValueNow();
        EngineLoop.RunFrames(120);

        // The best count is stored on the model and the marathon screen is shown again.
        Assert.That(Game.UIGameModel.MurderMarathonHighestKillCount, Is.EqualTo(2));
        Assert.That(UI.ActiveScreen, Is.SameAs(UI._murderMarathonScreen));
        Assert.That(Errors, Is.Empty);
        // Also checks that no logged message of any type contains Exception.
        Assert.That(Logs, Has.None.Contains("Exception"));
    }

    [Test]
    public void AKillThatFillsTheMeterLevelsItUpAndRevealsTheLootDrop()
    {
        LoadUI();
        StartLevel();
        LayOutSlider();
        // After FillCurrency, this one kill's worth is enough to fill the meter.
        GameState.GameStateBehaviour.DevelopmentUseOnlyMuthafuckas.FillCurrency();
        var meter = _bonus._bloodLustMeter;
        Game.LevelRunner.WinLevel();
        EngineLoop.RunFrames(61);
        TapSlider(true);
        AddValueNow();
        // The flag is set when the added value fills the meter.
        Assert.That(meter._shouldEmpty, Is.True);

        // It pours at once; the pour sound stops a second later, then the level-up plays.
        EngineLoop.RunFrames(70);
        // After the pour the meter is at level 2 and full, yet not complete until its level-up
        // animation is back at Idle.
        Assert.That(meter._level, Is.EqualTo(2));
        Assert.That(meter._value, Is.EqualTo(1f));
        Assert.That(meter.IsComplete(), Is.False);
        meter._animator.Play("Idle");
        EngineLoop.RunFrames(40);

        Assert.That(meter.gameObject.activeSelf, Is.False);
        Assert.That(_bonus._animator.GetBool(_bonus._animTrigger_ShowRewardReveal), Is.True);
        // The reveal animation event is called by hand; it shows the reward popup and clears the
        // pending loot drop.
        _bonus.AnimEvent_ShowRewardReveal();
        Assert.That(UI._rewardRevealPopup.IsEnabled() && !Game.UIGameModel.IsLootDropPending, Is.True);
        Assert.That(Errors, Is.Empty);
    }

    [Test]
    public void TheMeterSettlesAfterAddingNothingAndIsEmptyAfterItsLevelUp()
    {
        LoadUI();
        var meter = UI._bonusScreen._bloodLustMeter;
        Stage.Wake(meter);
        meter.gameObject.SetActive(true);
        // Adding zero with false must still end complete, with the pour hidden.
        meter.AddValue(0f, false);
        EngineLoop.RunFrames(70);
        Assert.That(meter.IsComplete() && !meter._bloodPour.gameObject.activeSelf, Is.True);

        meter._value = 0.5f;
        // From half full, adding half with true reaches exactly 1; once the level-up returns to
        // Idle the meter is at level 2 and empty.
        meter.AddValue(0.5f, true);
        EngineLoop.RunFrames(70);
        meter._animator.Play("Idle");
        EngineLoop.RunFrames(2);
        Assert.That(meter._level == 2 && meter._value == 0f && meter.IsComplete(), Is.True);
    }

    [Test]
    public void TheKillZoneLandsAnywhereOnABarNotAtItsParentsOrigin()
    {
        LoadUI();
        LayOutSlider();
        var slider = _bonus._uiBonusSlider;
        // The bar is moved left by half its 400 width, so its span in the parent is -200 to 200.
        slider._sliderBarRectTransform.localPosition = new Vector3(-200, 0, 0);
        float right = float.MinValue;
        // Fifty bounces give the rightmost kill zone position; past 100 shows the zone is placed
        // across the bar's span rather than near the parent's origin.
        for (var i = 0; i < 50; i++)
        {
            slider.StartBounce(1f);
            right = Mathf.Max(right, slider._killZone.localPosition.x);
        }
        slider.KillTween();
        Assert.That(right, Is.GreaterThan(100f), "the skull sweeps -200 to 200");
    }
}

public class UIGameplayScreenTests : UITestBase
{
    f13LevelRunnerBehaviour Runner
    {
        // The cast throws InvalidCastException if the game's runner is of another type.
        get { return (f13LevelRunnerBehaviour)Game.GameLevelRunner; }
    }

    [Test]
    public void TheLevelIntroNamesTheLevelThenCallsBackAndHides()
    {
        LoadUI();
        var intro = UI._levelIntroScreen;
        // [current] and [max] are filled with the level's number and the episode's level count, as
        // the subtitle check shows.
        intro._subtitleLocID = "level [current] of [max]";
        intro._transitionOffset = 0.5f;
        // The callback comes at the transition offset within the sequence: not by 25 frames, once
        // by 35, and the intro is gone by 65.
        intro._sequenceLength = 1f;
        UI.SelectedLevel = FirstLevel;
        var called = 0;

        // The callback counts its calls, so the test sees it fire exactly once.
        UI.StartBloodTransitionCharacterSelectToLevelIntro(() => called++);

        Assert.That(UI.IsBloodTransitionActive(), Is.True);
        Assert.That(intro._levelText.text, Is.EqualTo(FirstLevel.Name_BabelID));
        Assert.That(intro._subtitle.text, Is.EqualTo("level 1 of " + FirstLevel.Episode.Levels.Length));
        EngineLoop.RunFrames(25);
        Assert.That(called, Is.EqualTo(0));
        EngineLoop.RunFrames(10);
        Assert.That(called, Is.EqualTo(1));
        EngineLoop.RunFrames(30);
        Assert.That(called, Is.EqualTo(1));
        Assert.That(UI.IsBloodTransitionActive(), Is.False);
    }

    [Test]
    public void TheHudRewindsOffersARestartForAWhileRestartsAndOpensWeaponSelect()
    {
        LoadUI();
        StartLevel();
        var hud = UI._hudScreen;
        hud._secondsToShowRestart = 1f;
        hud._consecutiveRewindsForStruggle = 2;
        // Short settings: the restart button shows for one second, two rewinds in a row count as a
        // struggle, and one struggle brings help.
        hud._strugglesToTriggerHelp = 1;
        Assert.That(hud._restartButton.gameObject.activeSelf, Is.False);

        // One rewind undoes one move and shows the restart button for a while.
        Press(InputManager.Action.Gameplay_Rewind);
        Assert.That(RewindBehaviour.Instance.UndoCount, Is.EqualTo(1));
        Assert.That(hud._restartButton.gameObject.activeSelf, Is.True);
        EngineLoop.RunFrames(61);
        Assert.That(hud._restartButton.gameObject.activeSelf, Is.False);

        // A second rewind without a move is a struggle: Mother offers help.
        hud._rewindButton.onClick.Invoke();
        Assert.That(UI._motherMessagePopup._animator_Popup.GetBool(UI._motherMessagePopup._animParam_RevealHelpPrompt), Is.True);

        // The weapon select button opens the popup and a second click closes it.
        hud._weaponSelectButton.onClick.Invoke();
        Assert.That(UI._weaponSelectPopup.gameObject.activeSelf, Is.True);
        hud._weaponSelectButton.onClick.Invoke();
        Assert.That(UI._weaponSelectPopup.gameObject.activeSelf, Is.False);
        EngineLoop.RunFrames(2);

        hud._restartButton.onClick.Invoke();
        EngineLoop.RunFrames(2);
        // The runner counts one restart and is back in play.
        Assert.That(Runner.NumRestarts, Is.EqualTo(1));
        Assert.That(Game.LevelRunner.State, Is.EqualTo(LevelState.InPlay));
        Assert.That(hud.gameObject.activeSelf, Is.False, "the board shows the HUD again once set up");
        Assert.That(Errors, Is.Empty);
    }

    [Test]
    public void KillsGetDeathMarkersAndTheCountdownFollowsTheTurnsLeft()
    {
        LoadUI();
        StartLevel();
        // A bare ActorBehaviour at a set position is the victim whose death marker is checked.
        var victim = new GameObject("Victim").AddComponent<ActorBehaviour>();
        victim.transform.position = new Vector3(3, 0, 2);

        Runner.CorpsePlaced(1, false, victim);
        Runner.CorpsePlaced(2, true, victim);
        EngineLoop.RunFrames(30);
        // Two corpses are placed, yet after 30 frames no marker is there; one appears two frames
        // later.
        Assert.That(MapBehaviour.Instance.GetComponentsInChildren<UIDeathMarker>(), Is.Empty);
        EngineLoop.RunFrames(2);
        var marker = MapBehaviour.Instance.GetComponentsInChildren<UIDeathMarker>().Single();
        // The marker's number is one past the model's TotalBodyCount, and it sits at the victim's
        // position.
        Assert.That(marker._text.text, Is.EqualTo((Game.UIGameModel.TotalBodyCount + 1).ToString()));
        Assert.That(marker.transform.position, Is.EqualTo(victim.transform.position));
        marker._animator.Play("Idle");
        EngineLoop.RunFrames(2);
        // Returning the marker's animator to Idle destroys it; Unity's overloaded == makes a
        // destroyed object compare equal to null.
        Assert.That(marker == null, Is.True, "the marker goes once its animation is back to idle");

        var countdown = UI._hudScreen._countdown;
        Runner.CountdownLevelStarted(5);
        // A five-turn countdown with three turns left: the slider reads 2, the turns already
        // taken.
        Runner.TurnCompleted(3);
        var markers = countdown._countdownMarkerRoot.GetComponentsInChildren<UnityEngine.UI.Image>();
        Assert.That(countdown.gameObject.activeSelf && countdown._turnCountValue.text == "3", Is.True);
        Assert.That(countdown._slider.value, Is.EqualTo(2));
        // Six markers are expected: three with the complete colour, two with the incomplete colour
        // and a last one fully transparent.
        Assert.That(markers.Select(m => m.color), Is.EqualTo(new[] { 0, 1, 2 }.Select(i => countdown._countdownMarkerTurnComplete)
            .Concat(new[] { countdown._countdownMarkerTurnIncomplete, countdown._countdownMarkerTurnIncomplete, new Color(0, 0, 0, 0) })));

        // The inspector's take-turn switch takes one turn.
        countdown._debugTakeTurn = true;
        // The switch acts on the next frame and takes the count from 3 to 2.
        EngineLoop.RunFrame();
        Assert.That(countdown._turnCountValue.text, Is.EqualTo("2"));
        // A new level setup hides the countdown.
        Runner.StartingLevelSetup();
        Assert.That(countdown.gameObject.activeSelf, Is.False);
        Assert.That(Errors, Is.Empty);
    }

    [Test]
    public void ThePauseMenuContinuesOpensSettingsOrQuitsTheLevelThroughTheBloodTransition()
    {
        LoadUI();
        StartLevel();
        var pause = UI._pauseMenuPopup;
        UI._settingGear.gameObject.SetActive(true);
        // Clicking the gear opens the pause menu and pauses the runner.
        UI._settingGear.onClick.Invoke();
        EngineLoop.RunFrame();
        Assert.That(Game.LevelRunner.State, Is.EqualTo(LevelState.Paused));

        // Pressing pause again closes the menu and resumes play.
        Press(InputManager.Action.Gameplay_Pause);
        EngineLoop.RunFrame();
        Assert.That(pause.gameObject.activeSelf, Is.False);
        Assert.That(Game.LevelRunner.State, Is.EqualTo(LevelState.InPlay));

        pause.Show();
        pause._settingsButton.onClick.Invoke();
        Assert.That(UI._settingsPopup.gameObject.activeSelf, Is.True);
        // Cancel goes to the settings popup on top, so the pause menu below stays open.
        Press(InputManager.Action.Cancel);
        Assert.That(pause.gameObject.activeSelf, Is.True, "the pause menu has no focus under settings");
        UI._settingsPopup.Hide();
        EngineLoop.RunFrame();

        pause._quitButton.onClick.Invoke();
        // Quit is clicked twice before any frame runs; the level still ends Left, with the title
        // shown and no errors.
        pause._quitButton.onClick.Invoke();
        EngineLoop.RunFrames(2);
        Assert.That(Game.LevelRunner.State, Is.EqualTo(LevelState.Left));
        Assert.That(pause.gameObject.activeSelf, Is.False);
        Assert.That(UI.ActiveScreen, Is.SameAs(UI._titleScreen));
        Assert.That(Errors, Is.Empty);
    }

    [Test]
    public void ALevelWithNoCinematicManagerStillPausesAndResumes()
    {
        LoadUI();
        StartLevel();
        // With no cinematic manager instance, pausing and resuming must still work without errors.
        CinematicManager._instance = null;
        UI._pauseMenuPopup.Show();
        EngineLoop.RunFrame();
        Assert.That(Game.LevelRunner.State, Is.EqualTo(LevelState.Paused));
        UI._pauseMenuPopup.Hide();
        EngineLoop.RunFrames(2);
        Assert.That(Game.LevelRunner.State, Is.EqualTo(LevelState.InPlay));
        Assert.That(Errors, Is.Empty);
    }

    [Test]
    public void GameOverTellsTheCauseOfDeathThenQueuesMothersWordAndARewindTakesItAway()
    {
        LoadUI();
        StartLevel();
        var gameOver = UI._gameOverPopup;
        // Mother's message is queued one second after game over: not by 30 frames, queued by 70.
        gameOver._secondsBeforeMotherPopup = 1f;

        // Failing by water shows game over with death_water as its text and shows the restart
        // button.
        Game.LevelRunner.Fail(MapBehaviour.DeathType.Water);

        Assert.That(gameOver.gameObject.activeSelf, Is.True);
        Assert.That(gameOver._deathText.text, Is.EqualTo("death_water"));
        Assert.That(UI._hudScreen._restartButton.gameObject.activeSelf, Is.True);
        EngineLoop.RunFrames(30);
        Assert.That(UI._motherMessagePopup.IsMessageQueued(), Is.False);
        EngineLoop.RunFrames(40);
        Assert.That(UI._motherMessagePopup.IsMessageQueued(), Is.True);

        // A rewind from game over closes it and undoes one move.
        Press(InputManager.Action.Gameplay_Rewind);
        Assert.That(gameOver.gameObject.activeSelf, Is.False);
        Assert.That(RewindBehaviour.Instance.UndoCount, Is.EqualTo(1));
        Assert.That(Errors, Is.Empty);
    }
}
