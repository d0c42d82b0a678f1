/*
 * Builds and runs the episode select screen. It spawns one album-cover item for each episode of
 * the first series into a snapping scroll view, selects the last played episode, and routes mouse
 * and controller input to play, pay-to-unlock, level select or back. While enabled, the screen
 * subscribes to UIManager frontend button events and InputManager press events, and OnDisable
 * removes each of them. Every selection change swaps the Play and Pay-to-unlock buttons through
 * SetLocked, using the selected episode's lock state. A purchase runs through the selected
 * episode's Buy, and both of its callbacks end by hiding the waiting icon.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using GameState;
using GameState.UIModels;
using Rewired;

public class UIEpisodeSelectScreen : UIScreen
{
    /// <summary>
    /// Holds one item per spawned episode; SelectedItem, the navigation handlers and the
    /// auto-advance logic all read and move its selection.
    /// </summary>
    public UIScrollRectSnap _episodeSelectScrollViewScrollRectSnap;
    public GraphicRaycaster _episodeSelectScrollViewGraphicsRaycaster;
    public string _lockedMessageLocId;
    public GameObject _lockedEpisodePrefab;

    /// <summary>
    /// Marked Serializable so each color pair shows up as editable nested fields in the Unity
    /// Inspector.
    /// </summary>
    [Serializable]
    public class SepiatoneColors
    {
        public Color _intensityColor;
        public Color _sepiaConvert;
    }

    public SepiatoneColors _sepiatone_image;
    public SepiatoneColors _sepiatone_text;
    public SepiatoneColors _sepiatone_character;

    /// <summary>
    /// Uses an "as" cast, so this is null when nothing is selected or the selected item is not a
    /// UIEpisodeAlbumCoverItem.
    /// </summary>
    public UIEpisodeAlbumCoverItem SelectedItem
    {
        get { return _episodeSelectScrollViewScrollRectSnap.SelectedItem as UIEpisodeAlbumCoverItem; }
    }

    /// <summary>
    /// Yields null when SelectedItem is null; otherwise it returns the episode model assigned to
    /// the item in SpawnScrollViewItemPrefabs.
    /// </summary>
    public EpisodeUIModel SelectedEpisode
    {
        get
        {
            if (SelectedItem == null)
            {
                return null;
            }

            return SelectedItem.EpisodeModel;
        }
    }

    public AudioClip _unlockingSound;
    public AudioClip _completingSound;

    /// <summary>
    /// The order matters: SelectCurrentEpisode searches the scroll view's items, so they must be
    /// spawned first, and the scroll snap is initialized only after every item has been added.
    /// </summary>
    public override void Initialize()
    {
        SpawnScrollViewItemPrefabs();
        SelectCurrentEpisode();
        SetLocked(false);

        _episodeSelectScrollViewScrollRectSnap.Initialize();
    }

    /// <summary>
    /// Does a linear search comparing each item's model with ==. The first match becomes both the
    /// default index and the current selection; for example, if the last played episode is the
    /// third one, i = 2 is used. With no match, the selection is left as it was.
    /// </summary>
    private void SelectCurrentEpisode()
    {
        // Select the current episode in the episode select screen...
        for (int i = 0; i < _episodeSelectScrollViewScrollRectSnap.Items.Length; i++)
        {
            UIEpisodeAlbumCoverItem episodeItem = _episodeSelectScrollViewScrollRectSnap.Items[i] as UIEpisodeAlbumCoverItem;
            if (episodeItem.EpisodeModel == GameStateBehaviour.Instance.UIGameModel.LastPlayedEpisode)
            {
                _episodeSelectScrollViewScrollRectSnap._defaultIndex = i;
                _episodeSelectScrollViewScrollRectSnap.SelectItem(i, true);
                break;
            }
        }
    }

    /// <summary>
    /// Runs each time the screen is shown. The scroll view is switched back on here because Back
    /// turns it off. Item states are refreshed because lock and completion may have changed while
    /// away, and the selection-change handler is attached last, after the selections made above.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        SelectCurrentEpisode();

        // Enable my items!
        _episodeSelectScrollViewScrollRectSnap.gameObject.SetActive(true);
        _episodeSelectScrollViewGraphicsRaycaster.enabled = true;

        UIManager._instance._onFrontendBackButtonClickEvent += OnFrontendBackButtonClick;
        UIManager._instance._onFrontendPlayButtonClickEvent += OnFrontendPlayButtonClick;
        UIManager._instance._onFrontendPayToUnlockButtonClickEvent += OnFrontendPayToUnlockButtonClick;
        InputManager._instance.AddPressEvent(InputManager.Action.Confirm, OnConfirmButtonClick);
        InputManager._instance.AddPressEvent(InputManager.Action.Cancel, OnCancelButtonClick);
        InputManager._instance.AddPressEvent(InputManager.Action.EpisodeSelect_LevelSelect, OnLevelSelectButtonClick);

        // Re-applies the current index with the same second argument as SelectCurrentEpisode, so
        // the view matches the selection already held.
        _episodeSelectScrollViewScrollRectSnap.SelectItem(_episodeSelectScrollViewScrollRectSnap.SelectedIndex, true);

        foreach (UIAlbumCoverItem item in _episodeSelectScrollViewScrollRectSnap.Items)
        {
            UIEpisodeAlbumCoverItem episodeItem = item as UIEpisodeAlbumCoverItem;
            episodeItem.RefreshState();
        }

        _episodeSelectScrollViewScrollRectSnap._onSelectedItemChanged += OnSelectedItemChanged;
    }

    /// <summary>
    /// Undoes every subscription made in OnEnable. SetLocked(false) leaves the shared frontend
    /// buttons showing Play rather than Pay-to-unlock.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();

        UIManager._instance._onFrontendBackButtonClickEvent -= OnFrontendBackButtonClick;
        UIManager._instance._onFrontendPlayButtonClickEvent -= OnFrontendPlayButtonClick;
        UIManager._instance._onFrontendPayToUnlockButtonClickEvent -= OnFrontendPayToUnlockButtonClick;
        InputManager._instance.RemovePressEvent(OnConfirmButtonClick);
        InputManager._instance.RemovePressEvent(OnCancelButtonClick);
        InputManager._instance.RemovePressEvent(OnLevelSelectButtonClick);

        SetLocked(false);

        _episodeSelectScrollViewScrollRectSnap._onSelectedItemChanged -= OnSelectedItemChanged;
    }

    /// <summary>
    /// Polls repeating navigation every frame. Left and tab-left are checked first, so if both
    /// directions are held only the left one moves the selection.
    /// </summary>
    private void Update()
    {
        if (InputManager._instance.GetActionRepeating(InputManager.Action.Navigate_Left) || 
            InputManager._instance.GetActionRepeating(InputManager.Action.Navigate_TabLeft))
        {
            OnNavigateLeft();
        } else if (InputManager._instance.GetActionRepeating(InputManager.Action.Navigate_Right) ||
            InputManager._instance.GetActionRepeating(InputManager.Action.Navigate_TabRight))
        {
            OnNavigateRight();
        }
    }

    /// <summary>
    /// Input is ignored while the controller-disconnect popup or the generic popup is enabled, or
    /// while this screen itself is not enabled.
    /// </summary>
    private bool HasFocus()
    {
        // Only accept input if controller is connected
        if (UIManager._instance._controllerDisconnectPopup.IsEnabled())
        {
            return false;
        }

        // Only handle input if it is popped.
        if (UIManager._instance._genericPopup.IsEnabled())
        {
            return false;
        }

        // Only handle input if this popup is enabled...
        if (!IsEnabled())
        {
            return false;
        }

        return true;
    }

    private void OnNavigateLeft()
    {
        // No inputs if we don't have focus.
        if (!HasFocus())
        {
            return;
        }

        _episodeSelectScrollViewScrollRectSnap.OnPreviousButtonClicked();
    }

    private void OnNavigateRight()
    {
        // No inputs if we don't have focus.
        if (!HasFocus())
        {
            return;
        }

        _episodeSelectScrollViewScrollRectSnap.OnNextButtonClicked();
    }

    /// <summary>
    /// When the selected episode is locked, Confirm starts the purchase flow; otherwise it behaves
    /// like the Play button.
    /// </summary>
    private void OnConfirmButtonClick(InputActionEventData data)
    {
        // No inputs if we don't have focus.
        if (!HasFocus())
        {
            return;
        }

        if (SelectedEpisode.Locked)
        {
            OnFrontendPayToUnlockButtonClick();
        }
        else
        {
            OnFrontendPlayButtonClick();
        }
    }

    private void OnCancelButtonClick(InputActionEventData data)
    {
        // No inputs if we don't have focus.
        if (!HasFocus())
        {
            return;
        }

        OnFrontendBackButtonClick();
    }

    /// <summary>
    /// The controller shortcut works only while UIGameModel.ShowLevelSelect is set. It then
    /// forwards to the parameterless overload below.
    /// </summary>
    private void OnLevelSelectButtonClick(InputActionEventData data)
    {
        if (!GameStateBehaviour.Instance.UIGameModel.ShowLevelSelect)
        {
            return;
        }

        OnLevelSelectButtonClick();
    }

    /// <summary>
    /// Hides the scroll view and stops its raycasts; OnEnable turns both back on.
    /// </summary>
    private void DisableAlbumCoverItems()
    {
        _episodeSelectScrollViewScrollRectSnap.gameObject.SetActive(false);
        _episodeSelectScrollViewGraphicsRaycaster.enabled = false;
    }

    /// <summary>
    /// Does nothing if the game state or its UI model is not ready yet. Only Series[0] is used, and
    /// its episode list is copied before iterating. Each episode's own prefab is instantiated,
    /// registered with the scroll snap, wired to this screen's handlers, and given its model last.
    /// </summary>
    public void SpawnScrollViewItemPrefabs()
    {
        if (GameStateBehaviour.Instance == null ||
            GameStateBehaviour.Instance.UIGameModel == null)
        {
            return;
        }

        List<EpisodeUIModel> episodes = new List<EpisodeUIModel>(GameStateBehaviour.Instance.UIGameModel.Series[0].Episodes);
        for (int i = 0; i < episodes.Count; ++i)
        {
            EpisodeUIModel episode = episodes[i];

            GameObject itemInstance = GameObject.Instantiate(episode.EpisodeSelectScreenPrefab);
            UIEpisodeAlbumCoverItem episodeItem = itemInstance.GetComponent<UIEpisodeAlbumCoverItem>();
            // Lets locked episodes be scrolled to, so that selecting one can show the
            // Pay-to-unlock button.
            episodeItem._canSelectWhenLocked = true;
            _episodeSelectScrollViewScrollRectSnap.AddItem(episodeItem);

            episodeItem._scrollRectSnap = _episodeSelectScrollViewScrollRectSnap;
            // This resolves to the parameterless OnLevelSelectButtonClick, so a mouse click does
            // not go through the ShowLevelSelect check used on the controller path.
            episodeItem._levelSelectButton.onClick.AddListener(OnLevelSelectButtonClick);
            episodeItem._onEnterCompleteEvent += OnTriggerCompletingDone;
            episodeItem._onEnterUnlockedEvent += OnTriggerUnlockingDone;

            episodeItem.EpisodeModel = episode;
        }
    }

    /// <summary>
    /// Resolves the item's pending states before hiding the items and returning to the title
    /// screen.
    /// </summary>
    public void OnFrontendBackButtonClick()
    {
        UIManager.PlayButtonClick();
        SelectedItem.HandleUnresolvedPendingStates();

        DisableAlbumCoverItems();
        UIManager._instance._titleScreen.Show();
    }

    /// <summary>
    /// Copies the selected episode's level into UIManager before showing character select. If no
    /// episode is selected, the previous level is kept.
    /// </summary>
    public void OnFrontendPlayButtonClick()
    {
        UIManager.PlayButtonClick();
        SelectedItem.HandleUnresolvedPendingStates();

        if (SelectedEpisode != null)
        {
            UIManager._instance.SelectedLevel = SelectedEpisode.SelectedLevel;
        }

        UIManager._instance._characterSelectScreen.Show();
    }

    /// <summary>
    /// When purchasing is available, the waiting icon stays up until BuyEpisodeSuccess or
    /// BuyEpisodeFailed calls OnPurchaseComplete. Otherwise the failure sound plays and an
    /// information popup is shown instead.
    /// </summary>
    public void OnFrontendPayToUnlockButtonClick()
    {
        if (GameStateBehaviour.Instance.UIGameModel.InAppPurchasingAvailable)
        {
            UIManager.PlayButtonClick();
            UIManager._instance.ShowWaitingIcon();

            SelectedEpisode.Buy(BuyEpisodeSuccess, BuyEpisodeFailed);
        }
        else
        {
            UIManager.PlayButtonClickFailed();
            UIManager._instance._genericPopup.ShowInAppPurchasingInactive();
        }
    }

    public void OnLevelSelectButtonClick()
    {
        UIManager.PlayButtonClick();

        // Show the level select!
        UIManager._instance._levelSelectScreen.Show();
    }

    /// <summary>
    /// Swaps the Play and Pay-to-unlock buttons to match the new episode. The selected level is
    /// copied only when it is non-null, so a null level keeps the earlier one. The view is also
    /// reported to analytics.
    /// </summary>
    public void OnSelectedItemChanged(int index, int previousIndex)
    {
        // Set the lock/unlock state of this button...
        SetLocked(SelectedEpisode.Locked);

        if (SelectedEpisode.SelectedLevel != null)
        {
            UIManager._instance.SelectedLevel = SelectedEpisode.SelectedLevel;
        }

        // Report Analytics
        GameStateBehaviour.Instance.Analytics.EpisodeSelect_ViewedEpisode(SelectedEpisode);
    }

    /// <summary>
    /// Handles an item's completion animation finishing. If this screen is active, it auto-advances
    /// to the next episode, but only if that episode exists and is unlocked.
    /// </summary>
    void OnTriggerCompletingDone()
    {
        if (!isActiveAndEnabled)
        {
            return;
        }

        int nextIndex = _episodeSelectScrollViewScrollRectSnap.SelectedIndex + 1;
        // Stops at the end: with 3 items, selected index 2 gives next index 3, so nothing moves.
        if (nextIndex >= _episodeSelectScrollViewScrollRectSnap.Items.Length)
        {
            return;
        }

        UIEpisodeAlbumCoverItem nextItem = _episodeSelectScrollViewScrollRectSnap.Items[nextIndex] as UIEpisodeAlbumCoverItem;
        if (nextItem.EpisodeModel.Locked)
        {
            return;
        }

        _episodeSelectScrollViewScrollRectSnap.SelectItem(_episodeSelectScrollViewScrollRectSnap.SelectedIndex + 1, false);
    }

    void OnTriggerUnlockingDone()
    {
    }

    /// <summary>
    /// Keeps exactly one of Pay-to-unlock and Play visible. It sets both the show flags, which are
    /// not declared in this class, and the UIManager button objects.
    /// </summary>
    public void SetLocked(bool locked)
    {
        showFrontendPayToUnlockButton = locked;
        showFrontendPlayButton = !locked;

        UIManager._instance._frontendPayToUnlockButton.gameObject.SetActive(locked);
        UIManager._instance._frontendPlayButton.gameObject.SetActive(!locked);
    }

    /// <summary>
    /// Re-reads Locked from the model instead of assuming the purchase unlocked the episode, then
    /// refreshes the item's visuals before hiding the waiting icon.
    /// </summary>
    private void BuyEpisodeSuccess(object output)
    {
        SetLocked(SelectedEpisode.Locked);
        SelectedItem.RefreshState();
        OnPurchaseComplete();
    }

    private void BuyEpisodeFailed()
    {
        OnPurchaseComplete();
    }

    private void OnPurchaseComplete()
    {
        UIManager._instance.HideWaitingIcon();
    }
}
