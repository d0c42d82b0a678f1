/*
 * Tests of purchasing. With the billing that a plain Boot sets up, every purchase is refused and a
 * restore answers false. A boot with MockPurchaserBehaviour lets purchases succeed and provisions
 * the products. Each purchase takes a success callback and a refusal callback, and the tests
 * assert which one ran. The second test restarts to check that the paid episode and character are
 * locked again on the next boot while the weapon pack count stays.
 */
using System.Linq;
using GameState;
using GameState.Mocks;
using GameState.UIModels;
using NUnit.Framework;
using UnityEngine;

public class StoreTests : ModelTestBase
{
    [Test]
    public void SteamBillingRefusesEveryPurchaseAndARestoreEndsWithItsAnswerOrAfterTwentySeconds()
    {
        Boot();
        var ui = Game.UIGameModel;
        var episode = ui.DefaultSeries.Episodes.Single(e => e.RequiresPurchase);
        var character = ui.Characters.Single(c => c.RequiresPurchase);
        var pack = ui.WeaponPacks.Single();
        // Before any purchase the paid products are locked, the pack isn't ready to sell and none
        // has been bought.
        Assert.That(episode.Locked && character.Locked && !pack.ReadyToSell && pack.QuantityPurchased == 0, Is.True);
        Assert.That(ui.InAppPurchasingAvailable && !ui.CanPurchaseWeaponPacks && !ui.IsAnyProductPurchased(), Is.True);

        int refused = 0;
        var weaponsBefore = ui.Weapons.Sum(w => w.Quantity);
        // Each refusal runs the second callback; the first callback fails the test if it is
        // reached.
        episode.Buy(e => Assert.Fail("episode paid"), () => refused++);
        character.Buy(c => Assert.Fail("character paid"), () => refused++);
        ui.BuyWeaponPack(pack, w => Assert.Fail("pack paid"), () => refused++);
        Assert.That(refused, Is.EqualTo(3));
        Assert.That(episode.Locked && character.Locked && pack.QuantityPurchased == 0 && !ui.IsAnyProductPurchased(), Is.True);
        // A refused pack adds no weapons.
        Assert.That(ui.Weapons.Sum(w => w.Quantity), Is.EqualTo(weaponsBefore));

        bool? restored = null;
        // A frame is run before the answer is checked.
        ui.RestorePurchases(r => restored = r, () => Assert.Fail("timed out"));
        EngineLoop.RunFrame();
        Assert.That(restored, Is.False);

        // A restore asked while a purchase is still open gets no answer, so it ends on its timeout.
        bool timedOut = false;
        // The restore is requested from inside the refusal callback, while that purchase is still
        // open.
        episode.Buy(e => { }, () => ui.RestorePurchases(r => Assert.Fail("answered"), () => timedOut = true));
        // At 60 frames a second, 19 seconds falls short of the twenty-second timeout and 21
        // seconds passes it.
        EngineLoop.RunFrames(19 * 60);
        Assert.That(timedOut, Is.False);
        EngineLoop.RunFrames(2 * 60);
        Assert.That(timedOut, Is.True);
    }

    [Test]
    public void APaidPurchaseProvisionsTheProductAndADlcTheStoreDoesNotOwnIsRevokedOnTheNextBoot()
    {
        MockPurchaserBehaviour mock = null;
        // The setup hook turns on the mock purchaser and keeps a reference so the outcome can be
        // switched later. Purchases are refused until then.
        Assert.That(Program.Boot(g => { g.UseMockPurchaser = true; mock = g.gameObject.AddComponent<MockPurchaserBehaviour>(); }), Is.True);
        var ui = Game.UIGameModel;
        var episode = ui.DefaultSeries.Episodes.Single(e => e.RequiresPurchase);
        var character = ui.Characters.Single(c => c.RequiresPurchase);
        bool refused = false;
        episode.Buy(e => Assert.Fail("episode paid"), () => refused = true);
        Assert.That(refused && episode.Locked, Is.True);

        // From here on every purchase succeeds.
        mock.PurchasesSucceed = true;
        EpisodeUIModel boughtEpisode = null;
        CharacterUIModel boughtCharacter = null;
        WeaponUIModel[] packWeapons = null;
        episode.Buy(e => boughtEpisode = e, () => Assert.Fail("episode refused"));
        character.Buy(c => boughtCharacter = c, () => Assert.Fail("character refused"));
        ui.BuyWeaponPack(ui.WeaponPacks[0], w => packWeapons = w, () => Assert.Fail("pack refused"));
        Assert.That(boughtEpisode, Is.SameAs(episode));
        Assert.That(episode.Locked || episode.DefaultCharacter.Locked || character.Locked, Is.False);
        // The current weapon is expected unlocked with one unit after the purchases.
        Assert.That(ui.CurrentWeapon.Locked == false && ui.CurrentWeapon.Quantity == 1, Is.True);
        Assert.That(packWeapons.Length, Is.EqualTo(3));
        // A pack gives three weapons, at least one of them tier 2.
        Assert.That(packWeapons.Count(w => w.Tier == GameState.Models.WeaponTier.Tier2), Is.GreaterThanOrEqualTo(1));
        Assert.That(packWeapons.All(w => !w.Locked && w.Quantity > 0), Is.True);
        Assert.That(ui.WeaponPacks[0].QuantityPurchased, Is.EqualTo(1));
        bool? restored = null;
        ui.RestorePurchases(r => restored = r, () => { });
        EngineLoop.RunFrame();
        Assert.That(restored, Is.True);

        // On the next boot the store doesn't own the episode or character, so both are locked
        // again and the weapon falls back to unarmed. The pack count survives.
        Restart();
        ui = Game.UIGameModel;
        Assert.That(ui.DefaultSeries.Episodes.Single(e => e.RequiresPurchase).Locked, Is.True);
        Assert.That(ui.Characters.Single(c => c.RequiresPurchase).Locked, Is.True);
        Assert.That(ui.CurrentWeapon, Is.SameAs(ui.UnarmedWeapon));
        Assert.That(ui.WeaponPacks[0].QuantityPurchased, Is.EqualTo(1));
    }
}
