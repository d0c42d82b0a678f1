using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Config;
using GameState.Mocks;
using GameState.Persistence;
using UnityEngine;
using Sirenix.OdinInspector;
using GameState.Connect;
using GameState.Interfaces;
using GameState.Levels;
using GameState.Models;
using AnalyticsClient;
using GameState.GameSettings;
using Purchasing;
using Purchasing.Steam;
using Victims;

namespace GameState
{
	using UnityEngine.Assertions;
	using UnityEngine.SceneManagement;
	using Connect.Achievements;
	using Persistence.Compressors;
	using UIModels;
	using Models.CurrentDate;
	/// <summary>
	/// Central game-state singleton. Awake keeps only the first instance and destroys any later
	/// copy, so Instance and DevelopmentUseOnlyMuthafuckas always refer to the same object.
	/// </summary>
	public class GameStateBehaviour : MonoBehaviour, IGameState, IDevelopment
	{
		/// <summary>
		/// Inspector toggles for development. The unlock and complete options run only when
		/// DevelopmentMode is on and a saved state is being restored.
		/// </summary>
		public bool DevelopmentMode;
		public bool CompleteEverything;
		public bool CompleteEpisodeToLvl12;
		/// <summary>
		/// Number of leading episodes whose levels CompleteEpisodeToLvl12 marks complete. With 1,
		/// only the first episode is touched.
		/// </summary>
		public int EpisodeToComplete = 1;
		public bool ResetAchievements;
		public bool DisableTutorialMessages;
		public bool AlwaysStartNewGame;
		public bool AlwaysUseDefaultSettings;
		public bool UseMockDate;
		public bool UseMockPurchaser;
		public bool PurchaseInterfacesDisabled;
		public bool DisableUIWorkFlow;

		[Space(20)] public SteamIAPPurchaserBehaviour SteamPurchaser;
		[Space(10)] public UnityCloudBuildManifestBehaviour UnityCloudBuildManifest;
		[Space(10)] public LevelRunnerBase GameLevelRunner;
		[Space(10)] public bool UseMock;
		public GameStateMockBase MockGameState;
		public LevelRunnerBase MockLevelRunner;
		protected GameModel _gameModel;
		protected SaveGameMechanics _saveGameMechanics;
		public ICompressor SaveGameCompressor { get; protected set; }
		[SerializeField] private bool _showFPS;
		private bool _initCompleted;
		private bool _usingMockDate;
		public GameUIModel UIGameModel { get; protected set; }
		public ILevelRunner LevelRunner { get; protected set; }

		public bool MobileUI => false;

		bool IGameState.DisablePurchaseInterfaces => PurchaseInterfacesDisabled;

		bool IGameState.ShowFPS => _showFPS;

		public bool ShowLog
		{
			get
			{
				return false;
			}
		}

		public static IGameState Instance;	//Instance of IGameState that will return a GameStateBehaviour
		public static IDevelopment DevelopmentUseOnlyMuthafuckas;
		public ISocial SocialLiaison { get; protected set; }
		FinalKillConfig IGameState.FinalKillConfig => _gameModel.FinalKillConfig;
		public AppRatingChoice AppRatingChoice => _gameModel.AppRatingChoice;
		public SettingsBundle Settings { get; protected set; }
		public AnalyticsClientManager Analytics { get; protected set; }

		public UnityCloudBuildManifestInfo UnityCloudBuildManifestInfo
		{
			get
			{
				return UnityCloudBuildManifest.ManifestInfo;
			}
		}

		#region Public Methods
		/// <summary>
		/// Single throws when no episode or more than one episode matches episodeID, so the ID must
		/// exist exactly once.
		/// </summary>
		public VictimDesign GetVictimDesign(string episodeID, int? victimID = null)
		{
			var episode = _gameModel.AllEpisodes.Single(e => e.ID == episodeID);
			VictimPicker picker = new VictimPicker();
			var design = picker.PickVictimDesign(episode.RandomVictims, episode.SpecialVictims, victimID);
			return design;
		}

		public VictimDesign GetDailyVictimDesign(int? victimID = null)
		{
			VictimPicker picker = new VictimPicker();
			var design = picker.PickVictimDesign(_gameModel.Daily.RandomVictims, _gameModel.Daily.SpecialVictims, victimID);
			return design;
		}

