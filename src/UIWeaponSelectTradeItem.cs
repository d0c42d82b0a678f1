/*
 * Holds one dragged weapon item as a trade slot and switches its edge and background images
 * between the filled and empty looks. OnDrop stores the item and moves it under this slot, and
 * RemoveItemFromTrade destroys it and shows the empty look again. Clicks pass this slot to the
 * weapon select popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWeaponSelectTradeItem : MonoBehaviour
{
    public Button _button;
    public UITweenVector3 _tweener;
    public GameObject _particleSystemRoot;
    public ParticleSystem _particleSystem;
    public Image _background;
    public Image _selectedEdge;
    public Image _unselectedEdge;
    public UIWeaponSelectDropHandler _dropHandler;
    public UIWeaponSelectDragHandler _draggedItem;
    public GameObject _droppedItemRoot;

    public void Awake()
    {
        _button.onClick.AddListener(OnButtonClick);
        // Registers this slot with the drop handler.
        _dropHandler._tradeItem = this;
        // Enables the drop handler at startup.
        OnAnyDragStop();
    }

    public void OnDrag()
    {
        // Only shows the empty look when an item is held; the held item is kept.
        if (_draggedItem == null) return;
        _selectedEdge.gameObject.SetActive(false);
        _unselectedEdge.gameObject.SetActive(true);
        _background.gameObject.SetActive(true);
    }

    public void OnDrop(UIWeaponSelectDragHandler item)
    {
        _draggedItem = item;
        item.transform.SetParent(_droppedItemRoot.transform);
        RectTransform itemRect = (RectTransform)item.transform;
        // Both anchors at zero pin the item to the root's bottom-left corner.
        itemRect.anchorMax = Vector2.zero;
        itemRect.anchorMin = Vector2.zero;
        item.transform.localPosition = Vector3.zero;
        _selectedEdge.gameObject.SetActive(true);
        _unselectedEdge.gameObject.SetActive(false);
        _background.gameObject.SetActive(false);
    }

    public void OnButtonClick()
    {
        UIManager._instance._weaponSelectPopup.OnTradeItemButtonClick(this);

    }

    public void RemoveItemFromTrade()
    {
        if (_draggedItem == null) return;
        _selectedEdge.gameObject.SetActive(false);
        _unselectedEdge.gameObject.SetActive(true);
        _background.gameObject.SetActive(true);
        Object.Destroy(_draggedItem.gameObject);
        // Clearing the field makes repeat calls do nothing.
        _draggedItem = null;
    }

    public void OnAnyDragStart()
    {
        
    }

    public void OnAnyDragStop()
    {
        _dropHandler.enabled = true;
    }
}
