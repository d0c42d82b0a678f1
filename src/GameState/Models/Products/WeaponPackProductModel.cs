/*
 * Consumable store product that, on each provisioning, builds a bought weapon pack drop from its
 * config, passes the weapons to the store and saves the game.
 */
using Config.Store;
using GameState.Interfaces;
using GameState.Loot.Drops;
using GameState.Persistence.Models;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameState.Models.Products
{
    public class WeaponPackProductModel : ConsumableProductModel
    {
        /// <summary>
        /// Typed copy of the config, set in Configure; PackSize and CrateSprite read from it.
        /// </summary>
        private WeaponPackProductConfig _weaponPackConfig;

        public WeaponPackProductModel() : base() { }

        public int PackSize
        {
            get { return _weaponPackConfig.PackSize; }
        }

        public Sprite CrateSprite
        {
            get { return _weaponPackConfig.CrateSprite; }
        }

        /// <summary>
        /// Called by Provision, which adds 1 to QuantityProvisioned after this returns; the weapons
        /// returned here become Provision's result.
        /// </summary>
        protected override object DoProductProvisioning(bool isRestoring = false)
        {
            var lootDrop = new BoughtWeaponPackLootDrop(Store.Game, _weaponPackConfig);

            IEnumerable<WeaponModel> items = lootDrop.UnwrapItems().Cast<WeaponModel>();
            this.Store.SoldWeapons(items);

            // Triggers a save directly, in addition to the save flag Provision sets when saveGame
            // is true.
            this.Store.Game.TriggerSaveGame();

            return items;
        }

        protected override void Configure(Config.ConfigBase config, ModelBase parent, int? setIndex)
        {
            base.Configure(config, parent, setIndex);
            _weaponPackConfig = (WeaponPackProductConfig)config;
        }
    }
}
