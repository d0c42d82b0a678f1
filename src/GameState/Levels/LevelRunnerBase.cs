/*
 * Drives one level at a time through a state machine and keeps the game model in step with it.
 * Each ILevelRunner call is implemented explicitly. It first checks that State allows the call,
 * then runs the matching protected virtual hook that subclasses override, and sets State either
 * before or after that hook depending on the call. The usual path is Setup to AwaitingLevel,
 * SetLevel to ReadyToPlay, StartPlay to InPlay, and then Pause, Resume, Fail, Restart, WinLevel,
 * SkipLevel or Leave. _gameModel and _runningLevel are the shared state, and Update adds play time
 * only while InPlay.
 */
using System;
using GameState.Interfaces;
using GameState.Levels.Events;
using GameState.Models;
using GameState.UIModels;
using UnityEngine;


namespace GameState.Levels
{
    public abstract class LevelRunnerBase : MonoBehaviour, ILevelRunner
    {
        public event EventHandler<PlayEventArgs> PlayEvent;

        /// <summary>
        /// Stays Null or AwaitingSetup until Setup runs; each interface method throws when it is
        /// called in a state it does not accept.
        /// </summary>
        public LevelState State {
            get;
            protected set;
        }

        public string LevelID
        {
            get
            {
                if (_runningLevel == null)
                {
                    return null;
                }
                return _runningLevel.ID;
            }
        }

        /// <summary>
        /// Reports Daily only for a DailyLevelModel; any other level, and no running level at all,
        /// counts as Level.
        /// </summary>
        public LevelType LevelType
        {
            get
            {
                if (_runningLevel is DailyLevelModel)
                {
                    return LevelType.Daily;
                }
                return LevelType.Level;
            }
        }       

        public string LastLevelID {
            get;
            protected set;
        }

        /// <summary>
        /// True in every state except InPlay, so Failed, ReadyToPlay and AwaitingLevel also count
        /// as paused.
        /// </summary>
        public bool IsPaused {
            get {
                return State != LevelState.InPlay;
            }
        }

        public virtual LevelAssetsBase LevelAssets {
            get;
            protected set;
        }

        public float LevelTime {
            get;
            protected set;
        }

        public int NumRestarts {
            get;
            protected set;
        }

        public bool UsedHint {
            get;
            set;
        }

        /// <summary>
        /// Null when no level is running, otherwise true once the level has been won at least once;
        /// WinLevel uses this to add kills only on a first win.
        /// </summary>
        public bool? IsReplayingLevel {
            get {
                if (_runningLevel == null)
                {
                    return null;
                }
                return _runningLevel.NumTimesWon > 0;
            }
        }

        /// <summary>
        /// Clears any running level and runs the Setup hook before entering AwaitingLevel, so the
        /// hook sees the new game model but no level.
        /// </summary>
        void ILevelRunner.Setup(GameModel gameModel)
        {
            if(gameModel == null)
            {
                throw new NullReferenceException("Game Model is null when setting up level runner");
            }            
            // Set before anything else so that a later Awake does not put State back to
            // AwaitingSetup.
            _setupRun = true;
            _gameModel = gameModel;
            _runningLevel = null;
            Setup();            
            State = LevelState.AwaitingLevel;
        }

        bool ILevelRunner.SetLevel(LevelUIModel level)
        {
            if (level == null)
            {
                throw new ArgumentNullException("Level UI Model is null");
            }
            return ((ILevelRunner)this).SetLevel(level.ID);
        }

        /// <summary>
        /// Rejected only before setup and while InPlay. Every other state, including WonLevel and
        /// SkippedLevel, is accepted, which lets WinLevel and SkipLevel chain straight into the
        /// next level.
        /// </summary>
        bool ILevelRunner.SetLevel(string levelID)
        {
            if(State == LevelState.Null || State == LevelState.AwaitingSetup)
            {
                throw new Exception("LevelRunner has not been setup yet");
            }
            if(State == LevelState.InPlay)
            {
                throw new Exception("A level is currently in play: leave the level before setting a new one");
            }

            if (string.IsNullOrEmpty(levelID))
            {
                throw new ArgumentNullException("Level ID is null or empty");
            }

            LevelModel level = _gameModel.FindLevel(levelID);
            if (level == null)
            {
                throw new Exception("LevelRunner could not find a level in the game model with the ID " + levelID);
            }

            if (level.Locked)
            {
                throw new Exception("LevelRunner can not set a locked level");
            }

            // The first SetLevel after Setup has no outgoing level, so LastLevelID is left
            // unchanged.
            if(_runningLevel != null)
            {
                LastLevelID = _runningLevel.ID;
            }
            _runningLevel = level;
            // These counters reset only when a level is set, so retries after Restart or Fail keep
            // adding to NumRestarts.
            NumRestarts = 0;
            UsedHint = false;
            // This must happen here, because StartPlay throws unless the game model's PlayingLevel
            // has the same ID as the running level.
            _gameModel.SetPlayingLevel(_runningLevel);            
            SetLevel();
            State = LevelState.ReadyToPlay;            
            return true;
        }

