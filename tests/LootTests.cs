/*
 * Tests the bloodlust bar and weapon trades on the model. Bonus kills, watched ads and murder
 * marathons add to the bar, and each full bar raises the bloodlust rank and leaves one weapon
 * drop. The first drop comes from the config's first drop options and later drops follow the tier
 * chances, and all of this state survives Restart. TradeWeapons takes three owned weapons and
 * gives the recipe prize or another weapon of their tier, and it rejects weapons that are not
 * owned or are given more times than owned.
 */
using System.Linq;
using GameState;
using GameState.Loot.Trades;
using GameState.Models;
using GameState.UIModels;
using NUnit.Framework;

public class LootTests : ModelTestBase
{
    [Test]
    public void BonusKillsAdsAndMarathonsFillBloodlustAndEachFullBarDropsLootFirstFromTheFirstDropOptionsThenByTheTierChancesAndAllIsKept()
    {
        Boot();
        var ui = Game.UIGameModel;
        var episode = ui.DefaultSeries.Episodes[0];

        Play(episode.Levels[0], won: true);
        // A first bonus kill after a first win gives 0.2 of the bar, and the rank stays at 1.
        var fill = ui.FinishBonusKill(true);
        Assert.That(new[] { fill.NormalizedBefore, fill.NormalizedAfter }, Is.EqualTo(new[] { 0f, 0.2f }).Within(1e-5));
        Assert.That(new[] { fill.BloodlustRankBefore, fill.BloodlustRankAfter }, Is.EqualTo(new[] { 1, 1 }));

        // A replayed level pays less, a missed bonus kill less again.
        episode.SelectLevel(episode.Levels[0]);
        Play(episode.Levels[0], won: true);
        // Traced from 0.2: a replayed win with a bonus kill adds 0.18 to reach 0.38, a missed
        // bonus kill adds 0.04 to reach 0.42, an ad adds 0.2 to reach 0.62, and a three-kill
        // marathon adds 0.1 to reach 0.72.
        Assert.That(ui.FinishBonusKill(true).NormalizedAfter, Is.EqualTo(0.38f).Within(1e-5));
        Assert.That(ui.FinishBonusKill(false).NormalizedAfter, Is.EqualTo(0.42f).Within(1e-5));
        Assert.That(ui.WatchedAd().NormalizedAfter, Is.EqualTo(0.62f).Within(1e-5));
        Assert.That(ui.PlayedMurderMarathon(3).NormalizedAfter, Is.EqualTo(0.72f).Within(1e-5));
        Assert.That(new[] { ui.MurderMarathonTimesPlayed, ui.MurderMarathonTotalKills, ui.MurderMarathonHighestKillCount }, Is.EqualTo(new[] { 1, 3, 3 }));
        // 0.72 is below a full bar, so no drop is pending and GetWeaponLootDrop returns null.
        Assert.That(ui.IsLootDropPending, Is.False);
        Assert.That(ui.GetWeaponLootDrop(), Is.Null);

        ui.WatchedAd();
        // Two more ads would take 0.72 to 1.12; the fill reports 1, the rank goes up to 2 and the
        // bar restarts at 0, because five more ads of 0.2 fill the next bar exactly and one after
        // that reads 0.2 after Restart.
        fill = ui.WatchedAd();
        Assert.That(new[] { fill.NormalizedAfter, ui.NormalizedBloodlustFillAmount }, Is.EqualTo(new[] { 1f, 0f }));
        Assert.That(new[] { fill.BloodlustRankBefore, fill.BloodlustRankAfter, ui.CurrentBloodlustLevel }, Is.EqualTo(new[] { 1, 2, 2 }));
        var drop = ui.GetWeaponLootDrop();
        // The first drop must be one of the config's FirstWeaponDropOptions, unlocked with one
        // copy, and reading it clears the pending flag.
        var firstOptions = StartGameBehaviour.Instance.GameConfig.WeaponList.FirstWeaponDropOptions.Select(w => w.InternalID);
        Assert.That(drop.Count, Is.EqualTo(1));
        Assert.That(firstOptions, Does.Contain(drop[0].ID));
        Assert.That(drop[0].Locked == false && drop[0].Quantity == 1, Is.True);
        Assert.That(ui.IsLootDropPending, Is.False);

        // With the tier-3 chance forced to 100, the next full bar, five ads later, must drop a
        // gold weapon.
        StartGameBehaviour.Instance.GameConfig.Loot.PercentChanceTier3Drop = 100;
        for (int i = 0; i < 5; i++)
        {
            ui.WatchedAd();
        }
        drop = ui.GetWeaponLootDrop();
        Assert.That(drop.Single().Tier, Is.EqualTo(WeaponTier.Tier3));
        Assert.That(drop.Single().Quantity, Is.EqualTo(1));

        ui.WatchedAd();
        Restart();
        ui = Game.UIGameModel;
        Assert.That(ui.NormalizedBloodlustFillAmount, Is.EqualTo(0.2f).Within(1e-5));
        Assert.That(new[] { ui.CurrentBloodlustLevel, ui.MurderMarathonTimesPlayed, ui.MurderMarathonTotalKills }, Is.EqualTo(new[] { 3, 1, 3 }));
    }

