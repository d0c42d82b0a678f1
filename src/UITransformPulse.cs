using DG.Tweening;
using UnityEngine;

/// <summary>
/// Pulses scale and offset back and forth forever on real time, so it keeps moving when
/// Time.timeScale is zero.
/// </summary>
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
        // Example: with _pulseTime 0.5, time 0.75 gives phase 0.75, t 1.5, folded to 0.5 on the
        // out half using _curveOut.
        float num = UnityEngine.Time.realtimeSinceStartup % (_pulseTime * 2f);
        float num2 = num / _pulseTime;
        bool flag = num2 >= 1f;
        if (flag)
        {
            num2 = 2f - num2;
        }
        DG.Tweening.Ease ease = flag ? _curveOut : _curveIn;
        num2 = DOVirtual.EasedValue(0f, 1f, num2, ease);
        float num3 = Mathf.Lerp(_scaleMin, _scaleMax, num2);
        Vector3 b = Vector3.Lerp(_offsetMin, _offsetMax, num2);
        base.transform.localScale = _origionalLocalScale * num3;
        base.transform.localPosition = _origionalLocalPosition + b;
    }
}
