/*
 * Tweens the splash panel in and counts unscaled time, so a timescale of zero does not stall it.
 * After _secondsToShow it tweens out and then shows the title screen.
 */
using UnityEngine;

public class UISplashScreen : UIScreen
{
	public float _secondsToShow;
	private float _secondsShown;
	private bool _tweeningOut;
	public UITweenTransformInOutSettings tweenPanelSettings;

	public void Start()
	{
		tweenPanelSettings.TweenIn(null);
	}

	public void Update()
	{
		_secondsShown += Time.unscaledDeltaTime;

		// After the time is up, TweenOut is started once, so OnComplete runs once.
		if (_secondsShown < _secondsToShow || _tweeningOut)
			return;

		_tweeningOut = true;
		tweenPanelSettings.TweenOut(OnTweenOutComplete);
	}

    public void OnTweenOutComplete(Transform tweenTarget)
    {
        OnComplete();
    }

    public void OnComplete()
	{
		UIManager._instance._titleScreen.Show();
	}
}
