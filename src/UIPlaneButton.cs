/*
 * Tints _material on pointer press and release, and accepts dropped weapon-select items by passing
 * the item's weapon model to UIManager.OnWeaponChanged.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIPlaneButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDropHandler
{
	public Material _material;

	public Color _normalColor;

	public Color _pressedColor;

	public void OnPointerDown(PointerEventData eventData)
	{
		_material.color = _pressedColor;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		_material.color = _normalColor;
	}

	public void OnDrop(PointerEventData eventData)
	{
		// Drops from objects without a UIWeaponSelectDragHandler, or whose _itemToDrag is null,
		// are ignored. The weapon comes from _itemToDrag, not from the dragged handler itself.
		UIWeaponSelectDragHandler itemDragHandler = eventData.pointerDrag.GetComponent<UIWeaponSelectDragHandler>();
		if (itemDragHandler == null)
		{
			return;
		}

		UIWeaponSelectDragHandler dragSourceItem = itemDragHandler._itemToDrag;
		if (dragSourceItem == null)
		{
			return;
		}

		UIManager._instance.OnWeaponChanged(dragSourceItem._weaponSelectGridItem._weaponUIModel);
	}
}
