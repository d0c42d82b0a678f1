using System.Collections.Generic;
using GameState.Models;
using UnityEngine;

namespace Config
{
    /// <summary>
    /// One weapon: its type and tier, the prefab and how the UI presents it, and its kill animations.
    /// </summary>
    [CreateAssetMenu(fileName = "New Weapon", menuName = "Game Config/Weapon Config", order = 2)]
    public class WeaponConfig : ConfigBase
    {
        public WeaponType Type;
        public WeaponTier Tier;

        public GameObject WeaponPrefab;
        public int NameHashID;

        public Vector3 UIPresentationPosition;
        public Vector3 UIPresentationRotation;
        public Vector3 UIPresentationScale;

        public List<GameObject> AnimationPrefabs = new List<GameObject>();
        public List<BonusKillInfo> BonusKillAnimations = new List<BonusKillInfo>();

        /// <summary>
        /// Optional; reported each time a copy of the weapon is gained.
        /// </summary>
        public Achievement UnlockAchievement;
    }
}