		public void NewGame(bool forceMockPurchaser = false)
		{
			IPurchaser purchaser;

			// Either flag switches to the mock purchaser. The mock takes its behaviour from a
			// MockPurchaserBehaviour component on this same GameObject.
			if (UseMockPurchaser || forceMockPurchaser == true)
			{
				purchaser = new MockPurchaser()
				{
					MockBehaviour = gameObject.GetComponent<MockPurchaserBehaviour>()
				};
			}
			else
			{
				purchaser = SteamPurchaser;
			}

			// create a new game state that can be restored
			_gameModel = new GameModel(StartGameBehaviour.Instance.GameConfig, purchaser);
			_gameModel.NewGame();
			// The save mechanics are rebuilt here, so they always track the model that was just
			// created.
			_saveGameMechanics = new SaveGameMechanics(_gameModel, true);
		}

		public void EnableCloudSync()
		{
		}

		public void ResetProgress()
		{
			// create a new game state and preserve some things
			var ownedWeapons = _gameModel.AllWeapons.Where(w => w.Locked == false).ToDictionary(w => w.ID, w => w.Quantity);
			var purchasedEpisodes = _gameModel.AllEpisodes.Where(e => e.IsPurchased == true).Select(e => e.ID).ToArray();
			var purchasedCharacters = _gameModel.AllCharacters.Where(c => c.IsPurchased == true).Select(c => c.ID).ToArray();

			// The reset model is built with a mock purchaser. It exists only to write a clean
			// save, and the live model is replaced by reloading from disk.
			var resetGameModel = new GameModel(StartGameBehaviour.Instance.GameConfig, new MockPurchaser());
			resetGameModel.NewGame();
			resetGameModel.RestoreProgress(ownedWeapons, purchasedEpisodes, purchasedCharacters);
			// The reset points play at the first level and default character of the first episode
			// in the default series, so that series needs at least one episode with one level.
			resetGameModel.SetPlayingLevel(resetGameModel.DefaultSeries.Episodes[0].Levels[0]);
			resetGameModel.ChangeCurrentCharacter(resetGameModel.DefaultSeries.Episodes[0].DefaultCharacter);

			// save instantly
			SaveLocally(resetGameModel);

			// update the UI immediately
			UIGameModel.SelectedCharacter = UIGameModel.Characters.First(c => c.ID == resetGameModel.CurrentCharacter.ID);

			// reset things
			if (LevelRunner.State == LevelState.Paused)
				LevelRunner.Leave();

			// Subscribe before StartLoad so a load that finishes synchronously is still caught.
			// The handler unsubscribes itself after one call.
			StartGameBehaviour.Instance.PersistenceManager.Loaded += PersistenceManager_LoadAfterReset;
			StartGameBehaviour.Instance.PersistenceManager.StartLoad(false, false);
		}

		#region - Cheats
		public bool EnterCode(string code)
		{
			if (DevelopmentMode)
			{
				// An eight-digit code is read as yyyyMMdd. For example, "20240315" calls
				// SetDay(2024, 3, 15).
				if (code.Length == 8 && code.All(char.IsDigit) == true)
				{
					DevelopmentUseOnlyMuthafuckas.SetDay(int.Parse(code.Substring(0, 4)), int.Parse(code.Substring(4, 2)), int.Parse(code.Substring(6, 2)));
					return true;
				}
				else if (code == "timeflies")
				{
					// This code advances the mock date but still returns false. Only a date code
					// reports success.
					DevelopmentUseOnlyMuthafuckas.AddDay();
				}
			}

			return false;
		}
		#endregion

		public void RunCallbackMethodWithTimeout(System.Action<Action<bool>> method, System.Action<bool> callback,
			Action timeoutCallback, float timeoutSeconds)
		{
			if (method == null)
			{
				throw new ArgumentNullException("Timeout method to run is null");
			}

			if (callback == null)
			{
				throw new ArgumentNullException("Time up callback is null");
			}

			if (timeoutCallback == null)
			{
				throw new ArgumentNullException("Time up callback is null");
			}

			// A zero or negative timeout is rejected because the loop would end on its first frame
			// and give the callback no time to fire.
			if (timeoutSeconds <= 0)
			{
				throw new System.ArgumentOutOfRangeException("Timeout seconds must be greater than 0");
			}

			this.StartCoroutine(this.RunTimeout(method, callback, timeoutCallback, timeoutSeconds));
		}

