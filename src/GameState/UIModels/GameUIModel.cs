/*
 * Wraps a GameModel in objects the UI can bind to, and routes UI actions back into that model. The
 * constructor builds wrapper arrays and lists once, in a fixed order: characters, weapons, series
 * (each series builds its own episodes), the flattened episode and level lists, and weapon packs.
 * Most properties read live values from the model on each call. Properties and methods that hand
 * back a character, weapon, level or episode map the model's object to the prebuilt wrapper by ID.
 * Actions such as purchases, trades, loot drops and bonus kills work the same way in reverse: they
 * look up the model object by ID, call the model, and convert what it returns back into wrappers.
 */
using GameState.Models;
using GameState.Models.CurrentDate;
using GameState.Models.Products;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameState.UIModels
{
    public class GameUIModel : UIModelBase
    {
        /// <summary>
        /// Holds the live game state. The wrapper collections are built from it only once, so they
        /// reflect what the model contained at construction.
        /// </summary>
        GameModel _gameModel;

        /// <summary>
        /// Holds the episodes of every series, in series order. It only contains what SeriesUIModel
        /// kept, which means hidden episodes are excluded.
        /// </summary>
        List<EpisodeUIModel> _allEpisodes;
        /// <summary>
        /// Holds the levels of those episodes followed by the daily levels. FindLevel, PlayingLevel
        /// and GetDailyDeathLevel search this list by ID.
        /// </summary>
        List<LevelUIModel> _allLevels;

        /// <summary>
        /// Records a choice made in the UI only. Setting SelectedCharacter does not change the
        /// model; UseCharacter is what does that.
        /// </summary>
        CharacterUIModel _selectedCharacter;

        #region Public Properties

        #region Structures

        public SeriesUIModel[] Series { get; private set; }

        public SeriesUIModel DefaultSeries { get; private set; }

        /// <summary>
        /// Looks up the model's playing level by ID. First throws if no wrapper has that ID, for
        /// example for a level whose episode was hidden and therefore never wrapped.
        /// </summary>
        public LevelUIModel PlayingLevel { get { return _gameModel.PlayingLevel == null ? null : _allLevels.First(l => l.ID == _gameModel.PlayingLevel.ID); } }

        /// <summary>
        /// This can be null if no episode has been played yet
        /// </summary>
        public EpisodeUIModel LastPlayedEpisode
        {
            get
            {
                // Uses the same ID lookup as PlayingLevel, so it throws if the model's episode was
                // never wrapped.
                return _gameModel.LastPlayedEpisode == null ? null : _allEpisodes.First(e => e.ID == _gameModel.LastPlayedEpisode.ID);
            }

        }

        #endregion

        #region Characters

        public CharacterUIModel[] Characters { get; private set; }

        public CharacterUIModel SelectedCharacter
        {
            get { return _selectedCharacter; }
            set { _selectedCharacter = value; }
        }

        /// <summary>
        /// Characters excludes hidden characters. If the model's current character is hidden, First
        /// throws.
        /// </summary>
        public CharacterUIModel CurrentCharacter { get { return Characters.First(c => c.ID == _gameModel.CurrentCharacter.ID); } }

        #endregion

        #region Weapons

        public WeaponUIModel[] Weapons { get; private set; }

        /// <summary>
        /// Weapons wraps every model weapon, so any current weapon the model reports has a wrapper.
        /// </summary>
        public WeaponUIModel CurrentWeapon { get { return Weapons.First(w => w.ID == _gameModel.CurrentWeapon.ID); } }

        public WeaponUIModel UnarmedWeapon { get; private set; }

        #endregion

        #region WeaponPacks

        public WeaponPackUIModel[] WeaponPacks { get; private set; }

        #endregion

        #region Store

        public bool ShowLevelSelect
        {
            get
            {
                // Development mode always shows level select.
                if (GameStateBehaviour.DevelopmentUseOnlyMuthafuckas.IsDevelopmentMode)
                {
                    return true;
                }

                // Returns true once any episode in the model is purchased. Otherwise it depends on
                // whether the first level of the first visible episode is completed. An empty
                // episode list makes the index throw.
                return _gameModel.AllEpisodes.Any(e => e.IsPurchased) ? true : _allEpisodes[0].Levels[0].Completed;
            }
        }

        public bool InAppPurchasingAvailable
        {
            // Requires both conditions: a store that is configured but not yet initialized reports
            // false.
            get { return _gameModel.Store.IsConfigured && _gameModel.Store.IsInitialized; }
        }

        #endregion

        #region Loot 

        public int TotalBodyCount { get { return _gameModel.TotalBodyCount; } }

        public bool IsLootDropPending { get { return _gameModel.Loot.IsLootDropPending; } }

        /// <summary>
        /// Computes Currency divided by LootUnlockAmount in float arithmetic, without clamping. For
        /// example, an unlock amount of 200 and currency of 50 give 0.25.
        /// </summary>
        public float NormalizedBloodlustFillAmount { get { return (1f / _gameModel.Loot.LootUnlockAmount * _gameModel.Loot.Currency); } }

        /// <summary>
        /// Reports a one-based level, so a LootDropCount of 0 shows as level 1.
        /// </summary>
        public int CurrentBloodlustLevel { get { return _gameModel.Loot.LootDropCount + 1; } }

        public bool IsDailyDeathLevelAvailable { get { return _gameModel.Daily.IsLevelAvailable; } }

        public int StreakLength { get { return _gameModel.Daily.StreakLength; } }

        public int CurrentStreak { get { return _gameModel.Daily.StreakCounter; } }

        public bool IsStreakFull { get { return _gameModel.Daily.IsStreakFull; } }

        #endregion

        #region Murder Marathon

        public int MurderMarathonTimesPlayed
        {
            get { return _gameModel.Loot.GrindTimesPlayed; }
        }

        public int MurderMarathonTotalKills
        {
            get { return _gameModel.Loot.GrindTotalKills; }
        }

        public int MurderMarathonHighestKillCount
        {
            get { return _gameModel.Loot.GrindHighScore; }
        }

        public float MurderMarathonDifficultyModifier
        {
            get { return _gameModel.Loot.GrindDifficultyModifier; }
        }

        public float MurderMarathonOneEashHitChance
        {
            get { return _gameModel.Loot.GrindOneEasyHitChance; }
        }

        public float MurderMarathonOneEashMinRoundsBeforeActive
        {
            get { return _gameModel.Loot.GrindOneEasyHitMinRoundsBeforeActive; }
        }

        #endregion

        public int TotalSecondsPlayed { get { return _gameModel.TotalSecondsPlayed; } }

        public bool CanPurchaseWeaponPacks
        {
            // Checks every consumable product, not only weapon packs. All returns true when there
            // are no products.
            get { return _gameModel.Store.ConsumableProducts.All(p => p.ReadyToSell); }
        }

        #endregion

        #region ctor

        public GameUIModel(GameModel model)
            : base(model)
        {
            _gameModel = model;

            // Skips hidden characters and keeps the model's order.
            Characters = _gameModel.AllCharacters.Where(c => !c.IsHidden).Select(c => new CharacterUIModel(c)).ToArray();

            Weapons = _gameModel.AllWeapons.Select(w => new WeaponUIModel(w)).ToArray();

            //structures
            Series = model.AllSeries.Select(s => new SeriesUIModel(this, s)).ToArray();

            // Must run after Series is assigned. First throws if the model's default series has no
            // wrapper.
            DefaultSeries = Series.First(s => s.ID == _gameModel.DefaultSeries.ID);

            // Throws if the unarmed weapon is missing from AllWeapons.
            UnarmedWeapon = Weapons.First(w => w.ID == _gameModel.UnarmedWeapon.ID);

            //Used for easy referencing and all episodes/levels
            _allEpisodes = Series.SelectMany(s => s.Episodes).ToList();
            // Depends on _allEpisodes, so this line must follow the line that builds it.
            _allLevels = _allEpisodes.SelectMany(e => e.Levels).ToList();
            // Builds daily levels with a null episode, because they belong to no series. Their
            // LevelType reports Daily. AddRange enumerates this deferred query once.
            var dailyLevelUIModels = _gameModel.Daily.Levels.Select(dl => new LevelUIModel(null, dl));
            _allLevels.AddRange(dailyLevelUIModels);

            // Keeps only consumable products that are weapon packs.
            WeaponPacks = _gameModel.Store.ConsumableProducts.OfType<WeaponPackProductModel>().Select(p => new WeaponPackUIModel(p)).ToArray();

            // Must come after Characters is assigned, because CurrentCharacter searches it.
            _selectedCharacter = this.CurrentCharacter;

        }

        #endregion

        #region Public Methods

        public void TrySaveGame()
        {
            // Saves only after something has set the model's save flag, as SetFlag does. Otherwise
            // the call does nothing.
            if (!_gameModel.IsSaveFlagged)
            {
                return;
            }

            _gameModel.TriggerSaveGame();
        }

        public GameObject GetRandomLevelKillCinematic()
        {
            // Converts the current weapon wrapper back to its model so the cinematic can be chosen
            // for that weapon.
            return _gameModel.GetRandomLevelKillCinematic(
                _gameModel.FindWeapon(this.CurrentWeapon.ID)
                );
        }

        public GameObject GetRandomBonusKillCinematic()
        {
            return _gameModel.GetRandomBonusKillCinematic();
        }

        public GameObject GetRandomBonusKillCinematicForCurrentWeapon()
        {
            return _gameModel.GetRandomBonusKillCinematicForCurrentWeapon();
        }


        public GameObject GetRandomBonusKillCinematicForWeapon(WeaponUIModel weapon)
        {
            var weaponModel = _gameModel.FindWeapon(weapon.ID);
           return _gameModel.GetRandomBonusKillCinematicForWeapon(weaponModel);
        }


        /// <summary>
        /// Lists flag names. GetFlag and SetFlag accept any string, so these values are not checked
        /// against it.
        /// </summary>
        public enum SerializableFlag
        {
            HasSeen_RatingSelect,
            HasSeen_MotherMessage_WeaponSelect_AutoTrade,
            CameraMode_Overhead,
        }

        public bool? GetFlag(string flagName)
        {

            // Returns three states: null means the flag was never set, as opposed to false.
            if (!_gameModel.Flags.ContainsKey(flagName))
            {
                return null;
            }

            return _gameModel.Flags[flagName];
        }

        public void SetFlag(string name, bool value)
        {
            // Adds the flag or overwrites it, then marks the game for saving so that the next
            // TrySaveGame persists it.
            _gameModel.Flags[name] = value;

            _gameModel.SetSaveFlag();
        }

        public LevelUIModel FindLevel(string levelID)
        {
            // Returns null when no level matches. SingleOrDefault throws if two levels share an
            // ID.
            return _allLevels.SingleOrDefault(l => l.ID == levelID);
        }

        public EpisodeUIModel FindEpisode(string episodeID)
        {
            return _allEpisodes.SingleOrDefault(e => e.ID == episodeID);
        }

        public WeaponUIModel FindWeapon(string weaponID)
        {
            return Weapons.SingleOrDefault(w => w.ID == weaponID);
        }

        public EpisodeUIModel GetDefaultEpisodeForCharacter(CharacterUIModel character)
        {
            // Returns the first episode whose default character matches, or null if none does.
            return _allEpisodes.FirstOrDefault(e => e.DefaultCharacter.ID == character.ID);
        }

        public void BuyWeaponPack(WeaponPackUIModel weaponPack, Action<WeaponUIModel[]> successCallback, Action failureCallback)
        {

            if (weaponPack == null)
            {
                throw new ArgumentNullException("Weapon Pack UI model is null");
            }

            // Adapts the store's untyped success result for the UI. It converts the weapon models
            // to wrappers, logs analytics, then calls the UI callback. The analytics step reads
            // PlayingLevel, so a level must be playing when the store succeeds. A level without an
            // episode is reported under the "dailyDeath" label. The failure callback is passed to
            // the store unchanged.
            Action<object> storeSuccessCallback = (object output) =>
            {

                // The store's output must be an enumerable of WeaponModel, otherwise this cast
                // throws.
                var outputWeapons = (IEnumerable<WeaponModel>)output;
                // FindWeapon returns null for unknown IDs, so an unknown weapon leaves a null
                // entry in the array.
                var weaponUIModels = outputWeapons.Select(w => FindWeapon(w.ID)).ToArray();

                //Analytics
                GameStateBehaviour.Instance.Analytics.BoughtWeaponPack(
                    weaponPack.StoreSKU,
                    weaponPack.LocalizedPriceString,
                    weaponPack.PackSize,
                    weaponPack.QuantityPurchased,
                    _gameModel.PlayingLevel.Episode != null ? _gameModel.PlayingLevel.Episode.ID : "dailyDeath",
                    _gameModel.PlayingLevel.ID,
                    _gameModel.GetCountUniqueOwnedWeapons(),
                    _gameModel.GetTotalAllWeaponQuantities(),
                    _gameModel.TotalSecondsPlayed);

                //Call UI success callback
                successCallback(weaponUIModels);
            };

            // Hands the purchase to the store by SKU. The result arrives later through the
            // callbacks.
            _gameModel.Store.PurchaseWeapons(weaponPack.StoreSKU, storeSuccessCallback, failureCallback);
        }

        public void RestorePurchases(Action<bool> callback, Action timeoutCallback)
        {
            if (callback == null)
            {
                // Only the result callback is required. A null timeout callback is passed on
                // unchecked.
                throw new Exception("Restore purchases callback is null");
            }

            // Without a behaviour instance, neither callback is ever called.
            if (GameStateBehaviour.Instance != null)
            {
                // Gives the store's restore 20 seconds before the timeout callback is used.
                GameStateBehaviour.Instance.RunCallbackMethodWithTimeout(_gameModel.Store.RestorePurchases, callback, timeoutCallback, 20f);
            }

        }

        public bool IsAnyProductPurchased()
        {
            return _gameModel.Store.IsAnyProductPurchased();
        }

        public LevelUIModel GetDailyDeathLevel()
        {
            if (!IsDailyDeathLevelAvailable)
            {
                // Callers should check IsDailyDeathLevelAvailable before calling this.
                throw new Exception("There is no daily death level available");
            }

            var dailyLevel = _gameModel.Daily.FindCurrentDailyLevel();

            // Single requires the current daily level to be one of the daily levels wrapped in the
            // constructor. A daily level added to the model afterwards would not be found.
            var levelUIModel = _allLevels.Single(l => l.ID == dailyLevel.ID);

            return levelUIModel;
        }

        /// <summary>
        /// Returns whatever the loot model says about extra currency for the last level run.
        /// </summary>
        public bool ShouldOfferAdNow()
        {
            if (_gameModel.Store.IsAnyProductPurchased())
            {
                return CheckIfExtraCurrencyAvailable() ? true : false;
            }

            return CheckIfExtraCurrencyAvailable();

        }

        public bool ShouldGiveExtraCurrencyNow()
        {
            return CheckIfExtraCurrencyAvailable();
        }

        public List<WeaponUIModel> GetStreakLoot()
        {
            // Ends the streak in the model and returns its reward. Each item must be a WeaponModel
            // or the cast below throws.
            var lootItems = _gameModel.Daily.FinishStreak();

            var weaponUiModels = new List<WeaponUIModel>();

            foreach (var lootItem in lootItems)
            {

                var weapon = (WeaponModel)lootItem;

                var weaponUiModel = this.Weapons.First(w => w.ID == weapon.ID);

                weaponUiModels.Add(weaponUiModel);

            }

            return weaponUiModels;
        }

        public BloodlustFillUIModel FinishBonusKill(bool won)
        {

            // Captures the currency before adding, so the fill model can show movement from the
            // old amount to the new one.
            var previousCurrency = _gameModel.Loot.Currency;

            var changeAmount = won ? _gameModel.Loot.WinAmount : _gameModel.Loot.LoseAmount;

            // Defaults to 1 when there is no behaviour instance, so the replay count passed on
            // becomes 0.
            int timesWonCurrentLevel = 1;
            if (GameStateBehaviour.Instance != null)
            {
                // The last level ID must resolve to a model level, otherwise reading NumTimesWon
                // throws.
                var previousLevel = _gameModel.FindLevel(GameStateBehaviour.Instance.LevelRunner.LastLevelID);
                timesWonCurrentLevel = previousLevel.NumTimesWon;
            }

            // Captured before AddCurrency, so the fill model receives the level the bar started
            // from.
            var previousMultiplierLevel = this.CurrentBloodlustLevel;

            // Passes the number of earlier wins as the replay count. A level won three times
            // passes 2, and a first win passes 0.
            var currencyAdded = _gameModel.Loot.AddCurrency(changeAmount, timesWonCurrentLevel - 1, _gameModel.Loot.ReplayLevelModifier);

            var bloodlustModel = new BloodlustFillUIModel(
                _gameModel.Loot.LootUnlockAmount,
                previousCurrency,
                currencyAdded,
                previousMultiplierLevel);

            return bloodlustModel;

        }

        public BloodlustFillUIModel WatchedAd()
        {
             
            var changeAmount = _gameModel.Loot.WatchAdAmount;

            var previousMultiplierLevel = this.CurrentBloodlustLevel;

            var previousCurrency = _gameModel.Loot.Currency;

            // Unlike FinishBonusKill, this passes no replay count or replay modifier.
            var currencyAdded = _gameModel.Loot.AddCurrency(changeAmount);

            var bloodlustModel = new BloodlustFillUIModel(
                _gameModel.Loot.LootUnlockAmount,
                previousCurrency,
                currencyAdded,
                previousMultiplierLevel
                );

            return bloodlustModel;

        }

        public BloodlustFillUIModel PlayedMurderMarathon(int numTimesWon)
        {
            // Like the other fill methods, this captures level and currency before the model
            // changes them.
            var previousMultiplierLevel = this.CurrentBloodlustLevel;

            var previousCurrency = _gameModel.Loot.Currency;

            // PlayedGrind updates the currency and the grind stats, and returns the currency added.
            var currencyAdded = _gameModel.Loot.PlayedGrind(numTimesWon);

            var bloodlustModel = new BloodlustFillUIModel(
                _gameModel.Loot.LootUnlockAmount,
                previousCurrency,
                currencyAdded,
                previousMultiplierLevel
                );

            // Analytics is skipped when there is no behaviour instance, but the currency has
            // already been added.
            if (GameStateBehaviour.Instance != null)
            {
                GameStateBehaviour.Instance.Analytics.PlayedMurderMarathon(numTimesWon, currencyAdded);
            }

            // Runs after the grind stats are updated, so achievements see the new totals.
            _gameModel.ReportAnyWonAchievements();

            return bloodlustModel;

        }

        public void UpdateCurrentDate()
        {
            IDate currentDate;

            // In mock mode, the daily model's own stored date is reused, so the day does not
            // advance. Otherwise a new DailyDate is used.
            if (GameStateBehaviour.DevelopmentUseOnlyMuthafuckas.IsUsingMockDate)
            {
                currentDate = new MockDate(_gameModel.Daily.Date.Year, _gameModel.Daily.Date.Month, _gameModel.Daily.Date.Day);
            }
            else
            {
                currentDate = new DailyDate();
            }

            _gameModel.Daily.UseDate(currentDate);
        }

        public void UseCharacter(CharacterUIModel character)
        {

            if (character == null)
            {
                throw new Exception("Character is null");
            }

            // Searches AllCharacters, which includes hidden characters. First throws if the ID is
            // unknown.
            var characterModel = _gameModel.AllCharacters.First(w => w.ID == character.ID);

            _gameModel.ChangeCurrentCharacter(characterModel);

        }

        public void UseWeapon(WeaponUIModel weapon)
        {

            if (weapon == null)
            {
                throw new Exception("Weapon is null");
            }

            var weaponModel = _gameModel.AllWeapons.First(w => w.ID == weapon.ID);

            _gameModel.ChangeCurrentWeapon(weaponModel);

        }

        public List<WeaponUIModel> GetWeaponLootDrop()
        {

            if (!IsLootDropPending)
            {
                // Returns null, not an empty list, when no drop is pending.
                return null;
            }

            // Cast is lazy: a non-weapon item throws only when the loop below reaches it.
            var weaponLoot = _gameModel.Loot.GetNextPendingLootDropItems().Cast<WeaponModel>();

            var weaponUIModels = new List<WeaponUIModel>();

            foreach (var weapon in weaponLoot)
            {

                // Single throws if the weapon has no wrapper.
                var weaponUiModel = this.Weapons.Single(w => w.ID == weapon.ID);

                weaponUIModels.Add(weaponUiModel);

            }

            return weaponUIModels;
        }

        public WeaponUIModel TradeWeapons(WeaponUIModel weapon1, WeaponUIModel weapon2, WeaponUIModel weapon3)
        {

            if (weapon1 == null ||
                weapon2 == null ||
                weapon3 == null)
            {
                throw new ArgumentNullException("One of the weapons to trade is null");
            }

            // Converts wrappers to models by ID. The results follow AllWeapons order, not argument
            // order. Passing the same weapon twice yields its model twice. The query is deferred
            // and runs inside DoTrade.
            var weaponModelsToTrade =
              _gameModel.AllWeapons
                  .Join(
                      new[] { weapon1, weapon2, weapon3 },
                      weaponModels => weaponModels.ID,
                      uiWeapons => uiWeapons.ID,
                      (weaponModels, uiWeapons) => weaponModels);

            var trade = new GameState.Loot.Trades.WeaponLootTrade(this._gameModel);

            // Performs the trade against the game model. The result must be a WeaponModel.
            var shinyNewWeapon = (WeaponModel)trade.DoTrade(weaponModelsToTrade.Cast<GameState.Loot.ILootItem>());

            var weaponUiModel = Weapons.First(w => w.ID == shinyNewWeapon.ID);

            return weaponUiModel;
        }

        #endregion

        #region Private Methods

        bool CheckIfExtraCurrencyAvailable()
        {
            // Stays null without a behaviour instance, and null is passed on to the loot model as
            // is.
            string levelID = null;

            if (GameStateBehaviour.Instance != null)
            {
                levelID = GameStateBehaviour.Instance.LevelRunner.LastLevelID;
            }

            return _gameModel.Loot.ShouldOfferExtraCurrency(levelID);
        }

        #endregion

    }

}
