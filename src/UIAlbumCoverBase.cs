using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Carousel of cover items with one selected at a time. Each added item gets a grid dot; the
/// subclass shows the change of selection.
/// </summary>
public class UIAlbumCoverBase : MonoBehaviour
{
    public Transform _contentsRoot;
    public UIAlbumCoverGridDotBase _gridDotPrefab;
    public Transform _gridDotRoot;
    public int _defaultIndex = 0;

    protected List<UIAlbumCoverItem> _items = new List<UIAlbumCoverItem>();

    private int _selectedIndex = -1;
    private bool _readOnly;

    public delegate void OnSelectedItemChangedEvent(int index, int previousIndex);
    public event OnSelectedItemChangedEvent _onSelectedItemChanged;

    public UIAlbumCoverItem[] Items
    {
        get { return _items.ToArray(); }
    }

    public int SelectedIndex
    {
        get { return _selectedIndex; }
    }

    public UIAlbumCoverItem SelectedItem
    {
        get { return _selectedIndex >= 0 && _selectedIndex < _items.Count ? _items[_selectedIndex] : null; }
    }

    /// <summary>
    /// A read-only carousel ignores the previous/next buttons and dot clicks, and passes the flag
    /// on to its items.
    /// </summary>
    public bool ReadOnly
    {
        get { return _readOnly; }
        set
        {
            _readOnly = value;
            foreach (UIAlbumCoverItem item in _items)
            {
                item.ReadOnly = value;
            }
        }
    }

    /// <summary>
    /// Items may be added before or after this; with none selected yet it selects the default.
    /// </summary>
    public void Initialize()
    {
        if (SelectedItem == null)
        {
            SelectDefault();
        }
    }

    public void AddItem(UIAlbumCoverItem item)
    {
        item.transform.SetParent(_contentsRoot, false);
        _items.Add(item);

        UIAlbumCoverGridDotBase gridDot = Instantiate(_gridDotPrefab);
        gridDot.transform.SetParent(_gridDotRoot, false);
        gridDot._itemIndex = _items.Count - 1;
        gridDot._onClick = OnGridDotClicked;
        gridDot.OnInitializse(item);
        item._uiAlbumCoverGridDot = gridDot;

        OnAddItem(item);
    }

    public void SelectDefault()
    {
        SelectItem(_defaultIndex, true);
    }

    public void SelectItem(UIAlbumCoverItem item, bool immediate)
    {
        SelectItem(_items.IndexOf(item), immediate);
    }

    /// <summary>
    /// The first selection counts as a change from the same index. Every item hears of the
    /// selection, then the subclass, then the listeners.
    /// </summary>
    public void SelectItem(int index, bool immediate)
    {
        if (index < 0 || index >= _items.Count)
        {
            return;
        }

        int previousIndex = _selectedIndex < 0 ? index : _selectedIndex;
        _selectedIndex = index;

        for (int i = 0; i < _items.Count; i++)
        {
            _items[i].Select(i == index, index, previousIndex, immediate);
        }

        OnSelectIndex(index, previousIndex, immediate);

        if (_onSelectedItemChanged != null)
        {
            _onSelectedItemChanged(index, previousIndex);
        }
    }

    public void OnPreviousButtonClicked()
    {
        Step(-1);
    }

    public void OnNextButtonClicked()
    {
        Step(1);
    }

    /// <summary>
    /// Moves to the nearest selectable item in the direction; at either end nothing changes.
    /// </summary>
    private void Step(int direction)
    {
        if (_readOnly)
        {
            return;
        }

        for (int i = _selectedIndex + direction; i >= 0 && i < _items.Count; i += direction)
        {
            if (_items[i].CanSelect)
            {
                SelectItem(i, false);
                UIManager.PlaySwipe();
                return;
            }
        }
    }

    private void OnGridDotClicked(int itemIndex)
    {
        if (_readOnly || itemIndex == _selectedIndex || !_items[itemIndex].CanSelect)
        {
            return;
        }

        SelectItem(itemIndex, false);
        UIManager.PlaySwipe();
    }

    protected virtual void OnAddItem(UIAlbumCoverItem item)
    {
    }

    protected virtual void OnSelectIndex(int index, int previousIndex, bool immediate)
    {
    }

    protected virtual void Update()
    {
    }
}
