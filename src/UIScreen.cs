/// <summary>
/// A popup whose Show hands itself to UIManager in place of the base Show; it also carries six
/// boolean flags.
/// </summary>
public class UIScreen : UIPopup
{
	public bool showFrontendBackArrow;
	public bool showFrontendBackground;
	public bool showFrontendPlayButton;
	public bool showFrontendPayToUnlockButton;
	public bool showSettingsGear;
	public bool showBodyCount;

	public override void Show()
	{
		UIManager._instance.Show(this);
	}
}
