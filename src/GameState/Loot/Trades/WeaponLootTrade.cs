/*
 * Trades three weapons for one new weapon. ExecuteTrade validates the input, then GetNewWeapon
 * picks the result. A WeaponTradeRecipe whose ingredients match gives its fixed prize; otherwise a
 * random weapon is drawn from the tiers traded in, minus the traded weapons, recipe prizes, locked
 * episode and character defaults, and the unarmed weapon. The result is unlocked if needed and
 * incremented, each traded weapon is decremented, and the first-trade achievement is reported.
 * WeaponTradeRecipe holds a recipe's three ingredients and its prize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameState.Models;
using UnityEngine;

namespace GameState.Loot.Trades
{
    public class WeaponLootTrade : LootTradeBase
    {
        private Func<WeaponTier, List<WeaponModel>> _getWeaponsInTier;
        
        public WeaponLootTrade(GameModel gameModel) : base(gameModel)
        {
            // Builds a fresh list on each call, so the filters below can remove items without
            // touching the model's weapon collection.
            _getWeaponsInTier = (t) => _gameModel.AllWeapons
                                                 .Where(w => w.Tier == t)
                                                 .ToList();
        }

        public override LootType Type => LootType.Weapon;

        /// <summary>
        /// A roll below TradePercentChanceOfTier3 gives Tier3, and any other roll gives Tier2. For
        /// example, with a chance of 20, a roll of 19.5 gives Tier3 and a roll of 20 gives Tier2.
        /// </summary>
        public WeaponTier GetHigherTier(float roll) => roll < _gameModel.Loot.TradePercentChanceOfTier3 ? WeaponTier.Tier3 : WeaponTier.Tier2;

        /// <summary>
        /// The input must be exactly three non-null weapon items, each with a quantity of at least
        /// the number of times it is passed.
        /// </summary>
        protected override ILootItem ExecuteTrade(IEnumerable<ILootItem> lootItems)
        {
            // The checks run in this order so that Count and Cast only see a non-null, three-item,
            // all-weapon sequence.
            if (lootItems == null)
            {
                throw new ArgumentNullException("Loot Items enumeration is null");
            }
            else if (lootItems.Any(li => li == null))
            {
                throw new ArgumentNullException("Loot Items enumeration contains a null element");
            }
            else if (lootItems.Count() != 3)
            {
                throw new ArgumentException("Trades require 3 Loot Items");
            }
            else if (lootItems.Any(li => li.LootType != LootType.Weapon))
            {
                throw new ArgumentException("Weapon trade requires all loot items to be LootType.Weapon");
            }

            // Cast relies on every item of LootType.Weapon being a WeaponModel.
            var weaponsToTrade = lootItems.Cast<WeaponModel>()
                                          .ToList();

            // A weapon passed more than once must have at least that many copies; for example,
            // passing one weapon twice needs a quantity of 2 or more.
            if (weaponsToTrade.Any(w => w.Quantity < weaponsToTrade.Count(t => t == w)))
            {
                throw new ArgumentException("Trying to trade more of a weapon than its quantity");
            }

            // The result is chosen before any quantity changes, and the new weapon is incremented
            // before the inputs are decremented.
            var newWeapon = GetNewWeapon(weaponsToTrade);
            if (newWeapon.Locked)
            {
                newWeapon.Unlock();
            }
            newWeapon.IncrementQuantity();
          
            weaponsToTrade.ForEach(w => 
            {
                w.DecrementQuantity();
            });

            _gameModel.ReportUniqueAchievement(Config.AchievementType.FirstTrade, false);

            return newWeapon;
        }

        protected WeaponModel GetNewWeapon(IEnumerable<WeaponModel> weaponsToTrade)
        {
            // A matching recipe takes precedence over the random outcome.
            var tradeRecipe = FindAnyMatchingRecipe(weaponsToTrade);
            if (tradeRecipe != null)
            {
                return tradeRecipe.Prize;
            }

            // Only the distinct tiers traded in decide the pool; for example, two Tier1 weapons
            // and one Tier2 draw from all Tier1 and Tier2 weapons.
            var tradingInTiers = weaponsToTrade.Select(w => w.Tier)
                                               .Distinct()
                                               .ToArray();

            var potentialTrades = GetPotentialTradeWeapons(tradingInTiers);

            // Traded weapons are never given back as the result.
            foreach(var weapon in weaponsToTrade)
            {
                potentialTrades.Remove(weapon);
            }

            // Remove locked episode default weapons from potential outcomes
                var episodeDefaultWeapons = _gameModel.AllEpisodes.Where(e => e.Locked)
                                                                  .Select(e => e.DefaultWeapon);
                potentialTrades.RemoveAll(w => episodeDefaultWeapons.Contains(w));

            // An empty pool leaves no valid index, so the lookup throws.
            var randomIndex = UnityEngine.Random.Range(0, potentialTrades.Count);
            return potentialTrades[randomIndex];
        }

        /// <summary>
        /// Both sides are sorted by ID before comparing, so ingredient order does not matter but
        /// repeats do: a recipe of A, B, C matches C, A, B but not A, A, B. The first matching
        /// recipe in WeaponTradeRecipes wins, and null means none matched.
        /// </summary>
        protected WeaponTradeRecipe FindAnyMatchingRecipe(IEnumerable<WeaponModel> ingredientWeapons)
        {
            return _gameModel.Loot.WeaponTradeRecipes
                                  .FirstOrDefault(r => r.IngredientWeapons
                                                        .OrderBy(w => w.ID)
                                                        .SequenceEqual(ingredientWeapons.OrderBy(w => w.ID)));
        }

        protected List<WeaponModel> GetPotentialTradeWeapons(WeaponTier[] tradingInTiers)
        {
            var result = new List<WeaponModel>();

            // Only a trade made entirely of Tier3 weapons uses the Tier3 rule, which prefers
            // unowned weapons.
            if (tradingInTiers.Length == 1 && tradingInTiers[0] == WeaponTier.Tier3)
            {
                result = GetWeaponsForTier3Trade();
            }
            else 
            {
                // The tiers are distinct, so no tier's weapons are added twice.
                foreach(var tier in tradingInTiers)
                {                                         
                    result.AddRange(_getWeaponsInTier(tier));
                }
            }

            // RemoveRecipePrizeWeaponsFromList returns a new list, while the other filters change
            // the list in place. Reassigning each result makes both kinds work.
            result = RemoveRecipePrizeWeaponsFromList(result);
            result = RemoveEpisodeDefaultWeaponsFromList(result);
            result = RemoveCharacterDefaultWeaponsFromList(result);
            result = RemoveUnarmedWeaponFromList(result);

            return result;
        }

        protected List<WeaponModel> GetWeaponsForTier3Trade()
        {
            // Weapons no trade may give are filtered first, so the all-owned check below sees
            // only those that can be given.
            var potentialTrades  = RemoveUnarmedWeaponFromList(RemoveCharacterDefaultWeaponsFromList(RemoveEpisodeDefaultWeaponsFromList(RemoveRecipePrizeWeaponsFromList(_getWeaponsInTier(WeaponTier.Tier3)))));
            // A quantity above zero counts as owned.
            var tier3WeaponsUsed = potentialTrades.Where(w => w.Quantity > 0)
                                                  .ToArray();

            // If every Tier3 weapon left is already owned, all of them stay eligible rather than
            // leaving nothing to give.
            var allOwned = potentialTrades.Count() == tier3WeaponsUsed.Count();
            // An empty filtered list also counts as all owned, so it is returned empty.
            if (allOwned)
            {
                return potentialTrades;
            }

            // Otherwise only Tier3 weapons with zero quantity remain.
            foreach(var w in tier3WeaponsUsed)
            {
                potentialTrades.Remove(w);
            }

            return potentialTrades;
        }

        protected List<WeaponModel> RemoveRecipePrizeWeaponsFromList(List<WeaponModel> potentialTrades)
        {
            var recipePrizes = _gameModel.Loot.WeaponTradeRecipes
                                               .Select(r => r.Prize)
                                               .ToArray();

            // Except yields distinct items in a new list, so the caller's list is left as it was.
            var weaponsWithoutPrizes = potentialTrades.Except(recipePrizes)
                                                .ToList();
            return weaponsWithoutPrizes;
        }

        protected List<WeaponModel> RemoveEpisodeDefaultWeaponsFromList(List<WeaponModel> potentialTrades)
        {
            var episodeDefaultWeapons = _gameModel.AllEpisodes.Where(e => e.Locked)
                                                              .Select(e => e.DefaultWeapon);
            // Only the defaults of locked episodes are removed; the list is changed in place and
            // returned.
            potentialTrades.RemoveAll(w => episodeDefaultWeapons.Contains(w));

            return potentialTrades;
        }

        protected List<WeaponModel> RemoveCharacterDefaultWeaponsFromList(List<WeaponModel> potentialTrades)
        {
            var characterDefaultWeapons = _gameModel.AllCharacters.Where(c => c.Locked)
                                                                  .Select(c => c.DefaultWeapon);
            // Same in-place rule as the episode filter, applied to locked characters.
            potentialTrades.RemoveAll(w => characterDefaultWeapons.Contains(w));

            return potentialTrades;
        }

        protected List<WeaponModel> RemoveUnarmedWeaponFromList(List<WeaponModel> potentialTrades)
        {
            // Removes only the first occurrence, in place.
            potentialTrades.Remove(_gameModel.UnarmedWeapon);

            return potentialTrades;
        }
    }

    /// <summary>
    /// A fixed trade: three ingredient weapons and the prize they give.
    /// </summary>
    public class WeaponTradeRecipe
    {
        public WeaponTradeRecipe(WeaponModel weapon1, WeaponModel weapon2, WeaponModel weapon3, WeaponModel prize)
        {
            // The arguments are checked in order, so the exception names the first null one.
            if (weapon1 == null)
            {
                throw new ArgumentNullException("Weapon 1 in trade recipe is null");
            }
            else if (weapon2 == null)
            {
                throw new ArgumentNullException("Weapon 2 in trade recipe is null");
            }
            else if (weapon3 == null)
            {
                throw new ArgumentNullException("Weapon 3 in trade recipe is null");
            }
            else if (prize == null)
            {
                throw new ArgumentNullException("Prize weapon in trade recipe is null");
            }

            Weapon1 = weapon1;
            Weapon2 = weapon2;
            Weapon3 = weapon3;
            Prize   = prize;
            // IngredientWeapons gathers the three ingredients for matching in
            // FindAnyMatchingRecipe.
            IngredientWeapons = new WeaponModel[] { Weapon1, Weapon2, Weapon3 };
        }

        public WeaponModel Weapon1 { get; private set; }
        public WeaponModel Weapon2 { get; private set; }
        public WeaponModel Weapon3 { get; private set; }
        public WeaponModel Prize   { get; private set; }
        public WeaponModel[] IngredientWeapons { get; private set; }
    }
}
