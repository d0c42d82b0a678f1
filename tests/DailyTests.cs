/*
 * Tests for the daily level: its ID follows the current date, a won daily raises the streak and
 * survives a restart, a missed day resets the streak, and a full streak pays out loot. Each test
 * boots the model through the base class. In development mode it sets the day with EnterCode,
 * either an eight-digit year-month-day date or "timeflies" to step one day, before playing through
 * PlayDaily.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GameState.Models;
using GameState.UIModels;
using NUnit.Framework;

public class DailyTests : ModelTestBase
{
    /// <summary>
    /// Builds the expected ID from the year, the lower-case short month and the two-digit day, so
    /// 15 March 2024 gives "daily_2024_mar15"; the month text comes from the current culture's
    /// abbreviations.
    /// </summary>
    static string DailyID(DateTime date)
    {
        return string.Format("daily_{0}_{1}{2}", date.Year, date.ToString("MMM").ToLower(), date.ToString("dd"));
    }

    /// <summary>Plays today's daily level to its end, as the level runner does.</summary>
    static void PlayDaily(bool won)
    {
        // Looks the level up in the model by the ID the UI model offers, so the start and end are
        // recorded on the level that is today's daily.
        var level = Model.FindLevel(Game.UIGameModel.GetDailyDeathLevel().ID);
        level.LevelStarted();
        level.LevelEnded(won, false, 30f);
    }

    [Test]
    public void TodaysDailyLevelFollowsTheDateAndItsWinIsKept()
    {
        Boot();
        var ui = Game.UIGameModel;
        ui.UpdateCurrentDate();
        Assert.That(ui.IsDailyDeathLevelAvailable, Is.True);
        var level = ui.GetDailyDeathLevel();
        Assert.That(level.ID, Is.EqualTo(DailyID(DateTime.Now)));
        Assert.That(level.LevelType == LevelType.Daily && level.Episode == null, Is.True);
        PlayDaily(won: true);
        // Restart rebuilds the game from what was stored, so the streak and completion checked
        // below must have been persisted.
        Restart();

        ui = Game.UIGameModel;
        ui.UpdateCurrentDate();
        Assert.That(ui.CurrentStreak, Is.EqualTo(1));
        Assert.That(ui.IsDailyDeathLevelAvailable, Is.False);
        Assert.That(ui.FindLevel(DailyID(DateTime.Now)).Completed, Is.True);
    }

    [Test]
    public void AWinADayGrowsTheStreakAMissedDayEndsItAndAFullStreakGivesAShuffledDropWithItsGold()
    {
        Boot();
        var ui = Game.UIGameModel;
        Game.DevelopmentMode = true;
        // Starts on 20 March 2018; a lost daily leaves the streak at 0 and the level still open.
        Game.EnterCode("20180320");
        PlayDaily(won: false);
        Assert.That(ui.CurrentStreak, Is.EqualTo(0));
        Assert.That(ui.IsDailyDeathLevelAvailable, Is.True);
        PlayDaily(won: true);
        Assert.That(ui.CurrentStreak, Is.EqualTo(1));
        Assert.That(ui.IsDailyDeathLevelAvailable, Is.False);
        Game.EnterCode("timeflies");
        Assert.That(ui.IsDailyDeathLevelAvailable, Is.True);
        PlayDaily(won: true);
        Assert.That(ui.CurrentStreak, Is.EqualTo(2));
        // The streak reached 2 on 21 March, so jumping to 24 March skips two days, which drops the
        // streak to 0, and claiming loot without a full streak throws.
        Game.EnterCode("20180324");
        Assert.That(ui.CurrentStreak, Is.EqualTo(0));
        Assert.That(() => ui.GetStreakLoot(), Throws.Exception);

        // Records where the gold (Tier3) weapon lands in each of four payouts; if it always came
        // at the same index, the final assertion fails with that index.
        var goldPlaces = new List<int>();
        for (int streak = 0; streak < 4; streak++)
        {
            for (int day = 0; day < ui.StreakLength; day++)
            {
                Game.EnterCode("timeflies");
                PlayDaily(won: true);
            }
            Assert.That(ui.IsStreakFull, Is.True);
            var loot = ui.GetStreakLoot();
            Assert.That(ui.CurrentStreak, Is.EqualTo(0));
            // A full streak pays four Tier1 weapons and one Tier3, compared after sorting by tier
            // so that their order does not matter here.
            Assert.That(loot.Select(w => w.Tier).OrderBy(t => t), Is.EqualTo(new[] { WeaponTier.Tier1, WeaponTier.Tier1, WeaponTier.Tier1, WeaponTier.Tier1, WeaponTier.Tier3 }));
            Assert.That(loot.All(w => !w.Locked && w.Quantity > 0), Is.True);
            goldPlaces.Add(loot.FindIndex(w => w.Tier == WeaponTier.Tier3));
        }
        Assert.That(goldPlaces.Distinct().Count(), Is.GreaterThan(1), "the gold weapon always comes at " + goldPlaces[0]);
    }

    [Test]
    public void TheDailyLevelIDIsTheSameInEveryCulture()
    {
        var culture = CultureInfo.CurrentCulture;
        // German abbreviates March differently, so the expected literal checks that the ID does
        // not depend on the culture; the finally block restores the culture for later tests.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Boot();
            Game.DevelopmentMode = true;
            Game.EnterCode("20240315");
            Game.UIGameModel.UpdateCurrentDate();
            Assert.That(Game.UIGameModel.GetDailyDeathLevel().ID, Is.EqualTo("daily_2024_mar15"));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }
}
