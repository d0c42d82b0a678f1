/*
 * Shows a localized controller-disconnected message with a single confirm button, using the
 * UIPopup base for hiding. While active, Update polls FindActiveControllerOnButtonPress and
 * dismisses the popup as soon as it returns true. A click on _confirmButton does the same.
 * Dismissal plays a click and calls the inherited Hide.
 */
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIControllerDisconnectPopup : UIPopup
{
    public delegate void OnButtonClickEvent();

    public TextMeshProUGUI _message;
    public TextMeshProUGUI _confirmText;
    public TextMeshProUGUI _confirmTextController;

    public Button _confirmButton;
    public Button _confirmButtonController;

    public string _controllerDisconnectedMessage;
    public string _okLocId;

    public UITweenTransformInOutSettings _tweenSettings;

    public void Awake()
    {
        _confirmButton.onClick.AddListener(OnConfirmButtonClick);
    }

    public void ShowControllerDisconnected()
    {
        gameObject.SetActive(true);
        _message.text = LocalizationManager.Instance.Translate(_controllerDisconnectedMessage);

        _confirmText.text = _confirmTextController.text =
            LocalizationManager.Instance.Translate(_okLocId);

        _confirmButton.gameObject.SetActive(true);
        _confirmButtonController.gameObject.SetActive(true);
    }

    private void Update()
    {
        // This check runs every frame the popup is active.
        if (!InputManager._instance.FindActiveControllerOnButtonPress()) return;

        OnConfirmButtonClick();
    }

    public void OnConfirmButtonClick()
    {
        UIManager.PlayButtonClick();
        OnComplete();
    }

    private void OnComplete()
    {
        Hide();
    }
}
