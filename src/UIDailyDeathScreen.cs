/*
 * Runs the daily death streak screen, which shows a row of streak marks, a bloodlust meter, a
 * localized streak count and a reward sequence once the streak is full. Initialize spawns the
 * meter and the marks, and Refresh dereferences both, so it must run before the screen is enabled,
 * because OnEnable subscribes to button and input events and then calls Refresh. The two Show
 * entry points record the streak before and after a play, so Refresh can animate the one newly
 * earned mark. A full streak drives a small state machine: an animator trigger, a crate drop,
 * Update polling the reward popup, then a reset of the recorded counts.
 */
using System;
using System.Collections.Generic;
using GameState;
using GameState.UIModels;
using TMPro;
using Rewired;
using AnalyticsClient;
using UnityEngine;
using UnityEngine.UI;

public class UIDailyDeathScreen : UIScreen
{
	[Serializable]
	public class StreakRoot
	{
		public GameObject _root;
		public GameObject _prefab;
		/// <summary>
		/// Filled by SpawnStreakMarks and null before that, which is why Initialize has to come
		/// before Refresh.
		/// </summary>
		public UIDailyDeathScreen_StreakMark _streakMark;
	}

	public GameObject _bloodLustMeterPrefab;
	public Transform _bloodLustMeterRoot;
	public TextMeshProUGUI _levelTextValue;
	public Color _streakActiveColor;
	public Color _streakInactiveColor;
	public GameObject _rewardBoxPrefab;
	public GameObject _rewardBoxRoot;
	public List<StreakRoot> _streakMarkRoots = new List<StreakRoot>();
    public Animator _animator;
	public TextMeshProUGUI _streakText;

	//localizable
	public string _streakProgressLocID = "ui_daily_death_days_complete";
	/// <summary>
	/// Placeholders that Refresh replaces in the translated string; if a translation lacks one,
	/// Replace leaves the text as it is.
	/// </summary>
	public string _currentStreakToken = "<CurrentStreak>";
	public string _totalStreakToken = "<TotalStreak>";

	//animation
	public string _animTrigger_Reward = "RewardReveal";
	public string _animTrigger_RewardRevealComplete = "RewardRevealComplete";

	//private
	private UIBloodLustMeter _bloodLustMeter;
	private State _state;
	/// <summary>
	/// Streak count from an earlier Show; Refresh compares it with _streakAfterPlay to pick the
	/// mark that animates, and the reward completion resets both counts to 0.
	/// </summary>
	private int _streakBeforePlay;
	private int _streakAfterPlay;

	public override void Initialize()
    {
		SpawnBloodLustMeter();
		SpawnStreakMarks();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		UIManager._instance._onFrontendBackButtonClickEvent += OnFrontendBackButtonClick;
		UIManager._instance._onFrontendPlayButtonClickEvent += OnFrontendPlayButtonClick;
		InputManager._instance.AddPressEvent(InputManager.Action.Confirm, OnConfirm);
		InputManager._instance.AddPressEvent(InputManager.Action.Cancel, OnCancel);
		Refresh();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		UIManager._instance._onFrontendBackButtonClickEvent -= OnFrontendBackButtonClick;
		UIManager._instance._onFrontendPlayButtonClickEvent -= OnFrontendPlayButtonClick;
		InputManager._instance.RemovePressEvent(OnConfirm);
		InputManager._instance.RemovePressEvent(OnCancel);
	}

	public void ShowFromTitleScreen()
	{
		// Both counts are equal here, so Refresh sets no mark to ToComplete when the screen is
		// opened from the title screen.
		_streakAfterPlay = _streakBeforePlay = GameStateBehaviour.Instance.UIGameModel.CurrentStreak;
		Show();
	}

