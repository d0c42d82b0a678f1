/*
 * Fills a cloud-save card from a SaveGameMetadata: translated titles, an icon, the metadata's info
 * text, and the last-modified date and time. A button click passes the same metadata back through
 * the caller's delegate.
 */
using Facebook.MiniJSON;
using TMPro;
using GameState.Persistence.Models;
using UnityEngine;
using UnityEngine.UI;

public class UICloudSyncCard : MonoBehaviour
{
   public delegate void OnButtonClickEvent(SaveGameMetadata saveGameMetaData);

   public TextMeshProUGUI _title;
   public TextMeshProUGUI _buttonTitle;
   public Image _icon;
   public TextMeshProUGUI _sku;
   public GameObject _lineBreakSpacer;
   public TextMeshProUGUI _date;
   public TextMeshProUGUI _time;
   public Button _button;

   private SaveGameMetadata _saveGameMetadata;
   private OnButtonClickEvent _buttonClickEvent;

   public void Initialize(string title, string buttonTitle, SaveGameMetadata saveGameMetadata, Sprite sprite, OnButtonClickEvent buttonClickEvent)
   {
      _title.text = LocalizationManager.Instance.Translate(title);
      _buttonTitle.text = LocalizationManager.Instance.Translate(buttonTitle);
      LocalizationManager.Instance.MaybeSetChineseFontSettings(_title);
      LocalizationManager.Instance.MaybeSetChineseFontSettings(_buttonTitle);
      _saveGameMetadata = saveGameMetadata;
      _buttonClickEvent = buttonClickEvent;
      _icon.sprite = sprite;
      _button.onClick.AddListener(OnButtonClick);

      _sku.text = _saveGameMetadata.Info;
      // The date uses the current culture's short format; the time uses a 24-hour clock, for
      // example 14:05.
      _date.text = _saveGameMetadata.LastModifiedDate.ToShortDateString();
      _time.text = _saveGameMetadata.LastModifiedDate.ToString("HH:mm");
   }

   void OnButtonClick()
   {
      // With no delegate given, a click does nothing.
      if (_buttonClickEvent == null)
      {
         return;
      }
      _buttonClickEvent.Invoke(_saveGameMetadata);
   }
}
