using System;
using System.Collections.Generic;
using System.Linq;
using Config;
using GameState.Loot;
using GameState.Loot.Drops;
using GameState.Models.CurrentDate;
using GameState.Persistence.Models;
using UnityEngine;

namespace GameState.Models
{
    public class DailyModel : ModelBase
    {
        private DailyConfig _dailyConfig;

        public GameModel Game { get; protected set; }
        public DailyLevelModel[] Levels { get; protected set; }
        public IDate Date { get; protected set; }
        public int StreakLength { get { return _dailyConfig.StreakLength; } }
        public int StreakCounter { get; protected set; }
        public DateTime? LastWin { get; protected set; }
        public int LastWinTimeZoneOffsetHours { get; protected set; }
        public VictimConfig[] RandomVictims { get { return _dailyConfig.RandomVictims.ToArray(); } }
        public VictimConfig[] SpecialVictims { get { return _dailyConfig.SpecialVictims.ToArray(); } }

        public DailyLevelModel FindCurrentDailyLevel()
        {
            // SingleOrDefault throws if two levels share today's date.
            var todayLevel = Levels.SingleOrDefault(l => l.Year == Date.Year && l.Month == Date.Month && l.Day == Date.Day);

            // Ok if we are before the level calendar starts, and run out of levels
            // we pick a random level. It's done at run time as user my have changed the date on device
            if (todayLevel == null)
            {
                // Only reached with no level for today; the result can change on every call.
                var rndIndex = UnityEngine.Random.Range(0, Levels.Length);
                todayLevel = Levels[rndIndex];
            }
            return todayLevel;
        }

        public DailyLevelModel FindLevel(string levelID)
        {
            var level = Levels.SingleOrDefault(l => l.ID == levelID);
            return level;
        }

        public bool IsLevelAvailable
        {
            get
            {
                // Already won a level this day
                if (LastWin.HasValue && LastWin.Value.Year == Date.Year && LastWin.Value.Month == Date.Month && LastWin.Value.Day == Date.Day)
                {
                    return false;
                }

                // Available if the currebnt level is not comnpleted
                var currentDailyLevel = FindCurrentDailyLevel();
                if (currentDailyLevel == null)
                {
                    return false;
                }
                // Never null here, since the fallback always picks a level when Levels is not
                // empty.
                return !currentDailyLevel.Completed;
            }
        }

        public bool IsStreakFull { get { return StreakCounter >= StreakLength; } }

        /// <summary>
        /// Setup the current date advance test (which is used to simuklate day progress time advance)
        /// </summary>
        public void UseDate(IDate date)
        {
            if (date == null)
            {
                throw new ArgumentNullException("Date object is null");
            }
            // A gap since the last win resets the streak as soon as the date source is set.
            Date = date;

            var isStreaking = IsStillStreaking();
            if (!isStreaking)
            {
                StreakCounter = 0;
                Game.SetSaveFlag();
            }
        }
        
        /// <summary>
        /// Once a streak is complete we can unwrap dailygift and zero the streak counter
        /// </summary>
        public IEnumerable<ILootItem> FinishStreak()
        {
            if (!IsStreakFull)
            {
                throw new Exception("No loot drop is available");
            }

            // Reset before unwrapping, so a failing unwrap still loses the streak.
            StreakCounter = 0;

            var dailyDeathLootDrop = new DailyDeathLootDrop(Game);
            var result = dailyDeathLootDrop.UnwrapItems();

            Game.SetSaveFlag();

            return result;
        }

        public void FinishedPlayingLevel(DailyLevelModel level)
        {
            if (level == null)
            {
                throw new ArgumentNullException("Daily Level Model is null");
            }
            // If we won
            if (level.Completed)
            {
                // The win is stored at midnight so day differences ignore the time of day.
                var withoutTimeDate = new DateTime(Date.Year, Date.Month, Date.Day);
                var timeZoneOffsetHours = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).Hours;

                // First, check if streak is still on by using streak continuity check                
                var isStillStreaking = IsStillStreaking();

                // A broken streak restarts at 1, counting today's win.
                StreakCounter = isStillStreaking ? StreakCounter + 1 : 1;
                             
                LastWin = withoutTimeDate;
                LastWinTimeZoneOffsetHours = timeZoneOffsetHours;
            }

            Game.SetSaveFlag();
        }

        protected bool IsStillStreaking()
        {
            if (!LastWin.HasValue)
            {
                return false;
            }

            // Check the streak only by comparing date moth day elements
            var withoutTimeDate = new DateTime(Date.Year, Date.Month, Date.Day);

            // Check if timezone is different and use hourly differences to calculate streak
            var timeZoneOffsetHours = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).Hours;
            // Only whole hours are compared; a half-hour zone shift counts as no change.
            var lastZoneOffsetDifference = Math.Abs(LastWinTimeZoneOffsetHours - timeZoneOffsetHours);
            
