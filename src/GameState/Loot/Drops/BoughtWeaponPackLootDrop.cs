/*
 * Builds the weapons in a bought weapon pack from a store config. Guaranteed Tier2 and Tier3 picks
 * come first, then the base class's regular choice, and the list is cut to the pack size. The
 * chosen IDs are recorded with the store as consumable items.
 */
using System.Collections.Generic;
using System.Linq;
using Config.Store;
using GameState.Models;


namespace GameState.Loot.Drops
{
    public class BoughtWeaponPackLootDrop : WeaponLootDrop
    {
        
        public BoughtWeaponPackLootDrop(GameModel gameModel, WeaponPackProductConfig weaponPackConfig): base(gameModel)
        {
            _weaponPackConfig = weaponPackConfig;
        }

        public override int GetLootDropSize()
        {
            return _weaponPackConfig.PackSize;
        }

        /// <summary>
        /// Tier2 and Tier3 chances come from the config; any other tier returns 100.
        /// </summary>
        public override float PercentChanceDropForTier(WeaponTier tier)
        {
            switch (tier)
            {
                case WeaponTier.Tier2:
                    return _weaponPackConfig.PercentChanceTier2;
                case WeaponTier.Tier3:
                    return _weaponPackConfig.PercentChanceTier3;
                default:
                    return 100;
            }               
        }

        protected override List<WeaponModel> GetAllPotentialWeapons()
        {
            return _gameModel.AllWeapons.ToList();
        }

		protected override IEnumerable<WeaponModel> ChooseWeapons()
		{
            List<WeaponModel> weaponsList = new List<WeaponModel>();

            weaponsList.AddRange(PickRandomWeaponsFromTier(WeaponTier.Tier2, _weaponPackConfig.NumGuaranteedTier2));
            weaponsList.AddRange(PickRandomWeaponsFromTier(WeaponTier.Tier3, _weaponPackConfig.NumGuaranteedTier3));
            weaponsList.AddRange(base.ChooseWeapons());

            // Guaranteed picks sit at the front, so truncation drops regular picks first; with a
            // pack size of 5 and one guaranteed weapon of each tier, three regular picks are kept.
            WeaponModel[] weaponsDrop = weaponsList.Take(_weaponPackConfig.PackSize).ToArray();

            string[] consumedWeaponIds = weaponsDrop.Select(w => w.ID).ToArray();
            _gameModel.Store.TryRecordConsumableItems(consumedWeaponIds);
            return weaponsDrop;
        }

        /// <summary>
        /// Returns the list unchanged, so a bought pack excludes no weapons.
        /// </summary>
        protected override List<WeaponModel> OptionalWeaponExclusions(List<WeaponModel> weapons)
        {
            return weapons;
        }

        WeaponPackProductConfig _weaponPackConfig;
    }
}
