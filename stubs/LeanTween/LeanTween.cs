// Stand-in for LeanTween: delayed calls run on the stand-in clock (scaled time) from a hidden runner object.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LeanTween
{
    /// <summary>
    /// Returns nothing here, whereas LeanTween's delayedCall returns an LTDescr that callers can
    /// chain or cancel.
    /// </summary>
    public static void delayedCall(float delayTime, Action callback)
    {
        LeanTweenRunner.Add(delayTime, callback);
    }
}

internal class LeanTweenRunner : MonoBehaviour
{
    private class DelayedCall
    {
        public float timeLeft;
        public Action callback;
    }

    private static LeanTweenRunner _instance;
    private readonly List<DelayedCall> _calls = new List<DelayedCall>();

    internal static void Add(float delayTime, Action callback)
    {
        if (_instance == null)
        {
            var runnerObject = new GameObject("~LeanTween");
            DontDestroyOnLoad(runnerObject);
            _instance = runnerObject.AddComponent<LeanTweenRunner>();
        }
        _instance._calls.Add(new DelayedCall { timeLeft = delayTime, callback = callback });
    }

    private void Update()
    {
        foreach (DelayedCall call in _calls.ToArray())
        {
            call.timeLeft -= Time.deltaTime;
            if (call.timeLeft <= 0f)
            {
                _calls.Remove(call);
                call.callback();
            }
        }
    }
}
