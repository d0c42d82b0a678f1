/*
 * Abstract selectable item that records its own selection flag. Each Select call goes first to its
 * paired grid dot and then to the OnSelect hook. A locked item stays selectable only when
 * _canSelectWhenLocked is set.
 */
using UnityEngine;

public abstract class UIAlbumCoverItem : MonoBehaviour, UILockedInterface
{
    [HideInInspector]
    public UIAlbumCoverGridDotBase _uiAlbumCoverGridDot;

    public bool _canSelectWhenLocked = false;

    private bool _isSelected = false;

    public bool IsSelected => _isSelected;

    public void Select(bool select, int index, int previousIndex, bool immediate)
    {
        _isSelected = select;
        // The dot is hidden from the inspector, so it must be assigned before Select runs or this
        // line throws.
        _uiAlbumCoverGridDot.Select(select, index, previousIndex, immediate);
        OnSelect(select, index, previousIndex, immediate);
    }

    protected virtual void OnSelect(bool select, int index, int previousIndex, bool immediate)
    {
    }

    public virtual bool Locked => false;
    public virtual bool ReadOnly { set { } }
    public virtual bool CanSelect => !Locked || _canSelectWhenLocked;
}