	public void ShowFromEndOFDailyDeathLevel()
	{
		// _streakBeforePlay keeps its earlier value, so a raised streak animates the mark at that
		// index: before 2 and after 3 turns slot 2 to ToComplete.
		_streakAfterPlay = GameStateBehaviour.Instance.UIGameModel.CurrentStreak;
		Show();

		GameStateBehaviour.Instance.Analytics.MenuInteraction(PopupType.ToString(), AnalyticsClientManager.MenuInteractionType.DailyDeath_StreakRewareded, GameStateBehaviour.Instance.UIGameModel.CurrentStreak.ToString());
	}

	/// <summary>
	/// Confirm and Cancel are ignored while this screen is disabled or while the
	/// controller-disconnect, generic or rating popup is enabled.
	/// </summary>
	bool HasFocus()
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
		if (UIManager._instance._ratingSelectPopup.IsEnabled())
		{
			return false;
		}
		return true;
	}

	void OnConfirm(Rewired.InputActionEventData data)
	{
		if (!HasFocus())
		{
			return;
		}
		OnFrontendPlayButtonClick();
	}

	void OnCancel(Rewired.InputActionEventData data)
	{
		if (!HasFocus())
		{
			return;
		}
		OnFrontendBackButtonClick();
	}

	void SpawnBloodLustMeter()
	{
		GameObject meterInstance = Instantiate(_bloodLustMeterPrefab);
		meterInstance.transform.SetParent(_bloodLustMeterRoot.transform);
		meterInstance.transform.localPosition = Vector3.zero;
		meterInstance.transform.localRotation = Quaternion.identity;
		meterInstance.transform.localScale = Vector3.one;
		_bloodLustMeter = meterInstance.GetComponent<UIBloodLustMeter>();
		// The rank text is hidden because this screen writes the level into _levelTextValue
		// itself.
		_bloodLustMeter._rankText.gameObject.SetActive(false);
	}

	void SpawnStreakMarks()
	{
		for (int i = 0; i < _streakMarkRoots.Count; i++)
		{
			GameObject instance = Instantiate(_streakMarkRoots[i]._prefab);
			instance.transform.SetParent(_streakMarkRoots[i]._root.transform);
			instance.transform.localPosition = Vector3.zero;
			instance.transform.localRotation = Quaternion.identity;
			instance.transform.localScale = Vector3.one;
			_streakMarkRoots[i]._streakMark = instance.GetComponent<UIDailyDeathScreen_StreakMark>();
		}
	}

	void Refresh()
	{
		// Example with before 2, after 3 and five marks: slots 0 and 1 are Complete, slot 2 is
		// ToComplete, and slots 3 and 4 are Initial.
		for (int i = 0; i < _streakMarkRoots.Count; i++)
		{
			if (i == _streakBeforePlay && _streakAfterPlay > _streakBeforePlay)
			{
				_streakMarkRoots[i]._streakMark.SetState(UIDailyDeathScreen_StreakMark.State.ToComplete);
			}
			else if (i >= _streakBeforePlay)
			{
				_streakMarkRoots[i]._streakMark.SetState(UIDailyDeathScreen_StreakMark.State.Initial);
			}
			else if (i < _streakBeforePlay)
			{
				_streakMarkRoots[i]._streakMark.SetState(UIDailyDeathScreen_StreakMark.State.Complete);
			}
		}

		_bloodLustMeter._level = GameStateBehaviour.Instance.UIGameModel.CurrentBloodlustLevel;
		_bloodLustMeter._value = GameStateBehaviour.Instance.UIGameModel.NormalizedBloodlustFillAmount;
		_levelTextValue.text = _bloodLustMeter._level.ToString();

		string formattedText = LocalizationManager.Instance.Translate(_streakProgressLocID);
		formattedText = formattedText.Replace(_currentStreakToken, GameStateBehaviour.Instance.UIGameModel.CurrentStreak.ToString());
		formattedText = formattedText.Replace(_totalStreakToken, GameStateBehaviour.Instance.UIGameModel.StreakLength.ToString());
		_streakText.text = formattedText;

		// A full streak logs completion and fires the Reward trigger; AnimEvent_TriggerCrateDrop
		// then moves the state on to RewardReveal.
		if (GameStateBehaviour.Instance.UIGameModel.IsStreakFull)
		{
			GameStateBehaviour.Instance.Analytics.MenuInteraction(PopupType.ToString(), AnalyticsClientManager.MenuInteractionType.DailyDeath_StreakComplete);
			SetState(State.RewardRevealWaitingForDrop);
		}

		// The shared frontend play button is shown only while a daily death level is available.
		showFrontendPlayButton = GameStateBehaviour.Instance.UIGameModel.IsDailyDeathLevelAvailable;

		UIManager._instance._frontendPlayButton.gameObject.SetActive(showFrontendPlayButton);
	}

	/// <summary>
	/// Returns to the title screen, and clicks made while a blood transition runs are ignored.
	/// </summary>
	public void OnFrontendBackButtonClick()
	{
		if (UIManager._instance.IsBloodTransitionActive())
		{
			return;
		}
		UIManager.PlayButtonClick();
		UIManager._instance._titleScreen.Show();
	}

	void ShowRatingSelectPopup()
	{
		UIManager._instance.ShowRatingSelectPopup(OnRatingSelectChoice);
	}

	/// <summary>
	/// Starts the daily death run whatever the gore choice is, since showGore is not read.
	/// </summary>
	void OnRatingSelectChoice(bool showGore)
	{
		Play();
	}

	/// <summary>
	/// An unavailable level plays the failed click sound even during a transition; otherwise the
	/// click leads to character select and does not start the run.
	/// </summary>
	public void OnFrontendPlayButtonClick()
	{
		if (!GameStateBehaviour.Instance.UIGameModel.IsDailyDeathLevelAvailable)
		{
			UIManager.PlayButtonClickFailed();
			return;
		}

		if (UIManager._instance.IsBloodTransitionActive())
		{
			return;
		}

		UIManager.PlayButtonClick();
		UIManager._instance._characterSelectScreen.Show();
	}

	void Play()
	{
		UIManager._instance.StartDailyDeath();
	}

	public void AnimEvent_TriggerDailyDeathToCenter()
	{

	}

	/// <summary>
	/// Enters RewardReveal, which Update then polls each frame, and hands the streak loot to the
	/// reward popup.
	/// </summary>
	public void AnimEvent_TriggerCrateDrop()
	{
		SetState(State.RewardReveal);
		List<WeaponUIModel> weapons = GameStateBehaviour.Instance.UIGameModel.GetStreakLoot();
		UIManager._instance._rewardRevealPopup.ShowRewardDrop(weapons);
	}

	public void AnimEvent_TriggerDailyDeathComplete()
	{
		Refresh();
	}

	/// <summary>
	/// Only RewardRevealWaitingForDrop and RewardRevealComplete have entry actions; the other
	/// states are just stored for Update to read.
	/// </summary>
	private void SetState(State state)
	{
		_state = state;
		switch (_state)
		{
			case State.RewardRevealWaitingForDrop:
				_animator.SetTrigger(_animTrigger_Reward);
				break;
			case State.RewardRevealComplete:
				// With both counts at 0, Refresh sets every mark to Initial and none to
				// ToComplete.
				_streakBeforePlay = 0;
				_streakAfterPlay = 0;
				Refresh();
				_animator.SetTrigger(_animTrigger_RewardRevealComplete);
				break;
		}
	}

	public enum State
	{
		Idle,
		RewardRevealWaitingForDrop,
		RewardReveal,
		RewardRevealComplete,
	}

	/// <summary>
	/// Only RewardReveal needs work each frame: it waits until the reward popup reports completion.
	/// </summary>
	void Update()
	{
		switch (_state)
		{
			case State.RewardReveal:
				UpdateState_RewardReveal();
				break;
		}
	}

	private void UpdateState_RewardReveal()
	{
		if (!UIManager._instance._rewardRevealPopup.IsComplete())
		{
			return;
		}
		SetState(State.RewardRevealComplete);
	}
}
