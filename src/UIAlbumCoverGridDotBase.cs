/*
 * Base behaviour for a grid dot: it wires its Button's click to the _onClick delegate, which
 * receives the dot's _itemIndex. Subclasses override the empty virtual hooks to react to
 * initialization and selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAlbumCoverGridDotBase : MonoBehaviour
{
    public Button _button;
    public OnButtonClickEvent _onClick;

    [HideInInspector]
    public int _itemIndex = 0;

    public bool ClickableDots
    {
        // Reads as false when no button is assigned, and the setter then does nothing.
        get => _button ? _button.interactable : false;
        set
        {
            if (_button)
            {
                _button.interactable = value;
            }
        }
    }

    public void Awake()
    {
        if (_button)
        {
            _button.onClick.AddListener(OnButtonClick);
        }
    }

    public delegate void OnButtonClickEvent(int itemIndex);

    public virtual void OnInitializse(UIAlbumCoverItem uiAlbumCoverItem)
    {
    }

    public virtual void Select(bool select, int index, int previousIndex, bool immediate)
    {
    }

    public void OnButtonClick()
    {
        if (_onClick == null)
        {
            return;
        }
        _onClick.Invoke(_itemIndex);
    }
}
