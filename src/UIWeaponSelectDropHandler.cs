/*
 * Drop target for trade slots and for the drag-to-trade button. A valid drop marks the dragged
 * object's clone as having found a target and points its _dropHandler at this slot. For the
 * button, it points at the first empty trade item instead.
 * UIWeaponSelectDragHandler.OnDragComplete reads both fields.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIWeaponSelectDropHandler : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler {
  public UIWeaponSelectTradeItem _tradeItem;
  public bool _isDragToTradeButton;

  public void OnPointerEnter(PointerEventData eventData) {
    if (eventData.pointerDrag == null)
      return;
  }

  public void OnPointerExit(PointerEventData eventData) {
    if (eventData.pointerDrag == null)
      return;
  }

  public void OnDrop(PointerEventData eventData) {
    if (eventData.pointerDrag == null){
      Debug.Log("Pointer drag null");
      return;
    }
      

    UIWeaponSelectDragHandler uiWeaponSelectDragHandler = eventData.pointerDrag.GetComponent<UIWeaponSelectDragHandler>();
    if (uiWeaponSelectDragHandler == null)
      return;

    // Swipes and items that cannot be traded leave no clone, so such drops are ignored here.
    UIWeaponSelectDragHandler uiWeaponSelectDragHandlerSpawned = uiWeaponSelectDragHandler._itemToDrag;
    if (uiWeaponSelectDragHandlerSpawned == null)
      return;

    if (_isDragToTradeButton) {
      UIWeaponSelectTradeItem uiWeaponSelectTradeItem = UIManager._instance._weaponSelectPopup.GetFirstEmptyTradeItem();
      // With no empty trade item, _foundDropTarget stays false and the clone is destroyed when the
      // drag completes.
      if (uiWeaponSelectTradeItem != null) {
        uiWeaponSelectDragHandlerSpawned._dropHandler = uiWeaponSelectTradeItem._dropHandler;
        uiWeaponSelectDragHandlerSpawned._foundDropTarget = true;
      }
    } else {
      uiWeaponSelectDragHandlerSpawned._foundDropTarget = true;
      uiWeaponSelectDragHandlerSpawned._dropHandler = this;
    }

  }
}
