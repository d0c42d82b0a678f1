// Stand-in for Amplify Color's AmplifyColorEffect component: holds its colour-grading textures (there is no renderer);
// BlendTo blends to the target over the given time on the stand-in clock, then calls back.
using System;
using UnityEngine;

public class AmplifyColorEffect : MonoBehaviour
{
    public Texture LutTexture;
    public Texture LutBlendTexture;
    public float BlendAmount;

    private float _blendTime;
    private float _blendElapsed;
    private Action _onFinishBlend;
    private bool _blending;

    public void BlendTo(Texture blendTargetLUT, float blendTimeInSec, Action onFinishBlend)
    {
        LutBlendTexture = blendTargetLUT;
        BlendAmount = 0f;
        _blendTime = blendTimeInSec;
        _blendElapsed = 0f;
        _onFinishBlend = onFinishBlend;
        _blending = true;
    }

    private void Update()
    {
        if (!_blending)
        {
            return;
        }
        _blendElapsed += Time.deltaTime;
        BlendAmount = _blendTime > 0f ? Mathf.Clamp01(_blendElapsed / _blendTime) : 1f;
        if (BlendAmount >= 1f)
        {
            _blending = false;
            LutTexture = LutBlendTexture;
            LutBlendTexture = null;
            BlendAmount = 0f;
            if (_onFinishBlend != null)
            {
                _onFinishBlend();
            }
        }
    }
}
