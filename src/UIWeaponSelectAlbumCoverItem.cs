/*
 * One album page of weapon grid items for a single tier. Selecting the page activates its
 * GameObject; deselecting does not deactivate it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GameState.Models;

public class UIWeaponSelectAlbumCoverItem : UIAlbumCoverItem {
  public GridLayoutGroup _weaponGridLayoutGroup;
  public WeaponTier _weaponTier;
  public GameObject _gridItemRoot;
  public List<UIWeaponSelectGridItem> _gridItems = new List<UIWeaponSelectGridItem>();

  protected override void OnSelect(bool select, int index, int previousIndex, bool immediate) {
    if (select)
      gameObject.SetActive(true);
  }

  public void OnEnable() {
  }

  public void OnDisable() {
  }
}
