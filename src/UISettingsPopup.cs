/*
 * Settings popup that wires its buttons in Initialize and shows one of three tab pages. On every
 * enable it reloads each settings row from GameState's settings, then registers the cancel and
 * tab-switch input handlers. Each row gets a translated title, the setting's current value and the
 * setting's OnChange callback. Under controller input, Update sends next, previous and confirm
 * actions to the selected row of the active page, or clicks the selected plain button. Closing
 * through the gear, the back button or Cancel applies the settings and hides the popup. The popup
 * also hosts a bonus code sub-popup, purchase restore with a waiting animation, and buttons for
 * achievements, leaderboards, reset progress and credits.
 */
using System;
using System.Collections.Generic;
using TMPro;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using Steamworks;

public class UISettingsPopup : UIPopup, ILocalizable
{
	/// <summary>
	/// One navigation per tab page; UpdateControllerNavigation uses the one whose page is active in
	/// the hierarchy.
	/// </summary>
	[Header("Controller Navigations")]
	public ControllerNavigation _videoControllerNavigation;
	public ControllerNavigation _audioControllerNavigation;
	public ControllerNavigation _gameControllerNavigation;

	/// <summary>
	/// Animator bool parameter, set true while a purchase restore is pending and false when it
	/// completes or times out.
	/// </summary>
	public string _animState_Waiting = "Waiting";
	[Header("General")]
	public Image _background;
	public Button _settingsGear;
	public Button _achievementsButton;
	public TextMeshProUGUI _achievementsText;
	public Button _leaderboardsButton;
	public Button _restorePurchasesButton;
	public Button _resetProgressButton;
	public Button _bonusCodeButton;
	public Button _bonusCodePopup_EnterButton;
	public Button _bonusCodePopup_CancelButton;
	public Button _backButton;
	public Button _bonusCodeClickGuardButton;
	public Button _creditsButton;
	public TMP_InputField _bonusCodeInputField;
	/// <summary>
	/// Prefabs that InstanceListItem instantiates according to a setting's SettingType.
	/// </summary>
	public GameObject _comboBoxListItemPrefab;
	public GameObject _sliderListItemPrefab;
	public GameObject _toggleListItemPrefab;
	public GameObject _goreToggleListItemPrefab;
	public GameObject _scrollRectContentRoot;
	public GameObject _bonusCodePopup;
	/// <summary>
	/// The Enter button's text takes one of these two colors to match its interactable state.
	/// </summary>
	public Color _bonusCode_EnterButtonText_EnabledColor;
	public Color _bonusCode_EnterButtonText_DisabledColor;
	public TextMeshProUGUI _bonusCode_EnterButtonText;
	public Animator _animator;

	[Header("Tabs")]
	public Color _selectedTab_Background;
	public Color _unselectedTab_Background;
	public Color _selectedTab_Icon;
	public Color _unselectedTab_Icon;
	public Button _audioTabButton;
	public Button _videoTabButton;
	public Button _gameTabButton;
	public GameObject _audioPage;
	public GameObject _videoPage;
	public GameObject _gamePage;
	public Image _audioTabButtonBackgroundImage;
	public Image _videoTabButtonBackgroundImage;
	public Image _gameTabButtonBackgroundImage;
	public Image _audioTabButtonIconImage;
	public Image _videoTabButtonIconImage;
	public Image _gameTabButtonIconImage;

	[Header("Audio")]
	public UISettingsSliderListItem _musicSlider;
	public UISettingsSliderListItem _sfxSlider;

	[Header("In-Game")]
	public UISettingsComboBoxListItem _languageComboBox;
	public UISettingsToggleListItem _subtitlesToggle;
	public UISettingsToggleListItem _hapticsToggle;
	public UISettingsToggleListItem _shadowsToggle;
	public UISettingsToggleListItem _colorsToggle;
	public UISettingsGoreToggleListItem _goreToggle;

	[Header("Video")]
	public UISettingsComboBoxListItem _fpsComboBox;
	public UISettingsToggleListItem _cloudSyncToggle;
	public UISettingsComboBoxListItemResolution _resolutionComboBox;
	public UISettingsComboBoxListItem _gfxQualityComboBox;

	public UISettingsToggleListItem _windowedModeToggle;
	public UISettingsToggleListItem _vSyncToggle;

