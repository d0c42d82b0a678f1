/*
 * Drives the settings popup through its widgets and the engine loop to check three things: each
 * row edits its setting, display and quality changes wait until the popup closes, and the values
 * survive a restart. SetUp swaps in a fixed list of two display modes and remembers the quality
 * level. TearDown restores both and returns to 1920x1080 full screen, so every test starts from
 * the same display state.
 */
using NUnit.Framework;
using UnityEngine;

public class UISettingsTests : UIWorkflowTestBase
{
    /// <summary>
    /// Display modes and quality level in force before each test, kept so TearDown can put them
    /// back.
    /// </summary>
    Resolution[] _resolutions;
    int _quality;

    [SetUp]
    public void TwoDisplayModes()
    {
        _resolutions = Screen.resolutions;
        _quality = QualitySettings.GetQualityLevel();
        // Two 60 Hz modes with 1920x1080 first; the first test expects one next step of the
        // resolution combo box to reach 1280 wide.
        Screen.resolutions = new[] { new Resolution { width = 1920, height = 1080, refreshRate = 60 }, new Resolution { width = 1280, height = 720, refreshRate = 60 } };
    }

    [TearDown]
    public void DisplayAsBefore()
    {
        Screen.resolutions = _resolutions;
        // Closing the popup applies 1280x720, and the first test expects the screen to be 1920
        // wide while the popup is still open, so the width is reset here.
        Screen.SetResolution(1920, 1080, true);
        QualitySettings.SetQualityLevel(_quality);
    }

    [Test]
    public void EachKindOfSettingsRowChangesItsSettingAndBackAppliesAndSavesThem()
    {
        LoadUI();
        var popup = UI._settingsPopup;
        var settings = Game.Settings;
        // One step back through the quality names, wrapping at zero: with 6 names and level 0, (0
        // + 6 - 1) % 6 = 5, the last name. Adding the length keeps the left side from going
        // negative.
        var quality = (_quality + QualitySettings.names.Length - 1) % QualitySettings.names.Length;
        var subtitles = settings.SubtitlesOn.Value;
        UI.ShowSettingsPopup();
        // One frame lets the popup finish opening before its widgets are used.
        EngineLoop.RunFrame();

        popup._musicSlider._slider.value = 0.25f;
        popup._gfxQualityComboBox._previousButton.onClick.Invoke();
        popup._resolutionComboBox._nextButton.onClick.Invoke();
        popup._subtitlesToggle._button.onClick.Invoke();
        popup._goreToggle._option1.onClick.Invoke();
        Assert.That(settings.MusicVolume.Value, Is.EqualTo(0.25f));
        Assert.That(popup._gfxQualityComboBox._value.text, Is.EqualTo(QualitySettings.names[quality]));
        Assert.That(settings.Resolution.Value.width, Is.EqualTo(1280));
        Assert.That(settings.SubtitlesOn.Value, Is.EqualTo(!subtitles));
        Assert.That(popup._subtitlesToggle._toggledItem.activeSelf, Is.EqualTo(!subtitles));
        Assert.That(settings.GoreOn.Value, Is.False);
        // The sum checks width and level at once: while the popup stays open, neither the screen
        // nor the quality level has moved.
        Assert.That(Screen.width + QualitySettings.GetQualityLevel(), Is.EqualTo(1920 + _quality), "changes wait for the popup to close");

        // Cancel closes the popup, and the two frames let the close finish and the held display
        // and quality changes apply.
        PressNow(InputManager.Action.Cancel);
        EngineLoop.RunFrames(2);
        Assert.That(popup.IsEnabled(), Is.False);
        Assert.That(Screen.width, Is.EqualTo(1280));
        Assert.That(QualitySettings.GetQualityLevel(), Is.EqualTo(quality));
        Assert.That(settings.Resolution.Value.width, Is.EqualTo(1280), "the display change is the one asked for");

        // Game.Settings is read afresh after Restart rather than through the earlier reference, so
        // these checks see the values present after the restart.
        Restart();
        Assert.That(Game.Settings.MusicVolume.Value, Is.EqualTo(0.25f));
        Assert.That(Game.Settings.SubtitlesOn.Value, Is.EqualTo(!subtitles));
        Assert.That(Game.Settings.GoreOn.Value, Is.False);
    }

    [Test]
    public void ASliderStepStopsAtTheEndsOfItsRangeAndReportsOnce()
    {
        LoadUI();
        var slider = UI._settingsPopup._musicSlider;
        var music = Game.Settings.MusicVolume;
        UI.ShowSettingsPopup();
        EngineLoop.RunFrame();
        var reported = 0;
        // Set before subscribing, so this jump to 0.95 is not counted.
        slider._slider.value = 0.95f;
        slider._onChangeAction += v => reported++;

        // A step from 0.95 must end at exactly 1, shown as "1".
        slider.SelectNextValue();
        Assert.That(music.Value, Is.EqualTo(1f));
        Assert.That(slider._value.text, Is.EqualTo("1"));
        slider.SelectNextValue();
        Assert.That(music.Value, Is.EqualTo(1f));
        // This direct set is counted; stepping down from 0.05 then stops at 0.
        slider._slider.value = 0.05f;
        slider.SelectPreviousValue();
        Assert.That(music.Value, Is.EqualTo(0f));
        // Three reports: 0.95 to 1, the set to 0.05, and 0.05 to 0. The second step at 1 changed
        // nothing and reports nothing.
        Assert.That(reported, Is.EqualTo(3), "one report for each change");
    }

    [Test]
    public void TabsClampAtBothEndsAndABonusCodeIsEnteredOnlyWhenAccepted()
    {
        LoadUI();
        var popup = UI._settingsPopup;
        UI.ShowSettingsPopup();
        Assert.That(popup._videoPage.activeSelf, Is.True);
        // The video page is the first tab, so TabLeft stays on it.
        PressNow(InputManager.Action.Navigate_TabLeft);
        Assert.That(popup._videoPage.activeSelf, Is.True);
        popup._gameTabButton.onClick.Invoke();
        // From the game tab TabRight stays on the game page, and TabLeft moves to the audio page
        // before it.
        PressNow(InputManager.Action.Navigate_TabRight);
        Assert.That(popup._gamePage.activeSelf, Is.True);
        PressNow(InputManager.Action.Navigate_TabLeft);
        Assert.That(popup._audioPage.activeSelf && !popup._gamePage.activeSelf, Is.True);

        popup._bonusCodeButton.onClick.Invoke();
        Assert.That(popup._bonusCodePopup.activeSelf, Is.True);
        // Enter stays disabled until the input field holds text.
        Assert.That(popup._bonusCodePopup_EnterButton.interactable, Is.False);
        popup._bonusCodeInputField.text = "letmein";
        Assert.That(popup._bonusCodePopup_EnterButton.interactable, Is.True);
        popup._bonusCodePopup_EnterButton.onClick.Invoke();
        Assert.That(popup._bonusCodePopup.activeSelf, Is.True, "a code the game rejects leaves the box open");
        popup._bonusCodePopup_CancelButton.onClick.Invoke();
        Assert.That(popup._bonusCodePopup.activeSelf, Is.False);
    }
}
