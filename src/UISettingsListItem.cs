/*
 * Base class for settings rows: title and value labels plus the three hooks that controller
 * navigation calls.
 */
using UnityEngine;
using TMPro;

public abstract class UISettingsListItem : MonoBehaviour
{
	public TextMeshProUGUI _title;
	public TextMeshProUGUI _value;

	public abstract void SelectNextValue();
	public abstract void SelectPreviousValue();
	public abstract void ToggleValue();
}
