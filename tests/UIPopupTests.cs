/*
 * Walks the workflow's popups and screens through the actions a player takes, checking what each
 * one shows, records and changes in the game model. UIWorkflowTestBase supplies the ways the
 * player acts: input actions raised on player 0, mouse taps spread over two frames, earned loot
 * drops and forced animator states. The tests call animation events by hand wherever the
 * controllers would send them. That way each test sets its own order of reveal, dismissal and
 * completion and asserts the state after every step.
 */
using System.Collections.Generic;
using System.Linq;
using GameState.Levels;
using GameState.UIModels;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.UI;
using Msg = UIMotherMessagePopup.Message;

/// <summary>The game booted and UIWorkflow loaded; the player acts through buttons, input actions and taps.</summary>
public abstract class UIWorkflowTestBase : UITestBase
{
    /// <summary>The action's press event, handled at once (no frame runs).</summary>
    protected static void PressNow(InputManager.Action action)
    {
        // Raises the press under the action's enum name, so each InputManager.Action name must
        // match an input action name. Handlers run inside this call, which lets tests assert
        // straight after it.
        Rewired.ReInput.players.GetPlayer(0).RaiseButtonPressed(action.ToString());
    }

    protected static void Tap()
    {
        // One full click over two frames: the press is seen on the first and the release on the
        // second. Tests that count taps rely on each call being exactly one click.
        Input.PressMouseButton(0);
        EngineLoop.RunFrame();
        Input.ReleaseMouseButton(0);
        EngineLoop.RunFrame();
    }

    /// <summary>A bonus-kill loot drop, as the bonus kill screen earns it (five ads fill the meter).</summary>
    protected List<WeaponUIModel> EarnLootDrop()
    {
        for (var i = 0; i < 5; i++)
        {
            Game.UIGameModel.WatchedAd();
        }
        return Game.UIGameModel.GetWeaponLootDrop();
    }

    /// <summary>The animator's controller reaches a state (the controllers are assets, not in the source).</summary>
    protected static void Reach(Animator animator, string state, int layer = 0)
    {
        // Play jumps straight to the state. The two frames let the animator enter it before the
        // test reads the popup again.
        animator.Play(state, layer);
        EngineLoop.RunFrames(2);
    }
}

public class UIPopupTests : UIWorkflowTestBase
{
    [Test]
    public void RewardRevealOpensTheCrateByTapsThenEquipsOkaysAndOkaysAllTheLoot()
    {
        LoadUI();
        // Three drops are joined. The test expects two reveals to leave one item, so each drop
        // here holds a single weapon. The popup receives its own copy of the list.
        var loot = EarnLootDrop().Concat(EarnLootDrop()).Concat(EarnLootDrop()).ToList();
        var popup = UI._rewardRevealPopup;
        popup.ShowRewardDrop(new List<WeaponUIModel>(loot));
        Reach(popup._animator, "Idle");

        // Each tap cracks the crate a step further: the test expects eleven taps to reach
        // DamageState 4 and a twelfth to reach 5.
        for (var i = 0; i < 11; i++)
        {
            Tap();
        }
        Assert.That(popup._animator.GetInteger("DamageState"), Is.EqualTo(4));
        Tap();
        Assert.That(popup._animator.GetInteger("DamageState"), Is.EqualTo(5));

        // Items appear only through this animation event, which the test calls by hand as the
        // animator would. The first item also offers OK-all.
        popup.AnimEvent_SpawnNextItem();
        Reach(popup._animator, "Item_Idle");
        Assert.That(popup._title.text, Is.EqualTo(loot[0].Name_BabelID));
        Assert.That(popup._okAllButton.gameObject.activeSelf, Is.True);
        popup._equipButton.onClick.Invoke();
        Assert.That(Game.UIGameModel.CurrentWeapon, Is.SameAs(loot[0]));

        // Pressing OK on the second item keeps the weapon equipped from the first.
        popup.AnimEvent_SpawnNextItem();
        popup._okButton.onClick.Invoke();
        Assert.That(Game.UIGameModel.CurrentWeapon, Is.SameAs(loot[0]));
        Assert.That(popup.GetRemainingLootItemsToReveal(), Is.EqualTo(1));

        popup.AnimEvent_SpawnNextItem();
        Assert.That(popup._title.text, Is.EqualTo(loot[2].Name_BabelID));
        // OK-all on the last item sets Complete, but the popup turns off only once the animator is
        // in Complete.
        popup._okAllButton.onClick.Invoke();
        Assert.That(popup._animator.GetBool("Complete"), Is.True);
        Reach(popup._animator, "Complete");
        Assert.That(popup.IsEnabled(), Is.False);
    }

