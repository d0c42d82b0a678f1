/*
 * One weapon cell of the weapon-select grid. Initialize builds the weapon's prefab under
 * _weaponMeshRoot with the asset's presentation transform, makes its particles use unscaled time,
 * adds a selection effect, and caches the material and tier colour. Refresh derives the count,
 * colours, material, shadows and particles from Quantity minus the local _tradeCount, and Update
 * calls it every frame. Trade calls adjust _tradeCount, and Equip toggles _equippedBackground,
 * whose active state IsEquipped reports and which drives the spin.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

using GameState;
using GameState.UIModels;
using Config;
using GameState.Weapons;

public class UIWeaponSelectGridItem : MonoBehaviour, ISelectHandler {
  public delegate void OnClickEvent(UIWeaponSelectGridItem item);

  public delegate void OnDragStartEvent(UIWeaponSelectGridItem item);

  public delegate void OnDragStopEvent(UIWeaponSelectGridItem item, bool success);

  public Button _button;
  public GameObject _tradeEnabledEdge;
  public GameObject _lockedIcon;
  public WeaponUIModel _weaponUIModel;
  public GameObject _weaponMeshRotator;
  public GameObject _weaponMeshRoot;
  [HideInInspector]
  public GameObject _weaponMesh;
  public GameObject _itemCount;
  public TextMeshProUGUI _itemCountValue;
  public ParticleSystem _particleSystem;
  public MeshRenderer _meshRenderer;
  public GameObject _equippedBackground;
  public GameObject _selectedBackground;
  public UIWeaponSelectDragHandler _dragHandler;
  public Image _noWeapon;

  Material _originalMaterial;
  public UIWeaponSelectAlbumCoverItem _albumCoverItem;
  List<ParticleSystem> _weaponParticleSystems = new List<ParticleSystem>();

  public Image _stackBack;

  /// <summary>
  /// Copies of this weapon now placed in trade slots, reserved against Quantity. OnRemoveFromTrade
  /// keeps it from going below zero.
  /// </summary>
  int _tradeCount;

  public GameObject _newItemIndicator;
  private Color _tierColor;

  void OnEnable()
  {
    // Added on enable and removed on disable, so re-enabling never stacks click handlers.
    _button.onClick.AddListener(OnEquipButtonClick);

    Navigation nav = _button.navigation;
    if(_albumCoverItem)
    {
			// Button navigation is on only when this cell's album page is selected, and it is
			// evaluated only when the cell is enabled.
			nav.mode = _albumCoverItem.IsSelected ? Navigation.Mode.Automatic : Navigation.Mode.None;
			_button.navigation = nav;
    }
  }

  void OnDisable()
  {
    _button.onClick.RemoveListener(OnEquipButtonClick);
  }


  public virtual void Initialize(WeaponUIModel weaponModel, UIWeaponSelectAlbumCoverItem albumCoverItem)
  {
    gameObject.SetActive (true);

    _weaponUIModel = weaponModel;

    // determine if this is the unarmed weapon (no count)
    bool unarmed = _weaponUIModel == GameStateBehaviour.Instance.UIGameModel.UnarmedWeapon;
    // Refresh later overwrites this with its own count check.
    _itemCount.SetActive(!unarmed);

    f13WeaponAssets f13Assets = (f13WeaponAssets)_weaponUIModel.WeaponAssets;
    _weaponMesh = Instantiate(f13Assets.Prefab);
    UIManager.SetLayerRecursively(_weaponMesh, LayerMask.NameToLayer("UIWeapon"));
    ParticleSystem[] meshParticleSystems = _weaponMesh.GetComponentsInChildren<ParticleSystem>(true);
    foreach(ParticleSystem meshParticleSystem in meshParticleSystems)
    {
      ParticleSystem.MainModule m = meshParticleSystem.main;
      // MainModule is a struct view, and assigning to it writes through to the particle system;
      // unscaled time keeps effects playing while timeScale is zero.
      m.useUnscaledTime = true;
    }
    _weaponMesh.transform.SetParent(_weaponMeshRoot.transform);
    _weaponMesh.transform.localPosition = f13Assets.UIPresentationPosition;
    _weaponMesh.transform.localRotation = Quaternion.Euler(f13Assets.UIPresentationRotation);
    _weaponMesh.transform.localScale = f13Assets.UIPresentationScale;

    _meshRenderer = _weaponMesh.GetComponent<MeshRenderer>();
    _meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
    // Kept so Refresh can restore it after showing the locked or zero-count material.
    _originalMaterial = _meshRenderer.material;

    GameObject spawnedParticleEffect = Instantiate(UIManager._instance._weaponSelectPopup._itemSelectParticleEffectPrefab);
    spawnedParticleEffect.transform.SetParent(_weaponMeshRoot.transform);
    spawnedParticleEffect.transform.localPosition = Vector3.zero;
    spawnedParticleEffect.transform.localRotation = Quaternion.identity;
    spawnedParticleEffect.transform.localScale = Vector3.one;
    _particleSystem = spawnedParticleEffect.GetComponent<ParticleSystem>();

    _albumCoverItem = albumCoverItem;
    // The dictionary must hold this weapon's tier, or the indexer throws.
    _tierColor = UIManager._instance._weaponSelectPopup._tierColorDictionary[_weaponUIModel.Tier];

    ParticleSystem[] particleSystems = _weaponMesh.GetComponentsInChildren<ParticleSystem>(true);
    foreach(ParticleSystem ps in particleSystems)
    {
      // Tagged systems never enter the list, so Refresh never toggles them.
      if(ps.gameObject.CompareTag(UIManager._instance._weaponSelectPopup._disabledInWeaponSelectTag))
        continue;

      _weaponParticleSystems.Add(ps);
    }

    Refresh();
  }

  void Update()
  {
    if (UIManager._instance == null)
      return;
    
    // While the reward reveal popup is open, cells neither spin nor refresh.
    if(UIManager._instance._rewardRevealPopup.IsEnabled())
    {
      return;
    }

    if(UIManager._instance == null)
      return;
    if(_weaponUIModel == null)
      return;

    if(IsEquipped())
    {
      // Spins about Y in degrees per second of unscaled time; for example, speed 90 over a 0.02 s
      // frame turns the weapon 1.8°.
      _weaponMeshRotator.transform.rotation *= Quaternion.Euler(0, UIManager._instance._weaponSelectPopup._selectedItemRotationSpeed * Time.unscaledDeltaTime, 0);
    }

    _lockedIcon.SetActive(UIManager._instance._weaponSelectPopup._showLockWhenLocked && _weaponUIModel.Locked);
    _weaponMeshRoot.SetActive(UIManager._instance._weaponSelectPopup._showItemWhenLocked || !_weaponUIModel.Locked);

    Refresh();
  }

  public virtual bool CanTrade()
  {
    if(_weaponUIModel == GameStateBehaviour.Instance.UIGameModel.UnarmedWeapon)
      return false;
    return CanEquip();
  }

  public virtual bool CanEquip()
  {
    // Example: Quantity 2 with 2 already in trade gives 0, so the last copy cannot be both traded
    // and equipped.
    if (_weaponUIModel.Quantity <= 0)
      return false;

    if (_weaponUIModel.Locked)
      return false;

    if (_weaponUIModel.Quantity - _tradeCount <= 0)
      return false;

    return true;
  }

  public void OnSelect(BaseEventData eventData)
  {
    // Only keyboard or gamepad navigation reports selection; pointer selection is ignored.
    if (!InputManager._instance.IsButtonNavigation())
      return;
    UIManager._instance._weaponSelectPopup.OnItemSelected(this);
  }

  public void OnEquipButtonClick() {
    if (!CanEquip())
      return;

    UIManager._instance._weaponSelectPopup.OnItemEquipped(this);
  }

  Color GetItemCountColor()
  {
    if(IsEquipped())
      return UIManager._instance._weaponSelectPopup._itemCountSelectedColor;

    return UIManager._instance._weaponSelectPopup._itemCountUnselectedColor;
  }

  Color GetBackStackColor()
  {
    if(IsEquipped())
      return UIManager._instance._weaponSelectPopup._itemCountBackStackSelectedColor;

		return _tierColor;
  }

  int GetItemCount()
  {
    return _weaponUIModel.Quantity - _tradeCount;
  }

  public void Refresh()
  {
    int count = GetItemCount();

    _itemCountValue.color = GetItemCountColor();
    // The translated marker's "[value]" token is replaced by the free count; for example, Quantity
    // 3 with 1 in trade shows 2.
    _itemCountValue.text = UIManager._instance._weaponSelectPopup._weaponCountMarkerTranslated.Replace("[value]", count.ToString());
    _itemCountValue.gameObject.SetActive(!_weaponUIModel.Locked);

    _stackBack.color = GetBackStackColor();
    _stackBack.gameObject.SetActive(!_weaponUIModel.Locked && _weaponUIModel != GameStateBehaviour.Instance.UIGameModel.UnarmedWeapon);

    _itemCount.SetActive(count > 0 && _weaponUIModel != GameStateBehaviour.Instance.UIGameModel.UnarmedWeapon);

    _newItemIndicator.SetActive(!_weaponUIModel.Locked && !_weaponUIModel.HasBeenEquipped && count > 0);

    if(_meshRenderer)
    {
      _meshRenderer.shadowCastingMode = (_weaponUIModel.Locked || count <= 0) ? UnityEngine.Rendering.ShadowCastingMode.Off : UnityEngine.Rendering.ShadowCastingMode.On;
      // Locked wins over everything; otherwise a positive count gets the original material and
      // zero or less gets the zero-count material.
      _meshRenderer.material = _weaponUIModel.Locked ? UIManager._instance._weaponSelectPopup._lockedMaterial : count > 0 ? _originalMaterial : UIManager._instance._weaponSelectPopup._zeroItemCountMaterial;
    }

    _tradeEnabledEdge.SetActive(_tradeCount > 0);

    if(_weaponParticleSystems != null)
    {
      foreach(ParticleSystem ps in _weaponParticleSystems)
      {
        // A negative count matches neither branch and leaves the particles as they are.
        if(count == 0)
        {
          if(ps.gameObject.activeInHierarchy)
            ps.gameObject.SetActive(false);
        }
        else if(count > 0)
        {
          if(!ps.gameObject.activeInHierarchy)
            ps.gameObject.SetActive(true);
        }
      }
    }
  }

  public void OnAddToTrade () {
    _tradeCount++;

    Refresh();
  }

  public void OnRemoveFromTrade () {
    _tradeCount--;

    if (_tradeCount <= 0)
      _tradeCount = 0;

    Refresh();
  }

  public void OnItemTraded () {
    _tradeCount = 0;

    Refresh();
  }

  public void Equip (bool equip) {
    _equippedBackground.SetActive(equip);

    // Update spins only equipped cells, so an unequipped one is returned to rest here.
    if (!equip)
      _weaponMeshRotator.transform.rotation = Quaternion.identity;

    _noWeapon.color = equip ? UIManager._instance._weaponSelectPopup._noWeaponSelectedColor : UIManager._instance._weaponSelectPopup._noWeaponUnselectedColor;
  }

  public void Select(bool select)
  {
    _selectedBackground.SetActive(select);
  }

  public bool IsEquipped () {
    // This uses activeInHierarchy, so it is also false whenever the cell or one of its parents is
    // inactive.
    return _equippedBackground.activeInHierarchy;
  }
}
