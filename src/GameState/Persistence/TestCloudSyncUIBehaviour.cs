/*
 * Test panels that let the player answer the PersistenceManager's cloud decisions. Init hides
 * everything, wires the buttons and subscribes to three events on
 * StartGameBehaviour.Instance.PersistenceManager, so that singleton must exist first. Each event
 * activates this object and one panel; each button hides everything and then answers through a
 * Choose method or ResolveCloudConflict.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GameState.Persistence.Models;

namespace GameState.Persistence
{
    public class TestCloudSyncUIBehaviour : MonoBehaviour
    {
        public GameObject CloudOrNewGame;
        public GameObject LocalOrCloud;
        public GameObject CloudConflict;

        public Button CloudOrNewGame_CloudButton;
        public Button CloudOrNewGame_NewGameButton;
        public Button LocalOrCloud_LocalButton;
        public Button LocalOrCloud_CloudButton;
        public Button CloudConflict_Cloud1Button;
        public Button CloudConflict_Cloud2Button;
        public Button CloudConflict_Cloud3Button;

        /// <summary>
        /// The same list object received from the last CloudConflict event. ChooseConflictingSave
        /// removes the kept entry from it.
        /// </summary>
        private List<SaveGameMetadata> _conflictingCloudSaves;

        public Text LocalOrCloud_LocalText;
        public Text LocalOrCloud_CloudText;
        public Text CloudConflict_TitleText;
        public Text CloudConflict_Cloud1Text;
        public Text CloudConflict_Cloud2Text;
        public Text CloudConflict_Cloud3Text;

        public void Init()
        {
            HideAll();

            CloudOrNewGame_CloudButton.onClick.AddListener(CloudOrNewGame_CloudButton_Click);
            CloudOrNewGame_NewGameButton.onClick.AddListener(CloudOrNewGame_NewGameButton_Click);
            LocalOrCloud_LocalButton.onClick.AddListener(LocalOrCloud_LocalButton_Click);
            LocalOrCloud_CloudButton.onClick.AddListener(LocalOrCloud_CloudButton_Click);
            CloudConflict_Cloud1Button.onClick.AddListener(CloudConflict_Cloud1Button_Click);
            CloudConflict_Cloud2Button.onClick.AddListener(CloudConflict_Cloud2Button_Click);
            CloudConflict_Cloud3Button.onClick.AddListener(CloudConflict_Cloud3Button_Click);

            var pm = StartGameBehaviour.Instance.PersistenceManager;
            pm.UseCloudDecision += PersistenceManager_UseCloudDecision;
            pm.UseLocalOrCloudDecision += PersistenceManager_UseLocalOrCloudDecision;
            pm.CloudConflict += PersistenceManager_CloudConflict;
        }

        /// <summary>
        /// Cloud-only case: the panel offers the cloud save or a new game.
        /// </summary>
        void PersistenceManager_UseCloudDecision(object sender, LoadedDataEventArgs e)
        {
            gameObject.SetActive(true);
            CloudOrNewGame.SetActive(true);
        }

        /// <summary>
        /// Summarizes each save by summing its characters' body counts and counting completed
        /// levels; for example, characters with 12 and 30 kills show a body count of 42. Both
        /// saves, and their Characters and Levels, must be non-null.
        /// </summary>
        void PersistenceManager_UseLocalOrCloudDecision(object sender, LocalVsCloudEventArgs e)
        {
            gameObject.SetActive(true);
            var cloudBodyCount = e.CloudSavedGame.SavedState.Characters.Sum(c => c.BodyCount);
            var cloudFinishedLevels = e.CloudSavedGame.SavedState.Levels.Count(l => l.Completed);

            var localBodyCount = e.LocalSavedGame.SavedState.Characters.Sum(c => c.BodyCount);
            var localFinishedLevels = e.LocalSavedGame.SavedState.Levels.Count(l => l.Completed);

            LocalOrCloud_CloudText.text = string.Format("CLOUD, body count: {0}, num levels: {1}", cloudBodyCount, cloudFinishedLevels);
            LocalOrCloud_LocalText.text = string.Format("LOCAL, body count: {0}, num levels: {1}", localBodyCount, localFinishedLevels);
            LocalOrCloud.SetActive(true);
        }

        /// <summary>
        /// Requires at least two saves. The third button shows only when there are three or more,
        /// and saves past the third are not offered.
        /// </summary>
        void PersistenceManager_CloudConflict(object sender, ConflictEventArgs e)
        {
            gameObject.SetActive(true);
            _conflictingCloudSaves = e.Saves;

            CloudConflict_TitleText.text = LocalizationManager.Instance.Translate("cloud_conflict");
            SetConflictButtonText(e.Saves[0], CloudConflict_Cloud1Text);
            SetConflictButtonText(e.Saves[1], CloudConflict_Cloud2Text);
            
            var hasThird = e.Saves.Count > 2;
            CloudConflict_Cloud3Button.gameObject.SetActive(hasThird);
            if(hasThird)
            {
                SetConflictButtonText(e.Saves[2], CloudConflict_Cloud3Text);
            }
            CloudConflict.SetActive(true);
        }

        void SetConflictButtonText(SaveGameMetadata save, Text text)
        {
            // The date uses DateTime's default string format.
            text.text = string.Format("{0}, date: {1}", save.Info, save.LastModifiedDate);
        }

        /// <summary>
        /// Every button hides all panels before answering, so a panel cannot be answered twice.
        /// </summary>
        void CloudOrNewGame_CloudButton_Click()
        {
            HideAll();
            StartGameBehaviour.Instance.PersistenceManager.ChooseCloudData();
        }

        void CloudOrNewGame_NewGameButton_Click()
        {
            HideAll();
            StartGameBehaviour.Instance.PersistenceManager.ChooseNoData();
        }

        void LocalOrCloud_LocalButton_Click()
        {
            HideAll();
            StartGameBehaviour.Instance.PersistenceManager.ChooseLocalData();
        }

        void LocalOrCloud_CloudButton_Click()
        {
            HideAll();
            StartGameBehaviour.Instance.PersistenceManager.ChooseCloudData();
        }

        void CloudConflict_Cloud1Button_Click()
        {
            HideAll();
            ChooseConflictingSave(0);
        }

        void CloudConflict_Cloud2Button_Click()
        {
            HideAll();
            ChooseConflictingSave(1);
        }

        void CloudConflict_Cloud3Button_Click()
        {
            HideAll();
            ChooseConflictingSave(2);
        }

        /// <summary>
        /// Example: for saves [A, B, C] and keepIndex 1, B is kept and [A, C] is passed as the
        /// saves to delete. Remove drops only the first matching entry, and the list passed on is
        /// the same one the event supplied.
        /// </summary>
        void ChooseConflictingSave(int keepIndex)
        {
            var keeper = _conflictingCloudSaves[keepIndex];
            _conflictingCloudSaves.Remove(keeper);
            StartGameBehaviour.Instance.PersistenceManager.ResolveCloudConflict(keeper, _conflictingCloudSaves);
        }

        /// <summary>
        /// Deactivating the root hides everything until the next event turns it back on. The child
        /// panels are still set inactive so that only the chosen panel shows on the next event.
        /// </summary>
        void HideAll()
        {
            gameObject.SetActive(false);
            CloudConflict.SetActive(false);
            LocalOrCloud.SetActive(false);
            CloudOrNewGame.SetActive(false);
        }
    }
}
