/*
 * Builds the weapon select screen: grid items for every owned weapon, split by tier into
 * scrollable pages, plus a row of three trade slots. The player can equip an item, or fill the
 * slots by dragging items or with the gamepad trade action, and then trade them for one reward
 * weapon. Initialize creates the slots and pages once, OnEnable equips and shows the current
 * weapon and registers input, and OnDisable unregisters it. The drag and drop handlers call back
 * into OnDrag and OnDrop, which keep _itemsForTrade in line with the slots; RefreshConnectors
 * recolours the trade UI after each change. After a trade, Update steps a small state machine
 * while the reward is revealed, and HasFocus blocks all input until it returns to Idle.
 */
using GameState;
using GameState.Models;
using GameState.UIModels;
using System.Collections.Generic;
using AnalyticsClient;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIWeaponSelectPopup : UIPopup
{
	/// <summary>
	/// Idle is the only state that accepts input; the two reveal states are entered after a trade
	/// and are advanced each frame by Update.
	/// </summary>
	public enum State
	{
		Idle,
		RewardReveal_WaitForReveal,
        RewardReveal_WaitForComplete
    };

	public ControllerNavigation	_controllerNavigation;
	public UIScrollRectSnap 	_weaponSelectScrollViewScrollRectSnap;

	public GameObject							_weaponSelectAlbumCoverItemPrefab;
	public GameObject							_weaponGridItemPrefab;

	/// <summary>
	/// Filled in Initialize, one slot per locator, in locator order; RefreshConnectors treats slot
	/// i and slot i+1 as joined by connector i.
	/// </summary>
	UIWeaponSelectTradeItem[]					_tradeItems = new UIWeaponSelectTradeItem[3];
	public GameObject[] 						_tradeItemLocators	= new GameObject[3];
	public Image[] 								_tradeItemConnectors = new Image[3];
		
	public GameObject							_itemSelectParticleEffectPrefab;
	public GameObject							_itemSelectTradeParticleEffectPrefab;

	public Button 								_backButton;
	public Button 								_buyWeaponPackButton;
	public UIButton _completeTradeButton;

	public string								_disabledInWeaponSelectTag = "DisableInWeaponSelect";

	public int									_itemCountPerPage;

	public float								_testItemScale;

	public float								_selectedItemRotationSpeed;

	/// <summary>
	/// Slots that currently hold an item, in the order they were filled. OnCancel empties the last
	/// one, GetTradeTier reads the first, and a trade needs the count to equal _tradeItems.Length.
	/// </summary>
	List<UIWeaponSelectTradeItem>				_itemsForTrade						= new List<UIWeaponSelectTradeItem>();

	public Color								_tier1Color;
	public Color								_tier2Color;
	public Color								_tier3Color;
	public Color								_connectorActiveColor;
	public Color								_tradeDragActiveColor;
	public Color								_tradeDragActiveConnectorActiveColor;
	public Color								_tradeDragInactiveColor;
	public Color								_noWeaponSelectedColor;
	public Color								_noWeaponUnselectedColor;
	public Color								_itemCountSelectedColor;
	public Color								_itemCountUnselectedColor;
	public Color								_itemCountBackStackSelectedColor;

	public GameObject							_weaponSelectTradeItemPrefab;

	/// <summary>
	/// Filled in Initialize. SpawnWeaponGridItems looks up every WeaponTier value here, so each
	/// value needs an entry before it runs.
	/// </summary>
	public Dictionary<WeaponTier, Color>		_tierColorDictionary				= new Dictionary<WeaponTier, Color>();

	List<UIWeaponSelectGridItem>				_uiWeaponSelectGridItems			= new List<UIWeaponSelectGridItem>();
	/// <summary>
	/// Grid item of the unarmed weapon; OnItemEquipped falls back to it when the equipped item is
	/// equipped again.
	/// </summary>
	UIWeaponSelectGridItem						_unarmedItem;

	State										_state				= State.Idle;

	bool										_seenWeaponSelectAutoPopupMessage;

	/// <summary>
	/// Set by OnDrag and cleared by OnDrop; while it is true RefreshConnectors uses the drag
	/// colours.
	/// </summary>
	bool										_dragInProgress;
	/// <summary>
	/// Highlighted item, set by OnItemSelected; it is the target of the gamepad equip and trade
	/// actions and is cleared when input leaves button navigation.
	/// </summary>
	UIWeaponSelectGridItem						_selectedItem;

	/// <summary>
	/// Grid item of the equipped weapon, set by EquipWeapon and OnItemEquipped; button navigation
	/// starts on it.
	/// </summary>
	UIWeaponSelectGridItem						_selectedUIWeaponSelectGridItem;

	public GameObject							_dragToTradeActive;
	public GameObject							_dragToTradeInactive;

	public Image								_dragToTradeBoarder;
	public Image								_tradeGlyph;
	public TextMeshProUGUI						_dragToTradeText;
	public TextMeshProUGUI						_tradeTextGamepad;
	public TextMeshProUGUI						_tradeText;

	/// <summary>
	/// Weapon returned by the last trade; after the reveal, its page is shown.
	/// </summary>
	private GameState.UIModels.WeaponUIModel	_tradeReward;

	public Material								_lockedMaterial;
	public Material								_zeroItemCountMaterial;

	public bool									_showItemWhenLocked;
	public bool									_showLockWhenLocked;

	public float								_draggedItemZOffset;

	public float								_dragSizeScale;

	public string								_weaponselectAutoPopupLocId;
	public UIMotherMessagePopup.Emote			_weaponselectAutoPopupEmote;

	public string								_weaponSelectOkLocId;
	public UIMotherMessagePopup.Emote			_weaponSelectOkEmote;

	public string								_weaponCountMarkerLocId;
	public string								_weaponCountMarkerTranslated;

	public AudioClip 							_audioClip_ItemAddedToTrade;
	public AudioClip 							_audioClip_ItemRemovedFromTrade;
	public AudioClip 							_audioClip_ItemTradeTriggered;

	public float								angleThresholdForSwipe;

	public UIWeaponSelectAlbumCoverItem SelectedAlbumCoverItem
	{
		get { return _weaponSelectScrollViewScrollRectSnap.SelectedItem as UIWeaponSelectAlbumCoverItem; }
	}

	/// <summary>
	/// Order matters: the trade slots must exist before RefreshConnectors reads them, and the pages
	/// must be spawned before the default page is selected. Dictionary.Add throws on a duplicate
	/// key, so this must run only once per instance.
	/// </summary>
	public override void Initialize()
	{
		_weaponSelectScrollViewScrollRectSnap.Initialize();

		_backButton.onClick.AddListener(OnBackButtonClick);
		_buyWeaponPackButton.onClick.AddListener(OnBuyWeaponPackButtonClick);
		_completeTradeButton.onClick.AddListener(OnCompleteTradeButtonClick);

		_tierColorDictionary.Add(WeaponTier.Tier1, _tier1Color);
		_tierColorDictionary.Add(WeaponTier.Tier2, _tier2Color);
		_tierColorDictionary.Add(WeaponTier.Tier3, _tier3Color);

		// Each slot prefab is parented to its locator with its local transform reset, so it sits
		// exactly at the locator.
		for (int i = 0; i < _tradeItemLocators.Length; ++i)
		{
			var item = GameObject.Instantiate(_weaponSelectTradeItemPrefab);
			item.transform.SetParent(_tradeItemLocators[i].transform);
			item.transform.localPosition = Vector3.zero;
			item.transform.localRotation = Quaternion.identity;
			item.transform.localScale = Vector3.one;

			_tradeItems[i] = item.GetComponent<UIWeaponSelectTradeItem>();
        }

		SpawnWeaponGridItems();

		_weaponSelectScrollViewScrollRectSnap._onSelectedItemChanged += OnSelectedAlbumCoverItemChanged;

		_weaponSelectScrollViewScrollRectSnap.SelectDefault();

		RefreshConnectors();

		if (GameStateBehaviour.Instance.DisablePurchaseInterfaces)
		{
			_buyWeaponPackButton.gameObject.SetActive(false);
		}

		_weaponCountMarkerTranslated = LocalizationManager.Instance.Translate(UIManager._instance._weaponSelectPopup._weaponCountMarkerLocId);

		UIManager._instance._onWeaponChangedEvent += OnWeaponChanged;

		// With the ScrollRect disabled, pages change only through the snap component's select,
		// previous and next calls, not through pointer scrolling.
		_weaponSelectScrollViewScrollRectSnap._scrollRect.enabled = false;
	}

	/// <summary>
	/// The current weapon is marked as equipped before its page is shown, so the opening page
	/// already shows the equip state.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();

		MaybeShowAutoPopupMessage();

		EquipWeapon(GameStateBehaviour.Instance.UIGameModel.CurrentWeapon);
		ShowWeaponPage(GameStateBehaviour.Instance.UIGameModel.CurrentWeapon);

		// Each handler checks HasFocus first, so these actions do nothing while another popup is
		// open or a reveal is running.
		InputManager._instance.AddPressEvent(InputManager.Action.Cancel,						OnCancel);
		InputManager._instance.AddPressEvent(InputManager.Action.WeaponSelect_WeaponCrate,		OnBuyWeaponPackButtonClick);
		InputManager._instance.AddPressEvent(InputManager.Action.WeaponSelect_Equip,			OnEquipItem);
		InputManager._instance.AddPressEvent(InputManager.Action.WeaponSelect_SelectForTrade,	OnSelectItemForTrade);

		_controllerNavigation.HighlightSelected();
	}

	/// <summary>
	/// Removes the same four handlers added in OnEnable, so a later enable does not register them a
	/// second time.
	/// </summary>
	protected override void OnDisable()
	{
		base.OnDisable();

		InputManager._instance.RemovePressEvent(OnCancel);
		InputManager._instance.RemovePressEvent(OnBuyWeaponPackButtonClick);
		InputManager._instance.RemovePressEvent(OnEquipItem);
		InputManager._instance.RemovePressEvent(OnSelectItemForTrade);
	}

	/// <summary>
	/// Focus is lost while any listed popup is open or a message is showing, and also while a trade
	/// reveal is in progress.
	/// </summary>
	bool HasFocus()
	{
		if (!IsEnabled())									return false;
		if (UIManager._instance._buyWeaponPacksPopup.IsEnabled())				return false;
		if (UIManager._instance._motherMessagePopup.IsShowingMessage())				return false;
		if (UIManager._instance._controllerDisconnectPopup.IsEnabled())		return false;
		if (UIManager._instance._genericPopup.IsEnabled())					return false;
		if (_state != State.Idle)											return false;

		return true;
	}

	/// <summary>
	/// Cancel undoes trade slots last-in first-out and closes the popup only when no slot is
	/// filled. For example, with A then B slotted, cancel removes B, then A, then closes.
	/// </summary>
	void OnCancel(Rewired.InputActionEventData data)
	{
		if (!HasFocus())
			return;

		if (_itemsForTrade.Count > 0)
		{
			// The grid item is told first, while the slot still references it; RemoveItemFromTrade
			// then reads the same reference for analytics.
			_itemsForTrade[_itemsForTrade.Count - 1]._draggedItem._weaponSelectGridItem.OnRemoveFromTrade();
			RemoveItemFromTrade(_itemsForTrade[_itemsForTrade.Count - 1], playSound: true);
			RefreshConnectors();
		}
		else
		{
			OnBackButtonClick();
		}
	}

	void OnBuyWeaponPackButtonClick(Rewired.InputActionEventData data)
	{
		if (!HasFocus())
			return;

		OnBuyWeaponPackButtonClick();
	}

	/// <summary>
	/// Gamepad version of dragging an item onto a slot. When all slots are full, this action
	/// completes the trade instead. Otherwise it starts a drag, aims it at the first empty slot and
	/// ends it at once.
	/// </summary>
	void OnSelectItemForTrade(Rewired.InputActionEventData data)
	{
		if (!HasFocus())
			return;

		if (_selectedItem == null)
		{
			return;
		}

		if (_itemsForTrade.Count == _tradeItems.Length)
		{
			OnCompleteTradeButtonClick();
			return;
		}

		if (!_selectedItem.CanTrade())
		{
			UIManager.PlaySelectFail();
			return;
		}

		UIManager.PlayButtonClick();

		// StartDrag can return null, which is treated as a failed selection.
		var dragHandler = _selectedItem._dragHandler.StartDrag();
		
		if (dragHandler == null)
		{
			UIManager.PlaySelectFail();
			return;
		}

		var firstEmptyTradeItem = UIManager._instance._weaponSelectPopup.GetFirstEmptyTradeItem();
		// With no empty slot, the drop target is left as StartDrag set it.
		if (firstEmptyTradeItem != null)
		{
			dragHandler._dropHandler				= firstEmptyTradeItem._dropHandler;
			dragHandler._foundDropTarget			= true;
		}

		_selectedItem._dragHandler.OnDragComplete();
	}

	void OnEquipItem(Rewired.InputActionEventData data)
	{
		if (!HasFocus())
			return;

		if (_selectedItem == null)
		{
			return;
		}

		if (!_selectedItem.CanEquip())
		{
			UIManager.PlayButtonClickFailed();
			return;
		}

		UIManager.PlayButtonClick();

		_selectedItem.OnEquipButtonClick();
	}

	void OnNavigateTabLeft()
	{
		if (!HasFocus())
			return;

		_weaponSelectScrollViewScrollRectSnap.OnPreviousButtonClicked();
	}

	void OnNavigateTabRight()
	{
		if (!HasFocus())
			return;

		_weaponSelectScrollViewScrollRectSnap.OnNextButtonClicked();
	}

	/// <summary>
	/// Marks as equipped only the grid items whose model equals weapon and unmarks all others. If
	/// none matches, _selectedUIWeaponSelectGridItem keeps its previous value.
	/// </summary>
	void EquipWeapon(WeaponUIModel weapon)
	{
		foreach (UIWeaponSelectGridItem item in _uiWeaponSelectGridItems)
		{
			if (weapon == item._weaponUIModel)
			{
				_selectedUIWeaponSelectGridItem = item;
				item.Equip(true);
			}
			else
			{
				item.Equip(false);
			}
		}
	}

	/// <summary>
	/// Finds the grid item for weapon and its page, then makes that page both the snap's default
	/// and its current selection. The weapon is expected to have a grid item.
	/// </summary>
	void ShowWeaponPage(WeaponUIModel weapon)
	{
		UIWeaponSelectGridItem gridItem = null;
		foreach (UIWeaponSelectGridItem item in _uiWeaponSelectGridItems)
		{
			if (weapon == item._weaponUIModel)
			{
				gridItem = item;
			}
		}

		for (int i = 0; i < _weaponSelectScrollViewScrollRectSnap.Items.Length; i++)
		{
			UIAlbumCoverItem albumItem = _weaponSelectScrollViewScrollRectSnap.Items[i];
			if (albumItem == gridItem._albumCoverItem)
			{
				_weaponSelectScrollViewScrollRectSnap._defaultIndex = i;
				_weaponSelectScrollViewScrollRectSnap.SelectItem(i, true);
			}
		}
	}

	/// <summary>
	/// Shows the auto-trade hint at most once per saved flag, and only when a trade is possible.
	/// The flag is set before the message is queued.
	/// </summary>
	void MaybeShowAutoPopupMessage()
	{
		bool? showedMessageAlready  = GameStateBehaviour.Instance.UIGameModel.GetFlag(GameUIModel.SerializableFlag.HasSeen_MotherMessage_WeaponSelect_AutoTrade.ToString());
		if ((showedMessageAlready == null || showedMessageAlready == false) && CanTrade())
		{
			GameStateBehaviour.Instance.UIGameModel.SetFlag(GameUIModel.SerializableFlag.HasSeen_MotherMessage_WeaponSelect_AutoTrade.ToString(), true);

			UIManager._instance._motherMessagePopup.QueueMessage(	_weaponselectAutoPopupLocId, _weaponselectAutoPopupEmote, 
																												_weaponSelectOkLocId, _weaponSelectOkEmote, true, null);

		}
	}

	/// <summary>
	/// Tracks the input mode before the focus check, so switches happen even while blocked. Moving
	/// to pointer input drops the highlight, and moving to button navigation puts the controller
	/// selection on the equipped item.
	/// </summary>
	void UpdateNavigation()
	{
		if (_selectedItem && !InputManager._instance.IsButtonNavigation())
		{
			_selectedItem.Select(false);
			_selectedItem = null;
		}
		else if (_selectedItem == null && InputManager._instance.IsButtonNavigation())
		{
			_controllerNavigation._defaultSelection = _selectedUIWeaponSelectGridItem._button;
			_controllerNavigation.Selection = _selectedUIWeaponSelectGridItem._button;
		}

		if (!HasFocus())
			return;

		if (_weaponSelectScrollViewScrollRectSnap.HasRecentered)
		{
			_controllerNavigation.Update();
		}

		// Left takes priority when both tab actions repeat in the same frame.
		if (InputManager._instance.GetActionRepeating(InputManager.Action.Navigate_TabLeft))
		{
			OnNavigateTabLeft();
		}
		else if (InputManager._instance.GetActionRepeating(InputManager.Action.Navigate_TabRight))
		{
			OnNavigateTabRight();
		}
	}

	/// <summary>
	/// Navigation runs every frame; the state step does nothing while Idle.
	/// </summary>
	void Update()
	{
		UpdateNavigation();

		switch (_state)
		{
		case State.Idle:																break;
		case State.RewardReveal_WaitForReveal:											UpdateState_RewardReveal_WaitForReveal();		break;
		case State.RewardReveal_WaitForComplete:										UpdateState_RewardReveal_WaitForComplete();		break;
		}

	}

	/// <summary>
	/// Waits until the reveal popup has no loot left to reveal, then empties the slots and pages to
	/// the reward while the popup finishes.
	/// </summary>
	void UpdateState_RewardReveal_WaitForReveal()
	{
		if (UIManager._instance._rewardRevealPopup.GetRemainingLootItemsToReveal() > 0)
			return;

		ResetTrade();
		ShowWeaponPage(_tradeReward);

		SetState(State.RewardReveal_WaitForComplete);
	}	

	/// <summary>
	/// Returning to Idle makes HasFocus true again and re-enables input.
	/// </summary>
	void UpdateState_RewardReveal_WaitForComplete()
	{
		if (!UIManager._instance._rewardRevealPopup.IsComplete())
			return;

		UIManager._instance._rewardRevealPopup.Hide();

		SetState(State.Idle);
	}

	/// <summary>
	/// Groups weapons by tier, with unarmed removed in the loop and inserted first in Tier1. Each
	/// tier is then cut into pages of _itemCountPerPage, added in enum order, so the pages of one
	/// tier are next to each other. Each tier list is consumed from the front as items are placed.
	/// </summary>
	void SpawnWeaponGridItems()
	{
		var tierWeapons = new Dictionary<WeaponTier, List<WeaponUIModel>>();
		foreach (WeaponTier tier in System.Enum.GetValues(typeof(WeaponTier)))
		{
			tierWeapons.Add(tier, new List<WeaponUIModel>());
		}

		foreach (WeaponUIModel weapon in GameState.GameStateBehaviour.Instance .UIGameModel.Weapons)
		{
			bool weaponIsUnarmed = weapon == GameStateBehaviour.Instance.UIGameModel.UnarmedWeapon;
            if (weaponIsUnarmed)
				continue;
			
            tierWeapons[weapon.Tier].Add(weapon);
		}

		//Insert Unarmed Model into Tier1
		tierWeapons[WeaponTier.Tier1].Insert(0, GameStateBehaviour.Instance.UIGameModel.UnarmedWeapon);

		// Create as many full grids of cardboard squares as there are potentially necessary given the weapon count
		foreach (WeaponTier tier in System.Enum.GetValues(typeof(WeaponTier)))
		{
			List<WeaponUIModel>	weapons				= tierWeapons[tier];
			// Float division keeps the last partial page. For example, 7 weapons at 3 per page
			// gives ceil(2.33) = 3 pages holding 3, 3 and 1, where integer division would give 2
			// pages and drop one weapon.
			int							numberOfPages		= Mathf.CeilToInt(weapons.Count / (float)_itemCountPerPage);

			Color color = _tierColorDictionary[tier];

			for (int i = 0; i < numberOfPages; ++i)
			{
				UIWeaponSelectAlbumCoverItem albumCoverItem = SpawnWeaponSelectAlbumCoverItem();
				_weaponSelectScrollViewScrollRectSnap.AddItem(albumCoverItem);
				albumCoverItem._weaponTier = tier;
				// The page prefab's grid dot must be a UIWeaponSelectAlbumCoverGridDot for this
				// cast to give a usable object.
				var albumCoverGridDot = albumCoverItem._uiAlbumCoverGridDot as UIWeaponSelectAlbumCoverGridDot;
				albumCoverGridDot.Initialize(color);

				for (int j = 0; j < _itemCountPerPage; ++j)
				{
					// Ends the last, partly filled page of a tier early.
					if (weapons.Count <= 0)
						break;

					WeaponUIModel weapon		= weapons[0];
					weapons.RemoveAt(0);

					UIWeaponSelectGridItem gridItem = SpawnWeaponGridItem(weapon, albumCoverItem);
					_uiWeaponSelectGridItems.Add(gridItem);
					albumCoverItem._gridItems.Add(gridItem);

					bool weaponIsUnarmed = weapon == GameStateBehaviour.Instance.UIGameModel.UnarmedWeapon;
                    if (weaponIsUnarmed)
						_unarmedItem = gridItem;
				}
			}
		}
	}
	
	/// <summary>
	/// The page is parented under the snap's content root with its local transform reset, so the
	/// layout there positions it.
	/// </summary>
	UIWeaponSelectAlbumCoverItem SpawnWeaponSelectAlbumCoverItem()
	{
		var item			= GameObject.Instantiate(_weaponSelectAlbumCoverItemPrefab);
		item.transform.SetParent(_weaponSelectScrollViewScrollRectSnap._contentsRoot.transform);
		item.transform.localPosition	= Vector3.zero;
		item.transform.localRotation	= Quaternion.identity;
		item.transform.localScale		= Vector3.one;

		UIWeaponSelectAlbumCoverItem albumCoverItem = item.GetComponent<UIWeaponSelectAlbumCoverItem>();
		
		return albumCoverItem;
	}

	/// <summary>
	/// Each grid item is named after the weapon's Name_BabelID and keeps a reference to its page;
	/// ShowWeaponPage and OnItemSelected use that reference to find the page.
	/// </summary>
	UIWeaponSelectGridItem SpawnWeaponGridItem(WeaponUIModel weaponUIModel, UIWeaponSelectAlbumCoverItem uiWeaponSelectAlbumCoverItem)
	{
		var item			= GameObject.Instantiate(_weaponGridItemPrefab);
		item.name			= weaponUIModel.Name_BabelID;
		item.transform.SetParent(uiWeaponSelectAlbumCoverItem._gridItemRoot.transform);
		item.transform.localPosition	= Vector3.zero;
		item.transform.localRotation	= Quaternion.identity;
		item.transform.localScale		= Vector3.one;

		UIWeaponSelectGridItem gridItem = item.GetComponent<UIWeaponSelectGridItem>();
		gridItem.Initialize(weaponUIModel, uiWeaponSelectAlbumCoverItem);
		
		return gridItem;
	}

	void SetState(State state)
	{
		_state = state;
	}

	/// <summary>
	/// Reports the tier of the item in the earliest filled slot still held. When no slot is filled,
	/// it returns false and sets tier to Tier1 only because an out value must be assigned.
	/// </summary>
	public bool GetTradeTier(out WeaponTier tier)
	{
		if(_itemsForTrade.Count <= 0)
		{
			tier = WeaponTier.Tier1;
			return false;
		}

		tier = _itemsForTrade[0]._draggedItem._weaponSelectGridItem._weaponUIModel.Tier;

		return true;
	}

	/// <summary>
	/// Connector 0 joins slots 0 and 1, and connector 1 joins slots 1 and 2; each lights only when
	/// both of its slots are filled. For example, with slots 0 and 1 filled and no drag or
	/// highlight, connector 0 gets _connectorActiveColor and connector 1 gets
	/// _tradeDragInactiveColor.
	/// </summary>
	void RefreshConnectors()
	{
		// Left connector
		bool isNavSelectedOrMouseOver = _selectedItem != null && _selectedItem.CanTrade() && InputManager._instance.IsButtonNavigation();
		// Drag colours are shown during a real drag or while button navigation highlights an item
		// that can be traded.
		bool isDragHovering = isNavSelectedOrMouseOver || _dragInProgress;

		if(isDragHovering)
		{
			_tradeItemConnectors[0].color = (_tradeItems[0]._draggedItem && _tradeItems[1]._draggedItem ? _tradeDragActiveConnectorActiveColor : _tradeDragActiveColor);
			_tradeItemConnectors[1].color = (_tradeItems[1]._draggedItem && _tradeItems[2]._draggedItem ? _tradeDragActiveConnectorActiveColor : _tradeDragActiveColor);
		}
		else
		{
			_tradeItemConnectors[0].color = (_tradeItems[0]._draggedItem && _tradeItems[1]._draggedItem ? _connectorActiveColor : _tradeDragInactiveColor);
			_tradeItemConnectors[1].color = (_tradeItems[1]._draggedItem && _tradeItems[2]._draggedItem ? _connectorActiveColor : _tradeDragInactiveColor);
		}

		// trade button
		bool readyToTrade = _tradeItems[0]._draggedItem && _tradeItems[1]._draggedItem && _tradeItems[2]._draggedItem;

		// The assignment to connector 2 sits inside the second branch, so it runs only when not
		// hovering or when all three slots are full. While hovering with a free slot, connector 2
		// keeps its last colour.
		Color color			= (isDragHovering && !readyToTrade) ? _tradeDragActiveColor					: (_tradeItemConnectors[2].color = readyToTrade ? _connectorActiveColor : _tradeDragInactiveColor);
		_tradeGlyph.color						= color;
		_dragToTradeText.color				= color;
		_tradeTextGamepad.color				= color;

		_dragToTradeBoarder.color				= color;

		foreach (UIWeaponSelectTradeItem tradeItem in _tradeItems)
		{
			tradeItem.OnAnyDragStart();

			tradeItem._selectedEdge.color	= isDragHovering ? UIManager._instance._weaponSelectPopup._tradeDragActiveConnectorActiveColor : UIManager._instance._weaponSelectPopup._connectorActiveColor;

			color							= isDragHovering ? UIManager._instance._weaponSelectPopup._tradeDragActiveColor : UIManager._instance._weaponSelectPopup._tradeDragInactiveColor;

			tradeItem._background.color		= color;
			tradeItem._unselectedEdge.color	= color;
		}

		// The trade text and active marker are shown only when all three slots are filled.
		_tradeText.gameObject.SetActive(readyToTrade);

		_dragToTradeActive.SetActive(readyToTrade);
		_dragToTradeInactive.SetActive(!readyToTrade);

		_completeTradeButton.ForceReset();
	}

	/// <summary>
	/// Scans slots left to right and returns null when all are filled.
	/// </summary>
	public UIWeaponSelectTradeItem GetFirstEmptyTradeItem()
	{
		foreach (UIWeaponSelectTradeItem tradeItem in _tradeItems)
		{
			if (tradeItem._draggedItem == null)
				return tradeItem;
		}

		return null;
	}

	/// <summary>
	/// A null dropHandler means the drag began on a grid item. Otherwise it began on a filled slot,
	/// which is taken out of _itemsForTrade until the drop adds it back.
	/// </summary>
	public void OnDrag(UIWeaponSelectDragHandler dragHandler, UIWeaponSelectDropHandler dropHandler)
	{
		_dragInProgress			= true;

		if (dropHandler == null)
		{
			dragHandler._weaponSelectGridItem.OnAddToTrade();
		}
		else
		{
			dropHandler._tradeItem.OnDrag();
			_itemsForTrade.Remove(dropHandler._tradeItem);
		}

		OnAnyDragStart();

		RefreshConnectors();
	}

	/// <summary>
	/// On a valid target, any item already in that slot is sent back silently before the new one is
	/// placed. For example, if slot 1 holds A and B is dropped on it, A is removed without sound, B
	/// is added with the add sound, and slot 1 moves to the end of _itemsForTrade.
	/// </summary>
	public void OnDrop(UIWeaponSelectDragHandler dragHandler, UIWeaponSelectDropHandler dropHandler)
	{
		_dragInProgress			= false;

		if(dragHandler._itemToDrag._foundDropTarget && dropHandler)
		{
			//Check if the drop target contains already an item and clear it, else delete item from list
			if(dropHandler._tradeItem._draggedItem)
			{
				dropHandler._tradeItem._draggedItem._weaponSelectGridItem.OnRemoveFromTrade();
				RemoveItemFromTrade(dropHandler._tradeItem, playSound: false);
			}

			AudioManagerBehaviour.Instance.PlayUiSound(_audioClip_ItemAddedToTrade);

			dropHandler._tradeItem.OnDrop(dragHandler._itemToDrag);

			_itemsForTrade.Add(dropHandler._tradeItem);

			GameStateBehaviour.Instance.Analytics.MenuInteraction(PopupType.ToString(), AnalyticsClientManager.MenuInteractionType.WeaponSelect_TradeItemAdded, dropHandler._tradeItem._draggedItem._weaponSelectGridItem._weaponUIModel.ID);

			// If the dropped item is equipped but can no longer be equipped, OnItemEquipped is
			// called with it; when it is the stored equipped item, that switches to unarmed.
			if (dragHandler._itemToDrag._weaponSelectGridItem.IsEquipped() && !dragHandler._itemToDrag._weaponSelectGridItem.CanEquip())
			{
				OnItemEquipped(dragHandler._itemToDrag._weaponSelectGridItem);
			}
		}
		else
		{
			// Dropping a slot's item outside a valid target clears that slot. The slot was already
			// removed from the list in OnDrag, and List.Remove on a missing entry just returns
			// false.
			if (dropHandler)
			{
				RemoveItemFromTrade(dropHandler._tradeItem, playSound: true);
			}
			
			dragHandler._weaponSelectGridItem.OnRemoveFromTrade();
		}

		OnAnyDragStop();

		RefreshConnectors();
	}

	/// <summary>
	/// Works as a toggle: equipping the already equipped item falls back to the unarmed item. The
	/// analytics call reports CurrentWeapon as read after UIManager.OnWeaponChanged.
	/// </summary>
	public void OnItemEquipped(UIWeaponSelectGridItem item)
	{
		UIManager.PlayButtonClick();

		if(item == _selectedUIWeaponSelectGridItem)
		{
			_selectedUIWeaponSelectGridItem = _unarmedItem;
		}
		else
		{
			_selectedUIWeaponSelectGridItem = item;

		}

		UIManager._instance.OnWeaponChanged(_selectedUIWeaponSelectGridItem._weaponUIModel);

		GameStateBehaviour.Instance.Analytics.MenuInteraction(PopupType.ToString(), AnalyticsClientManager.MenuInteractionType.WeaponSelect_WeaponEquipped, GameStateBehaviour.Instance.UIGameModel.CurrentWeapon.ID.ToString());
	}

	/// <summary>
	/// Selecting the current item again does nothing. Selecting an item on another page, except
	/// unarmed, pages the snap to it.
	/// </summary>
	public void OnItemSelected(UIWeaponSelectGridItem item)
	{
		if(item == _selectedItem)
		{
			return;
		}

		UIWeaponSelectGridItem itemToDeselect = _selectedItem;

		if(item._albumCoverItem != _weaponSelectScrollViewScrollRectSnap.SelectedItem && item._weaponUIModel != GameStateBehaviour.Instance .UIGameModel.UnarmedWeapon)
		{
			// Cleared before paging, so if the page-change handler runs it does not move the
			// highlight by sibling index.
			_selectedItem = null;
			_weaponSelectScrollViewScrollRectSnap.SelectItem(item._albumCoverItem, false);
		}

		UIManager.PlayButtonClick();

		if(itemToDeselect != null)
			itemToDeselect.Select(false);

		_selectedItem = item;
		_selectedItem.Select(true);

		RefreshConnectors();
	}

	/// <summary>
	/// Subscribed in Initialize to UIManager's weapon changed event, so the equipped marks follow
	/// weapon changes made from anywhere.
	/// </summary>
	void OnWeaponChanged()
	{
		EquipWeapon(GameStateBehaviour.Instance.UIGameModel.CurrentWeapon);
	}

	/// <summary>
	/// Clicking a filled slot returns its item to the grid; clicking an empty slot only plays the
	/// fail sound.
	/// </summary>
	public void OnTradeItemButtonClick(UIWeaponSelectTradeItem tradeItem)
	{
		if(tradeItem._draggedItem == null)
		{
			UIManager.PlayButtonClickFailed();
			return;
		}

		tradeItem._draggedItem._weaponSelectGridItem.OnRemoveFromTrade();

		RemoveItemFromTrade(tradeItem, playSound: true);

		RefreshConnectors();
	}

	/// <summary>
	/// The slot must hold an item: analytics reads it before tradeItem.RemoveItemFromTrade runs.
	/// </summary>
	private void RemoveItemFromTrade(UIWeaponSelectTradeItem tradeItem, bool playSound)
	{
		GameStateBehaviour.Instance.Analytics.MenuInteraction(PopupType.ToString(), AnalyticsClientManager.MenuInteractionType.WeaponSelect_TradeItemRemoved, tradeItem._draggedItem._weaponSelectGridItem._weaponUIModel.ID);

		if(playSound)
		{
			AudioManagerBehaviour.Instance.PlayUiSound(_audioClip_ItemRemovedFromTrade);
		}

		_itemsForTrade.Remove(tradeItem);
		tradeItem.RemoveItemFromTrade();
	}

	void OnAnyDragStart()
	{
		foreach (UIWeaponSelectTradeItem tradeItem in _tradeItems)
		{
			tradeItem.OnAnyDragStart();
		}
	}

	void OnAnyDragStop()
	{
		foreach (UIWeaponSelectTradeItem tradeItem in _tradeItems)
		{
			tradeItem.OnAnyDragStop();
		}
	}

	public void OnBackButtonClick()
	{
		UIManager.PlayButtonClick();
		
		Hide();
	}

	/// <summary>
	/// Opening the pack store needs both in-app purchasing and weapon pack purchasing available;
	/// otherwise an explanatory popup is shown.
	/// </summary>
	public void OnBuyWeaponPackButtonClick()
	{
		if(GameStateBehaviour.Instance.UIGameModel.InAppPurchasingAvailable && GameStateBehaviour.Instance.UIGameModel.CanPurchaseWeaponPacks)
		{
		UIManager.PlayButtonClick();

		UIManager._instance._buyWeaponPacksPopup.Show();
		}
		else
		{
			UIManager.PlayButtonClickFailed();
			UIManager._instance._genericPopup.ShowInAppPurchasingInactive();
		}
	}

	/// <summary>
	/// Trades the three slotted weapons in fill order and starts the reward reveal. The slots are
	/// not cleared here; ResetTrade does that once the reveal has no items left, and meanwhile the
	/// non-Idle state blocks input.
	/// </summary>
	public void OnCompleteTradeButtonClick()
	{
		if (_itemsForTrade.Count != _tradeItems.Length)
		{
			UIManager.PlaySelectFail();
			return;
		}

		AudioManagerBehaviour.Instance.PlayUiSound(_audioClip_ItemTradeTriggered);

		_tradeReward = GameStateBehaviour.Instance.UIGameModel.TradeWeapons(	_itemsForTrade[0]._draggedItem._weaponSelectGridItem._weaponUIModel,
																				_itemsForTrade[1]._draggedItem._weaponSelectGridItem._weaponUIModel, 
																				_itemsForTrade[2]._draggedItem._weaponSelectGridItem._weaponUIModel);

		Debug.Log("Trading: ");
		foreach (UIWeaponSelectTradeItem tradeItem in _itemsForTrade)
		{
			Debug.Log(tradeItem._draggedItem._weaponSelectGridItem._weaponUIModel.Name_BabelID);
		}
		Debug.Log("Received: " + _tradeReward.Name_BabelID);

		UIManager._instance._rewardRevealPopup.ShowRewardDrop(new List<WeaponUIModel>() { _tradeReward });

		SetState(State.RewardReveal_WaitForReveal);

		GameStateBehaviour.Instance.Analytics.WeaponSelect_TradeComplete(	_itemsForTrade[0]._draggedItem._weaponSelectGridItem._weaponUIModel,
																			_itemsForTrade[1]._draggedItem._weaponSelectGridItem._weaponUIModel, 
																			_itemsForTrade[2]._draggedItem._weaponSelectGridItem._weaponUIModel,
																			_tradeReward);
	}

	/// <summary>
	/// Each traded grid item is told it was traded and its slot is emptied silently; the final
	/// Clear makes sure the list is empty even if a slot and the list disagreed.
	/// </summary>
	void ResetTrade()
	{
		foreach (UIWeaponSelectTradeItem tradeItem in _tradeItems)
		{
			if(tradeItem._draggedItem)
			{
				tradeItem._draggedItem._weaponSelectGridItem.OnItemTraded();

				RemoveItemFromTrade(tradeItem, playSound: false);
			}
		}

		_itemsForTrade.Clear();
		RefreshConnectors();
	}

	/// <summary>
	/// Counts, per tier, grid items whose Quantity is above zero, and returns true once any tier
	/// reaches the slot count. For example, three owned Tier2 weapons give true, while one weapon
	/// with Quantity 5 counts only once. The tier's int value is used as an array index.
	/// </summary>
	public bool CanTrade()
	{
		System.Array tiers			= System.Enum.GetValues(typeof(WeaponTier));
		int[] tierCounts			= new int[tiers.Length];

		foreach (UIWeaponSelectGridItem weaponSelectGridItem in _uiWeaponSelectGridItems)
		{
			if (weaponSelectGridItem._weaponUIModel.Quantity > 0)
			{
				++tierCounts[(int)weaponSelectGridItem._weaponUIModel.Tier];

				if (tierCounts[(int)weaponSelectGridItem._weaponUIModel.Tier] >= _tradeItems.Length)
					return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Only the current page and its two neighbours keep their grid layout active. For example,
	/// index 4 leaves pages 3, 4 and 5 active.
	/// </summary>
	void OnSelectedAlbumCoverItemChanged(int index, int previousIndex)
	{
		for (int i = 0; i < _weaponSelectScrollViewScrollRectSnap.Items.Length; i++)
		{
			UIWeaponSelectAlbumCoverItem item = _weaponSelectScrollViewScrollRectSnap.Items[i] as UIWeaponSelectAlbumCoverItem;
			item._weaponGridLayoutGroup.gameObject.SetActive(i >= index - 1 && i <= index + 1);
		}

		if (_selectedItem != null)
		{
			// The sibling index of the selected grid item is reused on the new page, so the
			// highlight stays on the same grid position when paging with a gamepad; on a partly
			// filled page it goes to the last item.
			int itemSelectedIndex = _selectedItem.gameObject.transform.GetSiblingIndex();
			
			UIWeaponSelectAlbumCoverItem newCover = _weaponSelectScrollViewScrollRectSnap.Items[index]	as UIWeaponSelectAlbumCoverItem;
			// For example, a highlight at sibling 5, on a new page with 2 items, moves to index 1.
			itemSelectedIndex = Mathf.Min(itemSelectedIndex, newCover._gridItems.Count - 1);

			UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
			UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(newCover._gridItems[itemSelectedIndex].gameObject);

			_controllerNavigation.Selection = newCover._gridItems[itemSelectedIndex]._button;
		}
	}

	/// <summary>
	/// The pointer drag callbacks each return false and change no state.
	/// </summary>
	public bool OnBeginDrag(PointerEventData eventData)
	{
		return false;
	}

	public bool OnDrag(PointerEventData eventData)
	{
		return false;
	}

	public bool OnEndDrag(PointerEventData eventData)
	{
		return false;
	}
}
