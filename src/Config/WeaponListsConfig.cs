using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Config
{
    /// <summary>
    /// Every weapon in the game, listed by tier, and the weapons the first loot drop picks from.
    /// </summary>
    [CreateAssetMenu(fileName = "Weapon Lists", menuName = "Game Config/Weapon Lists Config", order = 3)]
    public class WeaponListsConfig : ScriptableObject
    {
        public List<WeaponConfig> Tier1 = new List<WeaponConfig>();
        public List<WeaponConfig> Tier2 = new List<WeaponConfig>();
        public List<WeaponConfig> Tier3 = new List<WeaponConfig>();

        public List<WeaponConfig> FirstWeaponDropOptions = new List<WeaponConfig>();

        /// <summary>
        /// The three tiers together, Tier1 first; built on each read.
        /// </summary>
        public WeaponConfig[] AllWeapons
        {
            get { return Tier1.Concat(Tier2).Concat(Tier3).ToArray(); }
        }
    }
}
