/*
 * A resolution combo box that keeps its list sorted by width. In windowed mode it also follows
 * manual resizes of the window. Update compares the screen size with the last known resolution. On
 * a mismatch it rebuilds the list from the settings range plus the current size and selects that
 * size. Select sets a one-frame skip so the change it just caused is not picked up as a new size.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UISettingsComboBoxListItemResolution : UISettingsComboBoxListItemBase<Resolution>
{
	private bool _isCustom;
	private bool _hasCustom;
	private Resolution _previousResolution;

	public override List<Resolution> Values
	{
		get { return base.Values; }
		set
		{
			// Sorts a copy, so the caller's list keeps its own order.
			var sortedResolutions = new List<Resolution>(value);
			sortedResolutions.Sort(SortResolutionByWidth);
			base.Values = sortedResolutions;
		}
	}

	public override void SetInitialValue(Resolution value)
	{
		if (Screen.fullScreen)
		{
			base.SetInitialValue(value);
		}
		else
		{
			// In windowed mode the actual window size is shown instead of the value passed in.
			base.SetInitialValue(GetWindowedResolution());
		}
		// The size shown now is no change to refresh for.
		_previousResolution = GetWindowedResolution();
	}

	public override string GetSelectedValueAsString(Resolution value)
	{
		return value.ToString();
	}

	protected void Update()
	{
		MaybeRefreshWindowedResolution();
	}

	private void MaybeRefreshWindowedResolution()
	{
		if (Screen.width != _previousResolution.width ||
			Screen.height != _previousResolution.height)
		{
			// Skips one mismatching frame after each Select. During that frame the window may not
			// yet match the newly chosen size.
			if (pendingResolutionChange > 0)
			{
				pendingResolutionChange -= 1;
				return;
			}

			_previousResolution = GetWindowedResolution();
			
			List<Resolution> newList = new List<Resolution>(GameState.GameStateBehaviour.Instance.Settings.Resolution.Range);
			
			newList.Add(_previousResolution);
			
			Values = newList;
			
			// IndexOf compares the resolutions by value. Select resets the skip counter and fires
			// the change callback with the new size.
			Select(Values.IndexOf(_previousResolution));
		}
	}

	private static int SortResolutionByWidth(Resolution left, Resolution right)
	{
		return left.width.CompareTo(right.width);
	}

	private Resolution GetWindowedResolution()
	{
		return new Resolution()
		{ 
			width = Screen.width,
			height = Screen.height,
			refreshRate = Screen.currentResolution.refreshRate
		};
	}

	int pendingResolutionChange;

	public override void Select(int index)
	{
		base.Select(index);
		_previousResolution = Values[index];
		pendingResolutionChange = 1;
	}
}