            // Date diffence / streak retention are here
            var diff = (withoutTimeDate - LastWin.Value);
            var isStillStreaking = 
                // next day
                diff.Days <= 1 || 
                
                // streak boundaries, retention day here (skip one day without streak breaking allowance)
                (lastZoneOffsetDifference > 0 && diff.Days <= 2);
            
            return isStillStreaking;
        }

        protected override void Configure(ConfigBase config, ModelBase parent, int? setIndex)
        {
            base.Configure(config, parent, setIndex);
            _dailyConfig = (DailyConfig) config;
            Date = new DailyDate();
            Game = (GameModel) Parent;

            // Set-up daily levels (treated as levels with the same xml file, but different ids / names.
            var levels = new List<LevelConfig>();
            // Fixed seed so every launch builds the same calendar; this also resets Unity's global
            // random state.
            UnityEngine.Random.InitState(1);
            // Sorting by name makes the picks below independent of the config's list order.
            var files = _dailyConfig.DailyLevelXmlFiles.OrderBy(f => f.name).ToArray();

            // Problem: we need a fixed list of levels every day, but there is no guarantee the the level design team will be able to create them
            // in order of their names. E.g. the level's listing order as defined in the daily level XML config file may change over time
            // so we use a deterministic random order once (see InitState aboce) we get the next file in the sequence to fill the date.            
            var startDate = new DateTime(2018, 3, 13);
            var diffDays = (DateTime.Now - startDate);
            var extraLevels = 100; // Level calendar default max advance in time length.
            // Calendar runs from the start date to 100 days past today, e.g. 30 days after start
            // gives 130 levels.
            var numDailyLevels = diffDays.Days + extraLevels;

            for (var i = 0; i < numDailyLevels; i++)
            {
                var levelConfig = ScriptableObject.CreateInstance<LevelConfig>();
                levelConfig.InternalID = i.ToString();
                levelConfig.Name_BabelID = i.ToString();

                // Files may repeat on different days; an empty file list throws here.
                var rndIndex = UnityEngine.Random.Range(0, files.Length);
                levelConfig.XmlFile = files[rndIndex];

                levelConfig.LevelDecorationPrefab = _dailyConfig.LevelDecorationPrefab;
                levelConfig.Floor = _dailyConfig.Floor;
                levelConfig.KeepDirectionalWalls = true;

                levels.Add(levelConfig);
            }

            Levels = CreateChildModels<LevelConfig, DailyLevelModel>(this, levels);

            var date = startDate;
            // Boo dates (otherwise would use GetDate())
            foreach (var level in Levels)
            {
                // Consecutive days from the start date, so level i falls on start date plus i
                // days.
                level.SetDate(date);
                date = date.AddDays(1);
            }

            // Ensure days don't repeat (max is 2 of each day - actually should be 1 so must check and fix game config if it's greater than 1)
            var duplicatedDates = Levels.GroupBy(l => l.ID).Where(g => g.Count() > 2);
            if (duplicatedDates.Count() > 0)
            {
                foreach (var group in duplicatedDates)
                {
                    UnityEngine.Debug.LogError(string.Format("Duplicate Daily Level ID: '{0}', # of levels with this ID: {1}", group.Key, group.Count()));
                }
                throw new Exception("Cannot load with duplicate daily level IDs. See Console Log for duplicate IDs.");
            }
        }

        public override PersistableObjectBase ToPersistableObject()
        {
            // With no level for today the saved level is a random one and may not match when
            // loaded.
            var level = FindCurrentDailyLevel();
            var result = new PersistDaily
            {
                ID = ID,
                StreakCounter = StreakCounter,
                CurrentDailyLevel = level != null? (PersistLevel)level.ToPersistableObject() : null
            };

            if (LastWin.HasValue)
            {
                result.LastWin = (JsonDateTime)LastWin.Value;
                result.LastWinTimeZoneOffset = LastWinTimeZoneOffsetHours;
            }

            return result;
        }

        protected override void FromPersistableObjectImplementation(PersistableObjectBase persistableObject)
        {
            var persistDaily = (PersistDaily) persistableObject;
            if (persistDaily.CurrentDailyLevel != null)
            {
                var level = FindCurrentDailyLevel();
                if (level != null)
                {
                    // Saved progress applies only if it belongs to the level picked for today;
                    // older days' progress is dropped.
                    if (persistDaily.CurrentDailyLevel.ID == level.ID)
                    {
                        level.FromPersistableObject(persistDaily.CurrentDailyLevel);
                    }
                }
            }
            StreakCounter = persistDaily.StreakCounter;
            // A zero value means no win was saved, leaving LastWin null.
            if (persistDaily.LastWin.Value > 0)
            {
                LastWin = (DateTime)persistDaily.LastWin;
                LastWinTimeZoneOffsetHours = persistDaily.LastWinTimeZoneOffset;
            }
        }
    }
}
