/*
 * Checks that achievements and leaderboard scores reach the social service through f13Achiever.
 * MockSocialLiaison logs each report, so the test listens to Unity's log, keeps the lines with the
 * achievement prefix and strips the prefix to get the IDs. The logs are cleared before each
 * action, so each assertion sees only what that action reported. The listener is removed in
 * finally, so a failed assertion leaves no handler behind.
 */
using System.Collections.Generic;
using System.Linq;
using Config;
using GameState;
using GameState.Connect;
using GameState.Connect.Achievements;
using NUnit.Framework;
using UnityEngine;

public class SocialTests : ModelTestBase
{
    [Test]
    public void WonAchievementsAUniqueOneAndLeaderboardScoresAreReportedThroughTheAchiever()
    {
        Boot();
        var ui = Game.UIGameModel;
        var config = StartGameBehaviour.Instance.GameConfig;
        var achiever = new f13Achiever(Model, config.Achievements);
        var logs = new List<string>();
        Application.LogCallback listen = (text, stack, type) => logs.Add(text);
        // 36 is the length of the prefix, so Substring leaves just the achievement ID.
        System.Func<string[]> reported = () => logs.Where(l => l.StartsWith("MockSocialLiaison: achievement won: ")).Select(l => l.Substring(36)).ToArray();
        Application.logMessageReceived += listen;
        try
        {
            // Attaching the liaison reports what the new game has already earned.
            Model.UseSocialLiasion(new MockSocialLiaison(Model, config.Leaderboards, achiever), false);
            // Bloodlust rank 1 and one weapon owned.
            Assert.That(reported(), Is.EquivalentTo(new[] { "ach_blranks_0", "ach_weapcount_0" }));

            logs.Clear();
            // Two marathon plays earn the first two tiers of both grind achievements.
            ui.PlayedMurderMarathon(2);
            Assert.That(reported(), Is.EquivalentTo(new[] { "ach_grindscore_0", "ach_grindscore_1", "ach_grindtotal_0", "ach_grindtotal_1" }));

            logs.Clear();
            // Three tier-1 weapons past the first thirty are unlocked and given one unit each so
            // the trade has stock. Only the first-trade achievement is reported.
            var tier1 = ui.Weapons.Where(w => w.Tier == GameState.Models.WeaponTier.Tier1).Skip(30).Take(3).ToArray();
            foreach (var weapon in tier1)
            {
                Model.FindWeapon(weapon.ID).Unlock();
                Model.FindWeapon(weapon.ID).IncrementQuantity();
            }
            ui.TradeWeapons(tier1[0], tier1[1], tier1[2]);
            Assert.That(reported(), Is.EqualTo(new[] { "ach_FirstTrade_0" }));

            logs.Clear();
            // Five watched ads raise the bloodlust rank, which is reported as a score of 2.
            for (int i = 0; i < 5; i++)
            {
                ui.WatchedAd();
            }
            Assert.That(logs, Does.Contain("MockSocialLiaison: BloodlustRank score 2, best 2"));
        }
        finally
        {
            Application.logMessageReceived -= listen;
        }
    }
}