        void ILevelRunner.StartPlay()
        {
            // LevelTime resets below, but State is not changed until DoStartPlay, so Update adds
            // no time while a pre-level cinematic plays.
            if(State != LevelState.ReadyToPlay && State != LevelState.Failed)
            {
                throw new Exception("LevelRunner state must be ReadyToPlay or Died to start play");
            }            
            if(_runningLevel.ID != _gameModel.PlayingLevel.ID)
            {
               throw new Exception("LevelRunner level does not match the game model's CurrentLevel. Use LevelRunner.SetLevel() when changing levels.");
            }
            LevelTime = 0.0f;
            if(_runningLevel.PreCinematic == null)
            {
                DoStartPlay();
                return;
            }
            // DoStartPlay is passed as the completion callback, so asset creation, LevelStarted
            // and the StartPlay hook all wait until the cinematic ends.
            CinematicManager._instance.PlayCinematic(_runningLevel.PreCinematic, DoStartPlay, null, GameStateBehaviour.Instance.UIGameModel.CurrentWeapon, true);
		}

        /// <summary>
        /// Builds LevelAssets before the StartPlay hook runs, so subclasses can read the assets
        /// there; InPlay is set last.
        /// </summary>
        private void DoStartPlay()
        {
            LevelAssets = _runningLevel.GetLevelAssets();            
            _runningLevel.LevelStarted();
            StartPlay();
            State = LevelState.InPlay;
        }

        void ILevelRunner.Pause()
        {
            if (State != LevelState.InPlay)
            {
                throw new Exception("Cannot pause when game not in play");
            }
            Pause();
            State = LevelState.Paused;
        }

        void ILevelRunner.Resume()
        {
            // Resume accepts Failed as well as Paused and returns either to InPlay after the hook
            // runs.
            if(State != LevelState.Paused && State != LevelState.Failed)
            {
                throw new Exception("Cannot unpause when game not paused or failed");
            }
            Resume();
            State = LevelState.InPlay;
        }

        /// <summary>
        /// Accepted while InPlay or Paused. State becomes WonLevel first, so both the hook and the
        /// chained SetLevel see that state.
        /// </summary>
        void ILevelRunner.WinLevel()
        {
            if(State != LevelState.InPlay && State != LevelState.Paused)
            {
                throw new Exception("Cannot win when game not in play");
            }
            State = LevelState.WonLevel;

            // Kills are added to the character's body count and reported to the body-count
            // leaderboard only for non-daily levels won for the first time.
            if(!(_runningLevel is DailyLevelModel))
            {
                if (!IsReplayingLevel.Value)
                {
                    int defeatedEnemies = GetLevelKills();
                    _gameModel.CurrentCharacter.AddToBodyCount(defeatedEnemies);
                    _gameModel.ReportLeaderboardScore(Config.LeaderboardType.BodyCount, _gameModel.TotalBodyCount);
                }
            }         

            // The level records the win and its time before the game model's PlayingLevel is
            // checked below.
            _runningLevel.LevelEnded(levelWon: true, levelSkipped: false, timePlayed: LevelTime);
            // A daily win runs the hook and then stays in WonLevel, with LastLevelID set to the
            // level just won.
            if (LevelType == LevelType.Daily)
            {
                WinLevel();
                LastLevelID = _runningLevel.ID;
            }
            else if (LevelType == LevelType.Level)
            {
                // If the game model still has a playing level, the hook runs and the runner moves
                // to that level, ending in ReadyToPlay. Otherwise State becomes EndingEpisode
                // without the hook running, and that is the only state WinEpisode accepts.
                if(_gameModel.PlayingLevel != null)
                {
                    WinLevel();
                    ((ILevelRunner)this).SetLevel(_gameModel.PlayingLevel.ID);
                }
                else
                {
                    State = LevelState.EndingEpisode;
                }
            }
        }

