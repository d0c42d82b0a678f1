/*
 * Holds one episode's progress state, built from an EpisodeConfig: its levels, victim lists,
 * default character, purchase and viewed flags, and the selected level. Configure must run first,
 * because every config-backed member reads the stored config and Series depends on Parent.
 * LevelStarted and LevelEnded check that the level belongs to this episode, update the episode's
 * own state, then forward to the Series. Purchase, Unlock and RevokePurchase keep the episode's
 * lock state in step with its default character and with the game's last played episode. The save
 * logic writes the viewed and purchase flags plus the selected level's ID, and reading a save
 * restores them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameState.Persistence.Models;
using UnityEngine;

namespace GameState.Models
{
	/// <summary>
	/// Represents the game state for an episode.
	/// </summary>
	public class EpisodeModel : StructureModelBase, Interfaces.INonConsumable
	{
		/// <summary>
		/// Assigned only in Configure. Properties that read it throw a NullReferenceException if
		/// Configure has not run.
		/// </summary>
		private Config.EpisodeConfig _episodeConfig;

		public EpisodeModel()
		{
		}

		public GameObject EpisodeSelectScreenPrefab
		{
			get { return _episodeConfig._EpisodeSelectScreenPrefab; }
		}

		public bool AllLevelsCompleted
		{
			get
			{
				// All returns true for an empty Levels array, and so does AllLevelsPassed.
				// Completion in LevelEnded uses AllLevelsPassed, not this property.
				return Levels.All(l => l.Completed);
			}
		}

		public bool AllLevelsPassed
		{
			get
			{
				return Levels.All(l => l.ProgressState == LevelProgressState.Skipped || l.ProgressState == LevelProgressState.Won);
			}
		}

		public SeriesModel Series
		{
			// This cast throws if Parent is not a SeriesModel.
			get { return (SeriesModel)Parent; }
		}

		public LevelModel[] Levels { get; protected set; }

		public string Subtitle_BabelID { get; protected set; }

		public CharacterModel DefaultCharacter { get; protected set; }

		public WeaponModel DefaultWeapon
		{
			get { return DefaultCharacter.DefaultWeapon; }
		}

		public bool IsHidden { get; protected set; }

		public bool RequiresPurchase { get; protected set; }

		public bool IsPurchased { get; protected set; }

		public Config.VictimConfig[] RandomVictims { get; protected set; }

		public Config.VictimConfig[] SpecialVictims { get; protected set; }

		public bool ViewedUnlock { get; protected set; }

		public bool ViewedCompleted { get; protected set; }

		public LevelModel SelectedLevel { get; protected set; }

		/// <summary>
		/// Gets the achievement that triggers when this episode is complete
		/// </summary>
		public Config.Achievement CompletedAchievement
		{
			get
			{
				return _episodeConfig.CompletedAchievement;
			}
		}

		/// <summary>
		/// Gets the type of cop that appears in the epilogue minigames for this episode
		/// </summary>
		public Config.SmartCopType CopType
		{
			get
			{
				return _episodeConfig.CopType;
			}
		}

		/// <summary>
		/// Gets the final victim text for the given player gender.
		/// </summary>
		/// <param name="gender">Gender.</param>
		public string GetRandomFinalVictimText(Config.Gender gender)
		{
			// Any gender other than Female gets the male list.
			List<string> victimTexts = gender == Config.Gender.Female ? _episodeConfig.FemaleFinalVictimText : _episodeConfig.MaleFinalVictimText;
			if (victimTexts == null || victimTexts.Count == 0)
			{
				return null;
			}
			else
			{
				// Range with int arguments excludes the maximum, so a Count of 3 yields an index
				// of 0, 1 or 2.
				int idx = UnityEngine.Random.Range(0, victimTexts.Count);
				string selectedText = victimTexts[idx];
				return selectedText;
			}
		}

		public GameObject GetRandomBonusKillCinematic()
		{
			// An empty list returns null, but a null list would throw here.
			if(_episodeConfig.DefaultBonusKillCinematics.Count == 0) { return null; }
			int idx = UnityEngine.Random.Range(0, _episodeConfig.DefaultBonusKillCinematics.Count);
			GameObject cinematic = _episodeConfig.DefaultBonusKillCinematics[idx];
			return cinematic;
		}

		public void Purchase(bool isRestoring = false)
		{
			if (!Locked)
			{
				throw new Exception("Cannot purchase unlocked episode");
			}

			// IsPurchased is set before Unlock runs, so Unlock passes its purchase gate and skips
			// the body-count price check.
			IsPurchased = true;
			Unlock();
		}

		public void RevokePurchase()
		{
			// Episodes that need no purchase ignore revocation.
			if(RequiresPurchase == false) { return; }

			IsPurchased = false;
			Locked = true;
			DefaultCharacter.RevokePurchase();

			// If the revoked episode was the last one played, the game's selection moves to its
			// first episode.
			if (Series.Game.LastPlayedEpisode == this)
			{
				Series.Game.SelectFirstEpisode();
			}
		}

		public override void Unlock()
		{
			// An unpaid episode that needs a purchase stays locked whatever the body count.
			if (RequiresPurchase && !IsPurchased) { return; }
			
			// With a price of 50, a body count of 50 unlocks the episode and 49 does not.
			if (Series.Game.TotalBodyCount >= _episodeConfig.Price || IsPurchased)
			{
				base.Unlock();

				if (DefaultCharacter.Locked)
				{
					if (DefaultCharacter.RequiresPurchase)
					{
						DefaultCharacter.Purchase();
					}
					else
					{
						DefaultCharacter.Unlock();
					}
				}

				// The first level is unlocked and selected only the first time. If it is already
				// unlocked, SelectedLevel is left unchanged.
				if (Levels[0].Locked)
				{
					Levels[0].Unlock();
					SelectedLevel = Levels[0];
				}
			}
		}

		public void UnlockViewed()
		{
			if (Locked)
			{
				throw new Exception("Cannot mark viewed unlock on a locked episode");
			}

			ViewedUnlock = true;
			Series.Game.SetSaveFlag();
		}

		public void CompletedViewed()
		{
			if (Locked)
			{
				throw new Exception("Cannot mark viewed completed on a locked episode");
			}

			if (!Completed)
			{
				throw new Exception("Cannot mark viewed completed on an incomplete episode");
			}

			ViewedCompleted = true;
			Series.Game.SetSaveFlag();
		}

		public void SelectLevel(LevelModel level)
		{
			if (level == null)
			{
				throw new ArgumentNullException("Level to set on episode model is n");
			}

			if (level.Episode != this)
			{
				throw new ArgumentException("The level provided belongs to a different episode");
			}

			if (level.Locked)
			{
				throw new ArgumentException("The level provided is locked");
			}

			SelectedLevel = level;
		}

		public void LevelStarted(LevelModel levelModel)
		{
			if (levelModel.Episode != this)
			{
				throw new Exception("Episode was notified of start of another episode's level");
			}

			if (!Started)
			{
				Started = true;
				StartDate = DateTime.Now;
			}
			
			// Runs only for level number 1 when its NumTimesPlayed is exactly 1, so replays keep
			// the current weapon.
			if(levelModel.NumberInSet == 1 && levelModel.NumTimesPlayed == 1)
			{
				Series.Game.ChangeCurrentWeapon(DefaultWeapon);
			}

			Series.LevelStarted(levelModel);
		}

		public void LevelEnded(bool levelWon, bool levelSkipped, LevelModel levelModel)
		{
			if (levelModel.Episode != this)
			{
				throw new Exception("Episode was notified of completion of another episode's level");
			}

			// Select the next level, unlocking it if needed, unless the player quit the level
			if (levelWon || levelSkipped)
			{
				// IndexInSet is nullable, and a null index compares false and falls to the else
				// branch. With 5 levels, index 3 unlocks and selects index 4, while index 4 wraps
				// back to index 0.
				if (levelModel.IndexInSet + 1 < Levels.Length)
				{
					int nextLevelIndex = levelModel.IndexInSet.Value + 1;
					if (Levels[nextLevelIndex].Locked)
					{
						Levels[nextLevelIndex].Unlock();
					}
					// SelectLevel rejects locked levels, which is why the unlock comes first.
					SelectLevel(Levels[nextLevelIndex]);
				}
				else
				{
					SelectLevel(Levels[0]);
				}
			}

			// Completion is recorded once, so a later win does not overwrite CompleteDate.
			if (!Completed && AllLevelsPassed)
			{
				Completed = true;
				CompleteDate = DateTime.Now;
			}

			Series.LevelEnded(levelWon, levelSkipped, levelModel);
		}
		
		public LevelModel GetNextLevel(LevelModel level)
		{
			LevelModel nextLevel = null;
			// Returns null for the last level or for a null index.
			if (level.IndexInSet + 1 < Levels.Length)
			{
				nextLevel = Levels[level.IndexInSet.Value + 1];
			}
			
			return nextLevel;
		}

		protected override void Configure(Config.ConfigBase config, ModelBase parent, int? setIndex)
		{
			base.Configure(config, parent, setIndex);
			_episodeConfig = (Config.EpisodeConfig)config;

			Levels = CreateChildModels<Config.LevelConfig, LevelModel>(this, _episodeConfig.Levels);

			// RandomVictims is required from config, while SpecialVictims stays null when config
			// has none.
			RandomVictims = _episodeConfig.RandomVictims.ToArray();
			if (_episodeConfig.SpecialVictims != null)
			{
				SpecialVictims = _episodeConfig.SpecialVictims.ToArray();
			}
			
			Subtitle_BabelID = _episodeConfig.Subtitle_BabelID;
			// Relies on base.Configure having set Parent, since Series reads it. First throws if
			// no character has the configured ID.
			DefaultCharacter = Series.Game.AllCharacters.First(c => c.ID == _episodeConfig.DefaultCharacter.InternalID);
			IsHidden = _episodeConfig.IsHidden;
			RequiresPurchase = _episodeConfig.RequiresPurchase;
			IsPurchased = false;
			// Episodes unlocked by config start as already viewed.
			ViewedUnlock = !config.Locked;
			ViewedCompleted = false;

			if (!Locked)
			{
				SelectedLevel = Levels[0];
			}
		}

		protected override PersistStructureBase ToPersistStructureObject()
		{
			var persistObject = new PersistEpisode
			{
				ViewedUnlock = ViewedUnlock,
				ViewedCompleted = ViewedCompleted,
				IsPurchased = IsPurchased
			};

			// Stores null when nothing is selected, and the restore step below skips empty IDs.
			persistObject.CurrentLevelID = SelectedLevel != null ? SelectedLevel.ID : null;
			return persistObject;
		}

		protected override void FromPersistableObjectImplementation(PersistableObjectBase persistableObject)
		{
			base.FromPersistableObjectImplementation(persistableObject);

			PersistEpisode persistEpisode = (PersistEpisode)persistableObject;
			ViewedUnlock = persistEpisode.ViewedUnlock;
			ViewedCompleted = persistEpisode.ViewedCompleted;
			IsPurchased = persistEpisode.IsPurchased;
			if (!String.IsNullOrEmpty(persistEpisode.CurrentLevelID))
			{
				// First throws if the saved ID matches no level in this episode.
				SelectedLevel = Levels.First(l => l.ID == persistEpisode.CurrentLevelID);
			}
		}
	}
}