	public string _achievementsLocId;
	public string _gameCentersLocId;

	/// <summary>
	/// Tab pages in index order: 0 video, 1 audio, 2 game. The tab button handlers and
	/// Navigate_TabLeft/Right index into this list.
	/// </summary>
	private List<GameObject> _tabs = new List<GameObject>();
	/// <summary>
	/// Starts at 0, matching the video page that Initialize activates.
	/// </summary>
	private int _selectedTabIndex = 0;

	public override void Initialize()
	{
		// Each call to Initialize adds one more listener to each of these buttons and to the input
		// field.
		_settingsGear.onClick.AddListener(OnSettingsGearButtonClick);
		_achievementsButton.onClick.AddListener(OnAchievementsButtonClick);
		_leaderboardsButton.onClick.AddListener(OnLeaderboardsButtonClick);
		_restorePurchasesButton.onClick.AddListener(OnRestorePurchasesButtonClick);
		_resetProgressButton.onClick.AddListener(OnResetProgressButtonClick);
		_bonusCodeButton.onClick.AddListener(OnBonusCodeButtonClick);
		_bonusCodePopup_EnterButton.onClick.AddListener(OnBonusCodePopup_EnterButtonClick);
		_bonusCodePopup_CancelButton.onClick.AddListener(OnBonusCodePopup_CancelButtonClick);
		_backButton.onClick.AddListener(OnBackButtonClick);
		_bonusCodeClickGuardButton.onClick.AddListener(OnBonusCodeClickGuardButtonClick);
		_creditsButton.onClick.AddListener(OnCreditsButtonClick);
		_bonusCodeInputField.onValueChanged.AddListener(OnBonusCodeInputFieldChanged);

		_audioTabButton.onClick.AddListener(OnAudioTabButtonClick);
		_videoTabButton.onClick.AddListener(OnVideoTabButtonClick);
		_gameTabButton.onClick.AddListener(OnGameTabButtonClick);


		_bonusCodePopup.SetActive(false);
		// The order of these Add calls fixes the tab indices used elsewhere: video 0, audio 1,
		// game 2.
		_tabs.Add(_videoPage);
		_tabs.Add(_audioPage);
		_tabs.Add(_gamePage);

		_audioPage.SetActive(false);
		_videoPage.SetActive(true);
		_gamePage.SetActive(false);
		// RefreshTabs re-activates _tabs[_selectedTabIndex] and colors the three tab buttons to
		// match the visible page.
		RefreshTabs();

		// DoLocalization reloads every settings row, so row titles are translated as soon as the
		// popup is set up.
		DoLocalization();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Rows are reloaded from the current settings each time the popup is enabled, so values
		// changed elsewhere appear here.
		InitializeSettingsItems();

		// These handlers are removed again in OnDisable, so each enabled period holds one
		// registration of each.
		InputManager._instance.AddPressEvent(InputManager.Action.Cancel, OnCancel);
		InputManager._instance.AddPressEvent(InputManager.Action.Navigate_TabLeft, OnTabLeft);
		InputManager._instance.AddPressEvent(InputManager.Action.Navigate_TabRight, OnTabRight);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		InputManager._instance.RemovePressEvent(OnCancel);
		InputManager._instance.RemovePressEvent(OnTabLeft);
		InputManager._instance.RemovePressEvent(OnTabRight);
	}

	void Update()
	{
		// While the generic popup is open, controller input does not reach the settings rows.
		if (UIManager._instance._genericPopup.IsEnabled())
			return;

		UpdateControllerNavigation();
	}

