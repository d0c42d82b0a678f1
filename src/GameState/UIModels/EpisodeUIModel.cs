/*
 * Wraps an episode model for the UI. It builds one level UI model for each level and resolves the
 * default character and weapon from the series' game lists. It keeps a cached selected level in
 * step with the model, derives unlock and completion view states, and runs the store purchase flow
 * with save, analytics and callbacks.
 */
using System;
using UnityEngine;
using System.Linq;

namespace GameState.UIModels
{
    public class EpisodeUIModel : StructureUIModelBase, IViewableUnlock, IViewableComplete
    {
        private Models.EpisodeModel _episodeModel;
        /// <summary>
        /// Cached UI wrapper for the model's selected level; SelectedLevel re-syncs it by ID on
        /// each read.
        /// </summary>
        private LevelUIModel _selectedLevel;

        public EpisodeUIModel(SeriesUIModel series, Models.EpisodeModel model) : base(model)
        {
            Series = series;

            _episodeModel = model;
            // Levels keep the model's level order, and each level UI model receives this episode
            // as its parent.
            Levels = _episodeModel.Levels.Select(l => new LevelUIModel(this, l)).ToArray();
            // First throws if the series' game lists lack the episode's default character or
            // weapon, so those lists must already be filled when episodes are built.
            DefaultCharacter = Series.Game.Characters.First(c => c.ID == _episodeModel.DefaultCharacter.ID);
            DefaultWeapon = Series.Game.Weapons.First(w => w.ID == _episodeModel.DefaultWeapon.ID);

            // Single throws if the stored ID matches no level or several; with no stored selection
            // the cache falls back to the first level, so an episode with no levels throws here.
            if (_episodeModel.SelectedLevel != null)
            {
                _selectedLevel = Levels.Single(l => l.ID == _episodeModel.SelectedLevel.ID);
            }
            else
            {
                _selectedLevel = Levels[0];
            }
        }

        public GameObject EpisodeSelectScreenPrefab
        {
            get { return _episodeModel.EpisodeSelectScreenPrefab; }
        }

        public SeriesUIModel Series { get; private set; }

        public string Subtitle_BabelID
        {
            get { return _episodeModel.Subtitle_BabelID; }
        }

        public int KillsToUnlock
        {
            get { return _episodeModel.Price; }
        }

        public LevelUIModel[] Levels { get; private set; }

        public LevelUIModel[] LevelsComplete
        {
            get { return Levels.Where(l => l.Completed).ToArray(); }
        }

        public LevelUIModel[] LevelsSkipped
        {
            get { return Levels.Where(l => l.Progress == Models.LevelProgressState.Skipped).ToArray(); }
        }

        public LevelUIModel SelectedLevel
        {
            get
            {
                // Returns null whenever the model has no selection, even though the cache still
                // holds the first level from construction.
                if (_episodeModel.SelectedLevel == null)
                {
                    return null;
                }

                // Comparing by ID on each read picks up a selection changed directly on the
                // episode model without going through SelectLevel.
                if (_selectedLevel.ID != _episodeModel.SelectedLevel.ID)
                {
                    // refresh to keep latest
                    _selectedLevel = Levels.First(l => l.ID == _episodeModel.SelectedLevel.ID);
                }

                return _selectedLevel;
            }
        }

        public CharacterUIModel DefaultCharacter { get; private set; }

        public WeaponUIModel DefaultWeapon { get; private set; }

        public bool IsHidden
        {
            get { return _episodeModel.IsHidden; }
        }

        public bool RequiresPurchase
        {
            get { return _episodeModel.RequiresPurchase; }
        }

        public UnlockViewState UnlockViewState
        {
            get
            {
                if (_episodeModel.Locked)
                {
                    return UnlockViewState.Locked;
                }

                return _episodeModel.ViewedUnlock == false ? UnlockViewState.PendingUnlock : UnlockViewState.Unlocked;
            }
        }

        /// <summary>
        /// Both locked and unfinished episodes read as Incomplete; a completed episode is
        /// PendingCompleted while the model's ViewedCompleted is false, and Completed after that.
        /// </summary>
        public CompleteViewState CompleteViewState
        {
            get
            {
                if (_episodeModel.Locked)
                {
                    return CompleteViewState.Incomplete;
                }

                if (_episodeModel.Completed == false)
                {
                    return CompleteViewState.Incomplete;
                }

                return _episodeModel.ViewedCompleted == false ? CompleteViewState.PendingCompleted : CompleteViewState.Completed;
            }
        }

        public string GetRandomFinalVictimText(Config.Gender gender)
        {
            return _episodeModel.GetRandomFinalVictimText(gender);
        }

        /// <summary>
        /// Both callbacks are required up front and throw if missing; on store success the save is
        /// triggered first, then analytics, then the caller's success callback with this model.
        /// </summary>
        public void Buy(System.Action<EpisodeUIModel> successCallback, System.Action failureCallback)
        {
            if (successCallback == null)
            {
                throw new Exception("No success callback for purchase episode");
            }
            if (failureCallback == null)
            {
                throw new Exception("No failure callback for purchase episode");
            }

            System.Action<object> storeSuccessCallback = (object output) =>
            {
                _episodeModel.Series.Game.TriggerSaveGame();

                // The episode's NumberInSet is reported, with the series' unlocked and purchased
                // episode counts each reduced by one after the store success; with 3 unlocked and
                // 2 purchased, 2 and 1 are sent.
                GameStateBehaviour.Instance.Analytics.BoughtEpisode(_episodeModel.NumberInSet, _episodeModel.Series.Episodes.Count(e => e.Locked == false) - 1, _episodeModel.Series.Episodes.Count(e => e.IsPurchased) - 1);

                successCallback.Invoke(this);
            };

            _episodeModel.Series.Game.Store.PurchaseEpisode(_episodeModel, storeSuccessCallback, failureCallback);
        }

        public void SelectLevel(LevelUIModel level)
        {
            if (level == null)
            {
                throw new ArgumentNullException("Level UI Model is null");
            }

            // Matching is by ID against this episode's own levels, so an ID not found here raises
            // ArgumentException, and duplicate IDs make SingleOrDefault throw.
            var levelModel = _episodeModel.Levels.SingleOrDefault(lvl => lvl.ID == level.ID);
            if (levelModel == null)
            {
                throw new ArgumentException("Could not find a level in this episode with the ID: " + level.ID);
            }

            // The model is updated before the cache, so if the model call throws, the cached
            // selection is left unchanged.
            _episodeModel.SelectLevel(levelModel);
            _selectedLevel = level;
        }

        public void UnlockSequenceViewed()
        {
            _episodeModel.UnlockViewed();
        }

        public void CompleteSequenceViewed()
        {
            _episodeModel.CompletedViewed();
        }
    }
}
