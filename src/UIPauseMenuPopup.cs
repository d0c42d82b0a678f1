/*
 * A pause menu popup that wires its four buttons in Awake and, while enabled, listens for pause,
 * cancel, confirm and up or down presses. Every press handler checks HasFocus first, so the menu
 * ignores input while the controller disconnect, generic or settings popup is above it. Pause and
 * cancel both close it. Quitting starts a blood transition and leaves the level only from that
 * transition's trigger callback.
 */
using GameState;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class UIPauseMenuPopup : UIPopup
{
	public ControllerNavigation _controllerNavigation;

	public Button _continueButton;

	public Button _settingsButton;

	public Button _soundboardButton;

	public Button _quitButton;

	public AudioClip _kikikimamama;

	private void Awake()
	{
		_continueButton.onClick.AddListener(OnContinueButtonClick);
		_settingsButton.onClick.AddListener(OnSettingsButtonClick);
		_soundboardButton.onClick.AddListener(OnSoundboardButtonClick);
		_quitButton.onClick.AddListener(OnQuitButtonClick);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		InputManager._instance.AddPressEvent(InputManager.Action.Gameplay_Pause, OnPauseButtonClick);
		InputManager._instance.AddPressEvent(InputManager.Action.Cancel, OnCancel);
		InputManager._instance.AddPressEvent(InputManager.Action.Confirm, OnConfirm);
		InputManager._instance.AddPressEvent(InputManager.Action.Navigate_Up, OnNavigateUp);
		InputManager._instance.AddPressEvent(InputManager.Action.Navigate_Down, OnNavigateDown);

		// Re-highlights the current selection on every opening.
		_controllerNavigation.HighlightSelected();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		InputManager._instance.RemovePressEvent(OnPauseButtonClick);
		InputManager._instance.RemovePressEvent(OnCancel);
		InputManager._instance.RemovePressEvent(OnConfirm);
		InputManager._instance.RemovePressEvent(OnNavigateUp);
		InputManager._instance.RemovePressEvent(OnNavigateDown);
	}

	private void Update()
	{
		// Navigation does not move while a blocking popup, such as settings, is open.
		if (HasFocus())
		{
			_controllerNavigation.Update();
		}
	}

	private bool HasFocus()
	{
		if (!IsEnabled())
		{
			return false;
		}

		if (UIManager._instance._controllerDisconnectPopup.IsEnabled())
		{
			return false;
		}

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

	private void OnPauseButtonClick(InputActionEventData data)
	{
		if (!HasFocus())
		{
			return;
		}

		OnContinueButtonClick();
	}

	private void OnCancel(InputActionEventData data)
	{
		if (!HasFocus())
		{
			return;
		}

		OnContinueButtonClick();
	}

	private void OnConfirm(InputActionEventData data)
	{
		if (!HasFocus())
		{
			return;
		}

		// Confirm fires the selected Button's onClick, the same path as a pointer click. A
		// selection that is not a Button is ignored.
		Button button = _controllerNavigation.Selection as Button;
		if (button == null)
		{
			return;
		}
		button.onClick.Invoke();
	}

	private void OnNavigateUp(InputActionEventData data)
	{
		if (!HasFocus())
		{
			return;
		}
	}

	private void OnNavigateDown(InputActionEventData data)
	{
		if (!HasFocus())
		{
			return;
		}
	}

	public void OnContinueButtonClick()
	{
		UIManager.PlayButtonClick();

		Close();
	}

	public void OnSettingsButtonClick()
	{
		UIManager.PlayButtonClick();

		UIManager._instance.ShowSettingsPopup();
	}

	public void OnSoundboardButtonClick()
	{
		AudioManagerBehaviour.Instance.PlayUiSound(_kikikimamama);
	}

	public void OnQuitButtonClick()
	{
		// Ignored while the level intro or the transition is already active, so a second press
		// cannot start another transition.
		if (UIManager._instance._levelIntroScreen.isActiveAndEnabled ||
			UIManager._instance._bloodTransitionCharacterSelectToLevelIntroNoText.isActiveAndEnabled)
		{
			return;
		}

		UIManager.PlayButtonClick();
		UIManager._instance.StartBloodTransitionCharacterSelectToLevelIntroNoText(OnBloodTransitionTrigger);
	}

	private void OnBloodTransitionTrigger()
	{
		// The menu closes before the level is left, both at the transition's trigger point.
		Close();
		GameStateBehaviour.Instance.LevelRunner.Leave();
	}

	/// <summary>
	/// Hiding goes through UIPopup, which hands the popup to UIManager.
	/// </summary>
	private void Close()
	{
		Hide();
	}
}
