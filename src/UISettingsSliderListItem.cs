using System;
using UnityEngine;
using UnityEngine.UI;

public class UISettingsSliderListItem : UISettingsListItem
{
	public Slider _slider;
	public Action<float> _onChangeAction;
	public UISettingsSliderEventHandler _sliderEventHandler;

	void OnEnable()
	{
		_slider.onValueChanged.AddListener(OnValueChanged);
	}

	void OnDisable()
	{
		_slider.onValueChanged.RemoveListener(OnValueChanged);
	}

	/// <summary>
	/// Slider changes from dragging arrive through onValueChanged, which is subscribed only while
	/// the row is enabled.
	/// </summary>
	public void OnValueChanged(float value)
	{
		_value.text = value.ToString();

		if (_onChangeAction != null)
		{
			_onChangeAction(value);
		}
	}

	/// <summary>
	/// Each step is a tenth of the range, for example 0.1 for a 0 to 1 slider. Slider clamps at the
	/// ends and reports the clamped value through onValueChanged, once and only if it changed.
	/// </summary>
	public override void SelectNextValue()
	{
		float steps = (_slider.maxValue - _slider.minValue) / 10;
		float newValue = _slider.value + steps;
		_slider.value = newValue;
	}

	public override void SelectPreviousValue()
	{
		float steps = (_slider.maxValue - _slider.minValue) / 10;
		float newValue = _slider.value - steps;
		_slider.value = newValue;
	}

	public override void ToggleValue()
	{

	}
}