		/// <summary>
		/// Runs method and waits for whichever comes first: its callback or timeoutSeconds of
		/// unscaled time. Each call invokes exactly one of callback or timeoutCallback, unless the
		/// callback never arrives before a timeout.
		/// </summary>
		private IEnumerator RunTimeout(System.Action<Action<bool>> method, System.Action<bool> callback,
			Action timeoutCallback, float timeoutSeconds)
		{
			/// <summary>
			/// Wrap in bools, otherwise could be issue with threading.
			/// If timeout happens, whichever comes first.
			/// By wrapping in callback bools, the second won't be called.
			/// </summary>
			bool timedOut = false;
			bool callbackExecuted = false;

			/// <summary>
			/// Keeps track of elapsed time for the timeout.
			/// </summary>
			float elapsedTime = 0f;

			/// <summary>
			/// We use a wrapper around the callback to ensure that either the callback or 
			/// the time out is called, but not both. This is to avoid any issue with a timeout
			/// happening at the same time as the callback is called.
			/// </summary>
			Action<bool> callbackWrapper = (bool r) =>
			{
				if (!timedOut)
				{
					callbackExecuted = true;
					callback(r);
				}
			};

			// The method may answer synchronously. In that case callbackExecuted is already true
			// and the loop below never runs.
			method(callbackWrapper);

			// Keep looping while there's no timeout and no callback execution marked as completed.
			while (!timedOut && !callbackExecuted)
			{
				// Unscaled time keeps the timeout running while Time.timeScale is 0, for example
				// when the game is paused.
				elapsedTime += Time.unscaledDeltaTime;
				timedOut = elapsedTime > timeoutSeconds;
				yield return null;
			}

			// A callback that arrives after the timeout is dropped by the wrapper, so only
			// timeoutCallback runs.
			if (timedOut && !callbackExecuted)
			{
				timeoutCallback();
			}
		}


		#endregion

		#region Persistence
		private void PersistenceManager_Loaded(object sender, LoadedDataEventArgs e)
		{
			// need to unsubscribe here otherwise the other manager's events will also fire this
			StartGameBehaviour.Instance.PersistenceManager.Loaded -= PersistenceManager_Loaded;

			// The loaded state is applied to the live model, and a paused level is left so that no
			// stale level keeps running.
			_gameModel.ApplyPersistedGameState(e.SavedGame.SavedState);
			if (LevelRunner.State == LevelState.Paused)
				LevelRunner.Leave();
		}

		private void PersistenceManager_LoadAfterReset(object sender, LoadedDataEventArgs e)
		{
			// need to unsubscribe here otherwise the other manager's events will also fire this
			StartGameBehaviour.Instance.PersistenceManager.Loaded -= PersistenceManager_LoadAfterReset;

			_gameModel.ApplyPersistedGameState(e.SavedGame.SavedState);

			// After a reset, the UI goes back to the frontend so every screen rebinds to the
			// reloaded state.
			UIManager._instance.ReturnToFrontend();
		}

		/// <summary>
		/// Returns false when nothing was loaded at startup, and leaves the model as created by
		/// NewGame.
		/// </summary>
		private bool TryRestoreGameState()
		{
			// if nothing loaded, then return
			if (StartGameBehaviour.Instance.LoadedGameState == null)
				return false;

			// try carry on with what has been loaded
			_gameModel.ApplyPersistedGameState(StartGameBehaviour.Instance.LoadedGameState);
			return true;
		}
		#endregion

		#region UnityFunctions

