/*
 * Runs the in-level help flow that the head button or the mother-help press opens. Depending on
 * which popup is up and the level type, it either queues a single mother message or drives a small
 * State machine. Update polls the current state each frame, and SetState runs an exit step for the
 * old state and an enter step for the new one, so the choice card appears only after the queued
 * message reaches its revealed state. The hint, skip and solution choices each end the flow
 * through OnComplete, queue a response message and dismiss the prompt still on screen. _enabled
 * marks the flow as open for HasFocus and IsEnabled.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Rewired;
using GameState.UIModels;
using GameState.Models;
using System;
using GameState;
using Sirenix.OdinInspector;

public class UIMotherMessageSkipLevelController : UIPopup
{
	public ControllerNavigation _controllerNavigation;

	public GameObject _hintCardRoot;

	public Button _headButton;

	public Button _cancelButton;

	public Button _skipLevelButton;

	public Button _getHintButton;

	public Button _getSolutionButton;

	public float _fadeToBlackTime;

	public float _fadeToUITime;

	public string _needHelpLocId;

	[EnumToggleButtons]
	public UIMotherMessagePopup.Emote _needHelpEmote;

	/// <summary>
	/// Reply texts for the two-button prompt queued in EnterState_NeedHelp. The result it reports
	/// decides whether the flow goes on to WaitingForAd or ends.
	/// </summary>
	public string _needHelpOkLocId;

	[EnumToggleButtons]
	public UIMotherMessagePopup.Emote _needHelpOkEmote;

	public string _needHelpCancelLocId;

	[EnumToggleButtons]
	public UIMotherMessagePopup.Emote _needHelpCancelEmote;

	public string _skippedAdLocID;

	[EnumToggleButtons]
	public UIMotherMessagePopup.Emote _skippedAdEmote;

	public string _adCompleteLocId;

	public string _showFreeChoicesLocId;

	/// <summary>
	/// Shared by both the ad-complete message and the free-choices message;
	/// EnterState_ShowFreeChoices pairs it with _showFreeChoicesLocId.
	/// </summary>
	[EnumToggleButtons]
	public UIMotherMessagePopup.Emote _adCompleteEmote;

	public string _skipLevelResonseLocId;

	[EnumToggleButtons]
	public UIMotherMessagePopup.Emote _skipLevelResponseEmote;

	/// <summary>
	/// Has no loc id of its own because the hint text comes from the playing level's Hint_BabelID.
	/// </summary>
	[EnumToggleButtons]
	public UIMotherMessagePopup.Emote _getHintResponseEmote;

	public string _getSolutionResponseLocId;

	[EnumToggleButtons]
	public UIMotherMessagePopup.Emote _getSolutionResponseEmote;

	/// <summary>
	/// Reply button for all three choice responses: skip, hint and solution.
	/// </summary>
	public string _thanksMomLocId;

	[EnumToggleButtons]
	public UIMotherMessagePopup.Emote _thanksMomEmote;

	public string _dailyDeathMessageLocId;

	[EnumToggleButtons]
	public UIMotherMessagePopup.Emote _dailyDeathMessageEmote;

	public string _dailyDeathMessageOkLocId;

	[EnumToggleButtons]
	public UIMotherMessagePopup.Emote _dailyDeathMessageOkEmote;

	public string _weaponselectSwitchWeaponsLocId;

	[EnumToggleButtons]
	public UIMotherMessagePopup.Emote _weaponselectSwitchWeaponsEmote;

	public string _weaponselectSwitchAndTradeLocId;

	[EnumToggleButtons]
	public UIMotherMessagePopup.Emote _weaponselectSwitchAndTradeEmote;

	/// <summary>
	/// Reply button shared by the three weapon-select messages chosen in OnHeadButtonClick.
	/// </summary>
	public string _weaponSelectOkLocId;

	[EnumToggleButtons]
	public UIMotherMessagePopup.Emote _weaponSelectOkEmote;

	public string _weaponselectTier3LocId;

	[EnumToggleButtons]
	public UIMotherMessagePopup.Emote _weaponselectTier3Emote;

	private enum State
	{
		Idle,
		NeedHelp,
		WaitingForAd,
		ShowAd,
		ShowingAd,
		AdDismissed,
		ShowChoices,
		ShowFreeChoices,
		WaitForChoice,
		DailyDeath,
	}

	/// <summary>
	/// Starts at Idle, the enum's first value, and Update does nothing until OnHeadButtonClick or a
	/// callback calls SetState.
	/// </summary>
	private State _state;

	/// <summary>
	/// Set true only in the Level branch of OnHeadButtonClick and cleared by OnEnable and
	/// OnComplete, so message-only flows never count as open.
	/// </summary>
	private bool _enabled;

	/// <summary>
	/// Set by the fade-to-black callback and reset each time WaitingForAd is entered, so a
	/// completion from an earlier fade does not carry over.
	/// </summary>
	private bool _fadeToBlackComplete;

	/// <summary>
	/// Wires the five buttons and the Gameplay_MotherHelp press. Nothing here removes the press
	/// event, so it fires whether or not the flow is open, which is why that route checks
	/// HasFocus(false).
	/// </summary>
	public override void Initialize()
	{
		_headButton.onClick.AddListener(OnHeadButtonClick);
		_cancelButton.onClick.AddListener(OnCancelButtonClick);
		_skipLevelButton.onClick.AddListener(OnSkipLevelButtonClick);
		_getHintButton.onClick.AddListener(OnGetHintButtonClick);
		_getSolutionButton.onClick.AddListener(OnGetSolutionButtonClick);

		// The card stays hidden until UpdateState_ShowChoices sees the message fully revealed.
		_hintCardRoot.SetActive(false);
		InputManager._instance.AddPressEvent(InputManager.Action.Gameplay_MotherHelp, OnHeadButtonClick);
	}

	protected override void OnEnable()
	{
		// Activating the object alone does not open the flow. Base is not called, so the
		// menu-opened analytics are sent from OnHeadButtonClick instead.
		_enabled = false;
	}

	protected override void OnDisable()
	{
	}

	/// <summary>
	/// Overrides UIPopup's active-object check, so this popup reports enabled only while a level
	/// help flow is open.
	/// </summary>
	public override bool IsEnabled()
	{
		return _enabled;
	}

	/// <summary>
	/// Returns false when the object is inactive, when requiresEnabled is set and no flow is open,
	/// when the weapon packs, controller disconnect or pause popup is up, or while a hint is
	/// playing. The press route passes false because that press is what opens the flow; cancel
	/// passes true.
	/// </summary>
	private bool HasFocus(bool requiresEnabled)
	{
		if (!gameObject.activeInHierarchy)
		{
			return false;
		}

		if (!IsEnabled() && requiresEnabled)
		{
			return false;
		}

		if (UIManager._instance._buyWeaponPacksPopup.IsEnabled())
		{
			return false;
		}

		if (UIManager._instance._controllerDisconnectPopup.IsEnabled())
		{
			return false;
		}

		if (UIManager._instance._pauseMenuPopup.IsEnabled())
		{
			return false;
		}
		
		// The instance is tested first because it may not exist in every scene.
		if (SolutionPlayerBehaviour.Instance && SolutionPlayerBehaviour.Instance.PlayingHint)
		{
			return false;
		}

		return true;
	}

	private void OnCancelButtonClick()
	{
		if (!HasFocus(true))
		{
			return;
		}

		// Cancel only acts while the choice card is waiting, so in any other state the press is
		// ignored.
		if (_state != State.WaitForChoice)
		{
			return;
		}

		UIManager.PlayButtonClick();

		// Closes the choices prompt still on screen before the flow resets.
		if (UIManager._instance._motherMessagePopup.IsShowingMessage())
		{
			UIManager._instance._motherMessagePopup.DismissMessage(UIMotherMessagePopup.Message.DismissState.Dismissed);
		}

		OnComplete();
	}

	/// <summary>
	/// Adds the focus check that the public button route does not make.
	/// </summary>
	private void OnHeadButtonClick(InputActionEventData data)
	{
		if (!HasFocus(false))
		{
			return;
		}

		OnHeadButtonClick();
	}

	public void OnHeadButtonClick()
	{
		// While a message is queued, further presses are ignored so they cannot stack messages.
		if (UIManager._instance._motherMessagePopup.IsMessageQueued())
		{
			return;
		}

		GameStateBehaviour.Instance.Analytics.MenuInteraction(PopupType.ToString(), AnalyticsClient.AnalyticsClientManager.MenuInteractionType.MenuOpened);

		// Priority order: the game over popup handles its own message, then weapon select, then
		// the level type.
		if (UIManager._instance._gameOverPopup.IsEnabled())
		{
			UIManager._instance._gameOverPopup.ShowMotherMessage();
		}
		else if (UIManager._instance._weaponSelectPopup.IsEnabled())
		{
			WeaponTier tier;
			bool isTradeTier = UIManager._instance._weaponSelectPopup.GetTradeTier(out tier);
			// A Tier3 trade tier gets its own message, a possible trade gets the switch-and-trade
			// text, and otherwise the switch text is used. All three close through
			// OnMotherMessageDismissed.
			if (isTradeTier && tier == WeaponTier.Tier3)
			{
				UIManager._instance._motherMessagePopup.QueueMessage(_weaponselectTier3LocId, _weaponselectTier3Emote,
					_weaponSelectOkLocId, _weaponSelectOkEmote, true, OnMotherMessageDismissed);
			}
			else if (UIManager._instance._weaponSelectPopup.CanTrade())
			{
				UIManager._instance._motherMessagePopup.QueueMessage(_weaponselectSwitchAndTradeLocId,
					_weaponselectSwitchAndTradeEmote,
					_weaponSelectOkLocId, _weaponSelectOkEmote, true, OnMotherMessageDismissed);
			}
			else
			{
				UIManager._instance._motherMessagePopup.QueueMessage(_weaponselectSwitchWeaponsLocId,
					_weaponselectSwitchWeaponsEmote,
					_weaponSelectOkLocId, _weaponSelectOkEmote, true, OnMotherMessageDismissed);
			}
		}
		else if (GameStateBehaviour.Instance.LevelRunner.LevelType == LevelType.Level)
		{
			_enabled = true;
			bool rewardedAdAvailable = false;
			// With ShouldSkipAds returning true and rewardedAdAvailable false, a level without a
			// free hint opens the free choices. A level with a free hint logs the ad as not ready
			// and gets the hint response straight away.
			if (!GameStateBehaviour.Instance.UIGameModel.PlayingLevel.FreeHint && ShouldSkipAds())
			{
				SetState(State.ShowFreeChoices);
			}
			else if (GameStateBehaviour.Instance.UIGameModel.PlayingLevel.FreeHint || !rewardedAdAvailable)
			{
				if (!rewardedAdAvailable)
				{
					GameStateBehaviour.Instance.Analytics.AdInteraction(AnalyticsClient.AnalyticsClientManager.AdType.PuzzleHelp, AnalyticsClient.AnalyticsClientManager.AdInteractionType.NotReady);
				}
				OnGetHintButtonClick();
			}
			else
			{
				SetState(State.NeedHelp);
			}
		}
		else if (GameStateBehaviour.Instance.LevelRunner.LevelType == LevelType.Daily)
		{
			UIManager._instance._motherMessagePopup.QueueMessage(_dailyDeathMessageLocId, _dailyDeathMessageEmote,
				_dailyDeathMessageOkLocId, _dailyDeathMessageOkEmote, true, OnMotherMessageDismissed);
		}
	}

	private bool ShouldSkipAds()
	{
		return true;
	}

	/// <summary>
	/// Only the waiting, showing-ad, choice and wait-for-choice states poll. NeedHelp advances from
	/// its message callback instead.
	/// </summary>
	private void Update()
	{
		switch(_state)
		{
		case State.NeedHelp:
			break;
		case State.WaitingForAd:
			UpdateState_WaitingForAd();
			break;
		case State.ShowingAd:
			UpdateState_ShowingAd();
			break;
		case State.ShowChoices:
		case State.ShowFreeChoices:
			UpdateState_ShowChoices();
			break;
		case State.WaitForChoice:
			UpdateState_WaitForChoice();
			break;
		}
	}

	/// <summary>
	/// The old state's exit step runs before the assignment and the new state's enter step after
	/// it. Setting the same state again reruns its enter step, so ShowFreeChoices set twice would
	/// queue its message twice. WaitForChoice has no enter step; the caller activates the card.
	/// </summary>
	private void SetState(State state)
	{
		switch(_state)
		{
		case State.NeedHelp:
			break;
		case State.WaitingForAd:
			break;
		case State.ShowingAd:
			ExitState_ShowingAd();
			break;
		case State.ShowChoices:
			break;
		case State.WaitForChoice:
			break;
		}

		_state = state;

		switch(_state)
		{
		case State.NeedHelp:
			EnterState_NeedHelp();
			break;
		case State.WaitingForAd:
			EnterState_WaitingForAd();
			break;
		case State.ShowingAd:
			EnterState_ShowingAd();
			break;
		case State.ShowChoices:
			EnterState_ShowChoices();
			break;
		case State.ShowFreeChoices:
			EnterState_ShowFreeChoices();
			break;
		case State.WaitForChoice:
			break;
		}
	}
	private void EnterState_NeedHelp()
	{
		// A two-button message whose dismiss result is passed to OnNeedHelpAdResponse.
		UIManager._instance._motherMessagePopup.QueueMessage(_needHelpLocId, _needHelpEmote,
			_needHelpOkLocId, _needHelpOkEmote,
			_needHelpCancelLocId, _needHelpCancelEmote, true, OnNeedHelpAdResponse);
	}

	private void OnNeedHelpAdResponse(UIMotherMessagePopup.Message message, UIMotherMessagePopup.Message.DismissState dismissState)
	{
		// Only a Dismissed result continues into WaitingForAd; any other result ends the flow.
		if (dismissState != UIMotherMessagePopup.Message.DismissState.Dismissed)
		{
			OnComplete();
		}
		else
		{
			SetState(State.WaitingForAd);
		}
	}

	private void EnterState_WaitingForAd()
	{
		_fadeToBlackComplete = false;
		UIManager._instance.FadeUIToBlack(_fadeToBlackTime, OnFadeToBlackComplete);
	}

	private void OnFadeToBlackComplete()
	{
		_fadeToBlackComplete = true;
	}

	private void UpdateState_WaitingForAd()
	{
		// Holds the state while a mother message is still on screen.
		if (UIManager._instance._motherMessagePopup.IsShowingMessage())
		{
			return;
		}

		if (_fadeToBlackComplete)
		{
			return;
		}

		SetState(State.ShowFreeChoices);
	}

	private void EnterState_ShowingAd()
	{

	}

	private void UpdateState_ShowingAd()
	{
	}

	private void ExitState_ShowingAd()
	{
	}

	private void EnterState_ShowChoices()
	{
		// Fades the UI back from black and queues the ad-complete text with no callback.
		// ShowFreeChoices queues only its message, without the fade.
		UIManager._instance.FadeBlackToUI(_fadeToUITime, OnFadeBlackToUIComplete);
		UIManager._instance._motherMessagePopup.QueueMessage(_adCompleteLocId, _adCompleteEmote, true, null);
	}

	private void EnterState_ShowFreeChoices()
	{
		UIManager._instance._motherMessagePopup.QueueMessage(_showFreeChoicesLocId, _adCompleteEmote, true, null);
	}

	private void OnFadeBlackToUIComplete()
	{
	}

	private void UpdateState_ShowChoices()
	{
		// Shared by ShowChoices and ShowFreeChoices, and waits until the message is fully revealed
		// so the card appears alongside it.
		if (!UIManager._instance._motherMessagePopup.IsInRevealedState())
		{
			return;
		}

		// WaitForChoice has no enter step, so the card is activated here, right after the switch.
		SetState(State.WaitForChoice);
		_hintCardRoot.SetActive(true);
	}

	private void UpdateState_WaitForChoice()
	{
		// Navigation moves only while waiting for a choice. If Confirm fires a choice, OnComplete
		// has already set Idle, so a Cancel in the same frame fails OnCancelButtonClick's state
		// check.
		_controllerNavigation.Update();
		MaybePressButton();
		if (InputManager._instance.GetActionDown(InputManager.Action.Cancel))
		{
			OnCancelButtonClick();
		}
	}

	private void MaybePressButton()
	{
		if (InputManager._instance.GetActionDown(InputManager.Action.Confirm))
		{
			// If the selection is not a Button, Confirm does nothing.
			Button button = _controllerNavigation.Selection as Button;
			if (button == null)
			{
				return;
			}
			button.onClick.Invoke();
		}
	}

	private void OnSkipLevelButtonClick()
	{
		// Resetting comes first so the state is Idle and the card hidden. The response is then
		// queued and the choices prompt dismissed with Dismissed.
		OnComplete();

		UIManager._instance._motherMessagePopup.QueueMessage(_skipLevelResonseLocId, _skipLevelResponseEmote,
			_thanksMomLocId, _thanksMomEmote, true, AfterSkipLevelDialog);

		UIManager._instance._motherMessagePopup.DismissMessage(UIMotherMessagePopup.Message.DismissState.Dismissed);

		GameStateBehaviour.Instance.Analytics.MenuInteraction(PopupType.ToString(), AnalyticsClient.AnalyticsClientManager.MenuInteractionType.MotherHelp_SkipLevel);
	}

	private void AfterSkipLevelDialog(UIMotherMessagePopup.Message message, UIMotherMessagePopup.Message.DismissState dismissState)
	{
		// Runs whatever the dismiss state: the level is skipped and the mother popup hidden.
		GameStateBehaviour.Instance.LevelRunner.SkipLevel();
		UIManager._instance._motherMessagePopup.Hide();
	}

	private void OnGetHintButtonClick()
	{
		OnComplete();

		// No callback is given, so nothing follows the thanks reply. This path is also taken
		// directly for free hints.
		UIManager._instance._motherMessagePopup.QueueMessage(GameStateBehaviour.Instance.UIGameModel.PlayingLevel.Hint_BabelID,
			_getHintResponseEmote,
			_thanksMomLocId, _thanksMomEmote, true, null);
		UIManager._instance._motherMessagePopup.DismissMessage(UIMotherMessagePopup.Message.DismissState.Dismissed);
		// Marked as used even when the hint was free.
		GameStateBehaviour.Instance.LevelRunner.UsedHint = true;

		GameStateBehaviour.Instance.Analytics.MenuInteraction(PopupType.ToString(), AnalyticsClient.AnalyticsClientManager.MenuInteractionType.MotherHelp_GetHint);
	}

	private void OnGetSolutionButtonClick()
	{
		OnComplete();

		UIManager._instance._motherMessagePopup.QueueMessage(_getSolutionResponseLocId, _getSolutionResponseEmote,
			_thanksMomLocId, _thanksMomEmote, true, OnGetSolutionResponseDismissed);

		UIManager._instance._motherMessagePopup.DismissMessage(UIMotherMessagePopup.Message.DismissState.Dismissed);

		GameStateBehaviour.Instance.Analytics.MenuInteraction(PopupType.ToString(), AnalyticsClient.AnalyticsClientManager.MenuInteractionType.MotherHelp_GetSolution);
	}

	private void OnGetSolutionResponseDismissed(UIMotherMessagePopup.Message message, UIMotherMessagePopup.Message.DismissState dismissState)
	{
		// Playback starts only after the response closes. While it plays, HasFocus returns false,
		// which blocks further help presses.
		SolutionPlayerBehaviour.Instance.PlayTurn(true);
	}

	/// <summary>
	/// The shared end of every path: cancel, the three choices, the need-help response and the
	/// message-only flows. It pairs the menu-closed analytics with the opening event sent in
	/// OnHeadButtonClick.
	/// </summary>
	private void OnComplete()
	{
		GameStateBehaviour.Instance.Analytics.MenuInteraction(PopupType.ToString(), AnalyticsClient.AnalyticsClientManager.MenuInteractionType.MenuClosed);
		SetState(State.Idle);
		_hintCardRoot.SetActive(false);
		_enabled = false;
	}

	/// <summary>
	/// Completion callback for the weapon-select and daily messages, so they also send the closed
	/// analytics.
	/// </summary>
	private void OnMotherMessageDismissed(UIMotherMessagePopup.Message message, UIMotherMessagePopup.Message.DismissState dismissState)
	{
		OnComplete();
	}
}
