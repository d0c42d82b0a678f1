/*
 * Level select screen for the episode chosen in UIManager. On enable it builds one row per level
 * of that episode in a toggle group, preselects the episode's selected level or else the first
 * row, and tweens in. Confirm or play stores the selected level in UIManager and tweens out to
 * character select, while cancel or back tweens out to episode select. _exitScreenSelection
 * carries that choice across the tween, and controller navigation updates only while no disconnect
 * or generic popup is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rewired;
using UnityEngine;

public class UILevelSelectScreen : UIScreen 
{
    /// <summary>
    /// Which screen to show once the tween-out finishes.
    /// </summary>
    private enum ExitScreenSelection
    {
        EpisodeSelectScreen,
        CharacterSelectScreen
    }

	#region Member Variables

	public ControllerNavigation _controllerNavigation;
	public UITweenTransformInOutSettings _uiTweenTransformInOutSettings;
	public TMPro.TextMeshProUGUI _title;
	public TMPro.TextMeshProUGUI _titleShadow;
	public GameObject _levelSelectListItemPrefab;
	public GameObject _contentRoot;
	public UnityEngine.UI.ToggleGroup _toggleGroup;

	public UIScrollRectSnap _episodeScrollRectSnap;
    /// <summary>
    /// When set, the episode carousel stays visible behind the list, in read-only mode, while this
    /// screen is enabled.
    /// </summary>
    public bool _showEpisodeSelectBackground;

	private ExitScreenSelection _exitScreenSelection;
	/// <summary>
	/// The row whose toggle is on; SelectedLevel reads its model, so it has to be set before
	/// SelectedLevel is used.
	/// </summary>
	private UILevelSelectListItem _selectedLevelItem;

	List<UILevelSelectListItem> _items = new List<UILevelSelectListItem>();

	private GameState.UIModels.EpisodeUIModel _cachedSelectedEpisode;

	#endregion

	public GameState.UIModels.LevelUIModel SelectedLevel
	{
		get { return _selectedLevelItem.LevelModel; }
	}

	#region Unity Methods

	public void Awake()
	{
	}

	#region OnEnableDisable

	protected override void OnEnable()
	{
		base.OnEnable();

		// Frontend back and play events and controller confirm and cancel are subscribed here and
		// removed in OnDisable, so only the visible screen responds.
		UIManager._instance._onFrontendBackButtonClickEvent += OnFrontendBackButtonClick;
		UIManager._instance._onFrontendPlayButtonClickEvent += OnFrontendPlayButtonClick;
		
		InputManager._instance.AddPressEvent(InputManager.Action.Confirm, OnConfirmButtonClick);
		InputManager._instance.AddPressEvent(InputManager.Action.Cancel, OnCancelButtonClick);

		// Without a selected episode the rest of the setup is skipped, leaving the input handlers
		// subscribed but no rows built.
		if(UIManager._instance.SelectedEpisode == null)
		{
			Debug.LogError("Pressed level select when no episode selected");
			return;
		}

        SpawnLevelPrefabs();

		_controllerNavigation.HighlightSelected();
		
		// The title key is the episode's name id with "_levelselect" appended.
		_title.text = LocalizationManager.Instance.Translate(UIManager._instance.SelectedEpisode.Name_BabelID + "_levelselect");

		_uiTweenTransformInOutSettings.TweenIn(OnTweenInComplete);

        if(_showEpisodeSelectBackground)
        {
            _episodeScrollRectSnap.gameObject.SetActive(true);
		    _episodeScrollRectSnap.ReadOnly = true;
        }
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		UIManager._instance._onFrontendBackButtonClickEvent -= OnFrontendBackButtonClick;
		UIManager._instance._onFrontendPlayButtonClickEvent -= OnFrontendPlayButtonClick;
		
		InputManager._instance.RemovePressEvent(OnConfirmButtonClick);
		InputManager._instance.RemovePressEvent(OnCancelButtonClick);

        if(_showEpisodeSelectBackground)
		{
			_episodeScrollRectSnap.ReadOnly = false;
		}
	}

	#endregion

	/// <summary>
	/// Controller navigation, confirm and cancel are ignored while the disconnect or generic popup
	/// is open or while this screen is disabled.
	/// </summary>
	private bool HasFocus()
	{
		if(UIManager._instance._controllerDisconnectPopup.IsEnabled())
		{
			return false;
		}

		if(UIManager._instance._genericPopup.IsEnabled())
		{
			return false;
		}

		if(!IsEnabled())
		{
			return false;
		}

		return true;
	}

	private void Update()
	{
		if(!HasFocus())
		{
			return;
		}

		_controllerNavigation.Update();
	}

	#endregion

	#region Spawn Prefab Methods

	/// <summary>
	/// Rows are removed from the end so the last index stays valid as the list shrinks.
	/// </summary>
	private void DestroyLevelPrefabs()
	{
		while(_items.Count > 0)
		{
			Destroy(_items[_items.Count - 1].gameObject);
			_items.RemoveAt(_items.Count - 1);
		}
	}

	private void SpawnLevelPrefabs()
	{
		
		if(UIManager._instance.SelectedEpisode == null)
		{
			Debug.LogError("Pressed level select when no episode selected");
			return;
		}

		// Old rows are destroyed first so that enabling the screen again does not duplicate the
		// list.
		DestroyLevelPrefabs();

		UILevelSelectListItem firstLevelSelectListItem = null;
		
		foreach(GameState.UIModels.LevelUIModel level in UIManager._instance.SelectedEpisode.Levels)
		{
			GameObject instance = GameObject.Instantiate<GameObject>(_levelSelectListItemPrefab);
			// Passing false keeps the prefab's local layout under the content root instead of its
			// world position.
			instance.transform.SetParent(_contentRoot.transform, false);
			instance.transform.localPosition = Vector3.zero;
			instance.transform.localRotation = Quaternion.identity;
			instance.transform.localScale = Vector3.one;
			
			UILevelSelectListItem item = instance.GetComponent<UILevelSelectListItem>();
			item._toggle.group = _toggleGroup;
			item._toggle.onValueChanged.AddListener(OnToggleChanged);
			_items.Add(item);
			item.LevelModel = level;

			// The episode's remembered level becomes both the initial row and the controller's
			// default selection.
			if(level == UIManager._instance.SelectedEpisode.SelectedLevel)
			{
				firstLevelSelectListItem = item;
				_controllerNavigation._defaultSelection = item._toggle;
			}
		}

		// With no match, the first row is chosen, but its toggle is not made the controller
		// default here.
		if(firstLevelSelectListItem == null)
		{
			firstLevelSelectListItem = _items[0];
		}

		_selectedLevelItem = firstLevelSelectListItem;
		// Turning the toggle on fires OnToggleChanged, which sets _selectedLevelItem again and
		// updates the navigation selection.
		_selectedLevelItem._toggle.isOn = true;		
	}



	#endregion
	
	#region Controller Methods

	private void OnConfirmButtonClick(InputActionEventData data)
	{
		if(!HasFocus())
		{
			return;
		}

		OnFrontendPlayButtonClick();
	}
	
	private void OnCancelButtonClick(InputActionEventData data)
	{
		if(!HasFocus())
		{
			return;
		}

		OnFrontendBackButtonClick();
	}

	#endregion

	#region ToggleChange Methods

	/// <summary>
	/// The group also fires for the row being turned off, so only the turn-on event is handled; the
	/// row is found from the group's active toggle because the event carries no sender.
	/// </summary>
	public void OnToggleChanged(bool selected)
	{
		if(!selected)
		{
			return;
		}

		UIManager.PlayButtonClick();
		
		UnityEngine.UI.Toggle toggle = _toggleGroup.ActiveToggles().FirstOrDefault();
		UILevelSelectListItem listItem = toggle.gameObject.GetComponent<UILevelSelectListItem>();


		_selectedLevelItem = listItem;

		_controllerNavigation._defaultSelection = listItem._toggle;
		_controllerNavigation.Selection = listItem._toggle;
	}
	
	#endregion


	#region Scree Transitions	

	public void OnFrontendBackButtonClick()
	{
		UIManager.PlayButtonClick();

        OnTweenOut(ExitScreenSelection.EpisodeSelectScreen);
	}

	public void OnFrontendPlayButtonClick()
	{
		UIManager.PlayButtonClick();

		// The choice is stored before tweening so the character select screen can read it.
		UIManager._instance.SelectedLevel = SelectedLevel;

        OnTweenOut(ExitScreenSelection.CharacterSelectScreen);
	}

	#endregion


	/// <summary>
	/// After the tween-in, the selected row gets UI focus.
	/// </summary>
	private void OnTweenInComplete(Transform item)
	{
		_selectedLevelItem._toggle.Select();
	}

	private void OnTweenOut(ExitScreenSelection exitScreenSelection)
	{
        _exitScreenSelection = exitScreenSelection;
        _uiTweenTransformInOutSettings.TweenOut(OnTweenOutComplete);
	}

    /// <summary>
    /// Shows the next screen according to the _exitScreenSelection stored by OnTweenOut.
    /// </summary>
    private void OnTweenOutComplete(Transform item)
	{
        if(_exitScreenSelection == ExitScreenSelection.CharacterSelectScreen)
        {
			Debug.Log(SelectedLevel.Name_BabelID);
			UIManager._instance._characterSelectScreen.Show();
        }
        else if(_exitScreenSelection == ExitScreenSelection.EpisodeSelectScreen)
        {
            UIManager._instance._episodeSelectScreen.Show();
        }
	}
}
