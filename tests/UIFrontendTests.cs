/*
 * Drives the frontend the way a player would: splash to title, both title screen variants, episode
 * browsing, buying and unlocking, level select and character select. Each test calls LoadUI, then
 * acts through onClick, Rewired presses, scroll snap next and previous calls or animator state
 * callbacks called directly, running EngineLoop frames where a screen needs time to tween.
 * Assertions read UIManager's ActiveScreen and PreviousScreen, the shared play, pay-to-unlock and
 * back buttons, animator booleans and the captured Logs and Errors. The small helpers find album
 * cover items by index or by character through UIManager's static instance.
 */
using System.Linq;
using GameState.UIModels;
using NUnit.Framework;
using UnityEngine;

public class UIFrontendTests : UITestBase
{
    [Test]
    public void TheSplashScreenShowsTheTitleScreenOnceItsTimeIsUp()
    {
        LoadUI();
        // A splash screen is added to the loaded scene, which otherwise opens on the title screen.
        var splash = UIWorkflowScene.Add<UISplashScreen>();
        // With one second shown plus half a second of ease-out, the first 50 frames still fall
        // within the splash and the 60 after carry it past its ease-out.
        splash._secondsToShow = 1f;
        splash.tweenPanelSettings._secondsToEaseOut = 0.5f;
        splash.Show();

        EngineLoop.RunFrames(50);
        Assert.That(UI.ActiveScreen, Is.SameAs(splash));
        EngineLoop.RunFrames(60);

        Assert.That(UI.ActiveScreen, Is.SameAs(UI._titleScreen));
        // Had the title been shown a second time, PreviousScreen would be the title itself rather
        // than the splash.
        Assert.That(UI.PreviousScreen, Is.SameAs(splash), "the title screen was shown more than once");
    }

    [Test]
    public void TheSteamTitleScreenWaitsForPressStartAndItsMenuLeadsToEpisodeSelectAndSettings()
    {
        LoadUI();
        var title = (UITitleScreenSteam)UI._titleScreen;
        // The title animator is first run past its opening clip so the checks see the press-start
        // state.
        Animate(title._animator);
        EngineLoop.RunFrames(5);

        // No button has gone down: the press-start prompt stays and the menu takes no click.
        Assert.That(title._animator.GetBool("PressStartIdle"), Is.True);
        Assert.That(title._animator.GetBool("PressStartTweenOut"), Is.False);
        // This click comes before any button press, so the title screen must stay active.
        title._playButton.onClick.Invoke();
        EngineLoop.RunFrames(2);
        Assert.That(UI.ActiveScreen, Is.SameAs(title));

        // Back from episode select the menu tweens in at once.
        UI._episodeSelectScreen.Show();
        // The back click returns to the title and sets MenuTweenIn in the same call, before any
        // frame runs.
        UI._frontendBackButton.onClick.Invoke();
        Assert.That(title._animator.GetBool("MenuTweenIn"), Is.True);
        EngineLoop.RunFrame();
        // The settings button opens the settings popup over the title after two frames; it is
        // hidden again before play is tried.
        title._settingsButton.onClick.Invoke();
        EngineLoop.RunFrames(2);
        Assert.That(UI._settingsPopup.gameObject.activeSelf, Is.True);
        UI._settingsPopup.Hide();
        EngineLoop.RunFrames(2);

        title._playButton.onClick.Invoke();
        // The play click only starts the menu tween-out; episode select is shown in the frames
        // that follow.
        Assert.That(title._animator.GetBool("MenuTweenOut"), Is.True);
        EngineLoop.RunFrames(2);

        Assert.That(UI.ActiveScreen, Is.SameAs(UI._episodeSelectScreen));
        Assert.That(Errors, Is.Empty);
    }

