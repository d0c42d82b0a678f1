/*
 * A two-choice content-rating popup that records the player's choice and reports it to whoever
 * opened it. Show marks the popup as seen and stores the callback. The R button completes the
 * choice at once. The PG button first opens the shared generic confirmation popup and only
 * finishes when that popup's confirm handler runs. Controller input reaches the buttons through
 * ControllerNavigation and the Confirm press event, both gated by HasFocus.
 */
using System;
using Rewired;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

public class UIRatingSelectPopup : UIPopup
{
	public delegate void OnGoreChoice(bool gore);

	public ControllerNavigation _controllerNavigation;
	public Button _pgButton;
	public Button _rButton;
	public AudioClip _pgButtonClickSound;
	public AudioClip _pgButtonClickConfirmationSound;

	private PlayableDirector _director;

	/// <summary>
	/// Holds the single callback from the latest Show call; assigning it replaces any earlier one
	/// rather than adding to it.
	/// </summary>
	private event OnGoreChoice _onGoreChoiceEvent;

	public void Show(OnGoreChoice callback)
	{
		Show();
		// Sets the "seen" flag as soon as the popup opens, whether or not a choice is made.
		GameState.GameStateBehaviour.Instance.UIGameModel.SetFlag(GameState.UIModels.GameUIModel.SerializableFlag.HasSeen_RatingSelect.ToString(), true);
		_onGoreChoiceEvent = callback;
	}

	public override void Initialize()
	{
		_pgButton.onClick.AddListener(OnPGButtonClickEvent);
		_rButton.onClick.AddListener(OnRButtonClickEvent);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Registered on enable and removed on disable, so Confirm presses only reach this popup
		// while it is active.
		InputManager._instance.AddPressEvent(InputManager.Action.Confirm, new Action<InputActionEventData>(OnConfirm));
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		InputManager._instance.RemovePressEvent(new Action<InputActionEventData>(OnConfirm));
	}

	/// <summary>
	/// Returns false whenever the controller-disconnect popup or the generic popup is on screen, so
	/// input meant for those overlays is not also applied here.
	/// </summary>
	private bool HasFocus()
	{
		if (UIManager._instance._controllerDisconnectPopup.IsEnabled())
		{
			return false;
		}

		if (UIManager._instance._genericPopup.IsEnabled())
		{
			return false;
		}

		return true;
	}

	private void OnConfirm(InputActionEventData data)
	{
		if (!HasFocus())
		{
			return;
		}

		Button button = _controllerNavigation.Selection as Button;

		if (button == null)
		{
			return;
		}

		// Lets a controller Confirm act exactly like clicking whichever button the navigation
		// currently has selected.
		button.onClick.Invoke();
	}

	private void OnPGButtonClickEvent()
	{
		AudioManagerBehaviour.Instance.PlayUiSound(_pgButtonClickSound);
		// Subscribes to the shared generic popup's events; both handlers below remove both
		// subscriptions, so repeated PG clicks don't stack handlers.
		UIManager._instance._genericPopup._onCancelButtonClickEvent += OnPGConfirmationCancelButtonClickEvent;
		UIManager._instance._genericPopup._onConfirmButtonClickEvent += OnPGConfirmationConfirmButtonClickEvent;
		UIManager._instance._genericPopup.ShowGoreSelectPGConfirmation(_pgButtonClickConfirmationSound);
	}

	private void OnPGConfirmationCancelButtonClickEvent()
	{
		UIManager._instance._genericPopup._onCancelButtonClickEvent -= OnPGConfirmationCancelButtonClickEvent;
		UIManager._instance._genericPopup._onConfirmButtonClickEvent -= OnPGConfirmationConfirmButtonClickEvent;
	}

	private void OnPGConfirmationConfirmButtonClickEvent()
	{
		UIManager._instance._genericPopup._onCancelButtonClickEvent -= OnPGConfirmationCancelButtonClickEvent;
		UIManager._instance._genericPopup._onConfirmButtonClickEvent -= OnPGConfirmationConfirmButtonClickEvent;

		// The PG choice is reported as false (no gore) only once the confirmation is accepted.
		Hide();
		UIManager._instance.SetRatingSelectValue(false);
		GameState.GameStateBehaviour.Instance.Analytics.InitialGoreChoice(false);

		if (_onGoreChoiceEvent != null)
		{
			_onGoreChoiceEvent(false);
		}
	}

	/// <summary>
	/// R needs no confirmation step; it reports true straight away.
	/// </summary>
	private void OnRButtonClickEvent()
	{
		UIManager._instance.SetRatingSelectValue(true);
		Hide();
		GameState.GameStateBehaviour.Instance.Analytics.InitialGoreChoice(true);

		if (_onGoreChoiceEvent != null)
		{
			_onGoreChoiceEvent(true);
		}
	}

	private void Update()
	{
		if (HasFocus())
		{
			_controllerNavigation.Update();
		}
	}
}