	void UpdateControllerNavigation()
	{
		if (!HasFocus())
			return;

		// Runs only when the input mode uses button navigation.
		if (!InputManager._instance.IsButtonNavigation())
			return;

		// RefreshTabs keeps exactly one page active, and its navigation is the one chosen here.
		ControllerNavigation navigation = null;
		if (_videoPage.activeInHierarchy)
			navigation = _videoControllerNavigation;
		else if (_audioPage.activeInHierarchy)
			navigation = _audioControllerNavigation;
		else if(_gamePage.activeInHierarchy)
			navigation = _gameControllerNavigation;

		// When nothing is selected, HighlightSelected runs before Selection is read below.
		if (navigation.Selection == null)
			navigation.HighlightSelected();

		// If the selection is a settings row it receives the value actions; otherwise Confirm
		// invokes the selection's Button.
		UISettingsListItem settingsListItem = navigation.Selection.gameObject.GetComponent<UISettingsListItem>();
		Button btn = navigation.Selection.gameObject.GetComponent<Button>();

		if (settingsListItem)
		{
			// At most one of next, previous and confirm is handled per frame, checked in that
			// order.
			if (InputManager._instance.GetActionDown(InputManager.Action.Setting_NextValue))
			{
				settingsListItem.SelectNextValue();
			}
			else if (InputManager._instance.GetActionDown(InputManager.Action.Setting_PreviousValue))
			{
				settingsListItem.SelectPreviousValue();
			}
			else if (InputManager._instance.GetActionDown(InputManager.Action.Confirm))
			{
				settingsListItem.ToggleValue();
			}

			UISettingsComboBoxListItem uiComboBoxListItem = settingsListItem as UISettingsComboBoxListItem;
			UISettingsSliderListItem uiSliderListItem = settingsListItem as UISettingsSliderListItem;

			// Combo boxes and sliders also step on Navigate_Right and Navigate_Left through
			// GetActionRepeating; toggle rows ignore these directions.
			if (uiComboBoxListItem || uiSliderListItem)
			{
				if (InputManager._instance.GetActionRepeating(InputManager.Action.Navigate_Right))
				{
					settingsListItem.SelectNextValue();
				}
				else if (InputManager._instance.GetActionRepeating(InputManager.Action.Navigate_Left))
				{
					settingsListItem.SelectPreviousValue();
				}
			}
		}
		else if (InputManager._instance.GetActionDown(InputManager.Action.Confirm))
		{
			btn.onClick.Invoke();
		}
		// Runs last, after the selected row has handled this frame's actions.
		navigation.Update();
	}

	/// <summary>
	/// Focus needs the popup enabled, with neither the controller-disconnect popup nor the generic
	/// popup showing. The input event handlers and controller navigation both check it.
	/// </summary>
	bool HasFocus()
	{
		if (UIManager._instance._controllerDisconnectPopup.IsEnabled())
			return false;

		if (UIManager._instance._genericPopup.IsEnabled())
			return false;

		if (!IsEnabled())
			return false;

		return true;
	}

	void OnCancel(InputActionEventData data)
	{
		if (!HasFocus())
			return;

		OnBackButtonClick();
	}

	void OnTabLeft(InputActionEventData data)
	{
		if (!HasFocus())
			return;

		// Stepping past an end restores the index, plays the failed click and leaves the page
		// unchanged. For example, moving left from video (0) gives -1, which is reset to 0.
		_selectedTabIndex--;
		if (_selectedTabIndex < 0)
		{
			_selectedTabIndex = 0;
			UIManager.PlayButtonClickFailed();
		}
		else
		{
			UIManager.PlayButtonClick();
			RefreshTabs();
		}
	}

	void OnTabRight(InputActionEventData data)
	{
		if (!HasFocus())
			return;

		_selectedTabIndex++;
		// Moving right from game (2) gives 3, which equals _tabs.Count, so the index is reset to 2
		// and the failed click plays.
		if (_selectedTabIndex >= _tabs.Count)
		{
			_selectedTabIndex = _tabs.Count - 1;
			UIManager.PlayButtonClickFailed();
		}
		else
		{
			UIManager.PlayButtonClick();
			RefreshTabs();
		}
	}

	void OnAudioTabButtonClick()
	{
		// 1 is the audio page's position in _tabs.
		_selectedTabIndex = 1;
		UIManager.PlayButtonClick();
		RefreshTabs();
	}

	void OnVideoTabButtonClick()
	{
		_selectedTabIndex = 0;
		UIManager.PlayButtonClick();
		RefreshTabs();
	}

	void OnGameTabButtonClick()
	{
		_selectedTabIndex = 2;
		UIManager.PlayButtonClick();
		RefreshTabs();
	}

