/*
 * Concrete Unity level runner that turns the base class hooks into gameplay effects:
 * Time.timeScale changes, loading and unloading of MainScene, UIManager transitions, save triggers
 * and analytics reports. Gameplay calls its public methods to broadcast play events through
 * PlayEvent, carrying body counts and turn numbers. The character registered with
 * SetInGameCharacter receives weapon changes and is released when a level is won, skipped or left,
 * or when an episode ends.
 */
using System;
using System.Linq;
using GameState.Levels.Events;
using GameState.Models;
using GameState.UIModels;
using GameState.Weapons;
using UnityEngine;


namespace GameState.Levels
{
    public class f13LevelRunnerBehaviour : LevelRunnerBase
    {
        public event EventHandler ResumeGameplay;

        public void StartingLevelSetup()
        {
            // Restores normal time scale before announcing that level setup is starting.
            Time.timeScale = 1;
            FirePlayEvent(PlayEventType.StartingLevelSetup);
        }

        public void LevelSetupCompleted()
        {
            FirePlayEvent(PlayEventType.LevelSetupCompleted);
        }

        public void CountdownLevelStarted(int numTurns)
        {
            FirePlayEvent(PlayEventType.StartingCountdownLevel, numTurns);
        }

        public void TurnCompleted(int turnsLeft)
        {
            FirePlayEvent(PlayEventType.TurnCompleted, turnsLeft);
        }

        public void Kill(int levelKillCount)
        {
            // Adds the level's kills to the saved total, because level kills join that total only
            // on a first win; for example, 40 saved plus 3 in this level sends 43.
            int totalBodyCount = _gameModel.TotalBodyCount + levelKillCount;
            FirePlayEvent(PlayEventType.Kill, totalBodyCount);
        }

        public void CorpsePlaced(int levelKillCount, bool isReplayingLevel, ActorBehaviour actor)
        {
            var info = new CorpsePlacedInfo
            {
                ContributesToBodyCount = !isReplayingLevel && !(_runningLevel is DailyLevelModel),
                CurrentBodyCount = _gameModel.TotalBodyCount + levelKillCount,
                DeadActor = actor
            };
            FirePlayEvent(PlayEventType.CorpsePlaced, info);
        }

        private CharacterBehaviour _inGameCharacter;
        /// <summary>
        /// Must be called before RefreshWeaponParams, or before a Resume that changes weapon,
        /// because both use the stored character.
        /// </summary>
        public void SetInGameCharacter(CharacterBehaviour characterBehaviour)
        {
            if (characterBehaviour == null)
            {
                throw new ArgumentException("Character is null");
            }
            _inGameCharacter = characterBehaviour;
        }

        public void RefreshWeaponParams()
        {
            // The cast assumes the current weapon's assets are f13WeaponAssets and throws if they
            // are not.
            var weapon = (f13WeaponAssets)_gameModel.CurrentWeapon.WeaponAssets;
            _inGameCharacter.RefreshWeaponParams(weapon);
        }

        /// <summary>
        /// Episodic levels first try to give the episode's default character its default weapon.
        /// MainScene is unloaded and loaded again through SceneLoader so that play starts from a
        /// newly loaded scene.
        /// </summary>
        protected override void StartPlay()
        {
            if (LevelType == LevelType.Level)
            {
                _runningLevel.Episode.DefaultCharacter.TryGiveDefaultWeapon();
            }
            
            ReportLevelStartedAnalytics();
            _gameModel.SetSaveFlag();
            Assets.Scripts.Levels.SceneLoader.UnloadScene("MainScene");
            Assets.Scripts.Levels.SceneLoader.LoadScene("MainScene");            
        }

        string _weaponIDWhenPaused;
        protected override void Pause()
        {
            // A zero time scale freezes deltaTime-driven play; the weapon ID is remembered so
            // Resume can tell whether the player switched weapons while paused.
            Time.timeScale = 0;
            _weaponIDWhenPaused = _gameModel.CurrentWeapon.ID;
        }

