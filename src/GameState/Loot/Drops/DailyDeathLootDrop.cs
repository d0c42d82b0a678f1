/*
 * Produces the weapon loot for a daily-level death from loot settings on the game model:
 * DailyGuaranteedGold Tier3 weapons, plus Tier1 weapons filling the rest of DailyLootDropSize,
 * shuffled together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameState.Models;


namespace GameState.Loot.Drops
{
    public class DailyDeathLootDrop : WeaponLootDrop
    {      
        public DailyDeathLootDrop(GameModel gameModel) : base(gameModel) {}

        public override int GetLootDropSize()
        {
            return _gameModel.Loot.DailyLootDropSize;
        }

        public override LootType Type {
            get {
                return LootType.Weapon;
            }
        }

        protected override List<WeaponModel> GetAllPotentialWeapons()
        {
            return _gameModel.AllWeapons.ToList();
        }

        protected override IEnumerable<WeaponModel> ChooseWeapons()
		{
            var sampleWeapons = new List<WeaponModel>();
            
            if (_gameModel.Loot.DailyGuaranteedGold > 0) {
                sampleWeapons.AddRange(PickRandomWeaponsFromTier(WeaponTier.Tier3, _gameModel.Loot.DailyGuaranteedGold));
            }
            // For a drop size of 3 with 1 guaranteed, this picks 1 Tier3 weapon and 2 Tier1
            // weapons before the shuffle.
            int numWeaponsLeft = _gameModel.Loot.DailyLootDropSize - _gameModel.Loot.DailyGuaranteedGold;
            sampleWeapons.AddRange(PickRandomWeaponsFromTier(WeaponTier.Tier1, numWeaponsLeft));

            return Shuffle(sampleWeapons).ToArray();
        }
    }
}
