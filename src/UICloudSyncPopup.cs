/*
 * Shows a popup that asks the player which save to keep when the persistence manager reports a
 * choice between cloud and local data, or several conflicting cloud saves. Initialize subscribes
 * to the manager's events, and each handler clears the old cards, sets the title and footer,
 * spawns one card per option and shows the popup. Clicking a card opens the confirm popup, and
 * only its Ok callback hides this popup and reports the choice back to the manager. The conflict
 * list and the picked save are stored in fields between those steps.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UICloudSyncPopup : MonoBehaviour
{

    /// <summary>
    /// Localization keys, passed to LocalizationManager.Translate for the title and footer or
    /// handed to the cards and the confirm popup, which are expected to translate them.
    /// </summary>
    public string _locId_CloudSaveData = "ui_cloudsavedata";
    public string _locId_LocalSaveData = "ui_localsavedata";
    public string _locId_NewSaveData = "ui_newsavedata";
    public string _locId_DownloadToDevice = "ui_downloadtodevice";
    public string _locId_UploadToCloud = "ui_uploadtocloud";
    public string _locaId_OverwriteCloud = "ui_cloudsyncoverwritecloud";
    public string _locaId_OverwriteLocal = "ui_cloudsyncoverwritelocal";
    public string _locId_Ok = "ui_cloudsyncok";
    public string _locId_Nothanks = "ui_cloudsyncnothanks";
    public string _locId_CloudSyncLocalOrCloud = "ui_cloudsynclocalorcloud";
    public string _locId_CloudSyncMultipleCloudSaves = "ui_cloudsyncmultiplecloudsaves";
    public string _locId_ResolveConflictConfirmation = "ui_cloudsyncresolveconflictconfirmation";
    public string _locId_CloudSyncHelper = "ui_cloudsynchelper";

    /// <summary>
    /// Card prefab instances are parented under _root, so its children are exactly the cards
    /// currently shown.
    /// </summary>
    public UICloudSyncConfirmPopup _cloudSyncConfirmPopup;
    public GameObject _cloudSyncCardPrefab;
    public GameObject _root;
    public TextMeshProUGUI _title;
    public TextMeshProUGUI _footer;
    public Sprite _cloudSprite;
    public Sprite _localSprite;
    public Button _cancelButton;

    /// <summary>
    /// Set only by the cloud conflict handler and reset to null by the two decision handlers, so it
    /// always matches the cards of the last event.
    /// </summary>
    private List<GameState.Persistence.Models.SaveGameMetadata> _conflicts;
    /// <summary>
    /// Holds the card picked during a conflict until the confirm popup's Ok callback reads it.
    /// </summary>
    private GameState.Persistence.Models.SaveGameMetadata _resolveConflictChoice;



    /// <summary>
    /// Must run before the persistence manager raises any of these events, or no popup appears for
    /// them.
    /// </summary>
    public void Initialize()
    {
        GameState.StartGameBehaviour.Instance.PersistenceManager.UseCloudDecision += PersistenceManager_UseCloudDecision;
        GameState.StartGameBehaviour.Instance.PersistenceManager.UseLocalOrCloudDecision += PersistenceManager_UseLocalOrCloudDecision;
        GameState.StartGameBehaviour.Instance.PersistenceManager.CloudConflict += PersistenceManager_CloudConflict;
        GameState.StartGameBehaviour.Instance.PersistenceManager.CloudLoadTimeout += PersistenceManager_CloudLoadTimeout;

        _cancelButton.onClick.AddListener(OnCancelButtonClicked);
    }

    void Show()
    {
        gameObject.SetActive(true);
    }

    void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Cancel closes the popup and, only while StartGameBehaviour reports IsStarting, tells the
    /// manager to use local data.
    /// </summary>
    private void OnCancelButtonClicked()
    {
        Hide();
        TurnOffCloudSyncInSettings();

        if (GameState.StartGameBehaviour.Instance.IsStarting)
        {
            GameState.StartGameBehaviour.Instance.PersistenceManager.ChooseLocalData();
        }
    }

    private void TurnOffCloudSyncInSettings()
    {
    }

    private void PersistenceManager_CloudLoadTimeout(object sender, System.EventArgs e)
    {
        TurnOffCloudSyncInSettings();
    }

    /// <summary>
    /// Offers the single cloud save against starting fresh: the second card has no real save behind
    /// it.
    /// </summary>
    private void PersistenceManager_UseCloudDecision(object sender, GameState.Persistence.LoadedDataEventArgs e)
    {
        ClearExistingCards();
        _conflicts = null;

        _title.text = LocalizationManager.Instance.Translate(_locId_CloudSyncLocalOrCloud);
        _footer.text = LocalizationManager.Instance.Translate(_locId_CloudSyncHelper);

        var cloudCard = SpawnCloudSyncCard();
        cloudCard.Initialize(_locId_CloudSaveData, _locId_DownloadToDevice, e.SavedGame.Metadata, _cloudSprite, OnChooseCloud);

        var localCard = SpawnCloudSyncCard();
        // Placeholder metadata for the fresh option, with ID "local" and the current time, so the
        // card has something to display.
        var meta = new GameState.Persistence.Models.SaveGameMetadata
        {
            ID = "local",
            Info = string.Empty,
            LastModifiedDate = System.DateTime.Now
        };
        localCard.Initialize(_locId_NewSaveData, _locId_UploadToCloud, meta, _localSprite, OnChooseNew);

        Show();
    }

    /// <summary>
    /// Both a cloud and a local save exist here, so each card shows the metadata of its own save.
    /// </summary>
    private void PersistenceManager_UseLocalOrCloudDecision(object sender, GameState.Persistence.LocalVsCloudEventArgs e)
    {
        ClearExistingCards();
        _conflicts = null;

        _title.text = LocalizationManager.Instance.Translate(_locId_CloudSyncLocalOrCloud);
        _footer.text = LocalizationManager.Instance.Translate(_locId_CloudSyncHelper);

        var cloudCard = SpawnCloudSyncCard();
        cloudCard.Initialize(_locId_CloudSaveData, _locId_DownloadToDevice, e.CloudSavedGame.Metadata, _cloudSprite, OnChooseCloud);

        var localCard = SpawnCloudSyncCard();
        localCard.Initialize(_locId_LocalSaveData, _locId_UploadToCloud, e.LocalSavedGame.Metadata, _localSprite, OnChooseLocal);

        Show();
    }

    /// <summary>
    /// One card per conflicting cloud save, all sharing the OnResolveConflict callback, which tells
    /// them apart by the metadata the card passes back.
    /// </summary>
    private void PersistenceManager_CloudConflict(object sender, GameState.Persistence.ConflictEventArgs e)
    {
        ClearExistingCards();
        _conflicts = e.Saves;

        _title.text = LocalizationManager.Instance.Translate(_locId_CloudSyncMultipleCloudSaves);
        _footer.text = LocalizationManager.Instance.Translate(_locId_CloudSyncHelper);

        foreach (var conflict in e.Saves)
        {
            var card = SpawnCloudSyncCard();
            card.Initialize(_locId_CloudSaveData, _locId_DownloadToDevice, conflict, _cloudSprite, OnResolveConflict);
        }

        Show();
    }

    /// <summary>
    /// Returns null if the prefab has no UICloudSyncCard component.
    /// </summary>
    private UICloudSyncCard SpawnCloudSyncCard()
    {
        GameObject cloudSyncCard = Instantiate(_cloudSyncCardPrefab, Vector3.zero, Quaternion.identity, _root.transform);
        if (cloudSyncCard == null)
        {
            return null;
        }

        UICloudSyncCard card = cloudSyncCard.GetComponent<UICloudSyncCard>();
        if (card == null)
        {
            return null;
        }

        return card;

    }


    private void ClearExistingCards()
    {
        // Each child is detached before Destroy because Destroy only takes effect at the end of
        // the frame; without SetParent(null), childCount would never drop and the loop would not
        // end.
        while (_root.transform.childCount > 0)
        {
            var trans = _root.transform.GetChild(0);
            trans.transform.SetParent(null);
            Destroy(trans.gameObject);
        }
    }

    /// <summary>
    /// Starting fresh replaces the cloud data, so the confirm popup uses the overwrite-cloud text
    /// before ChooseNoData is called.
    /// </summary>
    private void OnChooseNew(GameState.Persistence.Models.SaveGameMetadata saveGameMetadata)
    {
        _cloudSyncConfirmPopup.ShowGeneric(_locaId_OverwriteCloud, _locId_Ok, _locId_Nothanks, OnChooseNew_Confirm_Ok, OnChooseNew_Confirm_Cancel);
    }

    private void OnChooseNew_Confirm_Ok()
    {
        Hide();
        GameState.StartGameBehaviour.Instance.PersistenceManager.ChooseNoData();
    }

    private void OnChooseNew_Confirm_Cancel()
    {

    }

    /// <summary>
    /// Downloading the cloud save replaces what is on the device, hence the overwrite-local text.
    /// </summary>
    private void OnChooseCloud(GameState.Persistence.Models.SaveGameMetadata saveGameMetadata)
    {
        _cloudSyncConfirmPopup.ShowGeneric(_locaId_OverwriteLocal, _locId_Ok, _locId_Nothanks, OnChooseCloud_Confirm_Ok, OnChooseCloud_Confirm_Cancel);
    }

    private void OnChooseCloud_Confirm_Ok()
    {
        Hide();
        GameState.StartGameBehaviour.Instance.PersistenceManager.ChooseCloudData();
    }

    private void OnChooseCloud_Confirm_Cancel()
    {

    }

    /// <summary>
    /// Keeping local data uses the same overwrite-cloud text as starting fresh, but confirms with
    /// ChooseLocalData.
    /// </summary>
    private void OnChooseLocal(GameState.Persistence.Models.SaveGameMetadata saveGameMetadata)
    {
        _cloudSyncConfirmPopup.ShowGeneric(_locaId_OverwriteCloud, _locId_Ok, _locId_Nothanks, OnChooseLocal_Confirm_Ok, OnChooseLocal_Confirm_Cancel);
    }

    private void OnChooseLocal_Confirm_Ok()
    {
        Hide();
        GameState.StartGameBehaviour.Instance.PersistenceManager.ChooseLocalData();
    }

    private void OnChooseLocal_Confirm_Cancel()
    {

    }


    /// <summary>
    /// The choice is stored first because the confirm callbacks take no arguments.
    /// </summary>
    private void OnResolveConflict(GameState.Persistence.Models.SaveGameMetadata saveGameMetadata)
    {
        _resolveConflictChoice = saveGameMetadata;
        _cloudSyncConfirmPopup.ShowGeneric(_locId_ResolveConflictConfirmation, _locId_Ok, _locId_Nothanks, OnResolveConflict_Confirm_Ok, OnResolveConflict_Confirm_Cancel);
    }

    private void OnResolveConflict_Confirm_Ok()
    {
        Hide();
        // Copies the list so _conflicts stays intact, then removes the chosen save; for saves A, B
        // and C with B chosen, the manager gets B to keep and A and C as the rest.
        var badConflicts = new List<GameState.Persistence.Models.SaveGameMetadata>(_conflicts);
        badConflicts.Remove(_resolveConflictChoice);
        GameState.StartGameBehaviour.Instance.PersistenceManager.ResolveCloudConflict(_resolveConflictChoice, badConflicts);
    }

    private void OnResolveConflict_Confirm_Cancel()
    {

    }



}
