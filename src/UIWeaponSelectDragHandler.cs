/*
 * Drives dragging from weapon grid cells and trade slots. On a grid cell, the popup first decides
 * whether the gesture is a swipe; if so, every drag event is forwarded to it. Otherwise StartDrag
 * clones this object into _itemToDrag, which follows the pointer. The drop handler's OnDrop, which
 * the EventSystem runs before OnEndDrag, marks the clone's target. OnDragComplete then reports to
 * the popup and destroys the clone when no target was found. Dragging a trade slot, one with
 * _dropHandler set, acts as a click on its trade item.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class UIWeaponSelectDragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
  /// <summary>
  /// World-space gap between the item and the pointer at grab time, so the item does not jump to
  /// sit centred under the pointer.
  /// </summary>
  Vector3 _offset;
  public UIWeaponSelectDragHandler _itemToDrag;
  [HideInInspector]
  public bool _foundDropTarget;
  public UIWeaponSelectGridItem _weaponSelectGridItem;
  public UIWeaponSelectDropHandler _dropHandler;
  public CanvasGroup _canvasGroup;
  public GameObject _weaponMeshRoot;
  public GameObject _weaponMeshRotator;

  /// <summary>
  /// Only decided for grid cells, since trade slots skip the swipe check.
  /// </summary>
  bool dragIsSwipe;


  public void OnBeginDrag(PointerEventData eventData) {
    if (!_dropHandler)
    {
      dragIsSwipe = UIManager._instance._weaponSelectPopup.OnBeginDrag(eventData);
      if(dragIsSwipe)
      {
        Debug.Log("Starting Drag is swipe");
        return;
      }
    }
      

		RectTransform rectTransform = transform as RectTransform;
		_offset = transform.position - Vector3.Scale(UIManager._instance.UnscaleEventDelta(eventData.position), rectTransform.lossyScale);
		StartDrag();
  }

  public UIWeaponSelectDragHandler StartDrag()
  {
    if (_dropHandler)
    {
      // A trade slot is not cloned, so nothing follows the pointer.
      UIManager._instance._weaponSelectPopup.OnTradeItemButtonClick(_dropHandler._tradeItem);
      return null;
    }
    else if(!_weaponSelectGridItem.CanTrade())
    {
      // Cleared so OnDrag and OnDragComplete return early for an item that cannot be traded.
      _itemToDrag = null;
      return null;
    }

    _itemToDrag = SpawnDragHandler();
    // Instantiate copies this object's serialized fields, so a stale flag on the source would
    // otherwise carry over to the clone.
    _itemToDrag._foundDropTarget = false;
    UIManager._instance._weaponSelectPopup.OnDrag(_itemToDrag, _dropHandler);
    SetupSpawnedItem(_itemToDrag);

    return _itemToDrag;
  }

  public UIWeaponSelectDragHandler SpawnDragHandler()
  {
    GameObject go = Instantiate(gameObject);
    return go.GetComponent<UIWeaponSelectDragHandler>();
  }

  public void SetupSpawnedItem(UIWeaponSelectDragHandler item)
  {
    // Reparented two levels up so the clone is no longer placed by the cell's direct parent; its
    // world position is set next.
    item.transform.SetParent(transform.parent.parent);

    item.transform.position = transform.position;
    item.transform.localRotation = transform.localRotation;
    item.transform.localScale = Vector3.one;

		MeshRenderer[] meshRenderers = item.gameObject.GetComponentsInChildren<MeshRenderer> ();
		foreach (MeshRenderer mr in meshRenderers) {
			// Only the floating copy loses its shadows; the source cell keeps its own.
			mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		}
  }

  public void OnDrag(PointerEventData eventData) {

    if(dragIsSwipe)
    {
      UIManager._instance._weaponSelectPopup.OnDrag(eventData);
      Debug.Log("OnDrag  Drag is swipe");
      return;
    }

    if (_itemToDrag == null)
      return;

    // Enlarged while dragging; OnDragComplete sets it back to one.
    _itemToDrag._weaponMeshRoot.transform.localScale = Vector3.one * UIManager._instance._weaponSelectPopup._dragSizeScale;

    RectTransform rectTransform = _itemToDrag.transform as RectTransform;

    Vector3 position = UIManager._instance.UnscaleEventDelta(eventData.position);

    // Same transform as the offset calculation in OnBeginDrag, so at grab time the position equals
    // the item's original position.
    position = Vector3.Scale(position, rectTransform.lossyScale) + _offset;
    position.z += UIManager._instance._weaponSelectPopup._draggedItemZOffset * rectTransform.lossyScale.z;

    rectTransform.position = position;

    rectTransform.localScale = Vector3.one;
  }

  public void OnEndDrag(PointerEventData eventData) {
    if(dragIsSwipe)
    {
      // Cleared so the next drag is judged afresh.
      dragIsSwipe = false;
      Debug.Log("OnEndDrag Drag is swipe");
      UIManager._instance._weaponSelectPopup.OnEndDrag(eventData);
      return;
    }
    OnDragComplete();
  }

  public void OnDragComplete()
  {
    if (_itemToDrag == null)
      return;

    _itemToDrag._weaponMeshRoot.transform.localScale = Vector3.one;

    // Passes the source handler and the target that OnDrop stored on the clone, which is null when
    // nothing accepted the drop.
    UIManager._instance._weaponSelectPopup.OnDrop(this, _itemToDrag._dropHandler);

    _itemToDrag._weaponMeshRotator.transform.rotation = Quaternion.identity;

    // When a target was found, the clone survives and _itemToDrag still refers to it.
    if (!_itemToDrag._foundDropTarget)
    {
      Destroy(_itemToDrag.gameObject);
      _itemToDrag = null;
    }
  }
}
