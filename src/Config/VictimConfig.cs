/*
 * Asset describing a victim type: gender, final-victim text key, and pools of bodies, skin
 * materials, outfits, faces and hairstyles, plus one guts material.
 */
using System.Collections.Generic;
using UnityEngine;
using Victims;

namespace Config
{
    [CreateAssetMenu(fileName = "New Victim", menuName = "Game Config/Victim/Victim Config", order = 4)]
    public class VictimConfig : ConfigBase
    {
        public Gender Gender;

        public string FinalVictimText_BabelID;

        [Space(10)]
        public List<VictimSetupBehaviour> Bodies;

        [Space(10)]
        public List<Material> SkinMaterials;

        /// <summary>
        /// A single guts material, not a pool like the fields around it.
        /// </summary>
        [Space(10)]
        public Material GutsMaterial;

        [Space(10)]
        public List<OutfitConfig> Outfits;

        [Space(10)]
        public List<FaceConfig> Faces;

        [Space(10)]
        public List<HairstyleConfig> Hairstyles;
    }
}