		/// <summary>
		/// The order matters. The model must exist before InitSocialLiasion, which throws
		/// otherwise, and before the UI model and LevelRunner.Setup read it. _initCompleted is set
		/// last, so pause and quit saves are skipped until everything is built.
		/// </summary>
		private void Init()
		{
			InitAppsFlyer();

			Analytics = new AnalyticsClientManager();
			Analytics.AddClient(new UnityAnalyticsClient());
			Analytics.AddClient(new AppsFlyerAnalyticsClient());

            var playerGroup = Analytics.AssignPlayerGroup();
            // Alternates the ad group by player group: odd groups map to group 0 and even groups
            // to group 1. For example, group 1 gives 0 and group 2 gives 1.
            AdManager.AssignGroup((AdManager.Group)((playerGroup - 1) % 2 == 0 ? 0 : 1));
			
            if (UseMock)
			{
				_gameModel = MockGameState.CreateMockGameState();
				LevelRunner = MockLevelRunner;
			}
			else
			{
				// A fresh model is always built first. Persisted data is then layered on top
				// unless AlwaysStartNewGame is set.
				NewGame();
				if (AlwaysStartNewGame == false)
				{
					InitApplyPersistedGameState();
				}
				LevelRunner = GameLevelRunner;
			}

			InitSocialLiasion();

			// the UI will always have state relevant to the UI Flow alone
			UIGameModel = new GameUIModel(_gameModel);

			LevelRunner.Setup(_gameModel);

			_initCompleted = true;
		}

		private void InitApplyPersistedGameState()
		{
			/// <summary>
			/// Errors thrown while trying to apply the saved state could potentially lead to
			/// hangs or unknown states, so wrapping in try/catch and logging.
			/// To user perspective, instead of an unknown game state, progress is reseted to 
			/// a known used state - hopefully.
			/// </summary>
			try
			{
				if (StartGameBehaviour.Instance.LoadedGameState != null)
					_gameModel.ApplyPersistedGameState(StartGameBehaviour.Instance.LoadedGameState);

				if (DevelopmentMode)
				{
					DevelopmentUseOnlyMuthafuckas.UnlockEverything();
					if (CompleteEverything == true)
					{
						DevelopmentUseOnlyMuthafuckas.CompleteEverything();
					}
					else if (CompleteEpisodeToLvl12 == true)
					{
						DevelopmentUseOnlyMuthafuckas.CompleteEpisodeToLvl12(EpisodeToComplete);
					}
				}

			}
			catch (Exception e)
			{
				Debug.Log("Error restoring game state: " + e.Message);
				Debug.Log("TargetSite: " + e.TargetSite);
				Debug.Log("StackTrace: " + e.StackTrace);
				Debug.Log("Source: " + e.Source);

				if (StartGameBehaviour.Instance.LoadedGameState != null)
				{
					try
					{
						var json = JsonUtility.ToJson(StartGameBehaviour.Instance.LoadedGameState);
						Debug.Log("Error in LoadedGameState: " + json);
					}
					catch { };
				}
				else
				{
					Debug.Log("Error, but LoadedGameState was null");
				}

				// On any failure during restore, including the development unlock steps, the model
				// is rebuilt from scratch. The player loses the saved progress rather than running
				// on a half-applied state.
				NewGame();
			}
		}

		private void InitSocialLiasion(bool useMockSocialLiasion = false)
		{
			if (_gameModel == null)
				throw new Exception("Cannot init social liasion before the game model has been instantiated");

			// Achievements are created before the liaison because both liaison types take them as
			// a constructor argument.
			var achievements = new f13Achiever(_gameModel, StartGameBehaviour.Instance.GameConfig.Achievements);

			// events have been registered - tell the liasion to start working and listen to events
			if (useMockSocialLiasion)
				SocialLiaison = new MockSocialLiaison(_gameModel, StartGameBehaviour.Instance.GameConfig.Leaderboards, achievements);
			else
				SocialLiaison = new SteamSocialLiaison(_gameModel, StartGameBehaviour.Instance.GameConfig.Leaderboards, achievements);

			// ResetAchievements is passed through, so the inspector flag reaches the social layer
			// only at startup.
			_gameModel.UseSocialLiasion(SocialLiaison, ResetAchievements);
		}

		#region Apps Flyer
		private void InitAppsFlyer()
		{

			AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
		}
		#endregion

		/// <summary>
		/// Settings provided by StartGameBehaviour take priority. Otherwise defaults are loaded,
		/// and saved back when no file existed or defaults are forced.
		/// </summary>
		private void InitSettings()
		{
			// There can be some pre-provisioned settings at startup if using the StartGameBehaviour
			Settings = StartGameBehaviour.Instance.Settings;
			if(Settings == null)
			{
				Settings = new SettingsBundle(StartGameBehaviour.Instance.DefaultSettingsForPlatform);
				var loaded = Settings.Load();
				if (AlwaysUseDefaultSettings == true || loaded == false)
					Settings.Save();
			}
		}