        void ILevelRunner.SkipLevel()
        {
            // Daily levels cannot be skipped. After LevelEnded records the skip, the runner either
            // moves to the game's current playing level, reached through the episode and series,
            // or, if there is none, ends the episode at once through WinEpisode. The SkipLevel
            // hook runs only in the first case.
            if (State != LevelState.Paused && State != LevelState.InPlay)
            {
                throw new Exception("Cannot skip level when game not in play or paused");
            }
            if (LevelType == LevelType.Daily)
            {
                throw new Exception("Cannot skip daily levels");
            }

            State = LevelState.SkippedLevel;
            _runningLevel.LevelEnded(levelWon: false, levelSkipped: true, timePlayed: LevelTime);
            var runner = this as ILevelRunner;
            if(_runningLevel.Episode.Series.Game.PlayingLevel != null)
            {
                SkipLevel();
                runner.SetLevel(_runningLevel.Episode.Series.Game.PlayingLevel.ID);
            }
            else
            {
                State = LevelState.EndingEpisode;
                runner.WinEpisode();
            }
        }

        void ILevelRunner.Fail(MapBehaviour.DeathType deathType)
        {
            // Only accepted from InPlay; State is already Failed when the hook runs, and from
            // there Restart, Resume or StartPlay can continue.
            if(State != LevelState.InPlay)
            {
                throw new Exception("Cannot fail when game not in play");
            }
            State = LevelState.Failed;
            Fail(deathType);
        }

        void ILevelRunner.Restart()
        {
            // LevelTime restarts from zero and NumRestarts grows by one on each call; State is
            // InPlay before the hook runs.
            if(State != LevelState.InPlay && State != LevelState.Failed)
            {
                throw new Exception("Cannot restart when level state not InPlay or Died");
            }
            State = LevelState.InPlay;
            LevelTime = 0;
            NumRestarts++;
            Restart();
        }

        void ILevelRunner.Leave()
        {
            // Allowed in any state except WonLevel and WonEpisode, even with no running level; in
            // that case only the state change and the hook happen.
            if (State == LevelState.WonLevel || State == LevelState.WonEpisode)
            {
                throw new Exception("Cannot leave after level already won");
            }
            State = LevelState.Left;
            if (_runningLevel != null)
            {
                _runningLevel.LevelEnded(levelWon: false, levelSkipped: false, timePlayed: LevelTime);
            }
            Leave();
        }

        void ILevelRunner.WinEpisode()
        {
            if(State != LevelState.EndingEpisode)
            {
                throw new Exception("Cannot win episode in current level state: " + State.ToString());
            }
            State = LevelState.WonEpisode;
            // The episode is captured before _runningLevel is cleared. Afterwards LevelID and
            // IsReplayingLevel return null and LevelType reports Level.
            EpisodeModel wonEpisode = _runningLevel.Episode;
            _runningLevel = null;
            WinEpisode(wonEpisode);
        }       

        /// <summary>
        /// The hooks below do nothing by default; the matching interface method calls each one only
        /// after its state checks pass.
        /// </summary>
        protected virtual void Setup()
        { }

        protected virtual void SetLevel()
        { }

        protected virtual void StartPlay()
        { }

        protected virtual void Pause()
        { }

        protected virtual void Resume()
        { }

        protected virtual void WinLevel()
        { }

        protected virtual void SkipLevel()
        { }

        protected virtual void Fail(MapBehaviour.DeathType deathType)
        { }

        protected virtual void Restart()
        { }

        protected virtual void Leave()
        { }        

        protected virtual void WinEpisode(EpisodeModel wonEpisode)
        { }

        /// <summary>
        /// Number of enemies defeated in the current level, read only when a non-daily level is won
        /// for the first time.
        /// </summary>
        protected abstract int GetLevelKills();

        protected void FirePlayEvent(PlayEventType type)
        {
            // Copying the delegate to a local means a subscriber removed between the null check
            // and the call cannot cause a null invocation.
            var handler = PlayEvent;
            if (handler != null)
            {                
                var eventArgs = new PlayEventArgs(type);
                handler(this, eventArgs);
            }
        }

        protected void FirePlayEvent<T>(PlayEventType type, T value)
        {
            var handler = PlayEvent;
            if (handler != null)
            {
                var eventArgs = new PlayEventArgsGeneric<T>(type, value);
                handler(this, eventArgs);
            }
        }
        
        protected virtual void Awake()
        {
            // Sets AwaitingSetup only if Setup has not already run, so an earlier Setup keeps its
            // AwaitingLevel state.
            if (!_setupRun) {                
                State = LevelState.AwaitingSetup;
            }
        }

        protected virtual void Start()
        { }

        /// <summary>
        /// Both the level timer and the game's total play time grow by Time.deltaTime, and only
        /// while InPlay; a Time.timeScale of zero also makes deltaTime zero.
        /// </summary>
        protected virtual void Update()
        {
            if (State == LevelState.InPlay) {
                LevelTime += Time.deltaTime;
                _runningLevel.Game.AddPlayTime(Time.deltaTime);
            }
        }

        protected GameModel _gameModel;
        protected LevelModel _runningLevel;
        protected bool _setupRun;
    }
}
