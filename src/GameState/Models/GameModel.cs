/*
 * Holds the whole game state: it builds weapon, character, series, episode, level, loot, daily and
 * store models from GameConfig, then loads save data over them, tracks progress and play time, and
 * picks bonus-kill cinematics. NewGame must run first, because it calls Configure, which fills the
 * model arrays that lookups, ApplyPersistedGameState and saving depend on. State changes call
 * SetSaveFlag, and TriggerSaveGame later raises SaveTriggered once for all of them and clears the
 * flag. Social reporting is passed to the ISocial set by UseSocialLiasion and is skipped while it
 * is missing or disconnected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Config;
using Config.Store;
using GameState.Interfaces;
using GameState.Persistence;
using GameState.Persistence.Compressors;
using GameState.Persistence.Models;
using UnityEngine;

namespace GameState.Models
{
	public class GameModel : ModelBase
	{
		#region Events

		/// <summary>
		/// Raised only from TriggerSaveGame, and only when a save has been flagged since the last
		/// trigger.
		/// </summary>
		public event EventHandler SaveTriggered;

		#endregion Events

		#region Private Fields

		private GameConfig _gameConfig;
		/// <summary>
		/// Stays null until UseSocialLiasion is called; every social call is guarded by
		/// SocialAPIReady, so until then they do nothing.
		/// </summary>
		protected ISocial _socialLiaison;
		private IPurchaser _purchaser;

		/// <summary>
		/// Null until Configure or a load creates it; AddPlayTime tolerates null, but
		/// TotalSecondsPlayed and ToPersistableObject do not.
		/// </summary>
		private TimeTracker _playTimer;

		/// <summary>
		/// Turns fractional frame times into a whole-second counter, keeping the leftover fraction
		/// in _secondTimer.
		/// </summary>
		private class TimeTracker
		{
			#region Fields
			private float _secondTimer;
			#endregion

			#region Lifecycle
			public TimeTracker(int startSeconds)
			{
				TotalSeconds = startSeconds;
			}
			#endregion

			#region Methods
			/// <summary>
			/// Adds at most one second per call. Deltas 0.4 then 0.7 give 1.1, so TotalSeconds goes
			/// up by 1 and 0.1 carries over. A single delta of 2.5 adds one second and carries 1.5,
			/// which later calls use up.
			/// </summary>
			public void AddTime(float deltaTime)
			{
				_secondTimer += deltaTime;
				if (_secondTimer >= 1f)
				{
					_secondTimer -= 1f;
					TotalSeconds++;
				}
			}
			#endregion

			#region Computed Properties
			public int TotalSeconds { get; protected set; }
			#endregion
		}

		/// <summary>
		/// Pairs a prefab with its play count so candidates can be sorted by how often they have
		/// played.
		/// </summary>
		public class AnimationPlayCount
		{
			public int _count;
			public GameObject _prefab;

			public AnimationPlayCount(int count, GameObject prefab)
			{
				_count = count;
				_prefab = prefab;
			}
		}

		/// <summary>
		/// Play counts per cinematic prefab. They are kept in memory only and are not written by
		/// ToPersistableObject. Weapon-specific pools and default pools share this dictionary, so a
		/// prefab that appears in both keeps one count.
		/// </summary>
		private Dictionary<GameObject, int> _bonusKillPlayCountDictionary =
			new Dictionary<GameObject, int>();

		#endregion Private Fields

		#region Lifecycle

		/// <summary>
		/// Only stores its dependencies; the child models stay null until NewGame runs Configure.
		/// </summary>
		public GameModel(GameConfig gameConfig, IPurchaser purchaser)
		{
			if (gameConfig == null)
				throw new ArgumentNullException("Cannot create game state model with null game config");
			if (purchaser == null)
				throw new ArgumentNullException("Cannot create game state model with null purchaser");
			ID = "Game";
			_gameConfig = gameConfig;
			_purchaser = purchaser;
		}

		#endregion

		#region Computed Properties

		public int GameConfigVersion
		{
			get { return _gameConfig.GameConfigVersion; }
		}

		public CompressionType SaveFileCompressionType
		{
			get { return _gameConfig.SaveFileCompressionType; }
		}

		public string SaveGameFilename
		{
			get { return _gameConfig.SaveGameFilename; }
		}

		/// <summary>
		/// Set by SetSaveFlag and cleared by TriggerSaveGame after SaveTriggered has been raised.
		/// </summary>
		public bool IsSaveFlagged { get; private set; }
		public DateTime StartDate { get; protected set; }


		public SeriesModel[] AllSeries { get; protected set; }
        public EpisodeModel[] AllEpisodes { get; protected set; }
        public LevelModel[] AllEpisodicLevels { get; protected set; }
        public WeaponModel[] AllWeapons { get; protected set; }
		public WeaponModel[] FirstWeaponDropOptions { get; protected set;}
        public CharacterModel[] AllCharacters { get; protected set; }
        public LootModel Loot { get; protected set; }
        public DailyModel Daily { get; protected set; }
	    public StoreModel Store { get; protected set; }

	    /// <summary>
	    /// Returns 0 before Configure or when there are no characters; otherwise it sums each
	    /// character's BodyCount.
	    /// </summary>
	    public int TotalBodyCount
	    {
		    get
		    {
			    if (AllCharacters == null || AllCharacters.Length == 0)
				    return 0;
			    return AllCharacters.Sum(c => c.BodyCount);
		    }
	    }

	    public bool SocialAPIReady
	    {
		    get
		    {
			    return _socialLiaison != null && _socialLiaison.IsConnected;
		    }
	    }

		/// <summary>
		/// Reads the first series directly, so it throws before Configure or if the config has no
		/// series.
		/// </summary>
		public SeriesModel DefaultSeries
		{
			get { return AllSeries[0]; }
		}

		public CharacterModel CurrentCharacter { get; protected set; }
        public WeaponModel CurrentWeapon { get; protected set; }
		public WeaponModel UnarmedWeapon { get; protected set; }
		public LevelModel PlayingLevel { get; protected set; }
		public EpisodeModel LastPlayedEpisode { get; protected set; }
		public FinalKillConfig FinalKillConfig
		{
			get { return _gameConfig.FinalKillConfig; }
		}

        public int CompletedSeriesCount
        {
            get { return AllSeries.Count(s => s.Completed); }
        }

        public int CompletedEpisodeCount
        {
            get { return AllEpisodes.Count(c => c.Completed); }
        }

        public int CompletedLevelCount
        {
            get { return AllEpisodicLevels.Count(l => l.Completed); }
        }

        /// <summary>
        /// Builds a new list on every call, in Tier1, Tier2, Tier3 order, so callers can change it
        /// without side effects.
        /// </summary>
        public List<WeaponTier> WeaponTierOrder
        {
            get { return new List<WeaponTier>{WeaponTier.Tier1, WeaponTier.Tier2, WeaponTier.Tier3};}
        }

	    public string FemaleDefaultFinalVictimText
	    {
		    get { return _gameConfig.FemaleDefaultFinalVictimText; }
	    }
		public string MaleDefaultFinalVictimText
	    {
			get { return _gameConfig.MaleDefaultFinalVictimText; }
	    }

	    public Dictionary<string, bool> Flags { get; protected set; }

	    public AppRatingChoice AppRatingChoice { get; protected set; }

	    /// <summary>
	    /// Throws if read before Configure or a load has created the timer.
	    /// </summary>
	    public int TotalSecondsPlayed
	    {
		    get { return _playTimer.TotalSeconds; }
	    }

        #endregion

        #region Base Methods

        #region Public

        /// <summary>
        /// Does nothing when the social API is not ready; the achievement is not stored for later
        /// here.
        /// </summary>
        public void ReportUniqueAchievement(AchievementType achievementType, bool queueAchievement = false)
		{
			if (SocialAPIReady)
			{
				_socialLiaison.ReportUniqueAchievement(achievementType, queueAchievement);
			}
		}

		public void ReportAnyWonAchievements()
		{
			if (SocialAPIReady)
			{
				_socialLiaison.ReportAnyWonAchievements();
			}
		}
		public void ReportLeaderboardScore(LeaderboardType leaderboardType, int score)
		{
			if (SocialAPIReady)
			{
				_socialLiaison.ReportLeaderboardScore(leaderboardType, score);
			}
		}

		

		/// <summary>
		/// Counts weapons that are unlocked and held at least once; quantities above 1 still count
		/// once.
		/// </summary>
		public int GetCountUniqueOwnedWeapons()
		{
			return AllWeapons.Count(w => (w.Locked == false) && (w.Quantity> 0));
		}

		public int GetTotalAllWeaponQuantities()
		{
			return AllWeapons.Sum(w => w.Quantity);
		}

	    /// <summary>
	    /// Chooses by gender alone: Female gets the female text and every other value gets the male
	    /// text.
	    /// </summary>
	    public string GetRandomFinalVictimText(Gender gender)
	    {
		    return gender == Gender.Female ? FemaleDefaultFinalVictimText : MaleDefaultFinalVictimText;
	    }

		/// <summary>
		/// Draws only from the weapon's own AnimationPrefabs, with no fallback to the config pools.
		/// </summary>
		public GameObject GetRandomLevelKillCinematic(WeaponModel weapon)
		{
			return GetLeastPlayedRandomBonusKillCinematic(weapon.AnimationPrefabs);
		}

		/// <summary>
		/// Returns null when no default cinematics are configured; otherwise it draws from a copy
		/// of the list.
		/// </summary>
		public GameObject GetRandomBonusKillCinematic()
		{
			if (_gameConfig.DefaultBonusKillCinematics == null || _gameConfig.DefaultBonusKillCinematics.Count == 0)
				return null;
			return GetLeastPlayedRandomBonusKillCinematic(_gameConfig.DefaultBonusKillCinematics.ToArray());
		}

		public GameObject GetRandomBonusKillCinematicForCurrentWeapon()
		{
			return GetRandomBonusKillCinematicForWeapon(CurrentWeapon);
		}

		public void SelectFirstEpisode()
		{
			LastPlayedEpisode = AllEpisodes[0];
		}

		/// <summary>
		/// Uses the weapon's own bonus-kill animations when it has any, and otherwise the config
		/// pool for its WeaponType. Unique weapons, weapon types not in the switch, and empty pools
		/// all log an error and return null.
		/// </summary>
		public GameObject GetRandomBonusKillCinematicForWeapon(WeaponModel weapon)
		{
			BonusKillInfo[] animationList = null;

			if (weapon.BonusKillAnimations.Length > 0)
			{
				animationList = weapon.BonusKillAnimations;
			}
			else
			{
				switch (weapon.Type)
				{
						case WeaponType.Unarmed:
							animationList = _gameConfig.WeaponTypeBonusKillConfig.Unarmed.ToArray();
							break;
						case WeaponType.Blade:
							animationList = _gameConfig.WeaponTypeBonusKillConfig.Blade.ToArray();
							break;
						case WeaponType.Blunt:
							animationList = _gameConfig.WeaponTypeBonusKillConfig.Blunt.ToArray();
							break;
						case WeaponType.FistWeapon:
							animationList = _gameConfig.WeaponTypeBonusKillConfig.Fist.ToArray();
							break;
						case WeaponType.SmallWeapon:
							animationList = _gameConfig.WeaponTypeBonusKillConfig.SmallWeapon.ToArray();
							break;
						case WeaponType.Spear:
							animationList = _gameConfig.WeaponTypeBonusKillConfig.Spear.ToArray();
							break;
						case WeaponType.Unique:
							Debug.LogError("No generic animations for Unique weapon types");
							return null;
				}
			}

			if (animationList == null || animationList.Length <= 0)
			{
				Debug.LogError("No animations to choose from");
				return null;
			}

			// Only the prefabs are needed, because play counts are tracked per prefab.
			List<GameObject> prefabList = new List<GameObject>();
			foreach (var info in animationList)
			{
				prefabList.Add(info.Prefab);
			}
			return GetLeastPlayedRandomBonusKillCinematic(prefabList.ToArray());
		}

		/// <summary>
		/// Gives each candidate its play count (0 if never played, because TryGetValue sets its out
		/// value to 0), sorts ascending, keeps those tied at the minimum, and picks one at random.
		/// Example: counts A=2, B=0, C=0 sort to B, C, A; B or C is picked, and the pick's count
		/// becomes 1. A prefab listed twice appears twice among the ties, which doubles its chance.
		/// </summary>
		private GameObject GetLeastPlayedRandomBonusKillCinematic(GameObject[] items)
		{
			var animationPlayCounts = new List<AnimationPlayCount>();
			foreach (var item in items)
			{
				int playCount = 0;
				_bonusKillPlayCountDictionary.TryGetValue(item, out playCount);
				animationPlayCounts.Add(new AnimationPlayCount(playCount, item));
			}
			animationPlayCounts.Sort(SortByPlayCount);

			var itemsWithSameCount = new List<AnimationPlayCount>();
			foreach (var item in animationPlayCounts)
			{
				// After the ascending sort the first entry holds the minimum, so this test keeps
				// exactly the entries tied with it.
				if (item._count <= animationPlayCounts[0]._count)
				{
					itemsWithSameCount.Add(item);
				}
			}

			// Unity's integer Range excludes the upper bound, so the index always falls within the
			// tied list.
			var randomIndex = UnityEngine.Random.Range(0, itemsWithSameCount.Count);

			AnimationPlayCount lowestPlayedItem = itemsWithSameCount[randomIndex];
			// Increments the count so the next draw favors the prefabs not yet played.
			_bonusKillPlayCountDictionary[lowestPlayedItem._prefab] = lowestPlayedItem._count + 1;

			return lowestPlayedItem._prefab;
		}

		private static int SortByPlayCount(AnimationPlayCount left, AnimationPlayCount right)
		{
			return left._count.CompareTo(right._count);
		}

		/// <summary>
		/// Flags a save only when the choice actually changes.
		/// </summary>
		public void UpdateRatingChoice(AppRatingChoice choice)
	    {
		    if (choice != AppRatingChoice)
		    {
				AppRatingChoice = choice;
			    SetSaveFlag();
		    }
	    }

        /// <summary>
        /// Rejects null and locked characters by throwing. It does not flag a save.
        /// </summary>
        public void ChangeCurrentCharacter(CharacterModel character)
        {
            if (character == null)
            {
                throw new Exception("Character Model is null");
            }
            if (character.Locked == true)
            {
                throw new Exception("Cannot use a Locked character");
            }

            CurrentCharacter = character;
        }

        /// <summary>
        /// Unlike ChangeCurrentCharacter, this does not check Locked. It equips the weapon after it
        /// becomes current, and it does not flag a save.
        /// </summary>
        public void ChangeCurrentWeapon(WeaponModel weapon)
        {
            if (weapon == null)
            {
                throw new Exception("Weapon Model is null");
            }

            CurrentWeapon = weapon;
			CurrentWeapon.Equip();   
        }

        /// <summary>
        /// Ignores null. Daily levels become the playing level but leave LastPlayedEpisode
        /// unchanged, so returning from a daily level keeps the episodic position.
        /// </summary>
        public void SetPlayingLevel(LevelModel level)
        {
            if (level == null)
            {
                return;
            }

            PlayingLevel = level;
        	
			if (!(level is DailyLevelModel))
			{
				LastPlayedEpisode = level.Episode;
			}
		}

        public void LevelStarted(LevelModel levelModel)
        {
            //if the game state was restarted, the playing level may be 
            //initialized to a default level. The next level we play may not
            //be the playing level, so setting it here when the level is loaded
            //and before the level results are set will prevent the default
            //playing level from getting saved as the playing level for the current
            //level that was played when we exited the app prematurely
            if (PlayingLevel == null || PlayingLevel.ID != levelModel.ID)
            {
                SetPlayingLevel(levelModel);
            }

            // Always flags a save, so this throws if the game state is not configured.
            SetSaveFlag();
        }

        /// <summary>
        /// Moves the level pointer forward. After the last level of an episode PlayingLevel becomes
        /// null; after a win or skip it moves to the next level, unlocking it if needed; after a
        /// loss it stays on the same level so the player replays it. Throws if no level is playing.
        /// </summary>
        public void LevelEnded(bool levelWon, bool levelSkipped, LevelModel levelModel)
        {
            if (PlayingLevel == null)
            {
                throw new Exception("Current Level is null");
            }

            var currentEpisode = PlayingLevel.Episode;
            if (PlayingLevel.IsLastInEpisode)
            {
                PlayingLevel = null;
            }

            //only give the player a new level in the episode when beating a level
            //make them replay the last level until they can beat it
            else if (levelWon || levelSkipped)
            {
                // This branch runs only for levels that are not last in their episode, so a next
                // level is expected to exist.
                var nextLevel = currentEpisode.GetNextLevel(PlayingLevel);
                if (nextLevel.Locked)
                {
                    nextLevel.Unlock();
                }
                PlayingLevel = nextLevel;
            }

            SetSaveFlag();

            if (SocialAPIReady)
            {
                _socialLiaison.ReportAnyWonAchievements();
            }
        }

        /// <summary>
        /// Searches episodic levels first and falls back to the daily model. A daily result is
        /// accepted only if its ID matches exactly; otherwise the method returns null.
        /// </summary>
        public LevelModel FindLevel(string levelID)
        {
            LevelModel model = AllEpisodicLevels.FirstOrDefault(l => l.ID == levelID);
	        if (model == null)
	        {
		        var dailyLevel = Daily.FindLevel(levelID);
		        if (dailyLevel != null && levelID == dailyLevel.ID)
		        {
			        model = dailyLevel;
		        }
	        }

            return model;
        }

        /// <summary>
        /// Returns null when no weapon has this ID; FindEpisode and FindCharacter below behave the
        /// same way.
        /// </summary>
        public WeaponModel FindWeapon(string weaponID)
        {
            var model = AllWeapons.FirstOrDefault(w => w.ID == weaponID);
            return model;
        }

        public EpisodeModel FindEpisode(string episodeID)
        {
            EpisodeModel model = AllEpisodes.FirstOrDefault(e => e.ID == episodeID);
            return model;
        }

        public CharacterModel FindCharacter(string characterID)
        {
            CharacterModel model = AllCharacters.FirstOrDefault(c => c.ID == characterID);
            return model;
        }

        /// <summary>
        /// Needs NewGame to have run first, because loading fills existing models and does not
        /// create them. DLC purchases are verified only after all states load; any failure is
        /// logged and rethrown unchanged.
        /// </summary>
        public void ApplyPersistedGameState(PersistGameState saveGameData)
        {
            if (saveGameData == null)
            {
                throw new Exception("Save Game Data cannot be null");
            }
            
            try
            {
	            LoadModelStates(saveGameData);
	            Store.TryVerifyDLCPurchases();
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Only marks state as dirty; the save happens when TriggerSaveGame is called.
        /// </summary>
        public void SetSaveFlag()
        {
            if (IsConfigured == false)
            {
                throw new Exception("Cannot set save game flag before game state is configured");
            }

            IsSaveFlagged = true;
        }

        /// <summary>
        /// Raises SaveTriggered only when flagged, then clears the flag. If a handler throws, the
        /// flag stays set and the next trigger tries again.
        /// </summary>
        public void TriggerSaveGame()
        {
            if (IsConfigured == false)
            {
                throw new Exception("Cannot save the game before game state is configured");
            }

            if (IsSaveFlagged == false)
            {
                return;
            }

            if (SaveTriggered != null)
            {
                SaveTriggered(this, new EventArgs());
            }
            
            IsSaveFlagged = false;
        }

        /// <summary>
        /// Configure builds default state; for a loaded game, ApplyPersistedGameState then
        /// overwrites StartDate with the saved one.
        /// </summary>
        public void NewGame()
        {
            Configure();
            StartDate = DateTime.Now;
        }

		/// <summary>
		/// Changes the caller's unlockedWeapons dictionary. The first episode's default weapon
		/// loses one from its count, so a count of 3 leads to 2 increments. The unarmed weapon is
		/// removed entirely. Each listed weapon is unlocked even if its count is 0 or less. Single
		/// throws on any unknown ID. Locked episodes and characters are bought with isRestoring
		/// set.
		/// </summary>
		public void RestoreProgress(Dictionary<string, int> unlockedWeapons, string[] purchasedEpisodeIDs, string[] purchasedCharacterIDs)
		{
			var firstEpisodeWeaponID = AllEpisodes[0].DefaultWeapon.ID;

			//first episode gives you its default weapon for free. Do not give it twice.
			if (unlockedWeapons.ContainsKey(AllEpisodes[0].DefaultWeapon.ID))
			{
				unlockedWeapons[firstEpisodeWeaponID]--;
			}

			var unarmedWeaponId = _gameConfig.UnarmedWeapon.InternalID;
			if (unlockedWeapons.ContainsKey(unarmedWeaponId))
				unlockedWeapons.Remove(unarmedWeaponId);

			foreach (var weaponID in unlockedWeapons.Keys)
			{
				var weapon = AllWeapons.Single(w => w.ID == weaponID);
				if (weapon.Locked)
				{
					weapon.Unlock();
				}

				for (int i = 0; i < unlockedWeapons[weaponID]; i++)
				{
					weapon.IncrementQuantity();
				}
			}

			foreach (var episodeID in purchasedEpisodeIDs)
			{
				var episode = AllEpisodes.Single(e => e.ID == episodeID);
				if (episode.Locked)
				{
					episode.Purchase(isRestoring: true);
				}

			}

			foreach (var characterID in purchasedCharacterIDs)
			{
				var character = AllCharacters.Single(c => c.ID == characterID);
				if (character.Locked)
				{
					character.Purchase(isRestoring: true);
				}

			}

		}

        /// <summary>
        /// Needs Flags, CurrentCharacter, CurrentWeapon and the play timer to be set, so it works
        /// only after Configure. LastPlayedEpisode may be null, and Started is always written as
        /// true.
        /// </summary>
        public override PersistableObjectBase ToPersistableObject()
        {
            PersistBool[] persistedFlags = Flags.Select(
				f => new PersistBool{ Name = f.Key, Value = f.Value}).ToArray();

            return new PersistGame
                {
                    ID = ID,
                    GameConfigVersion = _gameConfig.GameConfigVersion,
                    Started = true,
                    StartDate = StartDate,
                    CurrentCharacterID = CurrentCharacter.ID,
                    CurrentWeaponID = CurrentWeapon.ID,
                    LastPlayedEpisodeID = LastPlayedEpisode != null ? LastPlayedEpisode.ID : null, 
                    Flags = persistedFlags,
                    AppRatingChoice = (int)AppRatingChoice,
					TotalSecondsPlayed = _playTimer.TotalSeconds
				};
        }

	    /// <summary>
	    /// Safe to call every frame before configuration; time before the timer exists is dropped.
	    /// </summary>
	    public void AddPlayTime(float deltaTime)
	    {
		    if (_playTimer != null)
		    {
			    _playTimer.AddTime(deltaTime);
		    }
	    }
		
		/// <summary>
		/// A new liaison either resets achievements or reports any already won, never both.
		/// </summary>
		public void UseSocialLiasion(ISocial socialLiaison, bool resetAchievements)
		{
			if (socialLiaison == null)
				throw new NullReferenceException("Cannot use a null social liaison in the game model");

			_socialLiaison = socialLiaison;

			if (resetAchievements)
			{
				_socialLiaison.ResetAchievements();
			}
			
			else
			{
				_socialLiaison.ReportAnyWonAchievements();
			}
		}

        #endregion

        #region Protected

		/// <summary>
		/// Runs when the base loader hands over this model's own record, after the child models
		/// have loaded. First throws if a saved character, weapon or episode ID no longer exists.
		/// Null saved flags keep the dictionary made by Configure. An undefined rating value falls
		/// back to Pending. The timer restarts from whole saved seconds, so any fraction is lost.
		/// </summary>
		protected override void FromPersistableObjectImplementation(PersistableObjectBase persistableObject)
		{
			var persistedGame = (PersistGame) persistableObject;

			StartDate = persistedGame.StartDate;

			CurrentCharacter = AllCharacters.First(c => c.ID == persistedGame.CurrentCharacterID);

			CurrentWeapon = AllWeapons.First(w => w.ID == persistedGame.CurrentWeaponID);

			if (string.IsNullOrEmpty(persistedGame.LastPlayedEpisodeID) == false)
			{
				LastPlayedEpisode = AllEpisodes.First(e => e.ID == persistedGame.LastPlayedEpisodeID);
			}

			if (persistedGame.Flags != null)
			{
				// ToDictionary throws if the save holds two flags with the same name.
				Flags = persistedGame.Flags.ToDictionary(f => f.Name, f => f.Value);
			}

		    if (Enum.IsDefined(typeof (AppRatingChoice), persistedGame.AppRatingChoice))
		    {
			    AppRatingChoice = (AppRatingChoice)persistedGame.AppRatingChoice;
		    }
		    else
		    {
			    AppRatingChoice = AppRatingChoice.Pending;
		    }

		    _playTimer = new TimeTracker(persistedGame.TotalSecondsPlayed);
		}

        #endregion

        #region Private

        /// <summary>
        /// Builds all models from config, in order. Episodes and levels are flattened from series
        /// after the series exist. Unlocked weapons get a quantity of 1. The first level of the
        /// first episode becomes the playing level. IsConfigured is set before the store is
        /// created, and play time starts at 0.
        /// </summary>
        private void Configure()
        {
            AllWeapons = CreateChildModels<WeaponConfig, WeaponModel>(this, _gameConfig.WeaponList.AllWeapons);
	        // Keeps the weapons whose IDs appear in the config drop list, in AllWeapons order;
	        // config entries with no matching weapon are skipped.
	        FirstWeaponDropOptions = AllWeapons.Where(w => _gameConfig.WeaponList.FirstWeaponDropOptions.Any(o => o.InternalID == w.ID)).ToArray();
            AllCharacters = CreateChildModels<CharacterConfig, CharacterModel>(this, _gameConfig.Characters);
            AllSeries = CreateChildModels<SeriesConfig, SeriesModel>(this, _gameConfig.Series);
            Loot = CreateChildModels<LootConfig, LootModel>(this, new[] {_gameConfig.Loot}).First();
	        Daily = CreateChildModels<DailyConfig, DailyModel>(this, new[] {_gameConfig.Daily}).First();

            AllEpisodes = AllSeries.SelectMany(s => s.Episodes).ToArray();
            AllEpisodicLevels = AllEpisodes.SelectMany(c => c.Levels).ToArray();

	        CurrentCharacter = AllSeries[0].Episodes[0].DefaultCharacter;
            foreach (var weapon in AllWeapons)
            {
                if (weapon.Locked == false)
                {
                    weapon.IncrementQuantity();
                }
            }

            CurrentWeapon = AllWeapons.First(w => w.ID == _gameConfig.StartingWeapon.InternalID);

			UnarmedWeapon = AllWeapons.First(w => w.ID == _gameConfig.UnarmedWeapon.InternalID);

            PlayingLevel = AllSeries[0].Episodes[0].Levels[0];

            IsConfigured = true;

			Store = CreateChildModels<StoreConfig, StoreModel>(this, new []{_gameConfig.Store}).First();
			Store.Initialize(_purchaser);
			Flags = new Dictionary<string, bool>();
			_playTimer = new TimeTracker(0);
		}

        /// <summary>
        /// Loads child states in order: series, episodes, levels, weapons, characters, then loot,
        /// daily, store, and this model last. Any unmatched ID stops the load with an exception.
        /// Loot, daily and store records get their config IDs before loading, so the IDs stored in
        /// the save are not used for them.
        /// </summary>
        private void LoadModelStates(PersistGameState saveGameData)
        {
            if (saveGameData == null)
                throw new Exception ("No save game data to verify");

            var checkResults = new Action<LoadObjectResult[]>((results) =>
                    {
                        if (results.Any(r => r.Matched == false))
                        {
                            // Joins the unmatched IDs with commas; IDs "a" and "b" produce "Failed
                            // setup for IDs: a, b".
                            var exceptionIDs = results.Where(e => e.Matched == false).Select(e => e.ID).Aggregate((a,b)=>string.Format("{0}, {1}",a,b));

                            throw new Exception("Failed setup for IDs: " + exceptionIDs);
                        }
                    });

            checkResults(LoadChildModelState(saveGameData.Series, AllSeries, false));
            checkResults(LoadChildModelState(saveGameData.Episodes, AllEpisodes, false));
            checkResults(LoadChildModelState(saveGameData.Levels, AllEpisodicLevels, false));
            checkResults(LoadChildModelState(saveGameData.Weapons, AllWeapons, true));
            checkResults(LoadChildModelState(saveGameData.Characters, AllCharacters, true));

			saveGameData.Loot.ID = _gameConfig.Loot.InternalID;
			Loot.FromPersistableObject(saveGameData.Loot);

			saveGameData.Daily.ID = _gameConfig.Daily.InternalID;
			Daily.FromPersistableObject(saveGameData.Daily);

			saveGameData.Store.ID = _gameConfig.Store.InternalID;
			Store.FromPersistableObject(saveGameData.Store);

            FromPersistableObject(saveGameData.Game);
        }

        #endregion

        #endregion

    }
}
