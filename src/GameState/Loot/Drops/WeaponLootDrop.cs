/*
 * Builds a pool of weapons that a loot drop may hand out, and draws from it. The constructor
 * filters the pool once and groups it by tier into _weaponsAvailable. For each weapon,
 * ChooseWeapons rolls a tier through ChooseWeaponTier and retries until it gets a tier with
 * weapons left. PickRandomFromTier then takes a random weapon and removes it from the pool.
 * GiveLoot unlocks and increments each chosen weapon and returns them, so the pool shrinks with
 * every drop made by the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameState.Models;
using UnityEngine;

namespace GameState.Loot.Drops
{
    public class WeaponLootDrop : LootDropBase
    {
        /// <summary>
        /// Weapons still eligible, keyed by tier. A tier whose weapons were all filtered out has no
        /// key at all, while a tier emptied by picks keeps its key with an empty list.
        /// </summary>
        protected Dictionary<WeaponTier, List<WeaponModel>> _weaponsAvailable = null;

        public WeaponLootDrop(GameModel gameModel) : base(gameModel)
        {
            // The steps run in this order: pick the base pool, drop weapons that must never be
            // given, then drop optional exclusions. Each step receives and returns the list.
            var allWeapons = GetAllPotentialWeapons();
            allWeapons     = NecessaryWeaponExclusions(allWeapons);
            allWeapons     = OptionalWeaponExclusions(allWeapons);

            _weaponsAvailable = allWeapons.GroupBy(w => w.Tier)
                                          .ToDictionary(k => k.Key, k => k.ToList());
        }

        public override LootType Type => LootType.Weapon;

        public virtual int GetLootDropSize() => _gameModel.Loot.LootDropSize;

        public virtual float PercentChanceDropForTier(WeaponTier tier) => _gameModel.Loot.PercentChanceDropForTier(tier);

        /// <summary>
        /// Maps a roll in [0, 100] to a tier by laying the tiers end to end, in descending enum
        /// order, each as wide as its drop chance. For example, if that order is A, B, C with
        /// chances 10, 30 and 60, then A covers [0, 10), B covers [10, 40) and C covers [40, 100),
        /// so a roll of 25 gives B.
        /// </summary>
        public WeaponTier ChooseWeaponTier(float roll)
        {
            if (roll < 0f || roll > 100f)
            {
                throw new ArgumentOutOfRangeException("Roll must be between 0 and 100 inclusive");
            }

            // threshold is captured and advanced inside the Select, so each range starts where the
            // previous one ended. The ranges are only computed while Single enumerates them.
            var threshold = 0f;
            var ranges = _gameModel.WeaponTierOrder
                                   .OrderByDescending(t => t)
                                   .Select(t => new
                                                {
                                                    Tier     = t,
                                                    RangeMin = threshold,
                                                    RangeMax = threshold += PercentChanceDropForTier(t)
                                                });

            // Single throws when no range holds the roll, for example when the chances add up to
            // less than the roll.
            var tierToGive = ranges.Single(w => roll >= w.RangeMin && roll < w.RangeMax)
                                     .Tier;

            return tierToGive;
        }

        protected virtual List<WeaponModel> GetAllPotentialWeapons()
        {
            // On the very first drop, while at most two distinct weapons are owned, the pool is
            // limited to FirstWeaponDropOptions.
            if (_gameModel.Loot.LootDropCount == 0 && _gameModel.GetCountUniqueOwnedWeapons() <= 2)
            {
                return _gameModel.FirstWeaponDropOptions.ToList();
            }

            return _gameModel.AllWeapons.ToList();
        }

        protected override IEnumerable<ILootItem> GiveLoot()
        {
            // The base ChooseWeapons returns a List, so the Cast below walks the same chosen
            // weapons rather than rolling again.
            var weapons = ChooseWeapons();
            foreach(var w in weapons)
            {
                GiveWeapon(w);
            }

            return weapons.Cast<ILootItem>();
        }
        
        protected virtual void GiveWeapon(WeaponModel weapon)
        {
            // A locked weapon is unlocked first; either way its quantity rises by one.
            if (weapon.Locked)
            {
                weapon.Unlock();
            }
            weapon.IncrementQuantity();
        }

        protected virtual IEnumerable<WeaponModel> ChooseWeapons()
        {
            var weaponsToAdd = new List<WeaponModel>();

            // GetLootDropSize is read on every pass, and each pass adds one weapon.
            for (var i = 0; i < GetLootDropSize(); i++)
            {
                WeaponTier? tierForWeapon = null;

                // Tiers are recomputed on each pass because earlier picks in this drop may have
                // emptied one.
                var tiersWithAvailableWeapons = _weaponsAvailable.Keys.Where(key => _weaponsAvailable[key].Count > 0)
                                                                      .ToArray();
                if (tiersWithAvailableWeapons.Length == 0)
                {
                    throw new Exception("No weapons found in any tier. This should never happen if everything is set up correctly.");
                }
                else if (tiersWithAvailableWeapons.Length == 1)
                {
                    // With only one tier left, no roll is needed.
                    tierForWeapon = tiersWithAvailableWeapons[0];
                }
                else
                {
                    var loopCount = 0;
                    // Rerolls until the rolled tier still has weapons. The check after 100 tries
                    // ends the loop by forcing a tier that has weapons.
                    while(!tierForWeapon.HasValue || !tiersWithAvailableWeapons.Contains(tierForWeapon.Value))
                    {
                        var percentRoll = UnityEngine.Random.Range(0f, 100f);
                        tierForWeapon   = ChooseWeaponTier(percentRoll);

                        loopCount++;
                        if (loopCount == 100 && !tiersWithAvailableWeapons.Contains(tierForWeapon.Value))
                        {
                            // We've tried 100 times and have not found a weapon in the tier that we've picked.
                            // Now use the first tier that has an available weapon.
                            tierForWeapon = _gameModel.WeaponTierOrder.First(wt => _weaponsAvailable.ContainsKey(wt) && _weaponsAvailable[wt].Count > 0);
                        }
                    }
                    
                }

                var weapon = PickRandomFromTier(tierForWeapon.Value);
                weaponsToAdd.Add(weapon);
            }

            return weaponsToAdd;
        }

        protected WeaponModel PickRandomFromTier(WeaponTier tier)
        {
            // Unity's integer Random.Range excludes the upper bound, so the index falls within the
            // list. The tier must exist in the pool and hold at least one weapon.
            var randomIdx = UnityEngine.Random.Range(0, _weaponsAvailable[tier].Count);
            var randomWeapon = _weaponsAvailable[tier][randomIdx];
            
            // Removing the pick keeps later picks from this instance from returning the same list
            // entry.
            _weaponsAvailable[tier].Remove(randomWeapon);

            return randomWeapon;
        }

        protected IEnumerable<WeaponModel> PickRandomWeaponsFromTier(WeaponTier tier, int number)
        {
            var results = new List<WeaponModel>();
            // Each call removes its weapon, so the tier must hold at least number weapons.
            for (var i = 0; i < number; i++)
            {
                var weapon = PickRandomFromTier(tier);
                results.Add(weapon);
            }

            return results;
        }

        protected List<WeaponModel> NecessaryWeaponExclusions(List<WeaponModel> weapons)
        {
            // Excludes the unarmed weapon and the default weapons of locked episodes and locked
            // characters. These removals happen in place, so the caller's list changes too.
            weapons.Remove(_gameModel.UnarmedWeapon);
            var episodeDefaultWeapons = _gameModel.AllEpisodes.Where(e => e.Locked)
                                                              .Select(e => e.DefaultWeapon);
            weapons.RemoveAll(w => episodeDefaultWeapons.Contains(w));
            
            var characterDefaultWeapons = _gameModel.AllCharacters.Where(c => c.Locked)
                                                                  .Select(c => c.DefaultWeapon);
            weapons.RemoveAll(w => characterDefaultWeapons.Contains(w));

            // Weapons with a quantity above one are excluded only while seven or fewer of them
            // exist; with eight or more, they stay in the pool.
            var ownedWeapons       = _gameModel.AllWeapons.Where(w => w.Quantity > 1);
            var numOfOwnedWeapons  = ownedWeapons.Count();

            if (numOfOwnedWeapons <= 7)
            {
                weapons.RemoveAll(w => ownedWeapons.Contains(w));
            }

            return weapons;
        }

        protected virtual List<WeaponModel> OptionalWeaponExclusions(List<WeaponModel> weapons)
        {
            // Trade recipe prizes are kept out of the drop pool. Except also drops duplicate
            // entries and builds a new list, leaving the input list unchanged.
            var recipePrizes = _gameModel.Loot.WeaponTradeRecipes
                                               .Select(r => r.Prize)
                                               .ToArray();

            var weaponsWithoutPrizes = weapons.Except(recipePrizes)
                                               .ToList();
            return weaponsWithoutPrizes;
        }

        protected IEnumerable<WeaponModel> Shuffle(IEnumerable<WeaponModel> weapons)
        {
            // Each weapon gets a random key from 0 to 9999 and the sequence is sorted by it.
            // OrderBy is stable, so weapons with equal keys keep their input order.
            return weapons.OrderBy(w => UnityEngine.Random.Range(0, 10000));
        }
    }
}
