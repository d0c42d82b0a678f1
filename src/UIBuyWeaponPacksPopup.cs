/*
 * Store popup listing one buy entry per weapon pack, with left and right controller links between
 * neighbouring buttons. Cancel and Confirm presses are handled only while the popup has focus,
 * meaning it is enabled, idle and none of the waiting, reward, controller-disconnect or generic
 * popups is showing. A purchase moves the state from Idle to WaitingForResult; on success a
 * countdown in unscaled time runs while the application has focus and is not paused, then the
 * reward reveal popup gets the weapons and the waiting icon is hidden, while failure hides it at
 * once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameState.UIModels;
using Rewired;

public class UIBuyWeaponPacksPopup : UIPopup 
{
    public enum State
    {
        Idle,
        WaitingForResult,
        TriggerRewardCrate,
        WaitingForRewardCrateComplete
    }

    public ControllerNavigation _controllerNavigation;
    public Button _backButton;

    public GameObject _buyWeaponPackItemPrefab;
    public GameObject _buyWeaponPackItemRoot;

    private List<UIBuyWeaponPacksItem> _buyWeaponPacksItems = new List<UIBuyWeaponPacksItem>();

    private State _state;

    public float _rewardCrateDelay = 10;
    /// <summary>
    /// Seconds left before the reward reveal; restarted from the full delay whenever the
    /// application loses focus or pauses.
    /// </summary>
    public float _rewardCrateDelayRemaining;

    private WeaponUIModel[] _rewardedWeapons;

    private bool _hasFocus;

    private bool _paused;

    public override void Initialize ()
    {
        _backButton.onClick.AddListener(OnBackButtonClick);

        //Spawn in the Weapon Pack buttons
        foreach (var weaponPack in GameState.GameStateBehaviour.Instance.UIGameModel.WeaponPacks)
            _buyWeaponPacksItems.Add(SpawnBuyWeaponPackItemInstance(weaponPack));

        // Navigation is a struct, so each one is copied, edited and assigned back. For three items
        // this gives 0↔1↔2 with no wrap at the ends.
        for(int i = 1; i < _buyWeaponPacksItems.Count; i++)
        {
            var navigation = _buyWeaponPacksItems[i]._buyButton.navigation;
            navigation.selectOnLeft = _buyWeaponPacksItems[i -1]._buyButton;
            _buyWeaponPacksItems[i]._buyButton.navigation = navigation;
        }

        for(int i = _buyWeaponPacksItems.Count - 2; i >= 0; i--)
        {
            var navigation = _buyWeaponPacksItems[i]._buyButton.navigation;
            navigation.selectOnRight = _buyWeaponPacksItems[i + 1]._buyButton;
            _buyWeaponPacksItems[i]._buyButton.navigation = navigation;
        }

        _hasFocus = true;
        _paused = false;

        // Relies on at least one weapon pack; the first buy button is the default controller
        // selection.
        _controllerNavigation._defaultSelection = _buyWeaponPacksItems[0]._buyButton;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Reopening always starts idle, whatever state the popup was left in.
        _state = State.Idle;

        // Registered on enable and removed on disable, so the handlers only run while the popup is
        // active.
        InputManager._instance.AddPressEvent(InputManager.Action.Cancel, OnCancel);
        InputManager._instance.AddPressEvent(InputManager.Action.Confirm, OnConfirm);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        InputManager._instance.RemovePressEvent(OnCancel);
        InputManager._instance.RemovePressEvent(OnConfirm);
    }

    private bool HasFocus()
    {
        if(!IsEnabled())
            return false;

        if(UIManager._instance._waitingIconPopup.IsEnabled())
            return false;
        
        if(UIManager._instance._rewardRevealPopup.IsEnabled())
            return false;
        
        if(UIManager._instance._controllerDisconnectPopup.IsEnabled())
            return false;

        if(UIManager._instance._genericPopup.IsEnabled())
            return false;

        if(_state != State.Idle)
            return false;

        return true;
    }

    private void OnCancel(InputActionEventData data)
    {
        if(!HasFocus())
            return;
        
        OnBackButtonClick();
    }

    private void OnConfirm(InputActionEventData data)
	{
		if(!HasFocus())
            return;

        // Confirm clicks whatever the controller navigation has selected, if it is a Button.
        var button = _controllerNavigation.Selection as Button;
        if(button == null)
            return;

        button.onClick.Invoke();
    }

    void Update()
    {
		if(HasFocus())
		    _controllerNavigation.Update();

        if(_state == State.TriggerRewardCrate && _hasFocus && !_paused)
        {
            // Unscaled time keeps the countdown running when time scale is 0.
            _rewardCrateDelayRemaining -= Time.unscaledDeltaTime;
            if(_rewardCrateDelayRemaining <= 0)
            {
                Debug.Log("TriggerRewardCrateProcessed");
                // Copies the reward array into the list the reveal popup takes.
                var rewardList = new List<WeaponUIModel>(_rewardedWeapons);
                UIManager._instance._rewardRevealPopup.ShowRewardDrop(rewardList);
                _state = State.WaitingForRewardCrateComplete;
                OnBuyComplete();
            }
        }
        else if(_state == State.WaitingForRewardCrateComplete && UIManager._instance._rewardRevealPopup.IsComplete())
        {
            Debug.Log("Reward reveal is complete");
            _state = State.Idle;
        }
    }

    private UIBuyWeaponPacksItem SpawnBuyWeaponPackItemInstance(WeaponPackUIModel weaponPack)
    {
        GameObject instance = GameObject.Instantiate<GameObject>(_buyWeaponPackItemPrefab);
        instance.transform.SetParent(_buyWeaponPackItemRoot.transform);
        // Local position, rotation and scale are reset after parenting so the entry sits at the
        // root's origin at unit size.
        instance.transform.localPosition = Vector3.zero;
        instance.transform.localRotation = Quaternion.identity;
        instance.transform.localScale = Vector3.one;

        UIBuyWeaponPacksItem buyButtonItem = instance.GetComponent<UIBuyWeaponPacksItem>();

        buyButtonItem.Initialize(weaponPack, OnBuyButtonClick);

        // Activated only after Initialize, so the entry's OnEnable can read its model.
        instance.SetActive(true);

        return buyButtonItem;
    }

	private void OnBuyButtonClick(UIBuyWeaponPacksItem item)
    {
        // Clicks during any purchase step are refused with the failure sound.
        if(_state != State.Idle)
        {
            Debug.Log("OnBuyButtonClick failed");
            UIManager.PlayButtonClickFailed();

            return;
        }

        _rewardedWeapons = null;
        Debug.Log("OnBuyButtonClick Success");

        // Set before the store call, so further clicks are refused until a result arrives.
        _state = State.WaitingForResult;

        //Show the waiting popup
        UIManager._instance.ShowWaitingIcon();
        Debug.Log("Buy button clicked: " + item.WeaponPackModel.StoreSKU);
        GameState.GameStateBehaviour.Instance.UIGameModel.BuyWeaponPack(item.WeaponPackModel, BuyWeaponPackSuccess, BuyWeaponPackFailure);
    }

    private void BuyWeaponPackSuccess(WeaponUIModel[] weapons)
    {
        Debug.Log("BuyWeaponPackSuccess");

        _rewardedWeapons = weapons;

        // The waiting icon stays up through this delay; Update hides it when the reveal is
        // triggered.
        _rewardCrateDelayRemaining = _rewardCrateDelay;
        _state = State.TriggerRewardCrate;
    }

    private void BuyWeaponPackFailure()
    {
        // Failure returns straight to Idle so the player can try again or leave.
        OnBuyComplete();
        Debug.Log("Weapon Pack purchase failed");
    }

    private void OnBuyComplete()
    {
        _state = State.Idle;
        Debug.Log("OnBuyCompleteCalled");
        UIManager._instance.HideWaitingIcon();
    }

    public void OnBackButtonClick()
    {
        // Closing is blocked while a purchase is in progress.
        if(_state != State.Idle)
        {
            UIManager.PlayButtonClickFailed();
            return;
        }
        
        UIManager.PlayButtonClick();
        Hide();
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        _hasFocus = hasFocus;

        if (!hasFocus)
            _rewardCrateDelayRemaining = _rewardCrateDelay;
    }

    private void OnApplicationPause(bool pause)
    {
        _paused = pause;

        if (pause)
            _rewardCrateDelayRemaining = _rewardCrateDelay;
    }  
}
