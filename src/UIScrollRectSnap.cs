/*
 * Pages a horizontal ScrollRect one grid cell at a time, based on the album-cover item list it
 * inherits. A drag hands movement to the ScrollRect. When the drag ends, the swipe direction moves
 * the target index by at most one selectable item. Every frame when no drag is active, Update
 * eases the content toward the resting position of that index. Selection changes come in through
 * OnSelectIndex, which can also snap the content immediately.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIScrollRectSnap : UIAlbumCoverBase, IBeginDragHandler, IEndDragHandler
{
	public ScrollRect _scrollRect;
	public GridLayoutGroup _scrollLayoutGroup;
	public float _fastSwipeTimeThreshold = 0.3f;
	public float _fastSwipeMinDistance = 100f;
	public float _snapSpeed;

	int _targetIndex;
	int _previousIndex;
	bool _dragInProgress;
	
	private Vector3 _restingPosition;
	private bool _hasRecentered;

	public bool HasRecentered
	{
		get { return _hasRecentered; }
	}
	
	protected override void Update()
	{
		base.Update();
		
		// With fewer than two children there is nothing to page between, so the content is left
		// alone.
		if (_scrollRect.content.childCount < 2)
		{
			return;
		}

		if (_dragInProgress)
		{
			return;
		}
		
		Vector3 targetPosition = GetRestingPosition(_targetIndex);
		// Lerps by _snapSpeed times the unscaled frame time. This gives an ease-out that keeps
		// working while timeScale is 0.
		_scrollRect.content.anchoredPosition = Vector3.Lerp(_scrollRect.content.anchoredPosition, targetPosition, _snapSpeed * Time.unscaledDeltaTime);

		if (!_hasRecentered)
		{
			// HasRecentered turns true once the content is within 100 units of the target on x.
			// Each new selection or swipe resets it.
			if (Mathf.Abs(_scrollRect.content.anchoredPosition.x - targetPosition.x) < 100f)
			{
				_hasRecentered = true;
			}
		}
	}

	protected override void OnAddItem(UIAlbumCoverItem item)
	{ 
		item.gameObject.SetActive(true);
	}
	
	private bool IsDragValid(PointerEventData eventData)
	{
		return true;
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		if (!IsDragValid(eventData) || ReadOnly)
		{
			// Horizontal scrolling is switched off for read-only covers, so the drag does not move
			// the content.
			_scrollRect.horizontal = false;
		    return;
		}

		_scrollRect.horizontal = true;
		_dragInProgress = true;
		_previousIndex = _targetIndex;
		_scrollRect.inertia = true;
	}
	
	public void OnEndDrag(PointerEventData eventData)
	{
		if (!_dragInProgress)
		{
			return;
		}

		_dragInProgress = false;

		float swipeVector = eventData.position.x - eventData.pressPosition.x;

		// Dragging right, which gives a positive vector, moves to the previous index.
		// Mathf.Sign(0) is 1, so a zero-length drag also counts as rightward.
		int targetIndex = _targetIndex - (int)Mathf.Sign(swipeVector);
		// Swipes past either end, or onto an item that can't be selected, leave _targetIndex
		// unchanged and the content eases back.
		if (targetIndex < 0 || targetIndex > _items.Count-1 || !_items[targetIndex].CanSelect)
		{
			return;
		}
		
        // Example: _previousIndex 2, a right swipe gives targetIndex 1, so direction is -1 and the
        // new index is 1, clamped to the children's range.
        int direction = targetIndex != _previousIndex ?  (int)Mathf.Sign(targetIndex - _previousIndex) : 0;
        _targetIndex = Mathf.Clamp(_targetIndex + direction, 0, _scrollRect.content.childCount -1);

		SelectItem(_targetIndex, false);
        UIManager.PlaySwipe();
        _scrollRect.inertia = false;
		_hasRecentered = false;
	}
	
	public int FindClosestScreenIndex()
	{
        RectTransform scrollContent = _scrollRect.content.transform as RectTransform;

		// Turns the content's x offset into a fraction of its width. For example, -1600 on a
		// 3000-wide content gives 0.533.
		float contentPosition = (scrollContent.localPosition.x / scrollContent.rect.width) * -1;

		float indexPosition = contentPosition * _scrollRect.content.childCount;
		int screenIndex = Mathf.FloorToInt((contentPosition * _scrollRect.content.childCount));
		float deltaIndex = Mathf.Abs(screenIndex - indexPosition);

		// Rounds to the nearest index: 0.533 times 3 children is 1.6, the floor is 1, the
		// remainder 0.6 exceeds 0.5, and the result is 2.
		int targetScreenIndex = screenIndex + ((deltaIndex > 0.5f) ? 1 : 0);

		return targetScreenIndex;
	}

	public Vector3 GetRestingPosition(int screenIndex)
	{
        RectTransform scrollContent = _scrollRect.content.transform as RectTransform;
        RectTransform scrollViewport = _scrollRect.viewport.transform as RectTransform;
		// Half the difference between cell and viewport width; it is negative when the viewport is
		// wider, which centres the cell in the view.
		float halfCell = (_scrollLayoutGroup.cellSize.x - scrollViewport.rect.width) / 2f;

		// Example: content width 2000, cell 600, spacing 50, viewport 800, index 2. halfCell is
		// -100, so x = 1000 - 1300 + 100 = -200. The current y is kept.
		return new Vector3(scrollContent.rect.width / 2 - ((_scrollLayoutGroup.cellSize.x + _scrollLayoutGroup.spacing.x) * screenIndex) - halfCell, _scrollRect.content.anchoredPosition.y);
	}

	protected override void OnSelectIndex(int index, int previousIndex, bool immediate)
	{
		_targetIndex = index;
		_hasRecentered = false;

		if (immediate)
		{
			// Forces a layout pass first so that the rect sizes used by GetRestingPosition are
			// current before the jump.
			Canvas.ForceUpdateCanvases();
			_scrollRect.content.anchoredPosition = GetRestingPosition(_targetIndex);
		}
	}
}
