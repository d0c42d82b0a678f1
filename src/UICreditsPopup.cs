/*
 * Plays the credits animation as a UIPopup. During Update, a touch or a Confirm press starts a
 * fade-out while the credits have focus; this happens at most once per enable. During LateUpdate,
 * the popup hides when animator layer 0 reaches its complete state, or when layer 1 reaches the
 * fade-out-complete state after a fade-out was triggered. OnCreditsFadeoutTriggered passes the
 * moment on to subscribers of _onCreditsFadeoutTriggeredEvent.
 */
using UnityEngine;
using Rewired;

public class UICreditsPopup : UIPopup
{
    public delegate void OnCreditsFadeoutTriggeredEvent();

    public Animator _animator;

    public string _animState_Complete = "Complete";
    public string _animState_FadeoutComplete = "FadeOut_Complete";

    public string _animParam_Fadeout = "FadeOut";

    private bool _fadeoutTriggered;

    public event OnCreditsFadeoutTriggeredEvent _onCreditsFadeoutTriggeredEvent;

    protected override void OnEnable()
    {
        base.OnEnable();
        // Reset on each enable, so every showing of the credits can be skipped once.
        _fadeoutTriggered = false;
    }

    protected void Update()
    {
        MaybeFadeOut();
    }

    protected void LateUpdate()
    {
        MaybeHandleCreditsComplete();
        MaybeHandleFadeOutComplete();
    }

    private void MaybeHandleCreditsComplete()
    {
        // This hides the popup when the credits finish, whether or not a fade-out was triggered.
        if (!_animator.GetCurrentAnimatorStateInfo(0).IsName(_animState_Complete)) return;

        Hide();
    }

    private bool HasFocus()
    {
        if (!IsEnabled()) return false;
        // Focus is lost while the controller-disconnect or generic popup is open, so input meant
        // for those does not skip the credits.
        if (UIManager._instance._controllerDisconnectPopup.IsEnabled()) return false;
        if (UIManager._instance._genericPopup.IsEnabled()) return false;

        return true;
    }

    private void MaybeFadeOut()
    {
        if (_fadeoutTriggered) return;
        if (!HasFocus()) return;

        if (!UIManager._instance.GetNextTouchDown()
            && !InputManager._instance.GetActionDown(InputManager.Action.Confirm)) return;

        _fadeoutTriggered = true;
        _animator.SetTrigger(_animParam_Fadeout);
    }

    private void MaybeHandleFadeOutComplete()
    {
        if (!_fadeoutTriggered) return;
        // Layer 1 is checked only after a trigger, so a fade-out state reached any other way does
        // not hide the popup.
        if (!_animator.GetCurrentAnimatorStateInfo(1).IsName(_animState_FadeoutComplete)) return;

        Hide();
    }

    public void OnCreditsFadeoutTriggered()
    {
        if (_onCreditsFadeoutTriggeredEvent != null)
        {
            _onCreditsFadeoutTriggeredEvent.Invoke();
        }
    }
}
