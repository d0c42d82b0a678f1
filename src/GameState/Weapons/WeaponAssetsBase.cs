/*
 * Base holder for weapon assets: its constructor rejects a null config with an exception and keeps
 * the config's internal ID as WeaponID.
 */
using System;
using UnityEngine;
using Config;

namespace GameState.Weapons
{
    public class WeaponAssetsBase
    {
        #region
        
        public WeaponAssetsBase(Config.WeaponConfig weaponConfig)
        {
            if(weaponConfig == null)
            {
                throw new Exception("Cannot create weapon assets with null weapon config");
            }

            WeaponID = weaponConfig.InternalID;
        }

        #endregion

        #region Public properties

        public string WeaponID { get; set; }

        #endregion
    }
}
