/*
 * Front-end screen for the murder marathon mode. Each time it is enabled, it fills the blood lust
 * meter and the stat labels from UIGameModel. It routes play and back, from either the front-end
 * buttons or Confirm and Cancel presses, to starting the mode or returning to the title screen.
 * Subscriptions are added in OnEnable and removed in OnDisable, so input is handled only while the
 * screen is shown. Initialize must have run first, because OnEnable writes to the meter it
 * creates.
 */
using GameState;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class UIMurderMarathonScreen : UIScreen
{
	public GameObject _bloodLustMeterPrefab;

	public Transform _bloodLustMeterRoot;

	public TextMeshProUGUI _bloodlustLevelValue;

	/// <summary>
	/// Created once by SpawnBloodLustMeter and refreshed on every enable.
	/// </summary>
	private UIBloodLustMeter _bloodLustMeter;

	public TextMeshProUGUI _bestStreakValue;

	public TextMeshProUGUI _timesPlayedValue;

	public TextMeshProUGUI _overallKillsValue;

	public override void Initialize()
	{
		SpawnBloodLustMeter();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		UIManager._instance._onFrontendBackButtonClickEvent += OnFrontendBackButtonClick;
		UIManager._instance._onFrontendPlayButtonClickEvent += OnFrontendPlayButtonClick;
		// The level label shows the same value written to the meter.
		_bloodLustMeter._level = GameStateBehaviour.Instance.UIGameModel.CurrentBloodlustLevel;
		_bloodLustMeter._value = GameStateBehaviour.Instance.UIGameModel.NormalizedBloodlustFillAmount;
		_bloodlustLevelValue.text = _bloodLustMeter._level.ToString();
		_bestStreakValue.text = GameStateBehaviour.Instance.UIGameModel.MurderMarathonHighestKillCount.ToString();
		_timesPlayedValue.text = GameStateBehaviour.Instance.UIGameModel.MurderMarathonTimesPlayed.ToString();
		_overallKillsValue.text = GameStateBehaviour.Instance.UIGameModel.MurderMarathonTotalKills.ToString();
		// Presses go through HasFocus, unlike the front-end button events subscribed above.
		InputManager._instance.AddPressEvent(InputManager.Action.Confirm, OnConfirm);
		InputManager._instance.AddPressEvent(InputManager.Action.Cancel, OnCancel);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		UIManager._instance._onFrontendBackButtonClickEvent -= OnFrontendBackButtonClick;
		UIManager._instance._onFrontendPlayButtonClickEvent -= OnFrontendPlayButtonClick;
		InputManager._instance.RemovePressEvent(OnConfirm);
		InputManager._instance.RemovePressEvent(OnCancel);
	}

	/// <summary>
	/// Blocks presses while the controller disconnect, generic or rating popup is over the screen.
	/// For example, Confirm while the rating popup is open does not start a second play.
	/// </summary>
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

		if (UIManager._instance._ratingSelectPopup.IsEnabled())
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
		OnFrontendPlayButtonClick();
	}

	private void OnCancel(InputActionEventData data)
	{
		if (!HasFocus())
		{
			return;
		}
		OnFrontendBackButtonClick();
	}

	private void SpawnBloodLustMeter()
	{
		GameObject bloodLustMeterObject = Instantiate(_bloodLustMeterPrefab);
		// SetParent keeps the world position, so the local transform is reset afterwards to sit
		// the meter exactly at the root with the root's scale.
		bloodLustMeterObject.transform.SetParent(_bloodLustMeterRoot.transform);
		bloodLustMeterObject.transform.localPosition = Vector3.zero;
		bloodLustMeterObject.transform.localRotation = Quaternion.identity;
		bloodLustMeterObject.transform.localScale = Vector3.one;
		_bloodLustMeter = bloodLustMeterObject.GetComponent<UIBloodLustMeter>();
		// The rank text is not shown on this screen.
		_bloodLustMeter._rankText.gameObject.SetActive(false);
	}

	public void OnFrontendBackButtonClick()
	{
		// Ignored while a blood transition runs, so repeated presses do not navigate twice.
		if (UIManager._instance.IsBloodTransitionActive())
		{
			return;
		}

		UIManager.PlayButtonClick();

		UIManager._instance._titleScreen.Show();
		UIManager._instance._frontendMusic.Show();
		AudioManagerBehaviour.Instance.FadeOutFinalKillMusic(0.5f);
	}

	private void ShowRatingSelectPopup()
	{
		UIManager._instance.ShowRatingSelectPopup(OnRatingSelectChoice);
	}

	/// <summary>
	/// Any choice proceeds to Play.
	/// </summary>
	private void OnRatingSelectChoice(bool showGore)
	{
		Play();
	}

	public void OnFrontendPlayButtonClick()
	{
		if (UIManager._instance.IsBloodTransitionActive())
		{
			return;
		}

		UIManager.PlayButtonClick();

		// When the rating select is needed, Play runs from that popup's callback instead of
		// immediately.
		if (UIManager._instance.ShouldShowRatingsSelect())
		{
			ShowRatingSelectPopup();
		}
		else
		{
			Play();
		}
	}

	private void Play()
	{
		UIManager._instance.StartMurderMarathon();
		UIManager._instance._frontendMusic.Hide();
	}
}
