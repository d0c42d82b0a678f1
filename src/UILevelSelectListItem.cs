/*
 * A single row in the level list. It shows a level's translated name, a checkmark when the level
 * is completed and a lock when it is locked, and it colours the text, checkmark and background by
 * whether its toggle is on. Assigning LevelModel redraws the row, and toggling it tells the
 * selected episode to select this level before redrawing.
 */
using GameState.UIModels;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UILevelSelectListItem : MonoBehaviour 
{

	#region Inspector Variables

	public Toggle _toggle;
	public Image _checkmark;
	public Image _lock;

	public Color _levelText_levelComplete;
	public Color _levelText_levelSelected;
	public Color _levelText_levelIncomplete;
	public Color _background_Selected;
	public Color _background_Unselected;
	public Color _checkmark_Selected;
	public Color _checkmark_Unselected;

	public TextMeshProUGUI _title;
	#endregion

	#region Member Variables

	private LevelUIModel _levelModel;

	#endregion

	#region Properties

	public LevelUIModel LevelModel
	{
		get
		{
			return _levelModel;
		}
		set
		{
			_levelModel = value;
			Refresh();
		}
	}


	#endregion
	#region Unity Methods

	public void Awake()
	{
		_toggle.onValueChanged.AddListener(OnToggleValueChanged);
	}

	#endregion

	#region Refresh Methods
	private void Refresh()
	{
		_checkmark.gameObject.SetActive(_levelModel.Completed);
		_checkmark.color = _toggle.isOn ? _checkmark_Selected : _checkmark_Unselected;

		_lock.gameObject.SetActive(_levelModel.Locked);
		// Selection takes priority for the title colour; an unselected row is coloured by
		// completion.
		_title.color = _toggle.isOn ? _levelText_levelSelected : (_levelModel.Completed ? _levelText_levelComplete : _levelText_levelIncomplete);

		// ColorBlock is a struct, so it is edited as a copy and written back to the toggle.
		ColorBlock colorBlock = _toggle.colors;

		Color color = _toggle.isOn ? _background_Selected : _background_Unselected;
		colorBlock.highlightedColor = color;
		colorBlock.normalColor = color;

		_toggle.colors = colorBlock;

		// Locked levels cannot be toggled.
		_toggle.interactable = !_levelModel.Locked;

		_title.text = LocalizationManager.Instance.Translate(_levelModel.Name_BabelID);
        LocalizationManager.Instance.MaybeSetChineseFontSettings(_title);
	}

	#endregion

	#region OnValueChanged

	public void OnToggleValueChanged(bool selected)
	{
		UIManager._instance.SelectedEpisode.SelectLevel(_levelModel);

		Refresh();
	}

	#endregion
}
