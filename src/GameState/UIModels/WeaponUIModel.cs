/*
 * Wraps a WeaponModel for UI use. The constructor copies the number, type, tier, animation prefabs
 * and assets once. Bonus kill animations, quantity and equipped state are read live from the held
 * model. RefreshFromConfig swaps the asset snapshot for one built from a config.
 */
using System;
using UnityEngine;
using Config;
using GameState.Models;
using GameState.Weapons;

namespace GameState.UIModels
{
    public class WeaponUIModel : UIModelBase
    {        
        public WeaponUIModel(WeaponModel model) : base(model)
        {
            _weaponModel = model;
            Number = model.NumberInSet;
            Type =  model.Type;      
            Tier = model.Tier;
            AnimationPrefabs = model.AnimationPrefabs;
            WeaponAssets = model.WeaponAssets;
        }
        
        public int Number { get; private set; }
        public WeaponType Type { get; private set; }
        public WeaponTier Tier { get; private set; }
        public GameObject[] AnimationPrefabs { get; private set; }
        /// <summary>
        /// Read through on each access, so model changes show here, unlike the copied properties.
        /// </summary>
        public BonusKillInfo[] BonusKillAnimations { get { return _weaponModel.BonusKillAnimations; } }
        public int Quantity { get { return _weaponModel.Quantity; } }
        public WeaponAssetsBase WeaponAssets { get; private set; }

        public bool HasBeenEquipped
        {
            get { return _weaponModel.NumTimesEquipped > 0; }
        }

        public void RefreshFromConfig(WeaponConfig config)
        {
            // Replaces the assets taken from the model; a null config makes the base constructor
            // throw.
            WeaponAssets = new f13WeaponAssets(config);
        }

        private WeaponModel _weaponModel;
    }
}
