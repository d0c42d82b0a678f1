/*
 * Asset describing a victim outfit by body region: shirt, arms, legs and shoes, each with a pool
 * of MaterialConfig choices and flags such as shirtless, sleeveless, shorts or barefoot.
 */
using System.Collections.Generic;
using UnityEngine;
using GameState;

namespace Config
{
    [CreateAssetMenu(fileName = "New Outfit", menuName = "Game Config/Victim/Outfit Config", order = 1)]
    public class OutfitConfig : ScriptableObject
    {
        public bool IsShirtless;

        public List<MaterialConfig> ShirtOutside;

        public List<MaterialConfig> ShirtInside;

        /// <summary>
        /// Decals are plain materials, unlike the MaterialConfig pools around them.
        /// </summary>
        public List<Material> ShirtDecals;

        [Space(10)]
        public bool IsSleeveless;

        public bool IsShortSleeve;

        public bool GutsIsSkin;

        public List<MaterialConfig> UpperArm;

        public List<MaterialConfig> LowerArm;

        [Space(10)]
        public bool IsShorts;

        public bool IsBikini;

        public List<MaterialConfig> UpperLegs;

        public List<MaterialConfig> LowerLegs;

        [Space(10)]
        public bool IsBarefoot;

        public List<MaterialConfig> Shoes;
    }
}