		/// <summary>
		/// Matches by scene name, not path. Two scenes with the same name in different folders
		/// count as the same.
		/// </summary>
		private bool IsSceneLoaded(string scene)
		{
			var loadedScenes = new List<string>();
			for (int i = 0; i < SceneManager.sceneCount; ++i)
			{ loadedScenes.Add(SceneManager.GetSceneAt(i).name); }
			return loadedScenes.Contains(scene);
		}

		private void SaveLocally(GameModel gameModel)
		{
			// Uses a separate SaveGameMechanics bound to the given model, so a model other than
			// the live one can be saved.
			var mech = new SaveGameMechanics(gameModel, false);
			mech.SaveLocally();
		}

		private void SaveCloud(GameModel gameModel)
		{
			var mech = new SaveGameMechanics(gameModel, false);
			mech.SaveCloud();
		}

		private IEnumerator InitAfterStartupCoroutine()
		{
			Debug.Log("--> Waiting for StartGameBehaviour to be ready....");

			// give time for the other behaviour to wake up and setup
			while (StartGameBehaviour.Instance == null || !StartGameBehaviour.Instance.IsReady)
				yield return null;

			Debug.Log("--> StartGameBehaviour is ready");

			// init and start the game
			Init();

			// go far away, if not arleady there!
			if (IsSceneLoaded("UIWorkflow") == false && DisableUIWorkFlow == false)
			{
				Debug.Log("--> Loading UIWorkflow scene");

				// start loading the UIWorkflow scene
				AsyncOperation op = SceneManager.LoadSceneAsync("UIWorkflow", LoadSceneMode.Additive);
				while (op.isDone == false)
				{
					if (LoadingScreenBehaviour.Instance != null)
						LoadingScreenBehaviour.Instance.UpdateProgressLoadingUIWorkflow(op.progress);

					yield return null;
				}
				if (LoadingScreenBehaviour.Instance != null)
					LoadingScreenBehaviour.Instance.UpdateProgressLoadingUIWorkflow(op.progress);
			}

			// finally we can unload this - the UI will transition
			if (IsSceneLoaded("LoadingScene"))
			{
				Debug.Log("--> Unloading LoadingScene");
				SceneManager.UnloadSceneAsync("LoadingScene");
			}
		}

		private void OnApplicationPause(bool pause)
		{
			// Saves only on pause, not on resume, and only once the model exists.
			if (_initCompleted && pause)
			{
				// defaults to use the existing game model - saves time for the user
				_gameModel.TriggerSaveGame();
			}
		}

		/// Game is shuting down - do what we need to here.
		/// Messages   are sent to all enabled components in the game.
		/// No messages are sent to objects that are created while quitting. This prevents infinite loops etc
		private void OnApplicationQuit()
		{
			// defaults to use the existing game model - saves time for the user
			if (_initCompleted)
				_gameModel.TriggerSaveGame();
		}

		void Awake()
		{
			// A duplicate instance is destroyed, so the first GameStateBehaviour keeps its state
			// across scene loads.
			if (Instance != null)
			{
				Destroy(gameObject);
			}
			else
			{
				Instance = this;
			    DevelopmentUseOnlyMuthafuckas = this;

				// Settings are prepared in Awake, before the coroutine waits on
				// StartGameBehaviour. This works only if StartGameBehaviour.Instance is already
				// set at this point.
				InitSettings();
				
				StartCoroutine(InitAfterStartupCoroutine());
			}
		}
		#endregion

		bool IDevelopment.IsDevelopmentMode => DevelopmentMode;

		bool IDevelopment.IsUsingMockDate => _usingMockDate;

		bool IDevelopment.DisableTutorialMessages => DisableTutorialMessages;

		void IDevelopment.RefreshWeaponFromConfig(WeaponUIModel weapon, Vector3 position, Vector3 rotation, Vector3 scale)
		{
			var weaponConfig = StartGameBehaviour.Instance.GameConfig.WeaponList.AllWeapons.First(w => w.InternalID == weapon.ID);
			weaponConfig.UIPresentationPosition = position;
			weaponConfig.UIPresentationRotation = rotation;
			weaponConfig.UIPresentationScale = scale;

			weapon.RefreshFromConfig(weaponConfig);
		}

