/*
 * Runs the title screen menu as a small state machine. Button clicks record which mode was picked
 * and start a tween out; OnTitleScreenIdle then returns to Idle and, after a tween out, opens the
 * screen for that mode. SetState stores the state and, for every state but Idle, fires an animator
 * trigger of the same name. OnEnable plays the boot variant of the tween-in when no previous
 * screen exists, and sets which mode buttons and the streak indicator show. The legal text is
 * localized, and the build version string is spliced into it.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UITitleScreen : UIScreen, ILocalizable
{
	public enum State
	{
		Idle,
		TweenInFromBoot,
		TweenIn,
		TweenOut,
		EyesGlow
	}

	private enum Selection
	{
		DailyDeath,
		Story,
		MurderMonthly
	}

	public ControllerNavigation _controllerNavigation;

	public Button _dailyDeathButton;

	public Button _playButton;

	public Button _murderMarathonButton;

	public Button _maskButton;

	public string _buildVersionToken = "[buildversion]";

	public AudioClip _kikikimamama;

	public TextMeshProUGUI _legalText;

	public string _legalTextLocId;

	public Animator _animator;

	public GameObject _dailyDeathIndicator;

	/// <summary>
	/// Mode chosen by the last accepted click; OnTitleScreenIdle reads it once the tween out ends.
	/// </summary>
	private Selection selection;

	private State _state;

	/// <summary>
	/// Counts mask presses for the lifetime of this component and is never reset, so the
	/// achievement report can fire only on the thirteenth press.
	/// </summary>
	private int _maskPressCount;

	public override void Initialize()
	{
		showSettingsGear = false;
		_dailyDeathButton.onClick.AddListener(OnDailyDeathButtonClicked);
		_playButton.onClick.AddListener(OnPlayButtonClicked);
		_murderMarathonButton.onClick.AddListener(OnMurderMarathonButtonClicked);
		_maskButton.onClick.AddListener(OnMaskButtonClicked);
		// Hides the two mode buttons when purchase interfaces are disabled; OnEnable later sets
		// their active state from ShowLevelSelect.
		if (GameState.GameStateBehaviour.Instance.DisablePurchaseInterfaces)
		{
			_dailyDeathButton.gameObject.SetActive(value: false);
			_murderMarathonButton.gameObject.SetActive(value: false);
		}
		SetState(State.Idle);
		DoLocalization();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		_controllerNavigation.HighlightSelected();
		// With no previous screen, this is the first showing since startup, so the boot variant of
		// the tween-in plays.
		if (UIManager._instance.PreviousScreen == null)
		{
			SetState(State.TweenInFromBoot);
		}
		else
		{
			SetState(State.TweenIn);
		}
		_dailyDeathButton.gameObject.SetActive(GameState.GameStateBehaviour.Instance.UIGameModel.ShowLevelSelect);
		_murderMarathonButton.gameObject.SetActive(GameState.GameStateBehaviour.Instance.UIGameModel.ShowLevelSelect);
		_dailyDeathIndicator.SetActive(ShouldShowDailyDeathIndicator());
	}

	/// <summary>
	/// The indicator shows only when a daily level is available and the streak is at least one; a
	/// streak of zero hides it.
	/// </summary>
	private bool ShouldShowDailyDeathIndicator()
	{
		if (GameState.GameStateBehaviour.Instance.UIGameModel.IsDailyDeathLevelAvailable)
		{
			return GameState.GameStateBehaviour.Instance.UIGameModel.CurrentStreak >= 1;
		}
		return false;
	}

	/// <summary>
	/// Produces the application version, a space, then "made with Unity" and the engine version.
	/// </summary>
	private string GetBuildNumber()
	{
		string version = Application.version;
		string madeWithUnity = string.Concat("made with Unity ", Application.unityVersion);
		return version + " " + madeWithUnity;
	}

	public void DoLocalization()
	{
		// The translated text must contain _buildVersionToken for the version to appear; if the
		// token is absent, Replace leaves the text unchanged.
		_legalText.text = LocalizationManager.Instance.Translate(_legalTextLocId);
		string buildNumber = GetBuildNumber();
		_legalText.text = _legalText.text.Replace(_buildVersionToken, buildNumber);
	}

	private bool CanProgress()
	{
		// Only a tween out in progress blocks clicks, so a second mode click cannot overwrite
		// selection. Clicks during a tween-in or an eye glow are still accepted.
		if (_state == State.TweenOut)
		{
			return false;
		}
		return true;
	}

	public void OnDailyDeathButtonClicked()
	{
		if (CanProgress())
		{
			selection = Selection.DailyDeath;
			UIManager.PlayButtonClick();
			SetState(State.TweenOut);
		}
	}

	public void OnPlayButtonClicked()
	{
		if (CanProgress())
		{
			selection = Selection.Story;
			UIManager.PlayButtonClick();
			SetState(State.TweenOut);
		}
	}

	public void OnMurderMarathonButtonClicked()
	{
		if (CanProgress())
		{
			selection = Selection.MurderMonthly;
			UIManager.PlayButtonClick();
			SetState(State.TweenOut);
		}
	}

	public void OnMaskButtonClicked()
	{
		// The mask reacts only in Idle, so presses during any tween or an unfinished glow are
		// ignored and not counted.
		if (_state != State.Idle)
		{
			return;
		}
		AudioManagerBehaviour.Instance.PlayUiSound(_kikikimamama);
		SetState(State.EyesGlow);
		_maskPressCount++;
		if (_maskPressCount == 13 && GameState.GameStateBehaviour.Instance != null)
		{
			GameState.GameStateBehaviour.Instance.SocialLiaison.ReportUniqueAchievement(Config.AchievementType.ChChChHahHahHah, false);
		}
	}

	private void SetState(State state)
	{
		_state = state;
		switch (_state)
		{
		case State.Idle:
			break;
		case State.TweenInFromBoot:
		case State.TweenIn:
		case State.TweenOut:
		case State.EyesGlow:
			// The trigger is the state's ToString, so the animator needs triggers named exactly
			// like these enum members.
			_animator.SetTrigger(_state.ToString());
			break;
		}
	}

	public void OnTitleScreenIdle()
	{
		// Every non-idle state returns to Idle here. Only a finished TweenOut also opens a screen,
		// and Story falls to the episode select default.
		if (_state == State.TweenInFromBoot)
		{
			_state = State.Idle;
		}
		else if (_state == State.TweenIn)
		{
			_state = State.Idle;
		}
		else if (_state == State.TweenOut)
		{
			_state = State.Idle;
			if (selection == Selection.DailyDeath)
			{
				// The model's current date is refreshed before the daily death screen is shown
				// from the title screen.
				GameState.GameStateBehaviour.Instance.UIGameModel.UpdateCurrentDate();
                UIManager._instance._dailyDeathScreen.ShowFromTitleScreen();
            }
			else if (selection == Selection.MurderMonthly)
			{
				UIManager._instance._murderMarathonScreen.Show();
			}
			else
			{
				UIManager._instance._episodeSelectScreen.Show();
			}
		}
		else if (_state == State.EyesGlow)
		{
			_state = State.Idle;
		}
		// The settings gear is hidden in Initialize and is shown whenever this callback runs,
		// whatever the prior state.
		showSettingsGear = true;
		UIManager._instance._settingGear.gameObject.SetActive(value: true);
	}
}
