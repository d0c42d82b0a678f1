/*
 * Holds one level's play state on top of its LevelConfig. The config-backed properties pass values
 * straight through. LevelStarted, LevelEnded and RestartLevel update counters and dates, reset the
 * level's game events and report to the parent EpisodeModel. Configure must run before anything
 * else, since every config-backed property and the event array depend on it.
 * GetTriggeredGameEvents lets callers fire events by trigger type and condition. Save and load map
 * null times to -1 and back, and keep only one-time-ever events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Config;
using GameState.Levels;
using GameState.Models;
using GameState.Persistence.Models;
using GameState.Persistence.Interfaces;
using UnityEngine;

namespace GameState.Models
{
    public class LevelModel : StructureModelBase
    {
        /// <summary>
        /// Set by Configure; every config-backed property reads it, so reading one before Configure
        /// throws NullReferenceException.
        /// </summary>
        protected LevelConfig _levelConfig;
        /// <summary>
        /// Child event models built in Configure; after configuration this is an empty array rather
        /// than null, so the loops in LevelStarted and RestartLevel need no guard.
        /// </summary>
        protected GameEventModel[] _levelGameEventModels;

        public LevelModel() : base() { }

        // Properties

        public virtual EpisodeModel Episode
        {
            // The parent given to Configure is cast here, so a level configured under anything but
            // an EpisodeModel throws on this cast.
            get { return (EpisodeModel)Parent; }
        }

        public string Hint_BabelID
        {
            get { return _levelConfig.Hint_BabelID; }
        }

        public string Hint_Solution
        {
            get { return _levelConfig.Hint_Solution; }
        }

        public TextAsset XmlFile
        {
            get { return _levelConfig.XmlFile; }
        }

        public DecorationsBehaviour LevelDecorationPrefab
        {
            get { return _levelConfig.LevelDecorationPrefab; }
        }

        public FloorConfig FloorConfig
        {
            get { return _levelConfig.Floor; }
        }

        public GameObject PreCinematic
        {
            get { return _levelConfig.PreCinematic; }
        }

        public GameObject PostCinematic
        {
            get { return _levelConfig.PostCinematic; }
        }

        public VictimConfig FinalVictim
        {
            get { return _levelConfig.FinalVictim; }
        }

        public GameObject BonusKillCinematic
        {
            get { return _levelConfig.BonusKillCinematic; }
        }

        public float WidthPadding
        {
            get { return _levelConfig.WidthPadding; }
        }

        public float HeightPadding
        {
            get { return _levelConfig.HeightPadding; }
        }

        public bool FreeHint
        {
            get { return _levelConfig.FreeHint; }
        }


        public AudioClip BackgroundMusic
        {
            get { return _levelConfig.BackgroundMusic; }
        }

        public virtual bool IsLastInEpisode
        {
            // NumberInSet is IndexInSet + 1, so in an episode of 5 levels the level at index 4
            // gives 5 == 5 and is last.
            get { return NumberInSet == this.Episode.Levels.Length; }
        }


        // Save / load info
        public int NumTimesPlayed { get; protected set; }
        public int NumTimesFailed { get; protected set; }
        public int NumTimesWon { get; protected set; }
        public int NumTimesSkipped { get; protected set; }
        public DateTime? LastPlayDate { get; protected set; }
        public int? TotalSecondsPlayed { get; protected set; }
        public int? SolveTime { get; protected set; }

        /// <summary>
        /// Difficulty of the level.
        /// </summary>
        public LevelDifficulty Difficulty { get; protected set; }

        public virtual GameModel Game
        {
            get { return Episode.Series.Game; }
        }

        /// <summary>
        /// Gets the current progress state to be used in the UI
        /// </summary>
        public LevelProgressState ProgressState
        {
            // Checks run in order: a locked level reports NotPlayedYet whatever its counters say,
            // and one win outranks any skips, so 2 skips and 1 win gives Won; Skipped needs skips
            // and no win.
            get
            {
                if (Locked)
                    return LevelProgressState.NotPlayedYet;

                if (NumTimesSkipped == 0 && NumTimesWon == 0)
                    return LevelProgressState.Open;

                if (NumTimesWon > 0)
                    return LevelProgressState.Won;

                return LevelProgressState.Skipped;
            }
        }

    #region Methods
        public virtual void LevelStarted()
        {
            // Started and StartDate are set on the first call only; each later call just refreshes
            // LastPlayDate and counts another play.
            if (!Started)
            {
                Started = true;
                StartDate = DateTime.Now;
            }

            LastPlayDate = DateTime.Now;
            NumTimesPlayed++;

            // Reset all events
            foreach (GameEventModel eventModel in _levelGameEventModels)
            {
                // Every event is reset with both flags false here, unlike RestartLevel, which
                // passes true as the first argument.
                eventModel.Reset(false, false);
            }

            // The episode is told last, after this level's own state is updated.
            Episode.LevelStarted(this);
        }

        public virtual void LevelEnded(bool levelWon, bool levelSkipped, float timePlayed)
        {
            LastPlayDate = DateTime.Now;

            // A call with levelWon true counts only as a win even if levelSkipped is also true;
            // skipped is checked before failed, so each call bumps exactly one of the three
            // counters.
            if (levelWon)
            {
                Completed = true;
                NumTimesWon++;

                // Only the first win records CompleteDate and SolveTime; later wins leave them as
                // they were.
                if (NumTimesWon == 1)
                {
                    Completed = true;
                    CompleteDate = DateTime.Now;
                    SolveTime = (int)timePlayed;
                }

            }
            else if (levelSkipped)
            {
                NumTimesSkipped++;
            }
            else
            {
                NumTimesFailed++;
            }

            // Seconds are truncated per call and added to the running total for wins, skips and
            // failures alike: from null, a 12.7 call gives 12, then a 30.9 call gives 42.
            TotalSecondsPlayed = TotalSecondsPlayed == null ? (int)timePlayed : TotalSecondsPlayed + (int)timePlayed;
            
            // Tell the Episode
            Episode.LevelEnded(levelWon, levelSkipped, this);
        }

        /// <summary>
        /// Touches no play counters and does not notify the episode; only the events are reset.
        /// </summary>
        public void RestartLevel()
        {
            // Reset level game events that are specifically set to restart on level restart
            foreach (GameEventModel eventModel in _levelGameEventModels)
            {
                eventModel.Reset(true, false);
            }
        }
        public LevelAssetsBase GetLevelAssets()
        {
            // Builds a new assets object bound to this level on every call; nothing is cached.
            return new f13LevelAssets(this);
        }

        /// <summary>
        /// Returns Game Events for this level that have been triggered
        /// Also checks if those game events can be triggered
        /// </summary>
        public IEnumerable<GameEventModel> GetTriggeredGameEvents(TriggerType triggerType, string eventCondition)
        {
            // Returns null, not an empty sequence, when there are no events; since Configure
            // leaves an empty array in that case, a level without configured events gets null here
            // and callers must check.
            if (_levelGameEventModels == null || _levelGameEventModels.Length == 0)
                return null;

            // Where is deferred: TryTrigger runs only as the caller enumerates the result, and
            // runs again on every further enumeration.
            IEnumerable<GameEventModel> ret = _levelGameEventModels
                .Where(e => e.TryTrigger(triggerType, eventCondition));

            return ret;
        }
    #endregion

        protected override void Configure(ConfigBase config, ModelBase parent, int? setIndex)
        {
            // The base runs first so ID, Parent and IndexInSet are set before this level builds
            // child events with itself as parent.
            base.Configure(config, parent, setIndex);

            _levelConfig = (LevelConfig)config;

            Difficulty = _levelConfig.Difficulty;

            // Completed and the nullable times start cleared; saved values can only be applied
            // after this, since FromPersistableObject checks against the ID set here.
            Completed = false;
            TotalSecondsPlayed = null;
            SolveTime = null;

            // CreateChildModels throws on a null or empty list, so the empty case is handled here
            // with a zero-length array.
            if (_levelConfig.LevelEvents != null && _levelConfig.LevelEvents.Count > 0)
                _levelGameEventModels = this.CreateChildModels<GameEventConfig, GameEventModel>(this, _levelConfig.LevelEvents);
            else
                _levelGameEventModels = new GameEventModel[0];
        }

        #region Persistence Methods
        protected override PersistStructureBase ToPersistStructureObject()
        {
            // Only events scheduled OneTimeEver are saved; all other events are left out of the
            // saved level.
            PersistGameEvent[] levelEvents = _levelGameEventModels
                .Where(po => po.Schedule == GameEventSchedule.OneTimeEver)
                .Select(lem => (PersistGameEvent)lem.ToPersistableObject())
                .ToArray();

            // Null SolveTime and TotalSecondsPlayed are written as -1, which the load method turns
            // back into null.
            PersistLevel ret = new PersistLevel()
            {
                NumTimesPlayed = NumTimesPlayed,
                NumTimesFailed = NumTimesFailed,
                NumTimesWon = NumTimesWon,
                NumTimesSkipped = NumTimesSkipped,
                Completed = Completed,
                SolveTime = SolveTime == null ? -1 : SolveTime.Value,
                TotalSecondsPlayed = TotalSecondsPlayed == null ? -1 : TotalSecondsPlayed.Value,
                LevelGameEvents = levelEvents
            };

            // Dates are written only for a started or completed level; otherwise those fields keep
            // their defaults.
            if(this.Started)
            {
                ret.StartDate = StartDate.Value;
                ret.LastPlayDate = LastPlayDate.Value;
            }

            if(Completed)
            {
                ret.CompleteDate = CompleteDate.Value;
            }

            return ret;
        }

        protected override void FromPersistableObjectImplementation(PersistableObjectBase persistableObject)
        {
            base.FromPersistableObjectImplementation(persistableObject);

            PersistLevel persistLevel = (PersistLevel)persistableObject;

            NumTimesPlayed = persistLevel.NumTimesPlayed;
            NumTimesFailed = persistLevel.NumTimesFailed;
            NumTimesWon = persistLevel.NumTimesWon;
            NumTimesSkipped = persistLevel.NumTimesSkipped;

            // LastPlayDate is restored only when Started is true, which is read after the base
            // load; -1 times map back to null.
            LastPlayDate = this.Started ? (DateTime?)persistLevel.LastPlayDate : null;
            SolveTime = persistLevel.SolveTime == -1 ? null : (int?)persistLevel.SolveTime;
            TotalSecondsPlayed = persistLevel.TotalSecondsPlayed == -1 ? null : (int?)persistLevel.TotalSecondsPlayed;

            if(persistLevel.LevelGameEvents != null)
            {
                foreach(PersistGameEvent persistedGameEvent in persistLevel.LevelGameEvents)
                {
                    // Saved events are matched to models by ID; one with no matching model is
                    // skipped, and a match always passes the ID check inside
                    // FromPersistableObject.
                    GameEventModel matchingGameEventModel = _levelGameEventModels.FirstOrDefault(em => em.ID == persistedGameEvent.ID);
                    if(matchingGameEventModel != null)
                    {
                        matchingGameEventModel.FromPersistableObject(persistedGameEvent);
                    }
                }
            }
        }

        #endregion
    }
}