		void IDevelopment.DeleteSaveGame()
		{
			// The old save is copied to a timestamped file before it is deleted, so a deleted save
			// can still be recovered by hand.
			var saveFilepath = Application.persistentDataPath + "/f13_save.sav";
			if (File.Exists(saveFilepath ) == false)
			{
				Debug.Log("No save file to delete!");
				return;
			}
			File.Copy(saveFilepath, Application.persistentDataPath + "/f13_save" + DateTime.Now.ToFileTimeUtc() + ".sav");
			File.Delete(saveFilepath);
			Debug.Log("Save file deleted!");
		}

		void IDevelopment.FillCurrency()
		{
			// Tops currency up to one below LootUnlockAmount, so a single extra unit reaches the
			// threshold. For example, with an amount of 100 and 40 held, 59 is added.
			var diff = _gameModel.Loot.LootUnlockAmount - 1 - _gameModel.Loot.Currency;
			if (diff > 0)
			{
				_gameModel.Loot.AddCurrency(diff, null, null, true);
			}
		}

		void IDevelopment.AddToCharacterBodyCount(CharacterUIModel character, int bodyCount)
		{
			var characterModel = _gameModel.AllCharacters.FirstOrDefault(c => c.ID == character.ID);
			if (characterModel == null)
			{
				Debug.Log("Could not find character model for ID: " + character.ID);
				return;
			}
			characterModel.AddToBodyCount(bodyCount);
		}

		void IDevelopment.GenerateLevelLocalizationFile()
		{
			// Emits a name entry and a hint entry for each level, keyed by Name_BabelID. Aggregate
			// throws if the config has no levels at all.
			var fileBody = StartGameBehaviour.Instance.GameConfig.Series
				.SelectMany((s) => s.Episodes)
				.SelectMany((e) => e.Levels)
				.Select((l) => string.Format("\"{0}\": \"PlaceholderName\",{1}\"hint_{0}\": \"PlaceholderHint\"{1}", l.Name_BabelID, Environment.NewLine))
				.Aggregate((t1, t2) => t1 + "," + t2);
			
			var filename = "BlankLevelLocalization";
			var filepath = string.Format ("{0}/Resources/Locales/{1}.json", Application.dataPath, filename);
			if (File.Exists(filepath))
			{
				File.Delete(filepath);
			}
			File.WriteAllText(filepath, "{" + Environment.NewLine + fileBody + "}");
		}

		void IDevelopment.UnlockEverything()
		{
			// 300 body count is added to the current character only when the total is below 300,
			// to pass the base character unlock.
			if (_gameModel.TotalBodyCount < 300)
			{
				// in case the model is not above the base character unlock
				_gameModel.CurrentCharacter.AddToBodyCount(300);
			}

			foreach (var product in _gameModel.Store.NonConsumableProducts)
			{
				product.Provision(saveGame: true);
			}
			var unlockables = new List<IUnlockable>();
			unlockables.AddRange(_gameModel.AllSeries);
			unlockables.AddRange(_gameModel.AllEpisodes);
			unlockables.AddRange(_gameModel.AllEpisodicLevels);
			unlockables.AddRange(_gameModel.AllCharacters);
			unlockables.AddRange(_gameModel.AllWeapons);

			// every weapon after the start config gets some ammo as well
			for (int i = 2; i < _gameModel.AllWeapons.Length; ++i)
			{
				var randomAmountOfAmmo = UnityEngine.Random.Range(5, 10);
				for(int amountIndex = 0; amountIndex < randomAmountOfAmmo; ++amountIndex)
				{
					_gameModel.AllWeapons[i].IncrementQuantity();
				}
			}

			foreach(var weapon in _gameModel.AllWeapons)
			{
				if(weapon.Locked)
				{
					weapon.Unlock();
				}
				// every weapon gets 1 bullet at least for death screen
				weapon.IncrementQuantity();
			}

			// Only still-locked items are unlocked, so Unlock is never called twice. Weapons were
			// already unlocked in the loop above.
			unlockables = unlockables.Where(m => m.Locked).ToList();
			unlockables.ForEach(m => m.Unlock());

			_gameModel.SetPlayingLevel(_gameModel.AllEpisodicLevels[0]);
		}

