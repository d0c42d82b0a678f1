/*
 * Holds serializable settings for moving a target transform between an in pose and an out pose,
 * taking position, rotation and scale from two reference transforms. The overloads that take
 * transforms store them in the fields and fall through to the bool overload. Later calls without
 * arguments therefore reuse the last target and poses. Each tween starts three DOTween tweens with
 * the same duration and ease, and the callback hangs on the scale tween only.
 */
using DG.Tweening;
using UnityEngine;

[System.Serializable]
public class UITweenTransformInOutSettings
{
    public delegate void OnTweenComplete(Transform tweenTarget);

    public Transform _inTransform;

    public Transform _outTransform;

    public Transform _tweenTarget;

    public DG.Tweening.Ease _easeIn;

    public DG.Tweening.Ease _easeOut;

    public float _secondsToEaseIn;

    public float _secondsToEaseOut;

    public void TweenIn(Transform tweenTarget, OnTweenComplete onTweenComplete)
    {
        _tweenTarget = tweenTarget;
        TweenIn(onTweenComplete);
    }

    /// <summary>
    /// Argument order is target, in pose, out pose; all three replace the stored fields.
    /// </summary>
    public void TweenIn(Transform tweenTarget, Transform inTransform, Transform outTransform, OnTweenComplete onTweenComplete)
    {
        _inTransform = inTransform;
        _outTransform = outTransform;
        _tweenTarget = tweenTarget;
        TweenIn(onTweenComplete);
    }

    public void TweenIn(OnTweenComplete onTweenComplete)
    {
        TweenIn(false, onTweenComplete);
    }

    public void TweenIn(bool immediate, OnTweenComplete onTweenComplete)
    {
        // The target's running tweens are killed without their callbacks, then it is activated
        // and snapped to the out pose, so a tween in always starts from the out pose even
        // mid-animation.
        _tweenTarget.DOKill();
        _tweenTarget.gameObject.SetActive(true);
        _tweenTarget.localPosition = _outTransform.localPosition;
        _tweenTarget.localRotation = _outTransform.localRotation;
        _tweenTarget.localScale = _outTransform.localScale;
        Transform target = _tweenTarget;
        // Immediate still runs zero-length tweens instead of assigning values, so the callback is
        // still delivered by the scale tween.
        float duration = immediate ? 0f : _secondsToEaseIn;
        target.DOLocalMove(_inTransform.localPosition, duration).SetEase(_easeIn);
        // Rotation is tweened to the in pose's Euler angles.
        target.DOLocalRotate(_inTransform.localRotation.eulerAngles, duration).SetEase(_easeIn);
        target.DOScale(_inTransform.localScale, duration).SetEase(_easeIn).OnComplete(delegate
        {
            if (onTweenComplete != null)
            {
                onTweenComplete(target);
            }
        });
    }

    public void TweenOut(Transform tweenTarget, OnTweenComplete onTweenComplete)
    {
        _tweenTarget = tweenTarget;
        TweenOut(onTweenComplete);
    }

    /// <summary>
    /// Only the out pose is replaced; the in pose stays from earlier calls.
    /// </summary>
    public void TweenOut(Transform tweenTarget, Transform outTransform, OnTweenComplete onTweenComplete)
    {
        _outTransform = outTransform;
        _tweenTarget = tweenTarget;
        TweenOut(onTweenComplete);
    }

    public void TweenOut(OnTweenComplete onTweenComplete)
    {
        TweenOut(false, onTweenComplete);
    }

    public void TweenOut(bool immediate, OnTweenComplete onTweenComplete)
    {
        // Unlike tweening in, nothing is killed or snapped here. The move starts from the current
        // pose, and the target stays active at the end.
        Transform target = _tweenTarget;
        float duration = immediate ? 0f : _secondsToEaseOut;
        target.DOLocalMove(_outTransform.localPosition, duration).SetEase(_easeOut);
        target.DOLocalRotate(_outTransform.localRotation.eulerAngles, duration).SetEase(_easeOut);
        target.DOScale(_outTransform.localScale, duration).SetEase(_easeOut).OnComplete(delegate
        {
            if (onTweenComplete != null)
            {
                onTweenComplete(target);
            }
        });
    }
}
