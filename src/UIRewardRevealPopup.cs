/*
 * Plays the reward-crate reveal as a state machine driven by Update and by the animator.
 * ShowRewardDrop, or the daily-death path (ShowDailyDeathIdle, then TriggerDailyDeathToCenter),
 * loads the loot list and fires an entry trigger. Once the animator reaches the Idle state, taps
 * raise a damage state until the item is revealed. Animation events then call
 * AnimEvent_SpawnNextItem, which takes items off the front of the list. The Complete animator bool
 * tracks whether the list is empty, and the popup hides itself when the animator settles in the
 * Complete state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIRewardRevealPopup : UIPopup 
{
	public Animator _animator;
	public Canvas _canvas;
	public Button _equipButton;
	public Button _okButton;
	public Button _okAllButton;
	public GameObject _okAllGlyph;
	public bool _debug;
	public float _itemRotationSpeed;
	public GameObject _itemRoot;
	public AudioClip _rewardRevealSound;
	public AudioClip _finalRewardRevealSound;
	public AudioSource _rewardRevealAudioSource;
	public TextMeshProUGUI _title;

	public TextMeshProUGUI _tierText;

	public Image _starBurst;
	public Image _starBurst2;
	public GameObject _itemNumberRoot;
	public TextMeshProUGUI _itemNumber;
	public string _itemNumberLocID;

	public string _animTrigger_Drop = "Drop";
	public string _animTrigger_DailyDeathIdle = "DailyDeathIdle";
	public string _animTrigger_DailyDeathToCenter = "DailyDeathToCenter";
	public string _animTrigger_DailyDeathComplete = "DailyDeathComplete";
	public string _animTrigger_Tap = "Tap";
	public string _animTrigger_ChangeState = "ChangeState";
	public string _animTrigger_ItemTweenOut = "ItemTweenOut";
	
	public string _animParam_DamageState = "DamageState";
	public string _animParam_Complete = "Complete";
	
	public string _animState_Complete = "Complete";
	public string _animState_Idle = "Idle";
	public string _animState_ItemIdle = "Item_Idle";

	/// <summary>
	/// With the defaults, the damage state starts at 1 and must reach 5, which takes 4 state
	/// changes of 3 taps each, so 12 taps in all.
	/// </summary>
	public int _tapsPerState = 3;
	public int _damageStates = 5;

	public string _itemNumberCurrentToken = "[current]";
	public string _itemNumberMaxToken = "[max]";

	private GameObject _itemInstance;

	private int _damageState;
	private int _tapCount;

	/// <summary>
	/// Set by each tap and cleared once no touches remain, so a held finger counts as a single tap
	/// rather than one per frame.
	/// </summary>
	private bool _waitForTouchUp;

	/// <summary>
	/// The item currently on display; the Equip, Ok and OkAll handlers read it for the equip call
	/// and for analytics.
	/// </summary>
	GameState.UIModels.WeaponUIModel _weaponUIModel;

	private State _state;

	private List<GameState.UIModels.WeaponUIModel> _lootItems;
	/// <summary>
	/// The 1-based number of the item most recently spawned; it counts up from 0 as each item is
	/// shown.
	/// </summary>
	private int _currentItemIndex;
	/// <summary>
	/// The loot count captured when the drop starts; it stays fixed while items are removed from
	/// the list, so it can serve as the "[max]" value.
	/// </summary>
	private int _maxItemIndex;

	public enum State
	{
		DailyDeathIdle,
		DailyDeathToCenter,
		DailyDeathComplete,
		Dropping,
		Tapping,
		RevealItem
	}

	public override void Initialize()
	{
		_equipButton.onClick.AddListener(OnEquipButtonClick);
		_okButton.onClick.AddListener(OnOkButtonClick);
		_okAllButton.onClick.AddListener(OnOkAllButtonClick);
	}
	
	public void ShowDailyDeathIdle()
	{
		Debug.Log("ShowDailyDeathIdle");
		Show();
		SetState(State.DailyDeathIdle);
	}

	public void ShowRewardDrop(List<GameState.UIModels.WeaponUIModel> items)
	{
		Debug.Log("ShowRewardDrop");

		// The list is kept by reference and consumed from the front as items spawn, so the
		// caller's list empties as the reveal proceeds.
		_lootItems = items;

		_currentItemIndex = 0;

		_maxItemIndex = _lootItems.Count;

		Show();

		SetState(State.Dropping);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		
		// Resets the tap progress each time the popup is enabled, so every reveal starts from
		// damage state 1.
		_damageState = 1;
		_tapCount = 0;

		_animator.SetInteger(_animParam_DamageState, _damageState);

		Debug.Log("Reward Reveal OnEnter: ");
		if (_lootItems != null)
		{
			foreach (GameState.UIModels.WeaponUIModel weaponUIModel in _lootItems)
			{
				Debug.Log("Weapon unlocked: " + weaponUIModel.Name_BabelID);
			}
		}
	}

	private bool HasFocus()
	{
		if (!IsEnabled())
		{
			return false;
		}

		if (UIManager._instance._controllerDisconnectPopup.IsEnabled())
		{
			return false;
		}

		if (UIManager._instance._genericPopup.IsEnabled())
		{
			return false;
		}

		return true;
	}

	private void Update()
	{
		if (_waitForTouchUp && Input.touchCount == 0)
		{
			_waitForTouchUp = false;
		}

		switch (_state)
		{
			case State.DailyDeathIdle:
				UpdateState_DailyDeathIdle();
				break;
			case State.DailyDeathToCenter:
				UpdateState_DailyDeathToCenter();
				break;
			case State.DailyDeathComplete:
				UpdateState_DailyDeathComplete();
				break;
			case State.Dropping:
				UpdateState_Dropping();
				break;
			case State.Tapping:
				UpdateState_Tapping();
				break;
			case State.RevealItem:
				UpdateState_RevealItem();
				break;
		}
	}

	/// <summary>
	/// Only the first four states have entry actions. Tapping and RevealItem are entered without
	/// triggering any animation.
	/// </summary>
	private void SetState(State state)
	{
		Debug.Log("Reward Reveal State was: " + _state.ToString());
		Debug.Log("Reward Reveal Setting State: " + state.ToString());
		
		_state = state;

		switch (_state)
		{
			case State.DailyDeathIdle:
				OnEnterState_DailyDeathIdle();
				break;
			case State.DailyDeathToCenter:
				OnEnterState_DailyDeathToCenter();
				break;
			case State.DailyDeathComplete:
				OnEnterState_DailyDeathComplete();
				break;
			case State.Dropping:
				OnEnterState_Dropping();
				break;
		}
	}

	private void OnEnterState_DailyDeathIdle()
	{
		_animator.SetTrigger(_animTrigger_DailyDeathIdle);
	}
	
	private void UpdateState_DailyDeathIdle()
	{
		
	}
	
	/// <summary>
	/// Supplies the loot later than the daily-death idle step. It does not reset the item counters
	/// that ShowRewardDrop sets.
	/// </summary>
	public void TriggerDailyDeathToCenter(List<GameState.UIModels.WeaponUIModel> items)
	{
		_lootItems = items;
		SetState(State.DailyDeathToCenter);
	}
	
	private void UpdateState_DailyDeathToCenter()
	{
		// Waits until the entry animation has finished and the animator is back in Idle before
		// taps are accepted.
		if (!_animator.GetCurrentAnimatorStateInfo(0).IsName(_animState_Idle))
		{
			return;
		}
		
		SetState(State.Tapping);
	}
	
	private void OnEnterState_DailyDeathToCenter()
	{
		_animator.SetTrigger(_animTrigger_DailyDeathToCenter);
	}
	
	public void TriggerDailyDeathComplete()
	{
		SetState(State.DailyDeathComplete);
	}
	
	private void OnEnterState_DailyDeathComplete()
	{
		_animator.SetTrigger(_animTrigger_DailyDeathComplete);
	}
	
	private void UpdateState_DailyDeathComplete()
	{
		
	}
	
	private void OnEnterState_Dropping()
	{
		_animator.SetTrigger(_animTrigger_Drop);
	}

	private void UpdateState_Dropping()
	{
		if (_animator.GetCurrentAnimatorStateInfo(0).IsName(_animState_Idle))
		{
			SetState(State.Tapping);
		}
	}

	private void UpdateState_Tapping()
	{
		if (!_animator.GetCurrentAnimatorStateInfo(0).IsName(_animState_Idle))
		{
			return;
		}

		if (!HasFocus())
		{
			return;
		}

		// A touch or a left mouse press only counts once the previous touch has been released. The
		// Confirm action bypasses that wait.
		if ((!_waitForTouchUp && (Input.touchCount > 0 || Input.GetMouseButtonDown(0))) || InputManager._instance.GetActionDown(InputManager.Action.Confirm))
		{
			HandleTap();
		}
	}

	private void HandleTap()
	{
		_waitForTouchUp = true;

		_tapCount++;

		bool changedState = false;
	
		// Example with the default of 3: taps 1 and 2 fire the Tap trigger; tap 3 resets the
		// count, raises the damage state and fires ChangeState instead.
		if (_tapCount >= _tapsPerState)
		{
			_tapCount = 0;
			_damageState++;
			
			changedState = true;
		}

		_animator.SetInteger(_animParam_DamageState, _damageState);
		_animator.SetTrigger(changedState ? _animTrigger_ChangeState : _animTrigger_Tap);

		// The check uses equality, so the reveal starts on the exact tap that brings the damage
		// state to _damageStates.
		if (_damageState == _damageStates)
		{
			SetState(State.RevealItem);
		}
	}

	private void UpdateState_RevealItem()
	{
		// Uses real time so the spin ignores timeScale. For example, a speed of 45 at 10 s gives
		// 450 % 360, which is 90 degrees.
		_itemRoot.transform.rotation = Quaternion.Euler(0, ((Time.realtimeSinceStartup * _itemRotationSpeed) % 360f), 0);

		if (IsComplete())
		{
			Hide();
		}

		MaybeHandleControllerInput();
	}

	private void MaybeHandleControllerInput()
	{
		// Buttons on the controller are only handled while the item rests in its idle animation,
		// so a press during the tween-out is ignored.
		if (!_animator.GetCurrentAnimatorStateInfo(0).IsName(_animState_ItemIdle))
		{
			return;
		}

		if (!HasFocus())
		{
			return;
		}

		if (InputManager._instance.GetActionDown(InputManager.Action.RewardCrate_Equip))
		{
			OnEquipButtonClick();
		}
		else if (InputManager._instance.GetActionDown(InputManager.Action.RewardCrate_Ok))
		{
			OnOkButtonClick();
		}
		else if (InputManager._instance.GetActionDown(InputManager.Action.RewardCrate_OkAll))
		{
			// OkAll is ignored for single-item rewards, which matches the button being hidden when
			// _maxItemIndex is 1 or less.
			if (_maxItemIndex <= 1)
			{
				return;
			}

			OnOkAllButtonClick();
		}
	}

	private void OnEquipButtonClick()
	{
		UIManager._instance.OnWeaponChanged(_weaponUIModel);
		UIManager.PlayButtonClick();
		
		ReportAchievements();
		TriggerItemTweenOut();
		GameState.GameStateBehaviour.Instance.Analytics.MenuInteraction(PopupType.ToString(), AnalyticsClient.AnalyticsClientManager.MenuInteractionType.RewardReveal_Equip, _weaponUIModel.ID);
	}
	
	private void OnOkButtonClick()
	{
		UIManager.PlayButtonClick();
		
		ReportAchievements();
		TriggerItemTweenOut();
		GameState.GameStateBehaviour.Instance.Analytics.MenuInteraction(PopupType.ToString(), AnalyticsClient.AnalyticsClientManager.MenuInteractionType.RewardReveal_Ok, _weaponUIModel.ID);
	}

	private void OnOkAllButtonClick()
	{
		UIManager.PlayButtonClick();
		// Drops every remaining item so that Complete is true before the tween-out. Further spawn
		// events then find an empty list and return.
		_lootItems.Clear();
		
		_animator.SetBool(_animParam_Complete, _lootItems.Count <= 0);
		
		ReportAchievements();
		TriggerItemTweenOut();
		GameState.GameStateBehaviour.Instance.Analytics.MenuInteraction(PopupType.ToString(), AnalyticsClient.AnalyticsClientManager.MenuInteractionType.RewardReveal_OkAll, _weaponUIModel.ID);
	}

	private void TriggerItemTweenOut()
	{
		_animator.SetTrigger(_animTrigger_ItemTweenOut);
	}
	
	private void ReportAchievements()
	{
		// Checked for null because the game state instance may be absent.
		if (GameState.GameStateBehaviour.Instance != null)
		{
			GameState.GameStateBehaviour.Instance.SocialLiaison.ReportQueuedAchievements();
			GameState.GameStateBehaviour.Instance.SocialLiaison.ReportAnyWonAchievements();
		}
	}
	
	private void DestroyCurrentItem()
	{
		if (_itemInstance == null)
		{
			return;
		}

		// Unparents the item before Destroy, because Destroy only takes effect at the end of the
		// frame and the old item would otherwise stay under _itemRoot until then.
		_itemInstance.transform.SetParent(null);
		Destroy(_itemInstance);
	}
	
	/// <summary>
	/// Called from an animation event. It replaces the displayed item with the first queued item
	/// and then removes that item from the queue.
	/// </summary>
	public void AnimEvent_SpawnNextItem()
	{
		if (_lootItems == null)
		{
			return;
		}

		if (_lootItems.Count <= 0)
		{
			return;
		}

		Debug.Log("Reward Reveal SpawnNextItem: ");

		DestroyCurrentItem();

		_weaponUIModel = _lootItems[0];

		_title.text = LocalizationManager.Instance.Translate(_weaponUIModel.Name_BabelID);
		_tierText.text = LocalizationManager.Instance.Translate("ui_weapon_" + _weaponUIModel.Tier.ToString().ToLower());

		// Indexing the weapon-select popup's dictionary throws if it has no entry for this tier.
		Color color = UIManager._instance._weaponSelectPopup._tierColorDictionary[_weaponUIModel.Tier];

		_tierText.color = color;
		_starBurst.color = color;
		_starBurst2.color = color;

		GameState.Weapons.f13WeaponAssets weaponAsset = (GameState.Weapons.f13WeaponAssets)_lootItems[0].WeaponAssets;

		_itemInstance = Instantiate(weaponAsset.Prefab);
		_itemInstance.transform.SetParent(_itemRoot.transform);
		_itemInstance.transform.localPosition = weaponAsset.UIPresentationPosition;
		_itemInstance.transform.localRotation = Quaternion.Euler(weaponAsset.UIPresentationRotation);
		_itemInstance.transform.localScale = weaponAsset.UIPresentationScale;
		MeshRenderer meshRenderer = _itemInstance.GetComponent<MeshRenderer>();
		
		meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

		// Puts the whole item hierarchy on the UIWeapon layer, not just the root object.
		UIManager.SetLayerRecursively(_itemInstance, LayerMask.NameToLayer("UIWeapon"));

		_lootItems.RemoveAt(0);
		// Complete turns true when the last item has just been taken, which lets the animator
		// finish after this item.
		_animator.SetBool(_animParam_Complete, _lootItems.Count <= 0);

		_okAllButton.gameObject.SetActive(_maxItemIndex > 1);
		_okAllGlyph.SetActive(_maxItemIndex > 1);
		_itemNumberRoot.SetActive(_maxItemIndex > 1);

		// Incremented before the label is built, so the first item reads "1". For example, with 3
		// items the tokens become 1 and 3.
		_currentItemIndex++;

		_itemNumber.text = LocalizationManager.Instance.Translate(_itemNumberLocID).Replace(_itemNumberCurrentToken, _currentItemIndex.ToString()).Replace(_itemNumberMaxToken, _maxItemIndex.ToString());

		// Make sure all of the particle systems are rendering in front of the gun.
		ParticleSystemRenderer[] particleSystemRenderers = _itemInstance.GetComponentsInChildren<ParticleSystemRenderer>(true);
		foreach (ParticleSystemRenderer particleSystemRenderer in particleSystemRenderers)
		{
			particleSystemRenderer.sortingLayerName = _canvas.sortingLayerName;
			particleSystemRenderer.sortingLayerID = _canvas.sortingLayerID;
			particleSystemRenderer.sortingOrder = _canvas.sortingOrder +1;
		}

		// Disable slo-mo effects
		ParticleSystem[] particleSystems = _itemInstance.GetComponentsInChildren<ParticleSystem>(true);
		foreach (ParticleSystem particleSystem in particleSystems)
		{
			ParticleSystem.MainModule particleSystemMainModule = particleSystem.main;
			// Unscaled time keeps the item's particles playing at normal speed when timeScale is
			// lowered.
			particleSystemMainModule.useUnscaledTime = true;
		}
	}

	public void AnimEvent_PlayRewardRevealSound()
	{
		// Chooses the final sound when no items remain in the queue.
		_rewardRevealAudioSource.clip = _lootItems.Count > 0 ? _rewardRevealSound : _finalRewardRevealSound;
		_rewardRevealAudioSource.Play();
	}

	public bool IsComplete()
	{
		// Also counts as complete when the animator's object is inactive in the hierarchy, so a
		// hidden popup never waits on an animator that isn't running.
		return !_animator.gameObject.activeInHierarchy || (_animator.GetCurrentAnimatorStateInfo(0).IsName(_animState_Complete) && !(_animator.IsInTransition(0)));
	}

	public int GetRemainingLootItemsToReveal()
	{
		return _lootItems.Count;
	}

}