    [Test]
    public void ThreeWeaponsTradeForTheRecipePrizeOrElseForAnotherWeaponOfTheirTier()
    {
        Boot();
        var ui = Game.UIGameModel;
        var tier1 = ui.Weapons.Where(w => w.Tier == WeaponTier.Tier1).ToArray();
        var recipe = StartGameBehaviour.Instance.GameConfig.Loot.WeaponTradeRecipes[0];
        // Unlocks Tier1 weapons 20 to 32 with one copy each; tier1[40] is not owned, so the first
        // trade throws.
        foreach (var weapon in tier1.Skip(20).Take(13))
        {
            var model = Model.FindWeapon(weapon.ID);
            model.Unlock();
            model.IncrementQuantity();
        }
        Assert.That(() => ui.TradeWeapons(tier1[20], tier1[21], tier1[40]), Throws.ArgumentException);

        // The arguments are not in index order, yet the trade gives the first recipe's prize with
        // one copy, and each input drops to 0 copies.
        var prize = ui.TradeWeapons(tier1[22], tier1[20], tier1[21]);
        Assert.That(prize.ID, Is.EqualTo(recipe.Prize.InternalID));
        Assert.That(prize.Quantity, Is.EqualTo(1));
        Assert.That(tier1.Skip(20).Take(3).Select(w => w.Quantity), Is.All.EqualTo(0));

        var traded = tier1.Skip(30).Take(3).ToArray();
        // Weapons 30 to 32 yield some other Tier1 weapon, unlocked and not one of the three given.
        var result = ui.TradeWeapons(traded[0], traded[1], traded[2]);
        Assert.That(result.Tier, Is.EqualTo(WeaponTier.Tier1));
        Assert.That(traded, Does.Not.Contain(result));
        // Not the unarmed weapon nor a locked character's default weapon (the first twenty).
        Assert.That(result.Number, Is.GreaterThan(20));
        Assert.That(traded.Select(w => w.Quantity), Is.All.EqualTo(0));
        Assert.That(result.Locked, Is.False);
    }

    [Test]
    public void ABarFilledExactlyRanksUpWhateverItsSize()
    {
        Boot();
        // The unlock amount and the ad amount are both 41, so a single ad fills the bar exactly.
        StartGameBehaviour.Instance.GameConfig.Loot.LootUnlockAmount = 41;
        StartGameBehaviour.Instance.GameConfig.Loot.WatchAdAmount = 41;
        var fill = Game.UIGameModel.WatchedAd();
        Assert.That(new[] { fill.NormalizedAfter }, Is.EqualTo(new[] { 1f }));
        Assert.That(new[] { fill.BloodlustRankBefore, fill.BloodlustRankAfter }, Is.EqualTo(new[] { 1, 2 }));
    }

    [Test]
    public void ATradeTakesNoMoreCopiesThanOwnedAndAGoldTradeGivesNoRecipePrize()
    {
        Boot();
        var ui = Game.UIGameModel;
        var tier1 = ui.Weapons.Where(w => w.Tier == WeaponTier.Tier1).ToArray();
        var tier3 = ui.Weapons.Where(w => w.Tier == WeaponTier.Tier3).ToArray();
        // The recipe gives the first gold weapon, as a config may.
        var recipe = Model.Loot.WeaponTradeRecipes[0];
        // Replaces the recipe list through reflection, keeping the three inputs and making the
        // prize tier3[0], which is never unlocked here.
        typeof(LootModel).GetProperty("WeaponTradeRecipes").SetValue(Model.Loot, new[] { new WeaponTradeRecipe(recipe.Weapon1, recipe.Weapon2, recipe.Weapon3, Model.FindWeapon(tier3[0].ID)) });
        foreach (var weapon in tier1.Skip(30).Take(2).Concat(tier3.Skip(1)))
        {
            var model = Model.FindWeapon(weapon.ID);
            model.Unlock();
            model.IncrementQuantity();
        }

        // tier1[30] is given twice while only one copy is owned, so the trade throws and neither
        // quantity changes.
        Assert.That(() => ui.TradeWeapons(tier1[30], tier1[30], tier1[31]), Throws.ArgumentException);
        Assert.That(new[] { tier1[30].Quantity, tier1[31].Quantity }, Is.EqualTo(new[] { 1, 1 }));

        // Every other gold weapon is owned, so the trade gives one of those.
        var result = ui.TradeWeapons(tier3[1], tier3[2], tier3[3]);
        Assert.That(result.Tier, Is.EqualTo(WeaponTier.Tier3));
        Assert.That(result.ID, Is.Not.EqualTo(tier3[0].ID));
    }
}
