/*
 * Adds the prefab, UI presentation position, scale and rotation, weapon type and name hash, all
 * read from a WeaponConfig at construction. Protected setters let only this class or subclasses
 * change them afterwards.
 */
using System;
using UnityEngine;
using Config;

namespace GameState.Weapons
{
    public class f13WeaponAssets : WeaponAssetsBase
    {
        public f13WeaponAssets(WeaponConfig weaponConfig) : base(weaponConfig)
        {            
            // The base constructor runs first and throws on a null config, so this is reached only
            // with a non-null one.
            Prefab = weaponConfig.WeaponPrefab;
            UIPresentationPosition = weaponConfig.UIPresentationPosition;
            UIPresentationScale = weaponConfig.UIPresentationScale;
            UIPresentationRotation = weaponConfig.UIPresentationRotation;
            WeaponType = weaponConfig.Type;
            NameHashID = weaponConfig.NameHashID;
        }
        
        #region Public API

        public GameObject Prefab { get; protected set; }
        public Vector3 UIPresentationPosition { get; protected set; }
        public Vector3 UIPresentationScale { get; protected set; }
        public Vector3 UIPresentationRotation { get; protected set; }
        public WeaponType WeaponType { get; protected set; }
        public int NameHashID { get; protected set; }

        #endregion
    }
}