    [Test]
    public void TheHandheldTitleScreenOpensTheChosenScreenWhenItsAnimationIdles()
    {
        LoadUI();
        // The handheld prefab is spawned by hand under the title root and made UIManager's title
        // screen, since loading spawns the Steam variant.
        var title = Object.Instantiate(UI._titleScreenHandHeldPrefab, UI._titleScreenRoot.transform).GetComponent<UITitleScreen>();
        title.Initialize();
        UI._titleScreen = title;
        // The idle state behaviour is created as a ScriptableObject and its OnStateEnter is called
        // directly, with a default state info and layer 0, whenever the test needs the animator to
        // reach idle.
        var idle = ScriptableObject.CreateInstance<AnimState_TitleScreenIdle>();
        title.Show();
        Assert.That(title._animator.GetBool("TweenIn"), Is.True);
        // The daily death button shows exactly when the game model's ShowLevelSelect is true.
        Assert.That(title._dailyDeathButton.gameObject.activeSelf, Is.EqualTo(Game.UIGameModel.ShowLevelSelect));
        idle.OnStateEnter(title._animator, default(AnimatorStateInfo), 0);
        // Reaching idle after the tween-in is what shows the settings gear.
        Assert.That(UI._settingGear.gameObject.activeSelf, Is.True);

        title._playButton.onClick.Invoke();
        // Play was chosen first; this click comes while the screen is tweening out, so the next
        // idle must still open episode select.
        title._murderMarathonButton.onClick.Invoke();
        idle.OnStateEnter(title._animator, default(AnimatorStateInfo), 0);

        Assert.That(UI.ActiveScreen, Is.SameAs(UI._episodeSelectScreen), "a click while tweening out changes nothing");
        Assert.That(Errors, Is.Empty);
    }
}
public class UIEpisodeTests : UITestBase
{
    static UIEpisodeAlbumCoverItem Cover(int index)
    {
        // The item is cast to an album cover, so an item of any other type throws
        // InvalidCastException.
        return (UIEpisodeAlbumCoverItem)UIManager._instance._episodeSelectScreen._episodeSelectScrollViewScrollRectSnap.Items[index];
    }

    // Episode 2 is unlocked by the body count of a won level, then episode select is shown.
    GameState.UIModels.EpisodeUIModel UnlockSecondEpisodeByKills()
    {
        LoadUI();
        StartLevel();
        var episode = Game.UIGameModel.Series[0].Episodes[1];
        // Exactly KillsToUnlock is added to the current character, so the threshold is met with no
        // margin.
        GameState.GameStateBehaviour.DevelopmentUseOnlyMuthafuckas.AddToCharacterBodyCount(Game.UIGameModel.CurrentCharacter, episode.KillsToUnlock);
        // The level is won before episode select is shown, so the screen is built with the raised
        // count.
        Game.LevelRunner.WinLevel();
        UI._episodeSelectScreen.Show();
        return episode;
    }

    [Test]
    public void EpisodeSelectBrowsesTheEpisodesAndPlaysTheSelectedOneThroughCharacterSelect()
    {
        LoadUI();
        var screen = UI._episodeSelectScreen;
        screen.Show();
        EngineLoop.RunFrames(2);
        // Episode select opens on the first episode of the first series.
        Assert.That(screen.SelectedEpisode, Is.SameAs(Game.UIGameModel.Series[0].Episodes[0]));
        Assert.That(UI._frontendPlayButton.gameObject.activeSelf && !UI._frontendPayToUnlockButton.gameObject.activeSelf, Is.True);
        Assert.That(Cover(0)._animator.GetBool("Unlocked"), Is.True, "the first episode shows as unlocked");

        // A locked episode offers its purchase, its panel telling the body count that unlocks it.
        screen._episodeSelectScrollViewScrollRectSnap.OnNextButtonClicked();
        // The second episode starts locked in the test data.
        Assert.That(screen.SelectedEpisode.Locked, Is.True);
        // Both checks in one: the play button is hidden and pay-to-unlock is shown.
        Assert.That(UI._frontendPlayButton.gameObject.activeSelf || !UI._frontendPayToUnlockButton.gameObject.activeSelf, Is.False);
        // The panel title joins the word locked and KillsToUnlock with a space, so a change to
        // that format fails here.
        Assert.That(Cover(1).GetComponentInChildren<UILockedEpisodePanel>()._title.text, Is.EqualTo("locked " + screen.SelectedEpisode.KillsToUnlock));
        Assert.That(Cover(1)._animator.GetBool("Locked"), Is.True);
        // Viewing the locked episode logs this analytics line, matched in full against Logs.
        Assert.That(Logs, Has.Member("UnityAnalytics EpisodeSelect_ViewedEpisode: episode=TestEpisode_0_1"));

        screen._episodeSelectScrollViewScrollRectSnap.OnPreviousButtonClicked();
        // Back on the unlocked first episode, play goes to character select and also sets the
        // level runner's level to that episode's selected level.
        UI._frontendPlayButton.onClick.Invoke();

        Assert.That(UI.ActiveScreen, Is.SameAs(UI._characterSelectScreen));
        Assert.That(UI.SelectedLevel, Is.SameAs(Game.UIGameModel.Series[0].Episodes[0].SelectedLevel));
        Assert.That(Game.LevelRunner.LevelID, Is.EqualTo(UI.SelectedLevel.ID));
        Assert.That(Errors, Is.Empty);
    }

