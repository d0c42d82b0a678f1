using System;
using System.Collections.Generic;
using GameState;
using GameState.Persistence.Models;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// The cloud sync popup as LoadingScene would hold it. The persistence manager never raises UseCloudDecision,
/// UseLocalOrCloudDecision or CloudConflict (LoadGameMechanics never loads from the cloud), so the popup's cards are only
/// reached by the timeout, its cancel button, its confirm popup and a card built as the popup builds one.
/// </summary>
public class UICloudSyncTests : UIWorkflowTestBase
{
    [Test]
    public void TheTimeoutShowsTheNoticeCancelHidesTheConfirmRunsOneChoiceOnceAndACardHandsBackItsSave()
    {
        LoadUI();
        var pm = StartGameBehaviour.Instance.PersistenceManager;
        var popup = UIWorkflowScene.Add<UICloudSyncPopup>();
        pm.CloudSyncPopup = popup;
        pm.Init(StartGameBehaviour.Instance.GameConfig, StartGameBehaviour.Instance.PreviousConfigVersions);
        var outcomes = new List<string>();
        pm.NoData += (s, e) => outcomes.Add("NoData");
        pm.Loaded += (s, e) => outcomes.Add("Loaded");

        // A cloud load that outlasts its time ends in the timed-out notice; the popup stays hidden.
        pm.CloudLoadTimeoutLength = 0f;
        pm.StartLoad(true);
        EngineLoop.RunFrame();
        Assert.That(UI._genericPopup.IsEnabled() && !popup.gameObject.activeSelf, Is.True);

        // Shown (as a decision event would show it), the confirm popup over it: a confirm-only dialog runs its OK once on
        // Confirm, then hides and ignores the next press.
        popup.gameObject.SetActive(true);
        var confirm = popup._cloudSyncConfirmPopup;
        int ok = 0, cancel = 0;
        confirm.ShowGeneric(popup._locaId_OverwriteLocal, popup._locId_Ok, null, () => ok++, () => cancel++);
        Assert.That(confirm._cancelButton.gameObject.activeSelf || confirm._cancelButtonController.gameObject.activeSelf, Is.False);
        PressNow(InputManager.Action.Confirm);
        PressNow(InputManager.Action.Confirm);
        Assert.That(ok + " " + cancel + " " + confirm.gameObject.activeSelf, Is.EqualTo("1 0 False"));
        confirm.ShowGeneric(popup._locaId_OverwriteLocal, popup._locId_Ok, popup._locId_Nothanks, () => ok++, () => cancel++);
        Assert.That(confirm._cancelButton.gameObject.activeSelf, Is.True);
        confirm._cancelButton.onClick.Invoke();
        Assert.That(ok + " " + cancel + " " + confirm.gameObject.activeSelf, Is.EqualTo("1 1 False"));

        // Cancel after the start hides the popup and chooses nothing.
        outcomes.Clear();
        popup._cancelButton.onClick.Invoke();
        Assert.That(popup.gameObject.activeSelf || outcomes.Count > 0, Is.False);

        // A card as the popup spawns one shows the save's info, date and 24-hour time, and its button hands the save back.
        var card = UnityEngine.Object.Instantiate(popup._cloudSyncCardPrefab, Vector3.zero, Quaternion.identity, popup._root.transform).GetComponent<UICloudSyncCard>();
        var save = new SaveGameMetadata { ID = "a", Info = "sku", LastModifiedDate = new DateTime(2020, 1, 2, 15, 7, 0) };
        SaveGameMetadata picked = null;
        card.Initialize(popup._locId_CloudSaveData, popup._locId_DownloadToDevice, save, popup._cloudSprite, m => picked = m);
        card._button.onClick.Invoke();
        Assert.That(card._sku.text + " " + card._time.text + " " + card._date.text, Is.EqualTo("sku 15:07 " + save.LastModifiedDate.ToShortDateString()));
        Assert.That(picked, Is.SameAs(save));
    }
}
