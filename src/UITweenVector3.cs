/*
 * Holds serializable settings for tweening one channel of a transform, chosen by _type, between
 * two Vector3 values with DOTween. _tweenIn and _tweenOut are read as a local position, local
 * Euler angles or a local scale, depending on _type. Tweening in activates the target and snaps it
 * to the out value first, while tweening out starts from the current value.
 */
using DG.Tweening;
using UnityEngine;

[System.Serializable]
public class UITweenVector3
{
    public enum Type
    {
        Position,
        Rotation,
        Scale
    }

    public delegate void OnTweenComplete(Transform tweenTarget);

    public Vector3 _tweenIn;

    public Vector3 _tweenOut;

    public Type _type;

    public Transform _tweenTarget;

    public DG.Tweening.Ease _easeIn;

    public DG.Tweening.Ease _easeOut;

    public float _secondsToEaseIn;

    public float _secondsToEaseOut;

    public void TweenIn(bool immediate, OnTweenComplete onTweenComplete)
    {
        _tweenTarget.gameObject.SetActive(true);
        Transform tweenTarget = _tweenTarget;
        // Immediate uses a zero duration, so the callback still arrives through the tween's
        // completion.
        float duration = immediate ? 0f : _secondsToEaseIn;
        if (_type == Type.Position)
        {
            _tweenTarget.localPosition = _tweenOut;
            tweenTarget.DOLocalMove(_tweenIn, duration).SetEase(_easeIn).OnComplete(delegate
            {
                OnTweenInComplete(tweenTarget, onTweenComplete);
            });
        }
        else if (_type == Type.Rotation)
        {
            // For rotation, the out value holds Euler angles, converted to a quaternion for the
            // snap.
            _tweenTarget.localRotation = Quaternion.Euler(_tweenOut);
            tweenTarget.DOLocalRotate(_tweenIn, duration).SetEase(_easeIn).OnComplete(delegate
            {
                OnTweenInComplete(tweenTarget, onTweenComplete);
            });
        }
        else if (_type == Type.Scale)
        {
            _tweenTarget.localScale = _tweenOut;
            tweenTarget.DOScale(_tweenIn, duration).SetEase(_easeIn).OnComplete(delegate
            {
                OnTweenInComplete(tweenTarget, onTweenComplete);
            });
        }
    }

    /// <summary>
    /// Calls the callback only when one was given, so a null callback is allowed.
    /// </summary>
    private void OnTweenInComplete(Transform tweenTarget, OnTweenComplete onTweenComplete)
    {
        if (onTweenComplete != null)
        {
            onTweenComplete(tweenTarget);
        }
    }

    public void TweenOut(bool immediate, OnTweenComplete onTweenComplete)
    {
        // No snap or activation happens here, and the target is left active after the tween ends.
        Transform tweenTarget = _tweenTarget;
        float duration = immediate ? 0f : _secondsToEaseOut;
        if (_type == Type.Position)
        {
            tweenTarget.DOLocalMove(_tweenOut, duration).SetEase(_easeOut).OnComplete(delegate
            {
                OnTweenOutComplete(tweenTarget, onTweenComplete);
            });
        }
        else if (_type == Type.Rotation)
        {
            tweenTarget.DOLocalRotate(_tweenOut, duration).SetEase(_easeOut).OnComplete(delegate
            {
                OnTweenOutComplete(tweenTarget, onTweenComplete);
            });
        }
        else if (_type == Type.Scale)
        {
            tweenTarget.DOScale(_tweenOut, duration).SetEase(_easeOut).OnComplete(delegate
            {
                OnTweenOutComplete(tweenTarget, onTweenComplete);
            });
        }
    }

    private void OnTweenOutComplete(Transform tweenTarget, OnTweenComplete onTweenComplete)
    {
        if (onTweenComplete != null)
        {
            onTweenComplete(tweenTarget);
        }
    }
}