    [Test]
    public void ConfirmOnALockedEpisodeBuysItAndARefusedPurchaseLeavesItLocked()
    {
        LoadUI();
        var screen = UI._episodeSelectScreen;
        screen.Show();
        // Moving to the locked episode makes Confirm act as a purchase.
        screen._episodeSelectScrollViewScrollRectSnap.OnNextButtonClicked();

        // The Steam store stand-in answers every purchase unpaid.
        Press(InputManager.Action.Confirm);

        // Opening the waiting icon logs this MenuInteraction line with an empty detail.
        Assert.That(Logs, Has.Member("UnityAnalytics MenuInteraction: screen=WaitingIconPopup, interaction=MenuOpened, detail="));
        Assert.That(UI._waitingIconPopup._animator.GetBool("Waiting"), Is.False, "the waiting icon goes");
        // After the refused purchase the episode stays locked and the screen still offers to buy
        // it.
        Assert.That(screen.SelectedEpisode.Locked && UI._frontendPayToUnlockButton.gameObject.activeSelf, Is.True);
        Assert.That(UI.ActiveScreen, Is.SameAs(screen));
        Assert.That(Errors, Is.Empty);
    }

    [Test]
    public void AnEpisodeUnlockedByKillsPlaysItsUnlockOnceItsCoverIsCenteredAndPlaysItsFirstLevelWithItsCharacter()
    {
        var episode = UnlockSecondEpisodeByKills();
        var screen = UI._episodeSelectScreen;

        screen._episodeSelectScrollViewScrollRectSnap.OnNextButtonClicked();
        // The next click alone does not start the unlock animation.
        Assert.That(Cover(1)._animator.GetBool("Unlocking"), Is.False, "the unlock waits for the cover to be centered");
        EngineLoop.RunFrame();
        // One frame later, with the cover settled in the center, Unlocking is set.
        Assert.That(Cover(1)._animator.GetBool("Unlocking"), Is.True);

        // Leaving the cover mid-animation finishes its unlock, which offers the episode's character.
        screen._episodeSelectScrollViewScrollRectSnap.OnPreviousButtonClicked();
        // Moving away sets the unlock view state to Unlocked at once, without waiting for the
        // animation.
        Assert.That(episode.UnlockViewState, Is.EqualTo(UnlockViewState.Unlocked));
        Assert.That(Cover(1)._animator.GetBool("Unlocked"), Is.True);
        UI._frontendPlayButton.onClick.Invoke();
        // Play on the newly unlocked episode preselects its DefaultCharacter.
        Assert.That(UI._characterSelectScreen.SelectedCharacter, Is.SameAs(episode.DefaultCharacter));

        // Back from character select and forward to the same episode again: this time play loads
        // its first level.
        UI._frontendBackButton.onClick.Invoke();
        EngineLoop.RunFrames(2);
        screen._episodeSelectScrollViewScrollRectSnap.OnNextButtonClicked();
        UI._frontendPlayButton.onClick.Invoke();
        Assert.That(Game.LevelRunner.LevelID, Is.EqualTo(episode.Levels[0].ID));
        Assert.That(Errors, Is.Empty);
    }

    [Test]
    public void LeavingAnEpisodeBeforeItsCoverIsCenteredFinishesItsUnlockWhichDoesNotPlayLater()
    {
        var episode = UnlockSecondEpisodeByKills();
        var screen = UI._episodeSelectScreen;

        screen._episodeSelectScrollViewScrollRectSnap.OnNextButtonClicked();
        // Next and previous run with no frame between, so the cover is never centered.
        screen._episodeSelectScrollViewScrollRectSnap.OnPreviousButtonClicked();
        Assert.That(episode.UnlockViewState, Is.EqualTo(UnlockViewState.Unlocked));
        // The frames after leaving confirm the unlock animation is not started late.
        EngineLoop.RunFrames(2);
        Assert.That(Cover(1)._animator.GetBool("Unlocking"), Is.False);
        Assert.That(Errors, Is.Empty);
    }
}

