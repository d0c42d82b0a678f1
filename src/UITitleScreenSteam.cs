/*
 * Runs the desktop title screen in two phases: a press-start prompt, then the mode menu. Each
 * frame, Update polls layer 0 of the animator and advances a tween state once its normalized time
 * reaches 1. The idle states instead wait for a controller press or drive controller navigation.
 * Menu buttons record a selection and start the menu tween out, and its end opens the chosen
 * screen or the settings popup. All of this pauses while the generic or settings popup is open,
 * and the confirm input is bound only while the component is enabled.
 */
using System;
using DG.Tweening;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UITitleScreenSteam : UIScreen, ILocalizable
{
	public enum State
	{
		PressStartTweenIn,
		PressStartIdle,
		PressStartTweenOut,
		MenuTweenIn,
		MenuIdle,
		MenuTweenOut
	}

	private enum Selection
	{
		DailyDeath,
		Story,
		MurderMarathon,
		Settings,
		Quit
	}

	public ControllerNavigation _controllerNavigation;

	public Button _dailyDeathButton;

	public Button _playButton;

	public Button _murderMarathonButton;

	public Button _settingsButton;

	public Button _quitButton;

	public Button _maskButton;

	public string _buildVersionToken = "[buildversion]";

	public string _animParam_EyesGlow = "EyesGlow";

	public AudioClip _kikikimamama;

	public TextMeshProUGUI _legalText;

	public string _legalTextLocId;

	public Animator _animator;

	public GameObject _dailyDeathIndicator;

	private Selection _selection;

	private State _state;

	private int _maskPressCount;

	public override void Initialize()
	{
		_dailyDeathButton.onClick.AddListener(OnDailyDeathButtonClicked);
		_playButton.onClick.AddListener(OnPlayButtonClicked);
		_murderMarathonButton.onClick.AddListener(OnMurderMarathonButtonClicked);
		_settingsButton.onClick.AddListener(OnSettingsButtonClicked);
		_quitButton.onClick.AddListener(OnQuitButtonClicked);
		_maskButton.onClick.AddListener(OnMaskButtonClicked);
		if (GameState.GameStateBehaviour.Instance.DisablePurchaseInterfaces)
		{
			_dailyDeathButton.gameObject.SetActive(value: false);
			_murderMarathonButton.gameObject.SetActive(value: false);
		}
		DoLocalization();
		SetState(State.PressStartTweenIn);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		_controllerNavigation.HighlightSelected();
		// A null previous screen means first display, which starts at the press-start prompt;
		// returning from another screen goes straight to the menu.
		if (UIManager._instance.PreviousScreen == null)
		{
			SetState(State.PressStartTweenIn);
		}
		else
		{
			SetState(State.MenuTweenIn);
		}
		_dailyDeathIndicator.SetActive(ShouldShowDailyDeathIndicator());
		// Paired with the removal in OnDisable, so confirm presses reach this screen only while it
		// is enabled.
		InputManager._instance.AddPressEvent(InputManager.Action.Confirm, OnConfirmButtonClick);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		InputManager._instance.RemovePressEvent(OnConfirmButtonClick);
	}

	/// <summary>
	/// False while either popup is enabled, so neither the state machine nor the confirm handler
	/// acts behind an open popup.
	/// </summary>
	private bool HasFocus()
	{
		if (UIManager._instance._genericPopup.IsEnabled())
		{
			return false;
		}
		if (UIManager._instance._settingsPopup.IsEnabled())
		{
			return false;
		}
		return true;
	}

	private bool ShouldShowDailyDeathIndicator()
	{
		if (GameState.GameStateBehaviour.Instance.UIGameModel.IsDailyDeathLevelAvailable)
		{
			return GameState.GameStateBehaviour.Instance.UIGameModel.CurrentStreak >= 1;
		}
		return false;
	}

	private string GetBuildNumber()
	{
		string version = Application.version;
		string madeWithUnity = string.Concat("made with Unity ", Application.unityVersion);
		return version + " " + madeWithUnity;
	}

	public void DoLocalization()
	{
		_legalText.text = LocalizationManager.Instance.Translate(_legalTextLocId);
		string buildNumber = GetBuildNumber();
		_legalText.text = _legalText.text.Replace(_buildVersionToken, buildNumber);
	}

	private void SetState(State state)
	{
		_state = state;
		// The trigger is named after the enum member, so the animator needs one trigger per state;
		// with the animator disabled, only the field changes.
		if (_animator.enabled)
		{
			_animator.SetTrigger(_state.ToString());
		}
	}

	private void Update()
	{
		if (!HasFocus())
		{
			return;
		}
		AnimatorStateInfo animatorStateInfo = _animator.GetCurrentAnimatorStateInfo(0);
		switch (_state)
		{
		case State.PressStartTweenIn:
			// normalizedTime reaches 1 once the current layer-0 clip has played through, which
			// marks the end of each tween state.
			if (animatorStateInfo.normalizedTime >= 1f)
			{
				SetState(State.PressStartIdle);
			}
			break;
		case State.PressStartIdle:
			if (InputManager._instance.FindActiveControllerOnButtonPress())
			{
				UIManager.PlayButtonClick();
				SetState(State.PressStartTweenOut);
			}
			break;
		case State.PressStartTweenOut:
			if (animatorStateInfo.normalizedTime >= 1f)
			{
				SetState(State.MenuTweenIn);
			}
			break;
		case State.MenuTweenIn:
			if (animatorStateInfo.normalizedTime >= 1f)
			{
				SetState(State.MenuIdle);
			}
			break;
		case State.MenuIdle:
			// Navigation advances only in MenuIdle, so the selection cannot move during tweens or
			// the press-start phase.
			_controllerNavigation.Update();
			break;
		case State.MenuTweenOut:
			if (animatorStateInfo.normalizedTime >= 1f)
			{
				if (_selection == Selection.DailyDeath)
				{
					GameState.GameStateBehaviour.Instance.UIGameModel.UpdateCurrentDate();
					UIManager._instance._dailyDeathScreen.ShowFromTitleScreen();
				}
				else if (_selection == Selection.MurderMarathon)
				{
					UIManager._instance._murderMarathonScreen.Show();
				}
				else if (_selection == Selection.Settings)
				{
					// Settings opens as a popup over this screen, so the state returns to MenuIdle
					// instead of leaving, and the settings button is deselected.
					UIManager._instance.ShowSettingsPopup();
					SetState(State.MenuIdle);
					_settingsButton.OnDeselect(null);
				}
				else
				{
					UIManager._instance._episodeSelectScreen.Show();
				}
			}
			break;
		}
	}

	private void OnConfirmButtonClick(InputActionEventData data)
	{
		if (HasFocus())
		{
			// Only Button selections respond; invoking onClick runs the same handlers as a pointer
			// click, so the CanProgress checks still apply.
			Button button = _controllerNavigation.Selection as Button;
			if (button == null)
			{
				return;
			}
			button.onClick.Invoke();
		}
	}

	private bool CanProgress()
	{
		// Accepts menu choices only in MenuIdle, which also ignores repeated clicks once the tween
		// out has begun.
		if (_state != State.MenuIdle)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Shared path for buttons that leave through the tween out; Update acts on the choice when
	/// that tween ends.
	/// </summary>
	private void OnMenuButtonClick(Selection selection)
	{
		_selection = selection;
		UIManager.PlayButtonClick();
		SetState(State.MenuTweenOut);
	}

	public void OnDailyDeathButtonClicked()
	{
		if (CanProgress())
		{
			OnMenuButtonClick(Selection.DailyDeath);
		}
	}

	public void OnPlayButtonClicked()
	{
		if (CanProgress())
		{
			OnMenuButtonClick(Selection.Story);
		}
	}

	public void OnMurderMarathonButtonClicked()
	{
		if (CanProgress())
		{
			OnMenuButtonClick(Selection.MurderMarathon);
		}
	}

	public void OnSettingsButtonClicked()
	{
		if (CanProgress())
		{
			OnMenuButtonClick(Selection.Settings);
		}
	}

	public void OnQuitButtonClicked()
	{
		if (CanProgress())
		{
			UIManager.PlayButtonClick();
			// Quit skips the tween out and the selection and asks the application to exit at once.
			Application.Quit();
		}
	}

	public void OnMaskButtonClicked()
	{
		if (CanProgress())
		{
			AudioManagerBehaviour.Instance.PlayUiSound(_kikikimamama);
			// The glow fires its own trigger without changing _state, so the menu stays in
			// MenuIdle and usable.
			_animator.SetTrigger(_animParam_EyesGlow);
			_maskPressCount++;
			// True on exactly the thirteenth accepted press; the counter keeps climbing
			// afterwards.
			if (_maskPressCount == 13 && GameState.GameStateBehaviour.Instance != null)
			{
				GameState.GameStateBehaviour.Instance.SocialLiaison.ReportUniqueAchievement(Config.AchievementType.ChChChHahHahHah, false);
			}
		}
	}
}
