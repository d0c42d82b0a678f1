/*
 * Runs a modal confirm/cancel popup with localized text. ShowGeneric activates the object, stores
 * one callback per button and fills in the message and button labels. A null cancel id hides the
 * cancel buttons, leaving a confirm-only popup. Clicks on _cancelButton and _confirmButton, and
 * Cancel or Confirm action presses registered while the object is enabled, reach the same click
 * handlers. Each handler plays a click, invokes and clears its callback, then deactivates the
 * popup.
 */
using System;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UICloudSyncConfirmPopup : MonoBehaviour
{
    public delegate void OnButtonClickEvent();

    public TextMeshProUGUI _message;
    public TextMeshProUGUI _cancelText;
    public TextMeshProUGUI _confirmText;
    public TextMeshProUGUI _cancelTextController;
    public TextMeshProUGUI _confirmTextController;

    public Button _cancelButton;
    public Button _confirmButton;
    public Button _cancelButtonController;
    public Button _confirmButtonController;

    public event OnButtonClickEvent _onCancelButtonClickEvent;
    public event OnButtonClickEvent _onConfirmButtonClickEvent;


    public void Awake()
    {
        // Listeners are added once in Awake, so they survive the popup being hidden and shown
        // again.
        _cancelButton.onClick.AddListener(OnCancelButtonClick);
        _confirmButton.onClick.AddListener(OnConfirmButtonClick);
    }

    private void OnEnable()
    {
        // Registered on enable and removed on disable, so action presses only reach the popup
        // while it is enabled.
        InputManager._instance.AddPressEvent(InputManager.Action.Cancel, OnCancel);
        InputManager._instance.AddPressEvent(InputManager.Action.Confirm, OnConfirm);
    }

    private void OnDisable()
    {
        InputManager._instance.RemovePressEvent(OnCancel);
        InputManager._instance.RemovePressEvent(OnConfirm);
    }

    private void SetButtonText(string confirmLocId, string cancelLocId)
    {
        _cancelText.text = _cancelTextController.text = LocalizationManager.Instance.Translate(cancelLocId);
        _confirmText.text = _confirmTextController.text =
            LocalizationManager.Instance.Translate(confirmLocId);

        // The cancel buttons are visible only when a cancel id is given; both confirm buttons are
        // always shown.
        _cancelButton.gameObject.SetActive(cancelLocId != null);
        _cancelButtonController.gameObject.SetActive(cancelLocId != null);
        _confirmButton.gameObject.SetActive(true);
        _confirmButtonController.gameObject.SetActive(true);
    }

    public void ShowGeneric(string messageLocId, string okLocId, string cancelLocId,
        OnButtonClickEvent okCallback, OnButtonClickEvent cancelCallback)
    {
        gameObject.SetActive(true);

        // Plain assignment replaces any earlier subscribers, so only the callbacks from the latest
        // ShowGeneric call run. A null callback makes that button simply close the popup.
        _onCancelButtonClickEvent = cancelCallback;
        _onConfirmButtonClickEvent = okCallback;

        _message.text = LocalizationManager.Instance.Translate(messageLocId);
        SetButtonText(okLocId, cancelLocId);
    }

    public void OnCancelButtonClick()
    {
        UIManager.PlayButtonClick();

        if (_onCancelButtonClickEvent != null)
        {
            _onCancelButtonClickEvent();
            // Cleared after invoking, so each stored callback fires at most once per showing.
            _onCancelButtonClickEvent = null;
        }

        OnComplete();
    }

    public void OnConfirmButtonClick()
    {
        UIManager.PlayButtonClick();

        if (_onConfirmButtonClickEvent != null)
        {
            _onConfirmButtonClickEvent();
            _onConfirmButtonClickEvent = null;
        }

        OnComplete();
    }

    private void OnComplete()
    {
        gameObject.SetActive(false);
    }

    private bool HasFocus()
    {
        return gameObject.activeInHierarchy;
    }

    private void OnCancel(InputActionEventData data)
    {
        // Action presses are ignored unless the popup is active in the hierarchy.
        if (!HasFocus()) return;

        OnCancelButtonClick();
    }

    private void OnConfirm(InputActionEventData data)
    {
        if (!HasFocus()) return;

        OnConfirmButtonClick();
    }
}
