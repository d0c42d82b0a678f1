/*
 * Holds serializable settings for fading an Image between an in color and an out color with
 * DOTween, calling an optional callback when a timed tween ends.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class UITweenColor
{
    public delegate void OnTweenComplete(Image tweenTarget);

    public DG.Tweening.Ease _easeIn;

    public DG.Tweening.Ease _easeOut;

    public float _secondsToEaseIn;

    public float _secondsToEaseOut;

    public Image _targetImage;

    public Color _tweenIn;

    public Color _tweenOut;

    public void TweenIn(bool immediate, OnTweenComplete onTweenComplete)
    {
        // With no image, nothing happens and the callback is never called.
        if (!(_targetImage == null))
        {
            // An immediate change sets the final color and returns without calling the callback.
            if (immediate)
            {
                _targetImage.color = _tweenIn;
                return;
            }
            // Tweening in always starts from the out color, while tweening out starts from
            // whatever color the image has.
            _targetImage.color = _tweenOut;
            DOTween.To(() => _targetImage.color, delegate (Color x)
            {
                _targetImage.color = x;
            }, _tweenIn, _secondsToEaseIn).SetEase(_easeIn).OnComplete(delegate
            {
                if (onTweenComplete != null)
                {
                    onTweenComplete(_targetImage);
                }
            });
        }
    }

    public void TweenOut(bool immediate, OnTweenComplete onTweenComplete)
    {
        if (!(_targetImage == null))
        {
            if (immediate)
            {
                _targetImage.color = _tweenOut;
                return;
            }
            DOTween.To(() => _targetImage.color, delegate (Color x)
            {
                _targetImage.color = x;
            }, _tweenOut, _secondsToEaseOut).SetEase(_easeOut).OnComplete(delegate
            {
                if (onTweenComplete != null)
                {
                    onTweenComplete(_targetImage);
                }
            });
        }
    }
}
