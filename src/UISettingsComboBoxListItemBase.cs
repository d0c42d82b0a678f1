/*
 * Generic settings row that steps through a list of values with previous and next buttons,
 * wrapping at both ends. SetInitialValue finds the starting value by its string form and appends
 * it to the list if it is missing. Select checks the index, updates the label through the
 * localization manager and notifies _onChangeAction. The list-item overrides route controller
 * input to the same next and previous handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class UISettingsComboBoxListItemBase<T> : UISettingsListItem, ILocalizable
{
	public Button _previousButton;
	public Button _nextButton;

	List<T> _values;
	public virtual List<T> Values
	{
		get { return _values; }
		set { _values = value; }
	}

	public Action<T> _onChangeAction;
	
	private int _selectedIndex;
	
	private void OnEnable()
	{
		// Listeners are added on enable and removed on disable, so re-enabling the row doesn't
		// register duplicates.
		_previousButton.onClick.AddListener(OnPreviousButtonClick);
		_nextButton.onClick.AddListener(OnNextButtonClick);
	}
	
	private void OnDisable()
	{
		_previousButton.onClick.RemoveListener(OnPreviousButtonClick);
		_nextButton.onClick.RemoveListener(OnNextButtonClick);
	}
	
	public virtual void SetInitialValue(T value)
	{
		string selectedValue = GetSelectedValueAsString(value);
		_selectedIndex = -1;

		// Values are compared by their string form, not by equality. For example, two values with
		// the same ToString text count as a match.
		for (int i = 0; i < _values.Count; i++)
		{
			if (selectedValue == GetSelectedValueAsString(_values[i]))
			{
				_selectedIndex = i;
				break;
			}
		}

		if (_selectedIndex == -1)
		{
			// An unknown starting value is added to the end of the list, so the current setting
			// can always be shown even when it isn't a listed option.
			_values.Add(value);
			_selectedIndex = _values.Count - 1;
		}
		
		DoLocalization();
	}

	public void OnPreviousButtonClick()
	{
		UIManager.PlayButtonClick();
		
		_selectedIndex--;

		if (_selectedIndex < 0)
		{
			// Wraps around: stepping back from index 0 moves to the last value.
			_selectedIndex = _values.Count - 1;
		}

		Select(_selectedIndex);
	}

	public void OnNextButtonClick()
	{
		UIManager.PlayButtonClick();

		_selectedIndex++;

		if (_selectedIndex >= _values.Count)
		{
			_selectedIndex = 0;
		}

		Select(_selectedIndex);
	}

	public virtual void Select(int index)
	{
		if (index < 0 || index >= _values.Count)
		{
			// An out-of-range index is logged and ignored, leaving the selection and the label
			// unchanged.
			Debug.LogError("Attempted to select invalid option with index: " + index);
			return;
		}

		_selectedIndex = index;

		DoLocalization();

		if (_onChangeAction != null)
		{
			_onChangeAction(_values[index]);
		}
	}

	public void DoLocalization()
	{
		// The label shows the string form of the value passed through Translate.
		_value.text = LocalizationManager.Instance.Translate(GetSelectedValueAsString(_values[_selectedIndex]));
	}

	public virtual string GetSelectedValueAsString(T value)
	{
		return value.ToString();
	}
	
	public override void SelectNextValue()
	{
		OnNextButtonClick();
	}
	
	public override void SelectPreviousValue()
	{
		OnPreviousButtonClick();
	}
	
	/// <summary>
	/// Left empty, so toggling does nothing for combo boxes.
	/// </summary>
	public override void ToggleValue()
	{
		
	}
}
