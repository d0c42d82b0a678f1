/*
 * Model of one daily challenge level, parented to a DailyModel instead of an episode. SetDate
 * gives it a calendar ID, name key and year, month and day fields. Starting it updates play
 * statistics and resets its event models. Ending it records the result, hands the level to
 * Daily.FinishedPlayingLevel to update the streak, and then reports the streak achievement if the
 * streak is full.
 */
using System;
using System.Globalization;
using Config;

namespace GameState.Models
{
    public class DailyLevelModel : LevelModel
    {
        public DailyModel Daily { get; protected set; }
        public int Year { get; protected set; }
        public int Month { get; protected set; }
        public int Day { get; protected set; }

        public override EpisodeModel Episode { get { return null; } }
        public override bool IsLastInEpisode { get { return false; } }
        public override GameModel Game { get { return Daily.Game; } }

        public override void LevelStarted()
        {
            // The start date is recorded only on the first start, while the last play date and
            // play count change on every start.
            if (!Started)
            {
                Started = true;
                StartDate = DateTime.Now;
            }
            LastPlayDate = DateTime.Now;
            NumTimesPlayed++;
            foreach (var model in _levelGameEventModels)
            {
                model.Reset(false);
            }
        }

        public override void LevelEnded(bool levelWon, bool levelSkipped, float timePlayed)
        {
            // Overwritten on every end, so a later loss clears an earlier win.
            Completed = levelWon;
            // Null until the first end. Fractions are truncated each time, e.g. 12.9 seconds adds
            // 12.
            TotalSecondsPlayed = TotalSecondsPlayed == null ? (int)timePlayed : TotalSecondsPlayed + (int)timePlayed;
            if (Completed)
            {
                // Set to 1 rather than incremented, so repeat results don't accumulate.
                NumTimesWon = 1;
                CompleteDate = DateTime.Now;
                SolveTime = (int)timePlayed;
            }
            else
            {
                NumTimesFailed = 1;
            }

            // Runs before the IsStreakFull check, so the win that fills the streak is the one that
            // reports the achievement.
            Daily.FinishedPlayingLevel(this);
            if (Daily.IsStreakFull)
            {
                Game.ReportUniqueAchievement(AchievementType.DailyStreakCompleted);
            }
        }

        public void SetDate(DateTime date)
        {
            // Calendar ID, e.g. 13 March 2018 gives "daily_2018_mar13"; month names are the
            // invariant (English) ones whatever the current culture.
            ID =  string.Format("daily_{0}_{1}{2}", date.Year, date.ToString("MMM", CultureInfo.InvariantCulture).ToLowerInvariant(), date.ToString("dd", CultureInfo.InvariantCulture));
            // The name key follows the ID, e.g. daily_2018_mar13_name.
            Name_BabelID = ID + "_name";
            Year = date.Year;
            Month = date.Month;
            Day = date.Day;
        }

        protected override void Configure(ConfigBase config, ModelBase parent, int? setIndex)
        {
            base.Configure(config, parent, setIndex);
            // Throws InvalidCastException unless the parent is a DailyModel.
            Daily = (DailyModel) Parent;
        }
    }
}
