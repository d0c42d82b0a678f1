using UnityEngine;

/// <summary>
/// Base popup; showing and hiding go through UIManager, and every enable or disable is logged to
/// analytics as an open or close.
/// </summary>
public class UIPopup : MonoBehaviour
{
    private UIManager.PopupType _popupType;

    //Needed for proper isEnabled return as popup's may be turned off on hide
    private bool _wasActiveThisFrame;

    public UIManager.PopupType PopupType
    {
        get { return _popupType; }
        set { _popupType = value; }
    }

    #region Events
    
    public virtual void Initialize() { }
    public virtual void Show() { UIManager._instance.Show(this); }
    public virtual void Hide() { UIManager._instance.Hide(this); }

    public virtual void OnShow()
    {
        gameObject.SetActive(true);
    }
    
    /// <summary>
    /// The flag is set only if the object was really visible, so hiding an already hidden popup
    /// does not make it look enabled.
    /// </summary>
    public virtual void OnHide()
    {
        // Necessary so the next check on popup visibilty is accurate on the frame after hiding
        if (gameObject.activeInHierarchy)
            _wasActiveThisFrame = true;
        gameObject.SetActive(false);
    }

    protected virtual void OnEnable()
    {
        GameState.GameStateBehaviour.Instance.Analytics.MenuInteraction(PopupType.ToString(), AnalyticsClient.AnalyticsClientManager.MenuInteractionType.MenuOpened);
    }
    protected virtual void OnDisable()
    {
        GameState.GameStateBehaviour.Instance.Analytics.MenuInteraction(PopupType.ToString(), AnalyticsClient.AnalyticsClientManager.MenuInteractionType.MenuClosed);
    }

    /// <summary>
    /// Clears the flag set on hide; IsEnabled stays true from OnHide until the next UIUpdate call.
    /// </summary>
    public virtual void UIUpdate()
    {
        _wasActiveThisFrame = false;
    }
    
    public virtual bool IsEnabled()
    {
        return gameObject.activeInHierarchy || _wasActiveThisFrame;
    }
    
    #endregion
}