public class UILevelAndCharacterSelectTests : UITestBase
{
    [Test]
    public void LevelSelectListsTheEpisodesLevelsAndPlaysTheChosenOne()
    {
        LoadUI();
        // Everything is unlocked so any level row can be chosen.
        GameState.GameStateBehaviour.DevelopmentUseOnlyMuthafuckas.UnlockEverything();
        var episode = Game.UIGameModel.Series[0].Episodes[0];
        UI._episodeSelectScreen.Show();
        // The centered cover belongs to the first episode; its level select button opens level
        // select.
        var cover = (UIEpisodeAlbumCoverItem)UI._episodeSelectScreen._episodeSelectScrollViewScrollRectSnap.SelectedItem;
        cover._levelSelectButton.onClick.Invoke();
        EngineLoop.RunFrames(2);

        var screen = UI._levelSelectScreen;
        var rows = screen._contentRoot.GetComponentsInChildren<UILevelSelectListItem>();
        Assert.That(UI.ActiveScreen, Is.SameAs(screen));
        // One row per level, in the episode's level order.
        Assert.That(rows.Select(r => r.LevelModel), Is.EqualTo(episode.Levels));
        // The title is the episode's Name_BabelID with _levelselect appended.
        Assert.That(screen._title.text, Is.EqualTo(episode.Name_BabelID + "_levelselect"));
        // The row of the episode's selected level starts on.
        Assert.That(rows[0]._toggle.isOn, Is.True);

        // Turning one toggle on turns the earlier one off and sets the episode's SelectedLevel.
        rows[2]._toggle.isOn = true;
        Assert.That(episode.SelectedLevel, Is.SameAs(episode.Levels[2]));
        Assert.That(rows[0]._toggle.isOn, Is.False);
        UI._frontendPlayButton.onClick.Invoke();
        EngineLoop.RunFrames(2);

        Assert.That(UI.SelectedLevel, Is.SameAs(episode.Levels[2]));
        Assert.That(UI.ActiveScreen, Is.SameAs(UI._characterSelectScreen));

        // Back from level select goes to episode select; reopening lists each level once.
        cover._levelSelectButton.onClick.Invoke();
        UI._frontendBackButton.onClick.Invoke();
        EngineLoop.RunFrames(2);
        Assert.That(UI.ActiveScreen, Is.SameAs(UI._episodeSelectScreen));
        // The rows from the first opening must be gone, or the child count would be doubled.
        Assert.That(screen._contentRoot.transform.childCount, Is.EqualTo(episode.Levels.Length));
        Assert.That(Errors, Is.Empty);
    }

    [Test]
    public void LockedLevelsCannotBeChosen()
    {
        LoadUI();
        UI._levelSelectScreen.Show();
        var rows = UI._levelSelectScreen._contentRoot.GetComponentsInChildren<UILevelSelectListItem>();
        // Each row is interactable exactly when its level is not locked.
        Assert.That(rows.Select(r => r._toggle.interactable), Is.EqualTo(rows.Select(r => !r.LevelModel.Locked)));
        // With progress as the boot leaves it, every level but one shows a lock.
        Assert.That(rows.Count(r => r._lock.gameObject.activeSelf), Is.EqualTo(rows.Length - 1));
    }

    static UICharacterSelectAlbumCoverItem CharacterItem(CharacterUIModel character)
    {
        // Single throws unless exactly one item holds this character, so a missing or duplicate
        // item fails here.
        return UIManager._instance._characterSelectScreen._scrollRectSnap.Items.Cast<UICharacterSelectAlbumCoverItem>().Single(i => i.CharacterModel == character);
    }

