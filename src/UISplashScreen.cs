using UnityEngine;

public class UISplashScreen : UIScreen
{
	public float _secondsToShow;
	private float _secondsShown;
	public UITweenTransformInOutSettings tweenPanelSettings;

	public void Start()
	{
		tweenPanelSettings.TweenIn(null);
	}

	/// <summary>
	/// Unscaled time keeps the countdown running while the game is paused.
	/// </summary>
	public void Update()
	{
		_secondsShown += Time.unscaledDeltaTime;

		// After the time is up, TweenOut is called again on every frame, so OnComplete may run
		// more than once.
		if (_secondsShown < _secondsToShow)
			return;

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
