/*
 * Checks UI code driven by polled input and by time: the title screen's press-start, pad-only
 * navigation in the pause menu, the FPS readout and the UI sound bank. The EngineLoop methods are
 * imported statically, so RunFrame and RunFrames step frames directly. Tests that end by checking
 * Errors also require it to be empty.
 */
using System.Linq;
using Config;
using GameState.Levels;
using NUnit.Framework;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static UnityEngine.EngineLoop;

/// <summary>The screens' helpers and the polled input: a pad's button, a held action, the FPS readout, the SFX bank.</summary>
public class UIRemainingTests : UITestBase
{
    [Test]
    public void PressStartOnTheSteamTitleScreenTakesThePadAndLeadsToTheMenu()
    {
        LoadUI();
        var title = (UITitleScreenSteam)UI._titleScreen;
        Animate(title._animator);
        RunFrames(5);
        var pad = ReInput.controllers.SimulateJoystickConnected();
        // Any button on a new, unassigned pad counts as press start: after one frame the title
        // tweens out and player 0 owns the pad.
        pad.SimulateAnyButtonDown();
        RunFrame();

        Assert.That(title._animator.GetBool("PressStartTweenOut"), Is.True);
        Assert.That(ReInput.players.GetPlayer(0).controllers.ContainsController(ControllerType.Joystick, pad.id), Is.True);
        Animate(title._animator);
        Animate(title._animator);
        Assert.That(title._animator.GetBool("MenuIdle"), Is.True);
        Assert.That(Errors, Is.Empty);
    }

    [Test]
    public void PadNavigationInThePauseMenuFollowsTheLinksOnlyOnceAPadWasUsed()
    {
        LoadUI();
        var pause = UI._pauseMenuPopup;
        var first = pause._controllerNavigation._defaultSelection;
        // An explicit down link from the default selection to Quit makes a followed link easy to
        // detect.
        first.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnDown = pause._quitButton };
        pause.Show();
        RunFrame();

        // Last used by mouse: a down press moves nothing.
        Press(InputManager.Action.Navigate_Down);
        Assert.That(EventSystem.current.currentSelectedGameObject, Is.Not.SameAs(pause._quitButton.gameObject));
        // After a pad button and the InputManager's active-controller check, the same down press
        // follows the link.
        var pad = ReInput.controllers.SimulateJoystickConnected();
        pad.SimulateAnyButtonDown();
        RunFrame();
        InputManager._instance.FindActiveControllerOnButtonPress();
        Press(InputManager.Action.Navigate_Down);
        Assert.That(EventSystem.current.currentSelectedGameObject, Is.SameAs(pause._quitButton.gameObject));
        Assert.That(Errors, Is.Empty);
    }

    [Test]
    public void TheFpsCounterShowsTheFrameRateAndTheSoundBankPlaysAKeysClipAtAPitchInItsRange()
    {
        LoadUI();
        var fps = new GameObject("Fps", typeof(RectTransform));
        fps.AddComponent<TextMeshProUGUI>();
        fps.AddComponent<UIFpsCounter>();
        // Ten frames at the loop's steady rate are expected to read 60 FPS.
        RunFrames(10);
        Assert.That(fps.GetComponent<TextMeshProUGUI>().text, Is.EqualTo("60 FPS"));

        var bank = new GameObject("Bank").AddComponent<UISoundEffectBank>();
        bank._audioClipDictionary = new UISoundEffectBank.AudioClipListDictionary();
        var clip = new AudioClip();
        var list = new UISoundEffectBank.AudioClipList();
        list._audioClips.Add(new UISoundEffectBank.AudioClipWithParams { _pitchRangeMin = 1.1f, _pitchRangeMax = 1.2f, _audioClip = clip });
        bank._audioClipDictionary.dictionary.Add("slash", list);
        var source = AudioManagerBehaviour.Instance.UISoundEffectBankAudioSource;
        // An unknown key plays nothing. The known key plays its single clip once as a one-shot, at
        // a pitch within that clip's 1.1 to 1.2 range.
        bank.AnimEvent_PlaySFX("none");
        bank.AnimEvent_PlaySFX("slash");
        Assert.That(source.oneShots, Is.EqualTo(new[] { clip }));
        Assert.That(source.pitch, Is.InRange(1.1f, 1.2f));
    }
}
