/*
 * Makes a transform pulse continuously in scale and position, following a ping-pong curve over
 * real time, around the local pose captured in Start.
 */
using DG.Tweening;
using UnityEngine;

[System.Serializable]
public class UITransformPulse : MonoBehaviour
{
    public delegate void OnTweenComplete(Transform tweenTarget);

    public float _pulseTime;

    public DG.Tweening.Ease _curveIn;

    public DG.Tweening.Ease _curveOut;

    public float _scaleMin;

    public float _scaleMax;

    public Vector3 _offsetMin;

    public Vector3 _offsetMax;

    private Vector3 _origionalLocalPosition;

    private Vector3 _origionalLocalScale;

    private void Start()
    {
        _origionalLocalPosition = base.transform.localPosition;
        _origionalLocalScale = base.transform.localScale;
    }

    private void Update()
    {
        // Real time ignores timeScale, so the pulse runs even while the game is paused. One cycle
        // lasts twice _pulseTime, which must be positive. With _pulseTime 0.5 at 1.7 s, phase is
        // 0.7 and t is 1.4, so this is the out half: t folds to 0.6 and is eased with _curveOut.
        float phase = UnityEngine.Time.realtimeSinceStartup % (_pulseTime * 2f);
        float t = phase / _pulseTime;
        bool outHalf = t >= 1f;
        if (outHalf)
        {
            t = 2f - t;
        }
        DG.Tweening.Ease ease = outHalf ? _curveOut : _curveIn;
        t = DOVirtual.EasedValue(0f, 1f, t, ease);
        float scale = Mathf.Lerp(_scaleMin, _scaleMax, t);
        Vector3 offset = Vector3.Lerp(_offsetMin, _offsetMax, t);
        // Scale multiplies the captured scale and the offset adds to the captured position, so the
        // pulse never drifts.
        base.transform.localScale = _origionalLocalScale * scale;
        base.transform.localPosition = _origionalLocalPosition + offset;
    }
}
