/*
 * Overlay shown during cinematics. Show(bool) sets whether the skip UI is visible and shows
 * subtitles only when the subtitle setting is on. The text setters translate two localization ids
 * into two lines. A press of the skip button, or Confirm input while no controller-disconnect
 * popup is open, calls CinematicManager.SkipCinematic. The Confirm subscription lasts from
 * OnEnable to OnDisable.
 */
using System;
using GameState;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UICinematicOverlayPopup : UIPopup
{
   public GameObject   _subtitleRoot;
   public TextMeshProUGUI _subtitleText;

   public GameObject _cutsceneIntroRoot;
   public TextMeshProUGUI _cutsceneIntroText;

   public GameObject   _skipEnabled;
   public Button       _skipCinematicButton;

   public override void Initialize()
   {
      _skipCinematicButton.onClick.AddListener(OnSkipCinematicButtonPress);
   }

   /// <summary>
   /// The subtitle setting is read each time the overlay is shown, so a changed setting applies to
   /// the next cinematic.
   /// </summary>
   public void Show(bool skippable)
   {
      Show();
      _skipEnabled.SetActive(skippable);
      _subtitleRoot.SetActive(GameStateBehaviour.Instance.Settings.SubtitlesOn.Value);
   }

   protected override void OnEnable()
   {
      base.OnEnable();
      InputManager._instance.AddPressEvent(InputManager.Action.Confirm, OnConfirm);
   }

   protected override void OnDisable()
   {
      base.OnDisable();
      InputManager._instance.RemovePressEvent(OnConfirm);
   }

   bool HasFocus()
   {
      if (UIManager._instance._controllerDisconnectPopup.IsEnabled())
      {
         return false;
      }
      return true;
   }

   void OnConfirm(InputActionEventData data)
   {
      if (HasFocus() == false)
      {
         return;
      }
      OnSkipCinematicButtonPress();
   }

   public void SetSubtitleText(string textLocId1, string textLocId2)
   {
      _subtitleText.text = LocalizationManager.Instance.Translate(textLocId1) + "\n" +
                           LocalizationManager.Instance.Translate(textLocId2);
   }

   /// <summary>
   /// yOffset is added to the current local y, so offsets add up across calls: two calls with 10
   /// move the text by 20. The first line is drawn at size 60 and the second at size 92.
   /// </summary>
   public void SetCutsceneIntroText(string textLocId1, string textLocId2, float yOffset = 0f)
   {
      _cutsceneIntroText.gameObject.transform.localPosition = new Vector3(
         _cutsceneIntroText.gameObject.transform.localPosition.x,
         _cutsceneIntroText.gameObject.transform.localPosition.y + yOffset,
         _cutsceneIntroText.gameObject.transform.localPosition.z);

      _cutsceneIntroText.text = "<size=60>" + LocalizationManager.Instance.Translate(textLocId1) + "\n" + "<size=92>" +
                           LocalizationManager.Instance.Translate(textLocId2);
   }

   private void OnSkipCinematicButtonPress()
   {
      CinematicManager._instance.SkipCinematic();
   }
}