    [Test]
    public void CharacterSelectBrowsesTheCharactersAndPlaysTheLevelWithTheChosenOne()
    {
        LoadUI();
        var screen = UI._characterSelectScreen;
        UI._episodeSelectScreen.Show();
        // Play from episode select opens character select on the first character.
        UI._frontendPlayButton.onClick.Invoke();
        var first = Game.UIGameModel.Characters[0];
        Assert.That(screen.SelectedCharacter, Is.SameAs(first));
        Assert.That(screen._scrollRectSnap.Items.Length, Is.EqualTo(Game.UIGameModel.Characters.Length));
        // Each item's character object sits under that item's character root.
        Assert.That(CharacterItem(first)._character.transform.parent, Is.SameAs(CharacterItem(first)._characterRoot.transform));

        // A dot picks a locked character: it is shown alone, with its purchase offered.
        var locked = Game.UIGameModel.Characters[3];
        // A dot click selects the character in the game model and shows only that item's character
        // root.
        CharacterItem(locked)._uiAlbumCoverGridDot._button.onClick.Invoke();
        Assert.That(Game.UIGameModel.SelectedCharacter, Is.SameAs(locked));
        Assert.That(CharacterItem(locked)._characterRoot.activeSelf && !CharacterItem(first)._characterRoot.activeSelf, Is.True);
        Assert.That(UI._frontendPayToUnlockButton.gameObject.activeSelf && !UI._frontendPlayButton.gameObject.activeSelf, Is.True);
        // Viewing a character logs this analytics line with its ID.
        Assert.That(Logs, Has.Member("UnityAnalytics CharacterSelect_ViewCharacter: character=" + locked.ID));

        screen._scrollRectSnap.OnPreviousButtonClicked();
        // The previous button and then the first character's dot bring the selection back before
        // play.
        CharacterItem(first)._uiAlbumCoverGridDot._button.onClick.Invoke();
        UI._frontendPlayButton.onClick.Invoke();
        Assert.That(UI._levelIntroScreen.gameObject.activeSelf, Is.True, "the level intro covers the change");
        EngineLoop.RunFrames(2);

        Assert.That(Game.LevelRunner.State, Is.EqualTo(GameState.Levels.LevelState.InPlay));
        Assert.That(Game.UIGameModel.CurrentCharacter, Is.SameAs(first));
        // Once play starts, character select and the episode scroll view are both hidden.
        Assert.That(screen.gameObject.activeSelf || UI._episodeSelectScreen._episodeSelectScrollViewScrollRectSnap.gameObject.activeSelf, Is.False);
        Assert.That(Errors, Is.Empty);
    }

    [Test]
    public void CharacterSelectTogglesTheMaskKeepsARefusedPurchaseLockedAndAsksTheRatingBeforeADailyLevel()
    {
        LoadUI();
        var screen = UI._characterSelectScreen;
        UI._episodeSelectScreen.Show();
        UI._frontendPlayButton.onClick.Invoke();
        // A character that comes with no episode and needs no purchase to take its mask off.
        var character = Game.UIGameModel.Characters.Last(c => !c.RequiresPurchase);
        var item = CharacterItem(character);
        item._uiAlbumCoverGridDot._button.onClick.Invoke();
        Assert.That(character.CanUnmask && character.IsMaskOn, Is.True);
        // The unmask button root shows only after a frame.
        EngineLoop.RunFrame();
        Assert.That(item._unmaskButtonRoot.activeSelf && item._unmaskButton._unmaskButton.gameObject.activeSelf, Is.True);

        // The toggle action takes the mask off both in the model and in the animator, and swaps
        // the unmask button for the mask button.
        Press(InputManager.Action.CharacterSelect_ToggleMask);
        Assert.That(character.IsMaskOn || item._animator.GetBool("MaskEnabled"), Is.False);
        Assert.That(item._unmaskButton._maskButton.gameObject.activeSelf && !item._unmaskButton._unmaskButton.gameObject.activeSelf, Is.True);
        item._unmaskButton._maskButton.onClick.Invoke();
        Assert.That(character.IsMaskOn, Is.True);

        // The first character's mask stays on until its episode is completed.
        screen._scrollRectSnap.SelectItem(0, false);
        // The first character is selected here; the same press leaves its mask on.
        Press(InputManager.Action.CharacterSelect_ToggleMask);
        Assert.That(Game.UIGameModel.Characters[0].IsMaskOn, Is.True);

        item._uiAlbumCoverGridDot._button.onClick.Invoke();
        // Back on the chosen character, Confirm tries to buy it; as with episodes the purchase is
        // refused and the waiting icon closes.
        Press(InputManager.Action.Confirm);
        Assert.That(Logs, Has.Member("UnityAnalytics MenuInteraction: screen=WaitingIconPopup, interaction=MenuOpened, detail="));
        Assert.That(UI._waitingIconPopup._animator.GetBool("Waiting"), Is.False);
        Assert.That(character.Locked && UI._frontendPayToUnlockButton.gameObject.activeSelf, Is.True);

        // Cancel on character select goes back to episode select.
        Press(InputManager.Action.Cancel);
        Assert.That(UI.ActiveScreen, Is.SameAs(UI._episodeSelectScreen));

        // From the daily death screen, Play first asks for the rating.
        UI._dailyDeathScreen.Show();
        // Character select is shown over the daily death screen, so play opens the rating popup
        // rather than starting a level.
        screen.Show();
        screen._scrollRectSnap.SelectItem(0, false);
        Assert.That(screen._background.activeSelf, Is.True);
        UI._frontendPlayButton.onClick.Invoke();
        Assert.That(UI._ratingSelectPopup.gameObject.activeSelf, Is.True);
        Assert.That(Errors, Is.Empty);
    }
}