	void RefreshTabs()
	{
		// All pages are hidden first and then only the selected one is shown, so exactly one page
		// is visible.
		foreach (GameObject tab in _tabs)
		{
			tab.SetActive(false);
		}

		_tabs[_selectedTabIndex].SetActive(true);

		// Tab colors are read from each page's activeSelf, so they follow the page activated just
		// above.
		_audioTabButtonBackgroundImage.color = _audioPage.activeSelf ? _selectedTab_Background : _unselectedTab_Background;
		_videoTabButtonBackgroundImage.color = _videoPage.activeSelf ? _selectedTab_Background : _unselectedTab_Background;
		_gameTabButtonBackgroundImage.color = _gamePage.activeSelf ? _selectedTab_Background : _unselectedTab_Background;

		_audioTabButtonIconImage.color = _audioPage.activeSelf ? _selectedTab_Icon : _unselectedTab_Icon;
		_videoTabButtonIconImage.color = _videoPage.activeSelf ? _selectedTab_Icon : _unselectedTab_Icon;
		_gameTabButtonIconImage.color = _gamePage.activeSelf ? _selectedTab_Icon : _unselectedTab_Icon;
	}

	/// <summary>
	/// Returns a new instance of the prefab that matches the setting type, or null for any other
	/// type. No parent is set here.
	/// </summary>
	GameObject InstanceListItem(GameState.GameSettings.SettingType type)
	{
		if (type == GameState.GameSettings.SettingType.ComboBox)
		{
			return Instantiate(_comboBoxListItemPrefab);
		}
		else if (type == GameState.GameSettings.SettingType.Slider)
		{
			return Instantiate(_sliderListItemPrefab);
		}
		else if (type == GameState.GameSettings.SettingType.Toggle)
		{
			return Instantiate(_toggleListItemPrefab);
		}
		else if (type == GameState.GameSettings.SettingType.GoreToggle)
		{
			return Instantiate(_goreToggleListItemPrefab);
		}
		return null;
	}

	/// <summary>
	/// Called from OnEnable and DoLocalization; each call rewrites the title, value and callback of
	/// every listed row from the current settings.
	/// </summary>
	void InitializeSettingsItems()
	{
		InitializeSettingsItem(_musicSlider, GameState.GameStateBehaviour.Instance.Settings.MusicVolume);
		InitializeSettingsItem(_sfxSlider, GameState.GameStateBehaviour.Instance.Settings.SFXVolume);

		InitializeSettingsItem(_languageComboBox, GameState.GameStateBehaviour.Instance.Settings.Language);
		InitializeSettingsItem(_subtitlesToggle, GameState.GameStateBehaviour.Instance.Settings.SubtitlesOn);
		InitializeSettingsItem(_shadowsToggle, GameState.GameStateBehaviour.Instance.Settings.ShadowsOn);
		InitializeSettingsItem(_colorsToggle, GameState.GameStateBehaviour.Instance.Settings.ColorFiltersOn);
		InitializeSettingsItem(_goreToggle, GameState.GameStateBehaviour.Instance.Settings.GoreOn);

		InitializeSettingsItem(_resolutionComboBox, GameState.GameStateBehaviour.Instance.Settings.Resolution);
		InitializeSettingsItem(_gfxQualityComboBox, GameState.GameStateBehaviour.Instance.Settings.GFXQuality);

		InitializeSettingsItem(_windowedModeToggle, GameState.GameStateBehaviour.Instance.Settings.WindowedModeOn);
		InitializeSettingsItem(_vSyncToggle, GameState.GameStateBehaviour.Instance.Settings.VSyncOn);
	}

