/*
 * Row wrapping a Toggle: its button and every controller action flip isOn. The Toggle's change
 * event then shows or hides _toggledItem, plays a click and reports the value to _onChangeAction.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UISettingsToggleListItem : UISettingsListItem
{
	public Toggle _toggle;
	public GameObject _toggledItem;
	public Button _button;
	public Action<bool> _onChangeAction;

	void Awake()
	{
		_button.onClick.AddListener(OnButtonClick);
		_toggle.onValueChanged.AddListener(OnValueChanged);
	}

	void OnEnable()
	{
		// Syncs the indicator to isOn on enable without running the change callback.
		_toggledItem.SetActive(_toggle.isOn);
	}

	void OnButtonClick()
	{
		_toggle.isOn = !_toggle.isOn;
	}

	public void OnValueChanged(bool value)
	{
		UIManager.PlayButtonClick();
		_toggledItem.SetActive(_toggle.isOn);

		if (_onChangeAction != null)
		{
			_onChangeAction(value);
		}
	}

	public override void SelectNextValue()
	{
		OnButtonClick();
	}

	public override void SelectPreviousValue()
	{
		OnButtonClick();
	}

	public override void ToggleValue()
	{
		OnButtonClick();
	}
}
