/*
 * Tool for adjusting how a weapon is presented in a grid item. SwitchWeapon swaps the item's mesh
 * for the weapon at an index of UIGameModel.Weapons and copies that asset's presentation values
 * into the inspector fields. Update reapplies the asset's presentation transform every frame, then
 * spins or resets the rotator. In play mode, OnValidate sends the edited inspector values to
 * RefreshWeaponFromConfig.
 */
using UnityEngine;

using GameState;
using GameState.Weapons;
using GameState.UIModels;

public class UIWeaponSelectGridItemHelper : MonoBehaviour {
  public bool _autoRotate;
  public float _rotationSpeed = 30f;
  public Vector3 _position;
  public Vector3 _rotation;
  public float _scale;

  public UIWeaponSelectAlbumCoverItem _uiWeaponSelectAlbumCoverItem;
  public UIWeaponSelectGridItem _uiWeaponSelectGridItem;

  public void SwitchWeapon(int index) {
    // The old mesh is removed before the new one is built.
    if (_uiWeaponSelectGridItem._weaponMesh)
      Destroy(_uiWeaponSelectGridItem._weaponMesh);

    // The index must be within UIGameModel.Weapons.
    var f13Assets = ((f13WeaponAssets)GameStateBehaviour.Instance.UIGameModel.Weapons[index].WeaponAssets);
    // Without a prefab, the model and label still switch, but the cell is left with no mesh.
    if (f13Assets.Prefab) {
      _uiWeaponSelectGridItem._weaponMesh = Instantiate(f13Assets.Prefab);
      // The layer is set on the whole model, children included, as in grid item initialization.
      UIManager.SetLayerRecursively(_uiWeaponSelectGridItem._weaponMesh, LayerMask.NameToLayer("UI"));
      _uiWeaponSelectGridItem._weaponMesh.transform.SetParent(_uiWeaponSelectGridItem._weaponMeshRoot.transform);

      _position = f13Assets.UIPresentationPosition;
      _rotation = f13Assets.UIPresentationRotation;
      // Only the x component is kept; OnValidate rebuilds a uniform scale from it, so (0.5, 0.7,
      // 0.5) becomes (0.5, 0.5, 0.5).
      _scale = f13Assets.UIPresentationScale.x;

      MeshRenderer[] meshRenderers = _uiWeaponSelectGridItem._weaponMesh.GetComponentsInChildren<MeshRenderer>();
      foreach (MeshRenderer mr in meshRenderers) {
        mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
      }
    }

    _uiWeaponSelectGridItem._weaponUIModel = GameStateBehaviour.Instance.UIGameModel.Weapons[index];
    // The count label shows the weapon ID instead of a count.
    _uiWeaponSelectGridItem._itemCountValue.text = f13Assets.WeaponID;
  }

  public void Update ()
  {
    if (_uiWeaponSelectGridItem == null)
      return;
    if (_uiWeaponSelectGridItem._weaponMesh == null)
      return;
    if (_uiWeaponSelectGridItem._weaponUIModel == null)
      return;

    f13WeaponAssets assets = (f13WeaponAssets)_uiWeaponSelectGridItem._weaponUIModel.WeaponAssets;

    // The asset is reread each frame, so changes to its presentation values appear straight away.
    _uiWeaponSelectGridItem._weaponMesh.transform.localPosition = assets.UIPresentationPosition;
    _uiWeaponSelectGridItem._weaponMesh.transform.localRotation = Quaternion.Euler(assets.UIPresentationRotation);
    _uiWeaponSelectGridItem._weaponMesh.transform.localScale = assets.UIPresentationScale;

    if (_autoRotate)
      _uiWeaponSelectGridItem._weaponMeshRotator.transform.rotation *= Quaternion.Euler(0, _rotationSpeed * Time.unscaledDeltaTime, 0);
    else
      _uiWeaponSelectGridItem._weaponMeshRotator.transform.rotation = Quaternion.identity;
  }

  public void OnValidate() {
    // OnValidate also runs on edits outside play mode, when no runtime state exists.
    if (!Application.isPlaying)
      return;
    if (_uiWeaponSelectGridItem == null)
      return;
    if (_uiWeaponSelectGridItem._weaponUIModel == null)
      return;
    if (GameStateBehaviour.DevelopmentUseOnlyMuthafuckas == null)
      return;

    GameStateBehaviour.DevelopmentUseOnlyMuthafuckas.RefreshWeaponFromConfig(_uiWeaponSelectGridItem._weaponUIModel, _position, _rotation, Vector3.one * _scale);
  }

}
