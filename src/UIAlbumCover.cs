/*
 * Runs the transitions of an album-cover carousel. Items added through the base class start hidden
 * with reset transforms. Selecting an index tweens the old item out and the new one in, between
 * left, center and right anchors. _tweenSettings does the motion and calls back here when each
 * tween finishes. Subscribers get events when the incoming tween starts and when either tween
 * completes.
 */
using UnityEngine;

public class UIAlbumCover : UIAlbumCoverBase
{
    public Transform _tweenLeftTransform;
    public Transform _tweenRightTransform;
    public Transform _tweenCenterTransform;

    public UITweenTransformInOutSettings _tweenSettings;

    public event OnTweeenCompleteEvent _onEventTweenOutComplete;
    public event OnTweeenCompleteEvent _onEventTweenInComplete;
    public event OnEventTweenInStart _onEventTweenInStart;

    protected override void OnAddItem(UIAlbumCoverItem item)
    {
        RectTransform rect = item.transform as RectTransform;
        // A zero sizeDelta makes the item's rect match its anchor rect. Every item stays inactive
        // until it is selected.
        rect.sizeDelta = Vector2.zero; 

        item.gameObject.SetActive(false);
        item.transform.localPosition = Vector3.zero;
        item.transform.localRotation = Quaternion.identity;
        item.transform.localScale = Vector3.one;
    }

    protected override void OnSelectIndex(int index, int previousIndex, bool immediate)
    {
        var previous = _items[previousIndex];
        var next = _items[index];
        next.gameObject.SetActive(true);

        // Moving to a higher index, say from 2 to 3, tweens the old item out with the left anchor
        // and the new one in with the center and right anchors. A lower or equal index mirrors
        // this, and equal indices stop at the previous == next check.
        if (previousIndex < index)
        {
            OnShowLeftItem( previous, next);
        }
        else
        {
            OnShowRightItem( previous, next);
        }
    }

    private void OnShowLeftItem(UIAlbumCoverItem previous, UIAlbumCoverItem next)
    {
        if (this.SelectedItem == null)
            return;
        if (previous == next)
            return;

        _tweenSettings.TweenOut( previous.transform, _tweenLeftTransform,
                                 this.OnTweenOutComplete);

        if(this._onEventTweenInStart != null)
        {
            this._onEventTweenInStart.Invoke();
        }
        _tweenSettings.TweenIn( next.transform, _tweenCenterTransform, _tweenRightTransform,
                                this.OnTweenInComplete);
    }

    private void OnShowRightItem( UIAlbumCoverItem previous, UIAlbumCoverItem next)
    {
        if (this.SelectedItem == null)
            return;
        if (previous == next)
            return;
        _tweenSettings.TweenOut( previous.transform, _tweenRightTransform, this.OnTweenOutComplete);
        if(this._onEventTweenInStart != null)
        {
            this._onEventTweenInStart.Invoke();
        }
        _tweenSettings.TweenIn( next.transform, _tweenCenterTransform, _tweenLeftTransform, this.OnTweenInComplete);
    }

    private void OnTweenInComplete(Transform tweenTarget)
    { 
        if (_onEventTweenInComplete != null)
            _onEventTweenInComplete();
    }

    private void OnTweenOutComplete(Transform tweenTarget)
    {
        if (_onEventTweenOutComplete != null)
            _onEventTweenOutComplete();

        // Hides the item that moved off, matching how OnAddItem leaves new items, after listeners
        // have run.
        tweenTarget.gameObject.SetActive(false);
    }

    public delegate void OnTweeenCompleteEvent();
    public delegate void OnEventTweenInStart();
}