	void InitializeSettingsItem(UISettingsListItem uiSettingsListItem, GameState.GameSettings.SettingBase setting)
	{
		// The title is translated again on every call, which is how DoLocalization refreshes row
		// titles.
		uiSettingsListItem._title.text = LocalizationManager.Instance.Translate(setting.Title_BabelID);

		//special handling per type
		if (setting.Type == GameState.GameSettings.SettingType.ComboBox)
		{
			// Matched by the exact runtime type of the setting, so only Setting<string> and
			// Setting<Resolution> fill a combo row here.
			if (setting.GetType() == typeof(GameState.GameSettings.Setting<string>))
			{
				GameState.GameSettings.Setting<string> settingComboBoxList = (GameState.GameSettings.Setting<string>)setting;
				UISettingsComboBoxListItem uiSettingsListItemCombo = uiSettingsListItem as UISettingsComboBoxListItem;
				// Range supplies the list of choices, and SetInitialValue selects the setting's
				// current Value among them.
				uiSettingsListItemCombo.Values = settingComboBoxList.Range;
				uiSettingsListItemCombo._onChangeAction = settingComboBoxList.OnChange;
				uiSettingsListItemCombo.SetInitialValue(settingComboBoxList.Value);
			}
			else if (setting.GetType() == typeof(GameState.GameSettings.Setting<UnityEngine.Resolution>))
			{
				GameState.GameSettings.Setting<UnityEngine.Resolution> settingComboBoxList = (GameState.GameSettings.Setting<UnityEngine.Resolution>)setting;
				UISettingsComboBoxListItemResolution uiSettingsListItemCombo = uiSettingsListItem as UISettingsComboBoxListItemResolution;
				uiSettingsListItemCombo.Values = settingComboBoxList.Range;
				uiSettingsListItemCombo._onChangeAction = settingComboBoxList.OnChange;
				uiSettingsListItemCombo.SetInitialValue(settingComboBoxList.Value);
			}
		}
		else if (setting.Type == GameState.GameSettings.SettingType.Slider)
		{
			UISettingsSliderListItem uiSettingsListItemSlider = uiSettingsListItem as UISettingsSliderListItem;
			GameState.GameSettings.Setting<float> settingSlider = (GameState.GameSettings.Setting<float>)setting;
			uiSettingsListItemSlider._slider.value = settingSlider.Value;
			uiSettingsListItemSlider._onChangeAction = settingSlider.OnChange;
			// The pointer-up handler gets the setting's OnPointerUp, so releasing the slider
			// reports its value apart from the per-change OnChange.
			uiSettingsListItemSlider._sliderEventHandler._onPointerUpAction = settingSlider.OnPointerUp;
			// Range holds two entries: index 0 is the slider minimum and index 1 the maximum.
			uiSettingsListItemSlider._slider.minValue = settingSlider.Range[0];
			uiSettingsListItemSlider._slider.maxValue = settingSlider.Range[1];
		}
		else if (setting.Type == GameState.GameSettings.SettingType.Toggle)
		{
			UISettingsToggleListItem uiSettingsListItemToggle = uiSettingsListItem as UISettingsToggleListItem;
			GameState.GameSettings.Setting<bool> settingToggle = (GameState.GameSettings.Setting<bool>)setting;
			uiSettingsListItemToggle._toggle.isOn = settingToggle.Value;
			// Clearing the callback before the explicit OnValueChanged call keeps that call from
			// reporting the loaded value back to the setting. OnChange is attached last.
			uiSettingsListItemToggle._onChangeAction = null;
			uiSettingsListItemToggle.OnValueChanged(settingToggle.Value);
			uiSettingsListItemToggle._onChangeAction = settingToggle.OnChange; //do last
		}
		else if (setting.Type == GameState.GameSettings.SettingType.GoreToggle)
		{
			UISettingsGoreToggleListItem uiSettingsListItemGoreToggle = uiSettingsListItem as UISettingsGoreToggleListItem;
			GameState.GameSettings.Setting<bool> settingToggle = (GameState.GameSettings.Setting<bool>)setting;
			// Same order as the toggle: the row is recolored to the stored value with no callback,
			// and only then is OnChange attached.
			uiSettingsListItemGoreToggle._onChangeAction = null;
			uiSettingsListItemGoreToggle.OnValueChanged(settingToggle.Value);
			uiSettingsListItemGoreToggle._onChangeAction = settingToggle.OnChange; //do last
		}
		// Settings flagged HideInSettingsMenu are still loaded, but their row is deactivated.
		uiSettingsListItem.gameObject.SetActive(!setting.HideInSettingsMenu);
	}

	void OnSettingsGearButtonClick()
	{
		UIManager.PlayButtonClick();
		OnComplete();
	}

	void OnAchievementsButtonClick()
	{
		UIManager.PlayButtonClick();

		// Opens the Steam overlay on its achievements page through Steamworks.
		SteamFriends.ActivateGameOverlay("Achievements");
	}