        protected override void Resume()
        {
            Time.timeScale = 1;
            // If the weapon changed while paused, the save flag is set and the new weapon is put
            // on the in-game character.
            if(_gameModel.CurrentWeapon.ID != _weaponIDWhenPaused)
            {
                _gameModel.SetSaveFlag();
                var currentWeapon = (f13WeaponAssets)_gameModel.CurrentWeapon.WeaponAssets;
                _inGameCharacter.ChangeWeapon(currentWeapon);
            }
            var handler = ResumeGameplay;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        /// <summary>
        /// Runs before the base class moves to the next level, so LevelAssets still belong to the
        /// level just won and supply the final victim for the bonus kill. The cast requires those
        /// assets to be f13LevelAssets.
        /// </summary>
        protected override void WinLevel()
        {
            _inGameCharacter = null;
            _gameModel.TriggerSaveGame();
            ReportLevelEndAnalytics(true, false, false);            
            var f13Assets = (f13LevelAssets)LevelAssets;

            UIManager._instance.HideHud();            
            UIManager._instance.StartBonusKill(f13Assets.FinalVictimDesign);
        }

        protected override void SkipLevel()
        {
            ReportLevelEndAnalytics(false, true, false);
            _gameModel.TriggerSaveGame();
            _inGameCharacter = null;
            // The blood transition calls OnBloodTransitionSkipLevelTrigger, which starts play
            // through UIManager, while MainScene unloads asynchronously.
            UIManager._instance.StartBloodTransitionCharacterSelectToLevelIntro(OnBloodTransitionSkipLevelTrigger);
            UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("MainScene");
        }

        private void OnBloodTransitionSkipLevelTrigger()
        {
            UIManager._instance.StartPlay();
        }

        protected override void Fail(MapBehaviour.DeathType deathType)
        {
            UIManager._instance.OnGameOver(deathType);
        }
        
        protected override void Restart()
        {
            // Normal time is restored first; then MainScene starts unloading, the level model
            // resets, and a new copy of MainScene loads additively.
            Time.timeScale = 1;
            UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("MainScene");
            _runningLevel.RestartLevel();
            UnityEngine.SceneManagement.SceneManager.LoadScene("MainScene", UnityEngine.SceneManagement.LoadSceneMode.Additive);
        }
        
        protected override void Leave()
        {            
            // Reported to analytics as a quit, and normal time is restored before returning to the
            // frontend.
            ReportLevelEndAnalytics(false, false, true);
            Time.timeScale = 1;
            _inGameCharacter = null;
            UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("MainScene");
            UIManager._instance.ReturnToFrontend();
        }
        
        protected override void WinEpisode(EpisodeModel wonEpisode)
        {
            Time.timeScale = 1;
            _inGameCharacter = null;
            _gameModel.TriggerSaveGame();
            ReportEpisodeEndAnalytics(wonEpisode);
            UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("MainScene");
            // The series' credits episode ends with the end-game popup. Any other episode returns
            // to episode select, playing an ad first unless a remote settings instance exists and
            // disables episode-end ads.
            if(wonEpisode != wonEpisode.Series.PlayCreditsEpisode)
            {
                if (AnalyticsClient.UnityRemoteSettingsBehaviour.Instance == null || AnalyticsClient.UnityRemoteSettingsBehaviour.Instance.EpisodeEndAds_Value)
                {
                    UIManager._instance.PlayAdThenReturnToEpisodeSelect();
                }
                else
                {
                    UIManager._instance.ReturnToEpisodeSelect();
                }
            }
            else
            {
                UIManager._instance.ShowEndGamePopup();
            }
        }

        protected override int GetLevelKills()
        {
            // Read from the live MapBehaviour singleton, so this must run while the map exists.
            return MapBehaviour.Instance.NumKills;
        }

        protected override void Awake()
        {
            base.Awake();
        }

        #region Analytics Methods
        private void ReportEpisodeEndAnalytics(EpisodeModel wonEpisode)
        {
            // Splits the episode's levels by Completed; for 10 levels with 7 completed it reports
            // 7 won and 3 not won.
            int numLevelsWonInEpisode = wonEpisode.Levels.Count(l => l.Completed);
            int numLevelsNotWonInEpisode = wonEpisode.Levels.Count() - numLevelsWonInEpisode;
            GameStateBehaviour.Instance.Analytics.EpisodeFinished(wonEpisode.NumberInSet, numLevelsWonInEpisode, numLevelsNotWonInEpisode);
        }

        private void ReportLevelEndAnalytics(bool levelWon, bool levelSkipped, bool levelQuit)
        {
            // Any level type other than Level is reported as a daily level.
            if(LevelType == LevelType.Level)
            {
                ReportEpisodicLevelEndAnalytics(levelWon, levelSkipped, levelQuit);
            }
            else
            {
                ReportDailyLevelEndAnalytics(levelWon, levelSkipped, levelQuit);
            }
        }
        
        private void ReportLevelStartedAnalytics()
        {
            if(LevelType == LevelType.Level)
            {                
                GameStateBehaviour.Instance.Analytics.LevelStarted(_runningLevel.Episode.NumberInSet, _runningLevel.NumberInSet, _runningLevel.NumTimesPlayed, _gameModel.CurrentCharacter.ID, _gameModel.CurrentWeapon.ID, _gameModel.GetCountUniqueOwnedWeapons(), _gameModel.GetTotalAllWeaponQuantities());
            }
            else
            {
                GameStateBehaviour.Instance.Analytics.DailyLevelStarted(
                    _gameModel.Daily.Date.Year,
                    _gameModel.Daily.Date.Month,
                    _gameModel.Daily.Date.Day,
                    _gameModel.Daily.StreakCounter,
                    _gameModel.CurrentWeapon.ID, 
                    _gameModel.GetCountUniqueOwnedWeapons(), 
                    _gameModel.GetTotalAllWeaponQuantities()
                );
            }
        }

        private void ReportEpisodicLevelEndAnalytics(bool levelWon, bool levelSkipped, bool levelQuit)
        {
            GameStateBehaviour.Instance.Analytics.LevelFinished(_runningLevel.Episode.NumberInSet, _runningLevel.NumberInSet,
                    levelWon, levelSkipped, levelQuit, GetSolveTime(), UsedHint, GetRewindCount(), NumRestarts, _runningLevel.NumTimesWon, _runningLevel.NumTimesSkipped, _gameModel.CurrentWeapon.ID);
        }

        private void ReportDailyLevelEndAnalytics(bool levelWon, bool levelSkipped, bool levelQuit)
        {
            GameStateBehaviour.Instance.Analytics.DailyLevelFinished(
            _gameModel.Daily.Date.Year,
            _gameModel.Daily.Date.Month,
            _gameModel.Daily.Date.Day,
            _gameModel.Daily.StreakCounter,
            levelWon, levelSkipped, levelQuit, GetSolveTime(), UsedHint, GetRewindCount(), NumRestarts, _gameModel.CurrentWeapon.ID);
        }        

        private int GetSolveTime()
        {
            // Levels without a recorded solve time report 0.
            return _runningLevel.SolveTime.HasValue ? _runningLevel.SolveTime.Value : 0;
        }

        private int GetRewindCount()
        {
            // Reports 0 rewinds when no AnalyticsBehaviour instance exists.
            return AnalyticsBehaviour.Instance != null ? AnalyticsBehaviour.Instance.RewindCount : 0;
        }
        #endregion
    }
}