    [Test]
    public void MotherMessageRevealsQueuedMessagesAndTheirButtonsCancelConfirmOrTimeThemOut()
    {
        LoadUI();
        var popup = UI._motherMessagePopup;
        var dismissed = new List<string>();
        // Records each dismissal, in order, as the message text and its dismiss state.
        Msg.OnMessageDismissed record = (m, state) => dismissed.Add(m._message + ":" + state);
        // A yes/no question followed by an OK-only message. Both wait in the queue until the
        // reveal animation event fires.
        popup.QueueMessage("ask", UIMotherMessagePopup.Emote.Happy, "yes", UIMotherMessagePopup.Emote.Excited, "no", UIMotherMessagePopup.Emote.Grumpy, true, record);
        popup.QueueMessage("tell", UIMotherMessagePopup.Emote.Happy, "ok", UIMotherMessagePopup.Emote.Sleepy, true, record);
        EngineLoop.RunFrame();
        // Text appears only when the reveal event arrives, so the test sends the event after a
        // frame.
        popup.AnimationEvent_RevealNextMessage();
        Assert.That(popup.IsShowingMessage(), Is.True);
        Assert.That(popup._motherMessageText.text, Is.EqualTo("ask"));
        Assert.That(popup._cancelButton.gameObject.activeSelf, Is.True);

        // Cancel answers the question only; the next message takes its place and waits for its own answer.
        PressNow(InputManager.Action.Cancel);
        Assert.That(dismissed, Is.EqualTo(new[] { "ask:CancelClicked" }));
        popup.AnimationEvent_RevealNextMessage();
        Assert.That(popup._motherMessageText.text, Is.EqualTo("tell"));
        Assert.That(popup._cancelButton.gameObject.activeSelf, Is.False);

        // On an Ok-only message Cancel confirms; with nothing left, the popup plays its dismiss.
        PressNow(InputManager.Action.Cancel);
        Assert.That(dismissed.Last(), Is.EqualTo("tell:ConfirmClicked"));
        Assert.That(popup.IsMessageQueued(), Is.False);
        popup.AnimationEvent_DismissMessageComplete();
        Assert.That(popup.IsShowingMessage(), Is.False);

        // A timer message has no buttons. It dismisses itself 0.5 s after showing, with the emote
        // given after the timeout.
        popup.QueueMessage("wait", UIMotherMessagePopup.Emote.Sleepy, 0.5f, UIMotherMessagePopup.Emote.Worried, false, record);
        // Twenty frames is a third of a second at 60 per second, short of the 0.5 s timer, so the
        // Confirm press lands while the message is still up. Twenty more frames pass the timer.
        EngineLoop.RunFrames(20);
        PressNow(InputManager.Action.Confirm);
        Assert.That(dismissed.Last(), Is.EqualTo("tell:ConfirmClicked"), "a timer message has no button to press");
        EngineLoop.RunFrames(20);
        Assert.That(dismissed.Last(), Is.EqualTo("wait:Timeout"));
    }

    [Test]
    public void ATimedOutMessageShowsItsTimeoutEmoteAndMakesWayForTheNextOrIsDismissed()
    {
        LoadUI();
        var popup = UI._motherMessagePopup;
        // Idle sleep is pushed to 10 s, well past the frames this test runs, so only the message
        // timers change the emote.
        popup._secondsIdleBeforeSleep = 10f;
        popup.QueueMessage("wait", UIMotherMessagePopup.Emote.Sleepy, 0.5f, UIMotherMessagePopup.Emote.Worried, false, null);
        popup.QueueMessage("next", UIMotherMessagePopup.Emote.Happy, 0.5f, UIMotherMessagePopup.Emote.Scared, false, null);
        // Forty frames pass the first timer. With a message still queued, the popup moves on
        // instead of dismissing, and the reveal event brings in the second message.
        EngineLoop.RunFrames(40);
        popup.AnimationEvent_RevealNextMessage();
        Assert.That(popup._motherMessageText.text, Is.EqualTo("next"));
        // The second message times out with nothing behind it, so it shows its own timeout emote,
        // Scared, and the popup starts its dismiss.
        EngineLoop.RunFrames(40);
        Assert.That(popup._animator_MrsVoorhees.GetBool("Scared"), Is.True);
        Assert.That(popup._animator_Popup.GetBool(popup._animParam_DismissMessage), Is.True);
        popup.AnimationEvent_DismissMessageComplete();
        Assert.That(popup.IsShowingMessage() || popup.IsMessageQueued(), Is.False);
    }

