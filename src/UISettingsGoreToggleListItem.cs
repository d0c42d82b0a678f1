/*
 * Two-button on/off selector: the first button sets the value to false and the second to true.
 * OnValueChanged recolors both buttons and forwards the value to _onChangeAction. SelectNextValue,
 * SelectPreviousValue and ToggleValue just flip the value. Update outlines the chosen button each
 * frame, but only while the input mode is not Mouse.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UISettingsGoreToggleListItem : UISettingsListItem
{
	public Button _option1;
	public Button _option2;
	public Image _option1Background;
	public Image _option2Background;
	public Image _option1Forground;
	public Image _option2Forground;
	public Image _outline1;
	public Image _outline2;
	public Action<bool> _onChangeAction;
	public Color _backgroundEnabledColor;
	public Color _backgroundDisabledColor;
	public Color _forgroundEnabledColor;
	public Color _forgroundDisabledColor;

	private bool _toggleValue;

	void Awake()
	{
		_option1.onClick.AddListener(OnOption1Click);
		_option2.onClick.AddListener(OnOption2Click);
	}

	void OnOption1Click()
	{
		UIManager.PlayButtonClick();
		// Clicking the option that is already selected still calls OnValueChanged, so
		// _onChangeAction fires again with the same value.
		_toggleValue = false;
		OnValueChanged(_toggleValue);
	}

	void OnOption2Click()
	{
		UIManager.PlayButtonClick();
		_toggleValue = true;
		OnValueChanged(_toggleValue);
	}

	public void OnValueChanged(bool value)
	{
		_toggleValue = value;
		// true gives the second option the enabled colors and the first the disabled ones, and
		// false does the reverse.
		_option1Background.color = value ? _backgroundDisabledColor : _backgroundEnabledColor;
		_option2Background.color = value ? _backgroundEnabledColor : _backgroundDisabledColor;
		_option1Forground.color = value ? _forgroundDisabledColor : _forgroundEnabledColor;
		_option2Forground.color = value ? _forgroundEnabledColor : _forgroundDisabledColor;

		if (_onChangeAction != null)
		{
			_onChangeAction(_toggleValue);
		}
	}

	public override void SelectNextValue()
	{
		OnValueChanged(!_toggleValue);
	}

	public override void SelectPreviousValue()
	{
		OnValueChanged(!_toggleValue);
	}

	public override void ToggleValue()
	{
		OnValueChanged(!_toggleValue);
	}

	void Update()
	{
		if(_outline1 != null)
			_outline1.gameObject.SetActive(!_toggleValue && InputManager._instance.GetInputMode() != InputManager.InputMode.Mouse);

		if (_outline2 != null)
			_outline2.gameObject.SetActive(_toggleValue && InputManager._instance.GetInputMode() != InputManager.InputMode.Mouse);
	}
}