	void OnLeaderboardsButtonClick()
	{
		UIManager.PlayButtonClick();

		// Leaderboards open only while the social service is connected; otherwise the click just
		// plays its sound.
		if (GameState.GameStateBehaviour.Instance.SocialLiaison.IsConnected)
			GameState.GameStateBehaviour.Instance.SocialLiaison.ShowLeaderboardsUI();
	}


	void OnRestorePurchasesButtonClick()
	{
		// Without in-app purchasing the popup reports a failed restore at once.
		if (GameState.GameStateBehaviour.Instance.UIGameModel.InAppPurchasingAvailable)
		{
			UIManager.PlayButtonClick();
			// The waiting animation stays on until RestorePurchasesComplete runs, either directly
			// or through RestorePurchasesTimeout.
			_animator.SetBool(_animState_Waiting, true);
			GameState.GameStateBehaviour.Instance.UIGameModel.RestorePurchases(RestorePurchasesComplete, RestorePurchasesTimeout);
		}
		else
		{
			UIManager.PlayButtonClickFailed();
			UIManager._instance._genericPopup.ShowPurchasesRestored(false);
		}
	}

	void RestorePurchasesComplete(bool success)
	{
		_animator.SetBool(_animState_Waiting, false);
		// The timeout path arrives here with false, so a timeout is shown the same way as a failed
		// restore.
		if (success)
		{
			UIManager._instance._genericPopup.ShowPurchasesRestored(success);
		}
		else
		{
			UIManager._instance._genericPopup.ShowPurchasesRestored(false);
		}
	}

	void RestorePurchasesTimeout()
	{
		RestorePurchasesComplete(false);
	}

	void OnResetProgressButtonClick()
	{
		UIManager.PlayButtonClick();
		UIManager._instance._genericPopup.ShowResetProgressConfirmation();
	}

	void OnBonusCodeButtonClick()
	{
		UIManager.PlayButtonClick();
		_bonusCodePopup.SetActive(true);
		// Enter starts disabled each time the bonus code popup opens, and becomes enabled only
		// when the input field reports non-empty text.
		OnBonusCodeEnterButtonEnabled(false);
	}

	void OnBonusCodeEnterButtonEnabled(bool enabled)
	{
		_bonusCodePopup_EnterButton.interactable = enabled;
		_bonusCode_EnterButtonText.color = enabled ? _bonusCode_EnterButtonText_EnabledColor : _bonusCode_EnterButtonText_DisabledColor;
	}

	void OnBonusCodePopup_EnterButtonClick()
	{
		// When the code is rejected, the popup stays open with the text kept and the failed click
		// plays.
		bool success = GameState.GameStateBehaviour.Instance.EnterCode(_bonusCodeInputField.text);
		if (success)
		{
			UIManager.PlayButtonClick();
			_bonusCodePopup.SetActive(false);
		}
		else
		{
			UIManager.PlayButtonClickFailed();
		}
	}

	void OnBonusCodePopup_CancelButtonClick()
	{
		UIManager.PlayButtonClick();
		_bonusCodePopup.SetActive(false);
	}

	void OnBackButtonClick()
	{
		UIManager.PlayButtonClick();
		OnComplete();
	}

	private void OnBonusCodeClickGuardButtonClick()
	{
		UIManager.PlayButtonClick();
		// Clicking the guard closes the bonus code popup, the same as Cancel.
		_bonusCodePopup.SetActive(false);
	}

	void OnCreditsButtonClick()
	{
		// Ignores the click while the credits popup is already showing, so Show is not called
		// twice.
		if (UIManager._instance._creditsPopup.IsEnabled())
			return;

		UIManager.PlayButtonClick();
		UIManager._instance._creditsPopup.Show();
	}

	void OnBonusCodeInputFieldChanged(string value)
	{
		// Any non-empty text enables Enter, including text made only of whitespace.
		OnBonusCodeEnterButtonEnabled(value != string.Empty);
	}

	void OnComplete()
	{
		// Settings are applied only here, on close: through the gear button, the back button and
		// the Cancel action.
		GameState.GameStateBehaviour.Instance.Settings.Apply();
		Hide();
	}

	///ILocalizable////
	public void DoLocalization()
	{
		// Re-runs the full row load, including values and callbacks, not just the titles.
		InitializeSettingsItems();
	}
}