    [Test]
    public void AskingMotherInALevelOffersHintAndSkipAndSkippingMovesToTheNextLevel()
    {
        LoadUI();
        // The first two levels of the first episode; skipping level 0 must land on level 1.
        var levels = Game.UIGameModel.Series[0].Episodes[0].Levels;
        UI.StartPlay(levels[0]);
        UI.ShowHud();
        var mother = UI._motherMessagePopup;
        var help = UI._motherMessageSkipLevelControllerPopup;

        // Round 0 asks for a hint and round 1 skips the level. Each round raises the help action
        // and reveals mother's message with the hint card. It then presses one button, reveals the
        // answer and confirms it away.
        for (var round = 0; round < 2; round++)
        {
            PressNow(InputManager.Action.Gameplay_MotherHelp);
            EngineLoop.RunFrame();
            mother.AnimationEvent_RevealNextMessage();
            Reach(mother._animator_Popup, "Revealed_Idle");
            // The help popup opens alongside the message once it reaches Revealed_Idle, and either
            // button closes it and its hint card at once.
            Assert.That(help.IsEnabled() && help._hintCardRoot.activeSelf, Is.True);
            (round == 0 ? help._getHintButton : help._skipLevelButton).onClick.Invoke();
            Assert.That(help.IsEnabled() || help._hintCardRoot.activeSelf, Is.False);
            mother.AnimationEvent_RevealNextMessage();
            Assert.That(mother._motherMessageText.text, Is.EqualTo(round == 0 ? levels[0].Hint_BabelID : help._skipLevelResonseLocId));
            Assert.That(Game.LevelRunner.UsedHint, Is.True);
            mother._confirmButton.onClick.Invoke();
            mother.AnimationEvent_DismissMessageComplete();
        }
        // Skipping moved play to the next level without marking the skipped level complete.
        Assert.That(Game.UIGameModel.PlayingLevel, Is.SameAs(levels[1]));
        Assert.That(levels[0].Completed, Is.False);
    }

    [Test]
    public void ResetProgressAsksFirstAndOnlyConfirmResetsTheGame()
    {
        LoadUI();
        var popup = UI._genericPopup;
        // A flag set before the reset shows whether progress was cleared: it is kept after Cancel
        // and reads null after Confirm.
        Game.UIGameModel.SetFlag("played", true);
        UI.ShowSettingsPopup();
        UI._settingsPopup._resetProgressButton.onClick.Invoke();
        Assert.That(popup.IsEnabled(), Is.True);
        Assert.That(popup._message.text, Is.EqualTo(popup._resetProgressMessage));
        Assert.That(popup._cancelButton.gameObject.activeSelf, Is.True);

        // The Cancel press goes only to the top dialog.
        PressNow(InputManager.Action.Cancel);
        EngineLoop.RunFrames(2);
        Assert.That(popup.IsEnabled(), Is.False);
        Assert.That(Game.UIGameModel.GetFlag("played"), Is.True);
        Assert.That(UI._settingsPopup.IsEnabled(), Is.True, "the cancel press was the dialog's");

        UI._settingsPopup._resetProgressButton.onClick.Invoke();
        popup._confirmButton.onClick.Invoke();
        // Ten frames let the reset run and the dialog close before the flag is read.
        EngineLoop.RunFrames(10);
        Assert.That(popup.IsEnabled(), Is.False);
        Assert.That(Game.UIGameModel.GetFlag("played"), Is.Null);

        // The in-app purchasing notice has no Cancel button, and Confirm closes it.
        popup.ShowInAppPurchasingInactive();
        Assert.That(popup._cancelButton.gameObject.activeSelf, Is.False);
        PressNow(InputManager.Action.Confirm);
        EngineLoop.RunFrame();
        Assert.That(popup.IsEnabled(), Is.False);
    }

