/*
 * A combo-box settings row whose options are plain strings.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISettingsComboBoxListItem : UISettingsComboBoxListItemBase<string>
{
}