		void IDevelopment.CompleteEverything()
		{
			foreach (var level in _gameModel.AllEpisodicLevels)
			{
				if (level.Completed == true)
					continue;

				// Each level is started and then ended as a success, so completion goes through
				// the normal end-of-level path.
				level.LevelStarted();
				level.LevelEnded(true, false, 0f);
			}

			foreach (var episode in _gameModel.AllEpisodes)
			{
				episode.SelectLevel(episode.Levels[0]);
				episode.UnlockViewed();
				episode.CompletedViewed();
			}

			foreach (var character in _gameModel.AllCharacters)
			{
				character.UnlockViewed();
			};
		}

		void IDevelopment.CompleteEpisodeToLvl12(int index)
		{
			List<LevelModel> AllLevelsFromEpisodes = new List<LevelModel>();
			for (int i = 0; i < index; i++)
			{
				AllLevelsFromEpisodes.AddRange(_gameModel.AllEpisodes[i].Levels);
			}
			//remove last level from complete list so it can be inspected
			AllLevelsFromEpisodes.RemoveAt(AllLevelsFromEpisodes.Count - 1);
			//Compelete all levels up to lvl 12
			foreach (var level in AllLevelsFromEpisodes)
			{
				if (level.Completed == true)
					continue;

				level.LevelStarted();
				level.LevelEnded(true, false, 0f);
			}
		}

		void IDevelopment.SetDay(int year, int month, int day)
		{
			_usingMockDate = true;
			var m = new MockDate(year, month, day);
			_gameModel.Daily.UseDate(m);

			var date = m.GetDate();
			Debug.Log("Using Date: " + date.ToShortDateString());
		}

		void IDevelopment.AddDay()
		{
			_usingMockDate = true;
			// The mock date starts from the model's current date, so repeated calls move forward
			// one day at a time.
			var m = new MockDate(_gameModel.Daily.Date.Year, _gameModel.Daily.Date.Month, _gameModel.Daily.Date.Day);

			m.AddDay();
			_gameModel.Daily.UseDate(m);

			var date = m.GetDate();
			Debug.Log("Using Date: " + date.ToShortDateString());
		}

		void IDevelopment.FillStreak()
		{			
			// Completes the current daily level and advances one day until the streak is one short
			// of its full length.
			for (int i = _gameModel.Daily.StreakCounter; i < _gameModel.Daily.StreakLength - 1; ++i)
			{
				var dailyLevel = _gameModel.Daily.FindCurrentDailyLevel();
				if(dailyLevel.Completed == false)
				{
					dailyLevel.LevelStarted();
					dailyLevel.LevelEnded(true, false, 4f);
				}
				DevelopmentUseOnlyMuthafuckas.AddDay();
			}
		}

		/// <summary>
		/// Kept as a field so LoadMech_GameStateLoaded can read the result. Starting a new load
		/// replaces the reference to the previous one.
		/// </summary>
		private LoadGameMechanics _loadMech;
		void IDevelopment.ReloadGameState()
		{
			_loadMech = new LoadGameMechanics(StartGameBehaviour.Instance.GameConfig, StartGameBehaviour.Instance.PreviousConfigVersions, false, StartGameBehaviour.Instance.PersistenceManager.MockCloudSync);
			_loadMech.FinishedLoading += LoadMech_GameStateLoaded;
			_loadMech.StartLoad(false);
		}

		void IDevelopment.TryCloudLoad()
		{
			_loadMech = new LoadGameMechanics(StartGameBehaviour.Instance.GameConfig, StartGameBehaviour.Instance.PreviousConfigVersions, true, StartGameBehaviour.Instance.PersistenceManager.MockCloudSync);
			_loadMech.FinishedLoading += LoadMech_GameStateLoaded;
			_loadMech.StartLoad(false);
		}

		private void LoadMech_GameStateLoaded(object sender, EventArgs e)
		{
			// Both the local and the cloud test loads report through LocalSavedGame. A null value
			// means nothing is applied.
			var loaded = _loadMech.LocalSavedGame != null;
			Debug.Log("Test TryCloudLoad completed, loaded game state: " + loaded);

			if(loaded)
            {
				_gameModel.ApplyPersistedGameState(_loadMech.LocalSavedGame.SavedState);
			}
		}
	}
}