    [Test]
    public void RatingSelectSetsGoreAtOnceForRAndAfterAConfirmationForPG()
    {
        LoadUI();
        var popup = UI._ratingSelectPopup;
        var chosen = new List<bool>();
        // The rating question is due until it has been shown once, and showing it clears that.
        Assert.That(UI.ShouldShowRatingsSelect(), Is.True);
        UI.ShowRatingSelectPopup(chosen.Add);
        Assert.That(UI.ShouldShowRatingsSelect(), Is.False);
        // Choosing R turns gore on at once and reports true to the callback.
        popup._rButton.onClick.Invoke();
        EngineLoop.RunFrame();
        Assert.That(Game.Settings.GoreOn.Value, Is.True);
        Assert.That(chosen, Is.EqualTo(new[] { true }));
        Assert.That(popup.IsEnabled(), Is.False);

        UI.ShowRatingSelectPopup(chosen.Add);
        // Choosing PG first asks for confirmation through the generic popup. Cancel returns to the
        // rating popup without reporting a choice, while Confirm turns gore off and reports false.
        popup._pgButton.onClick.Invoke();
        Assert.That(UI._genericPopup.IsEnabled(), Is.True);
        UI._genericPopup._cancelButton.onClick.Invoke();
        EngineLoop.RunFrames(2);
        Assert.That(popup.IsEnabled(), Is.True);
        Assert.That(chosen.Count, Is.EqualTo(1));

        popup._pgButton.onClick.Invoke();
        UI._genericPopup._confirmButton.onClick.Invoke();
        EngineLoop.RunFrame();
        Assert.That(Game.Settings.GoreOn.Value, Is.False);
        Assert.That(chosen, Is.EqualTo(new[] { true, false }));
        Assert.That(popup.IsEnabled(), Is.False);
    }

    [Test]
    public void EndGameLeadsToCreditsAndTheirFadeOutBackToTheTitleScreen()
    {
        LoadUI();
        var endGame = UI._endGamePopup;
        var credits = UI._creditsPopup;
        // The end screen ignores taps until its intro reaches Idle. After that, one tap opens the
        // credits and the next starts their fade out.
        UI.ShowEndGamePopup();
        Tap();
        Assert.That(credits.IsEnabled(), Is.False, "the end screen waits for its intro");
        Reach(endGame._animator, "Idle");
        Tap();
        Assert.That(credits.IsEnabled(), Is.True);

        Tap();
        Assert.That(credits._animator.GetBool("FadeOut"), Is.True);
        // The fade-out event, sent here by hand, closes the end screen and returns to the title.
        // The credits close only when layer 1 reaches FadeOut_Complete.
        credits.OnCreditsFadeoutTriggered();
        EngineLoop.RunFrame();
        Assert.That(endGame.IsEnabled(), Is.False);
        Assert.That(UI.ActiveScreen, Is.SameAs(UI._titleScreen));
        Reach(credits._animator, "FadeOut_Complete", 1);
        Assert.That(credits.IsEnabled(), Is.False);

        // Opened from settings, the credits close on their own once the animator reaches Complete.
        UI._settingsPopup._creditsButton.onClick.Invoke();
        Assert.That(credits.IsEnabled(), Is.True);
        Reach(credits._animator, "Complete");
        Assert.That(credits.IsEnabled(), Is.False, "credits close when they run out");
    }

    [Test]
    public void WaitingIconAndFrontendMusicHideOnlyOnceTheirOutroEnds()
    {
        LoadUI();
        var icon = UI._waitingIconPopup;
        // Hiding clears the Waiting bool, but the icon stays enabled until its animator is back in
        // Idle.
        UI.ShowWaitingIcon();
        Assert.That(icon._animator.GetBool("Waiting"), Is.True);
        UI.HideWaitingIcon();
        EngineLoop.RunFrames(3);
        Assert.That(icon._animator.GetBool("Waiting"), Is.False);
        Assert.That(icon.IsEnabled(), Is.True);
        Reach(icon._animator, "Idle");
        Assert.That(icon.IsEnabled(), Is.False);

        var music = UI._frontendMusic;
        var source = music._audioSources[0];
        Assert.That(music.IsEnabled() && source.isPlaying, Is.True, "the title screen plays the frontend music");
        // Hiding fades the music. After 15 frames, a quarter second at 60 per second, it is still
        // enabled at about half volume. Twenty frames later it is disabled and no longer playing.
        music.Hide();
        EngineLoop.RunFrames(15);
        Assert.That(music.IsEnabled(), Is.True);
        Assert.That(source.volume, Is.EqualTo(0.5f).Within(0.05f));
        EngineLoop.RunFrames(20);
        Assert.That(music.IsEnabled() || source.isPlaying, Is.False);
    }

