/*
 * Runs the character-select screen. Initialize spawns one card per character in the game model,
 * selects the stored character and then initializes the scroll snap. OnEnable picks Story or
 * DailyDeath mode from the previous screen, restores the selection, applies any SelectCharacter
 * request and subscribes to frontend button and input events, which OnDisable removes. Changing
 * the selection updates the card animations, the play or pay buttons, the mask and the game
 * model's SelectedCharacter. Play hands off to daily death or a blood transition, and pay starts a
 * purchase whose callbacks refresh the lock state. All mask changes, whether from input, a tap or
 * a card button, go through OnMaskStateChange.
 */
using GameState;
using GameState.UIModels;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UICharacterSelectScreen : UIScreen
{
    public enum Mode
    {
        Story,
        DailyDeath
    }

    /// <summary>
    /// Mirrors the selected card's mask. Toggles flip it, and every selection change resets it from
    /// the new character's IsMaskOn.
    /// </summary>
    [HideInInspector]
    private bool _maskEnabled = false;

    public GameObject _background;
    public GameObject _scrollViewItemPrefab;

    public UIScrollRectSnap _scrollRectSnap;
    /// <summary>
    /// Made read-only while this screen is enabled, and deactivated once the play transition
    /// finishes.
    /// </summary>
    public UIScrollRectSnap _episodeScrollRectSnap;

    public RuntimeAnimatorController _animatorController;

    [HideInInspector]
    private Mode _mode;

    /// <summary>
    /// Set by SelectCharacter, then used and cleared by the next OnEnable.
    /// </summary>
    private CharacterUIModel _pendingCharacterSelect;

    /// <summary>
    /// Read by each card's SpawnLockedPanel; the requires-purchase id is used for characters with
    /// RequiresPurchase.
    /// </summary>
    public string _lockedMessageLocId;
    public string _requiresPurchasLocId;

    /// <summary>
    /// Returns null when there is no scroll snap or when the selected item is not a character card.
    /// </summary>
    public UICharacterSelectAlbumCoverItem SelectedAlbumCoverItem
    {
        get
        {
            if(_scrollRectSnap == null)
            {
                return null;
            }
            return _scrollRectSnap.SelectedItem as UICharacterSelectAlbumCoverItem;
        }
    }

    public CharacterUIModel SelectedCharacter
    {
        get
        {
            var item = SelectedAlbumCoverItem;
            if(item == null)
            {
                return null;
            }
            return item.CharacterModel;
        }
    }

    /// <summary>
    /// The cards must exist before SelectCurrentCharacter searches them, and the default index is
    /// set before the scroll snap initializes.
    /// </summary>
    public override void Initialize()
    {
        SpawnAlbumCoverPrefabs();
        SelectCurrentCharacter();
        _scrollRectSnap.Initialize();
    }

    /// <summary>
    /// Matches by reference against the game model's SelectedCharacter. Setting _defaultIndex as
    /// well makes later resets land on the same card. If nothing matches, the selection and default
    /// index stay as they were.
    /// </summary>
    private void SelectCurrentCharacter()
    {
        for(int i = 0; i < _scrollRectSnap.Items.Length; i++)
        {
            var item = _scrollRectSnap.Items[i] as UICharacterSelectAlbumCoverItem;
            if(item.CharacterModel == GameStateBehaviour.Instance.UIGameModel.SelectedCharacter)
            {
                _scrollRectSnap._defaultIndex = i;
                _scrollRectSnap.SelectItem(i, true);
                break;
            }
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // The screen is in DailyDeath mode only when it was opened from the daily death screen;
        // every other path gives Story.
        _mode = UIManager._instance.PreviousScreen == UIManager._instance._dailyDeathScreen ? Mode.DailyDeath : Mode.Story;
        if ( _mode == Mode.DailyDeath )
        {
            _background.SetActive(true);
        }
        else
        {
            _background.SetActive(false);
        }

        SelectCurrentCharacter();
        _scrollRectSnap.gameObject.SetActive(true);
        _episodeScrollRectSnap.ReadOnly = true;
        // A pending request replaces the selection made just above; without one, the current index
        // is reselected immediately.
        MaybeHandlePendingSelectCharacter();

        UIManager._instance._onFrontendBackButtonClickEvent += OnFrontendBackButtonClick;
        UIManager._instance._onFrontendPlayButtonClickEvent += OnFrontendPlayButtonClick;
        UIManager._instance._onFrontendPayToUnlockButtonClickEvent += OnFrontendPayToUnlockButtonClick;
        InputManager._instance.AddPressEvent(InputManager.Action.Confirm, OnConfirmButtonClick);
        InputManager._instance.AddPressEvent(InputManager.Action.Cancel, OnCancelButtonClick);
        InputManager._instance.AddPressEvent(InputManager.Action.CharacterSelect_ToggleMask, OnToggleMaskButtonClick);

        // Every card except the selected one re-reads its unlock state here.
        foreach (UIAlbumCoverItem item in _scrollRectSnap.Items)
        {
            UICharacterSelectAlbumCoverItem uiItem = item as UICharacterSelectAlbumCoverItem;
            if(uiItem == SelectedAlbumCoverItem)
            {
                continue;
            }
            uiItem.RefreshState();
        }
        // This runs before the subscription below, so the SelectItem calls above never reach
        // OnSelectedItemChanged with its tween triggers and analytics.
        OnSelectedItemChangedOrOnInitialization();
        _scrollRectSnap._onSelectedItemChanged += OnSelectedItemChanged;
    }

    /// <summary>
    /// Undoes every subscription made in OnEnable, so a hidden screen reacts to no buttons or
    /// input.
    /// </summary>
    protected override void OnDisable()
    {
        _scrollRectSnap._onSelectedItemChanged -= OnSelectedItemChanged;
        base.OnDisable();
        _episodeScrollRectSnap.ReadOnly = false;

        UIManager._instance._onFrontendBackButtonClickEvent -= OnFrontendBackButtonClick;
        UIManager._instance._onFrontendPlayButtonClickEvent -= OnFrontendPlayButtonClick;
        UIManager._instance._onFrontendPayToUnlockButtonClickEvent -= OnFrontendPayToUnlockButtonClick;
        InputManager._instance.RemovePressEvent(OnConfirmButtonClick);
        InputManager._instance.RemovePressEvent(OnCancelButtonClick);
        InputManager._instance.RemovePressEvent(OnToggleMaskButtonClick);
    }

    /// <summary>
    /// Returns false while the controller-disconnect popup or the generic popup is open, or while
    /// this screen is disabled. Navigation, confirm and cancel are all gated on it.
    /// </summary>
    bool HasFocus()
    {
        if (UIManager._instance._controllerDisconnectPopup.IsEnabled())
        {
            return false;
        }
        if (UIManager._instance._genericPopup.IsEnabled())
        {
            return false;
        }
        if (IsEnabled() == false)
        {
            return false;
        }
        return true;
    }

    void OnNavigateLeft()
    {
        if (HasFocus() == false)
        {
            return;
        }
        _scrollRectSnap.OnPreviousButtonClicked();
    }

    void OnNavigateRight()
    {
        if (HasFocus() == false)
        {
            return;
        }
        _scrollRectSnap.OnNextButtonClicked();
    }

    void OnConfirmButtonClick(InputActionEventData data)
    {
        if (HasFocus() == false)
        {
            return;
        }
        // On a locked card, confirm starts the purchase flow instead of play.
        if (SelectedAlbumCoverItem.Locked)
        {
            OnFrontendPayToUnlockButtonClick();
        }
        else
        {
            OnFrontendPlayButtonClick();
        }
    }

    void OnCancelButtonClick(InputActionEventData data)
    {
        if (HasFocus() == false)
        {
            return;
        }
        OnFrontendBackButtonClick();
    }

    /// <summary>
    /// Does nothing when the selected character can't unmask. Otherwise it flips the current mask
    /// state and logs the new value.
    /// </summary>
    void OnToggleMaskButtonClick(InputActionEventData data)
    {
        if(SelectedAlbumCoverItem.CanUnmask() == false)
        {
            return;
        }
        OnMaskStateChange(!_maskEnabled);
        GameState.GameStateBehaviour.Instance.Analytics.MenuInteraction(PopupType.ToString(),
                        AnalyticsClient.AnalyticsClientManager.MenuInteractionType.CharacterSelect_MaskToggle,
                        _maskEnabled.ToString());
    }

    void Update()
    {
        UpdateNavigation();
        MaybeTapToUnmask();
    }

    /// <summary>
    /// Left is checked first, so when left and right are both active, left wins.
    /// </summary>
    void UpdateNavigation()
    {
        if(InputManager._instance.GetActionRepeating(InputManager.Action.Navigate_Left) ||
            InputManager._instance.GetActionRepeating(InputManager.Action.Navigate_TabLeft))
        {
            OnNavigateLeft();
        }
        else if(InputManager._instance.GetActionRepeating(InputManager.Action.Navigate_Right) ||
           InputManager._instance.GetActionRepeating(InputManager.Action.Navigate_TabRight))
        {
            OnNavigateRight();
        }
    }

    /// <summary>
    /// A left-button press toggles the mask only when UIManager.RaycastThroughUI returns true for
    /// it and the selected character can unmask.
    /// </summary>
    void MaybeTapToUnmask()
    {
        if(SelectedAlbumCoverItem.CanUnmask() == false)
        {
            return;
        }
        if(Input.GetMouseButtonDown(0) == false)
        {
            return;
        }
        if (UIManager._instance.RaycastThroughUI() == false)
        {
            return;
        }
        UIManager.PlayButtonClick();
        OnMaskStateChange(!_maskEnabled);
        GameState.GameStateBehaviour.Instance.Analytics.MenuInteraction(PopupType.ToString(),
                        AnalyticsClient.AnalyticsClientManager.MenuInteractionType.CharacterSelect_MaskToggle,
                        _maskEnabled.ToString());
    }

    /// <summary>
    /// Does nothing when GameStateBehaviour has no instance. CharacterModel must be assigned first,
    /// because that setter creates the _unmaskButton the listeners are attached to.
    /// </summary>
    public void SpawnAlbumCoverPrefabs()
    {
        if (GameStateBehaviour.Instance == null)
        {
            return;
        }
        foreach (CharacterUIModel characterModel in GameStateBehaviour.Instance.UIGameModel.Characters)
        {
            GameObject albumCoverInstance = Instantiate(_scrollViewItemPrefab);
            UICharacterSelectAlbumCoverItem albumCoverItem = albumCoverInstance.GetComponent<UICharacterSelectAlbumCoverItem>();
            albumCoverItem.CharacterModel = characterModel;
            
            albumCoverItem._unmaskButton._unmaskButton.onClick.AddListener(OnTapToUnmaskButtonClick);
            albumCoverItem._unmaskButton._maskButton.onClick.AddListener(OnTapToMaskButtonClick);

            // Locked cards stay selectable, so locked characters can still be browsed and bought.
            albumCoverItem._canSelectWhenLocked = true;
            // The card reads SelectedItem and HasRecentered from this snap to decide whether to
            // defer an unlock.
            albumCoverItem._scrollRectSnap = _scrollRectSnap;

            _scrollRectSnap.AddItem(albumCoverItem);
        }
    }

    /// <summary>
    /// Ignored while a blood transition runs. Any unfinished unlock on the selected card is
    /// completed before returning to PreviousScreen.
    /// </summary>
    public void OnFrontendBackButtonClick()
    {
        if (UIManager._instance.IsBloodTransitionActive())
        {
            return;
        }
        UIManager.PlayButtonClick();
        
        SelectedAlbumCoverItem.HandleUnresolvedPendingStates();

        UIManager._instance.PreviousScreen.Show();
    }

    public void OnFrontendPlayButtonClick()
    {
        if (UIManager._instance.IsBloodTransitionActive())
        {
            return;
        }
        SelectedAlbumCoverItem.HandleUnresolvedPendingStates();
        // The chosen character is committed to the game model before either play path starts.
        GameStateBehaviour.Instance.UIGameModel.UseCharacter(SelectedCharacter);
        UIManager.PlayButtonClick();
        if(_mode == Mode.DailyDeath)
        {
            PlayDailyDeath();
        }
        else if(_mode == Mode.Story)
        {
            // The transition variant depends on whether the level has a pre-cinematic; both
            // variants end in OnTweenOutComplete.
            if (UIManager._instance.SelectedLevel.HasPreCinematic == false)
            {
                UIManager._instance.StartBloodTransitionCharacterSelectToLevelIntro(OnTweenOutComplete);
            }
            else
            {
                UIManager._instance.StartBloodTransitionCharacterSelectToLevelIntroNoText(OnTweenOutComplete);
            }
        }
    }

    void ShowRatingSelectPopup()
    {
        UIManager._instance.ShowRatingSelectPopup(OnRatingSelectChoice);
    }

    /// <summary>
    /// The choice itself is not used here. PlayDailyDeath runs again and checks
    /// ShouldShowRatingsSelect once more.
    /// </summary>
    void OnRatingSelectChoice(bool showGore)
    {
        PlayDailyDeath();
    }

    void PlayDailyDeath()
    {
        if(UIManager._instance.ShouldShowRatingsSelect())
        {
            ShowRatingSelectPopup();
        }
        else
        {
            UIManager._instance.StartDailyDeath();
        }
    }

    void OnTweenOutComplete()
    {
        _episodeScrollRectSnap.gameObject.SetActive(false);
        UIManager._instance.StartPlay();
        OnHide();
    }

    /// <summary>
    /// When in-app purchasing is unavailable, it plays the failed click and shows a popup instead.
    /// Otherwise both purchase callbacks hide the waiting icon through OnPurchaseComplete.
    /// </summary>
    public void OnFrontendPayToUnlockButtonClick()
    {
        if (GameStateBehaviour.Instance.UIGameModel.InAppPurchasingAvailable)
        {
            UIManager.PlayButtonClick();
            UIManager._instance.ShowWaitingIcon();
            SelectedCharacter.Buy(BuyCharacterSuccess, BuyCharacterFailed);
        }
        else
        {
            UIManager.PlayButtonClickFailed();
            UIManager._instance._genericPopup.ShowInAppPurchasingInactive();
        }
    }

    /// <summary>
    /// Only the selected card keeps its character root active; all other cards hide theirs.
    /// </summary>
    void OnSelectedItemChangedOrOnInitialization()
    {
        for (int i = 0; i < _scrollRectSnap.Items.Length; i++)
        {
            UICharacterSelectAlbumCoverItem item = _scrollRectSnap.Items[i] as UICharacterSelectAlbumCoverItem;
            bool selected = _scrollRectSnap.SelectedIndex == i;
            item._characterRoot.SetActive(selected);
        }
    }

    public void OnSelectedItemChanged(int index, int previousIndex)
    {
        OnSelectedItemChangedOrOnInitialization();

        // increment is true when moving to a lower index. Example: going from index 3 to 2, the
        // old card gets TweenOutRight and the new card gets TweenInLeft.
        bool increment = index < previousIndex;
        var prevItem = _scrollRectSnap.Items[previousIndex] as UICharacterSelectAlbumCoverItem;
        var nextItem = _scrollRectSnap.Items[index] as UICharacterSelectAlbumCoverItem;
        prevItem.SetAnimatorState(increment
                                    ? UICharacterSelectAlbumCoverItem.AnimatorState.TweenOutRight
                                    : UICharacterSelectAlbumCoverItem.AnimatorState.TweenOutLeft);
        nextItem.SetAnimatorState(increment
                                    ? UICharacterSelectAlbumCoverItem.AnimatorState.TweenInLeft
                                    : UICharacterSelectAlbumCoverItem.AnimatorState.TweenInRight);

        SetLocked(SelectedCharacter.Locked);
        // Resets _maskEnabled and the card's mask from the newly selected character's stored
        // IsMaskOn.
        OnMaskStateChange(SelectedCharacter.IsMaskOn);

        GameStateBehaviour.Instance.UIGameModel.SelectedCharacter = SelectedCharacter;
        GameStateBehaviour.Instance.Analytics.CharacterSelect_ViewCharacter(SelectedCharacter);
    }

    /// <summary>
    /// Sets both the base-class visibility flags and the actual buttons, so the two always agree.
    /// </summary>
    public void SetLocked(bool locked)
    {
        showFrontendPayToUnlockButton = locked;
        showFrontendPlayButton = !locked;
        UIManager._instance._frontendPayToUnlockButton.gameObject.SetActive(locked);
        UIManager._instance._frontendPlayButton.gameObject.SetActive(!locked);
    }

    /// <summary>
    /// Sets the mask to a fixed value instead of toggling it, so repeated taps do not flip it back.
    /// </summary>
    public void OnTapToUnmaskButtonClick()
    {
        UIManager.PlayButtonClick();
        OnMaskStateChange(false);

        GameState.GameStateBehaviour.Instance.Analytics.MenuInteraction(PopupType.ToString(),
                                                                        AnalyticsClient.AnalyticsClientManager.MenuInteractionType.CharacterSelect_MaskToggle,
                                                                        _maskEnabled.ToString());
    }

    public void OnTapToMaskButtonClick()
    {
        UIManager.PlayButtonClick();
        OnMaskStateChange(true);

        GameState.GameStateBehaviour.Instance.Analytics.MenuInteraction(PopupType.ToString(),
                                                                        AnalyticsClient.AnalyticsClientManager.MenuInteractionType.CharacterSelect_MaskToggle,
                                                                        _maskEnabled.ToString());
    }

    void OnMaskStateChange(bool maskEnabled)
    {
        _maskEnabled = maskEnabled;

        // Unity's bool conversion of a component is false when it is null or destroyed.
        if(SelectedAlbumCoverItem)
        {
            SelectedAlbumCoverItem.EnableMask(maskEnabled);
        }
    }

    /// <summary>
    /// Lock state is read again after the purchase, and the card refreshes to show the unlock.
    /// </summary>
    void BuyCharacterSuccess(object output)
    {
        SetLocked(SelectedCharacter.Locked);
        SelectedAlbumCoverItem.RefreshState();
        OnPurchaseComplete();
    }

    void BuyCharacterFailed()
    {
        OnPurchaseComplete();
    }

    private void OnPurchaseComplete()
    {
        UIManager._instance.HideWaitingIcon();
    }

    /// <summary>
    /// Only stores the request; it takes effect on the next OnEnable.
    /// </summary>
    public void SelectCharacter(CharacterUIModel characterModel)
    {
        _pendingCharacterSelect = characterModel;
    }

    void MaybeHandlePendingSelectCharacter()
    {
        if(_pendingCharacterSelect == null)
        {
            _scrollRectSnap.SelectItem(_scrollRectSnap.SelectedIndex, true);
            return;
        }

        // There is no break, so if a model appears more than once, the last match wins. If nothing
        // matches, the selection from SelectCurrentCharacter stays.
        for(int i = 0; i < _scrollRectSnap.Items.Length; ++i)
        {
            UICharacterSelectAlbumCoverItem item = _scrollRectSnap.Items[i] as UICharacterSelectAlbumCoverItem;
            if(item.CharacterModel == _pendingCharacterSelect)
            {
                _scrollRectSnap._defaultIndex = i;
                _scrollRectSnap.SelectItem(i, true);
            }
        }
        _pendingCharacterSelect = null;
    }
}
