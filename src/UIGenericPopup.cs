/*
 * Provides one reusable popup for confirmations and notices. Each Show method activates the
 * object, sets or clears the confirm and cancel callbacks, translates the message, and labels the
 * buttons through SetButtonText; a null cancel ID hides both cancel buttons. Mouse clicks and
 * controller presses reach the same handlers. These play a sound, run the callback once and clear
 * it, then hide the popup: cancel through the tween-out and confirm immediately.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIGenericPopup : UIPopup
{
    public delegate void OnButtonClickEvent();
    /// <summary>
    /// These events are assigned with = inside the class, which replaces any handlers added
    /// earlier.
    /// </summary>
    public event OnButtonClickEvent _onCancelButtonClickEvent;
    public event OnButtonClickEvent _onConfirmButtonClickEvent;

    public TextMeshProUGUI _title;
    public TextMeshProUGUI _message;
    public TextMeshProUGUI _cancelText;
    public TextMeshProUGUI _confirmText;
    public TextMeshProUGUI _cancelTextController;
    public TextMeshProUGUI _confirmTextController;

    public Button _cancelButton;
    public Button _confirmButton;
    public Button _cancelButtonController;
    public Button _confirmButtonController;

    public string _resetProgressMessage;
    public string _inAppPurchaseDisabledMessage;
    public string _purchasesRestoredMessage;
    public string _purchasesRestoreFailedMessage;
    public string _goreSelectPGConfirmationMessage;
    public string _cloudSyncTimedOut;

    public string _cancelLocId;
    public string _confirmLocId;
    public string _okLocId;

    public UITweenTransformInOutSettings _tweenSettings;

    AudioClip _cancelClickSound;
    AudioClip _confirmClickSound;

    /// <summary>
    /// Wires only the on-screen mouse buttons, once for the object's lifetime.
    /// </summary>
    public void Awake()
    {
        _cancelButton.onClick.AddListener(OnCancelButtonClick);
        _confirmButton.onClick.AddListener(OnConfirmButtonClick);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        InputManager._instance.AddPressEvent(InputManager.Action.Cancel, OnCancel);
        InputManager._instance.AddPressEvent(InputManager.Action.Confirm, OnConfirm);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        InputManager._instance.RemovePressEvent(OnCancel);
        InputManager._instance.RemovePressEvent(OnConfirm);
    }

    /// <summary>
    /// Resets both click sounds to the default each time, so a custom confirm sound lasts for only
    /// one showing. Each label is written to both the mouse and controller text, and Confirm is
    /// always visible.
    /// </summary>
    void SetButtonText(string confirmLocId, string cancelLocId)
    {
        _confirmClickSound = _cancelClickSound = UIManager._instance._buttonClick;
        _cancelTextController.text = _cancelText.text = LocalizationManager.Instance.Translate(cancelLocId);
        _confirmTextController.text = _confirmText.text = LocalizationManager.Instance.Translate(confirmLocId);
        _cancelButton.gameObject.SetActive(cancelLocId != null);
        _cancelButtonController.gameObject.SetActive(cancelLocId != null);
        _confirmButton.gameObject.SetActive(true);
        _confirmButtonController.gameObject.SetActive(true);
    }

    public void ShowResetProgressConfirmation()
    {
        gameObject.SetActive(true);
        _onCancelButtonClickEvent = null;
        _onConfirmButtonClickEvent = OnResetProgressConfirmed;
        _message.text = LocalizationManager.Instance.Translate(_resetProgressMessage);
        SetButtonText(_confirmLocId, _cancelLocId);
    }

    void OnResetProgressConfirmed()
    {
        GameState.GameStateBehaviour.Instance.ResetProgress();
    }

    public void ShowInAppPurchasingInactive()
    {
        gameObject.SetActive(true);
        _onCancelButtonClickEvent = null;
        _onConfirmButtonClickEvent = null;
        _message.text = LocalizationManager.Instance.Translate(_inAppPurchaseDisabledMessage);
        SetButtonText(_okLocId, null);
    }

    public void ShowPurchasesRestored(bool success)
    {
        gameObject.SetActive(true);
        _onCancelButtonClickEvent = null;
        _onConfirmButtonClickEvent = null;
        _message.text = LocalizationManager.Instance.Translate(success ? _purchasesRestoredMessage : _purchasesRestoreFailedMessage);
        SetButtonText(_okLocId, null);
    }

    /// <summary>
    /// Leaves the existing callbacks in place. The custom sound is assigned after SetButtonText
    /// because that call resets it.
    /// </summary>
    public void ShowGoreSelectPGConfirmation(AudioClip confirmSound)
    {
        gameObject.SetActive(true);
        _message.text = LocalizationManager.Instance.Translate(_goreSelectPGConfirmationMessage);
        SetButtonText(_confirmLocId, _cancelLocId);
        _confirmClickSound = confirmSound;
    }

    public void ShowGeneric(string messageLocId, string okLocId, string cancelLocId, OnButtonClickEvent okCallback, OnButtonClickEvent cancelCallback)
    {
        gameObject.SetActive(true);
        _onCancelButtonClickEvent = cancelCallback;
        _onConfirmButtonClickEvent = okCallback;
        _message.text = LocalizationManager.Instance.Translate(messageLocId);
        SetButtonText(okLocId, cancelLocId);
    }

    /// <summary>
    /// Shows a notice with a single OK button and no callbacks.
    /// </summary>
    public void ShowCloudSyncTimedout()
    {
        ShowGeneric(_cloudSyncTimedOut, _okLocId, null, null, null);
    }

    /// <summary>
    /// Clearing the callback after it runs means a repeated press cannot trigger it twice. Hiding
    /// waits for the tween-out, which ends in OnComplete.
    /// </summary>
    public void OnCancelButtonClick()
    {
        AudioManagerBehaviour.Instance.PlayUiSound(_cancelClickSound);
        if (_onCancelButtonClickEvent != null)
        {
            _onCancelButtonClickEvent();
            _onCancelButtonClickEvent = null;
        }
        TweenOut();
    }

    /// <summary>
    /// Unlike cancel, this hides immediately without the tween-out.
    /// </summary>
    public void OnConfirmButtonClick()
    {
        AudioManagerBehaviour.Instance.PlayUiSound(_confirmClickSound);
        if (_onConfirmButtonClickEvent != null)
        {
            _onConfirmButtonClickEvent();
            _onConfirmButtonClickEvent = null;
        }
        OnComplete();
    }

    void TweenIn()
    {
        _tweenSettings.TweenIn(OnTweenInComplete);
    }

    void TweenOut()
    {
        _tweenSettings.TweenOut(OnTweenOutComplete);
    }

    void OnTweenInComplete(Transform tweenTarget)
    {
        // Do nothing.
    }

    void OnTweenOutComplete(Transform tweenTarget)
    {
        OnComplete();
    }

    void OnComplete()
    {
        Hide();
    }

    /// <summary>
    /// Blocks input only while the controller-disconnect popup is enabled, since this popup is
    /// itself the popup that other screens wait on.
    /// </summary>
    private bool HasFocus()
    {
        // Only accept input if controller is connected
        if (UIManager._instance._controllerDisconnectPopup.IsEnabled())
        {
            return false;
        }

        return true;
    }

    private void OnCancel(Rewired.InputActionEventData data)
    {
        // No inputs if we don't have focus.
        if (!HasFocus())
        {
            return;
        }

        OnCancelButtonClick();
    }

    private void OnConfirm(Rewired.InputActionEventData data)
    {
        // No inputs if we don't have focus.
        if (!HasFocus())
        {
            return;
        }

        OnConfirmButtonClick();
    }
}