    [Test]
    public void UnpluggingThePlayersControllerShowsTheNoticeUntilOk()
    {
        LoadUI();
        var popup = UI._controllerDisconnectPopup;
        var joystick = Rewired.ReInput.controllers.SimulateJoystickConnected();
        // Rewired gives a plugged-in joystick to the player.
        Rewired.ReInput.players.GetPlayer(0).controllers.AddController(joystick, true);
        // Losing the player's joystick opens the notice with its disconnected message.
        Rewired.ReInput.controllers.SimulateJoystickDisconnected(joystick);
        Assert.That(popup.IsEnabled(), Is.True);
        Assert.That(popup._message.text, Is.EqualTo(popup._controllerDisconnectedMessage));

        // With a generic popup opened after the notice, Confirm still goes to the notice first and
        // the generic popup stays open.
        UI._genericPopup.ShowInAppPurchasingInactive();
        PressNow(InputManager.Action.Confirm);
        Assert.That(UI._genericPopup.IsEnabled(), Is.True, "the notice takes the input first");

        popup._confirmButton.onClick.Invoke();
        EngineLoop.RunFrame();
        Assert.That(popup.IsEnabled(), Is.False);
    }

    [Test]
    public void MurderMarathonShowsItsRecordsAndPlayAsksTheRatingOnceThenStarts()
    {
        LoadUI();
        // One marathon played with 3 kills gives a best streak of 3, one game played and 3 overall
        // kills.
        Game.UIGameModel.PlayedMurderMarathon(3);
        var screen = UI._murderMarathonScreen;
        screen.Show();
        Assert.That(UI.ActiveScreen, Is.SameAs(screen));
        Assert.That(screen._bestStreakValue.text, Is.EqualTo("3"));
        Assert.That(screen._timesPlayedValue.text, Is.EqualTo("1"));
        Assert.That(screen._overallKillsValue.text, Is.EqualTo("3"));

        // Cancel leaves for the title. Confirm plays, but the unanswered rating question comes
        // first and takes the next Confirm, and only choosing R starts the blood transition.
        PressNow(InputManager.Action.Cancel);
        Assert.That(UI.ActiveScreen, Is.SameAs(UI._titleScreen));
        screen.Show();
        PressNow(InputManager.Action.Confirm);
        Assert.That(UI._ratingSelectPopup.IsEnabled(), Is.True);
        PressNow(InputManager.Action.Confirm);
        Assert.That(UI.IsBloodTransitionActive(), Is.False, "the rating popup holds the press");
        UI._ratingSelectPopup._rButton.onClick.Invoke();
        Assert.That(UI.IsBloodTransitionActive(), Is.True);
    }

    [Test]
    public void DailyDeathScreenMarksTheStreakAndPlayGoesToCharacterSelect()
    {
        LoadUI();
        var screen = UI._dailyDeathScreen;
        // Opened from the title, the streak marks start in their Initial state and the streak text
        // shows its progress id.
        screen.ShowFromTitleScreen();
        var marks = screen._streakMarkRoots.Select(r => r._streakMark._animator).ToList();
        Assert.That(marks.Count(a => a.GetBool("Initial")), Is.EqualTo(13));
        Assert.That(screen._streakText.text, Is.EqualTo(screen._streakProgressLocID));
        Assert.That(UI._frontendPlayButton.gameObject.activeSelf, Is.True);

        // Play goes on to character select, and Cancel goes back to the title.
        UI._frontendPlayButton.onClick.Invoke();
        Assert.That(UI.ActiveScreen, Is.SameAs(UI._characterSelectScreen));
        screen.ShowFromTitleScreen();
        PressNow(InputManager.Action.Cancel);
        Assert.That(UI.ActiveScreen, Is.SameAs(UI._titleScreen));

        // Today's level won: back on the screen, the first mark plays its completion.
        screen.ShowFromTitleScreen();
        // Winning today's level and reopening from the level's end plays the completion on the
        // first mark only and raises the streak to 1.
        Game.LevelRunner.SetLevel(Game.UIGameModel.GetDailyDeathLevel());
        Game.LevelRunner.StartPlay();
        Game.LevelRunner.WinLevel();
        screen.ShowFromEndOFDailyDeathLevel();
        Assert.That(marks[0].GetBool("ToComplete") && !marks[1].GetBool("ToComplete"), Is.True);
        Assert.That(Game.UIGameModel.CurrentStreak, Is.EqualTo(1));
    }
}
