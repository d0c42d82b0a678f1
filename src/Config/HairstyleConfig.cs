/*
 * Asset listing hairstyle meshes together with primary and secondary material pools that a
 * victim's hair can use.
 */
using System.Collections.Generic;
using GameState;
using UnityEngine;

namespace Config
{
    [CreateAssetMenu(fileName = "New Hairstyle", menuName = "Game Config/Victim/Hairstyle Config", order = 1)]
    public class HairstyleConfig : ScriptableObject
    {
        public List<Mesh> Meshes;

        public List<Material> PrimaryMaterials;

        public List<Material> SecondaryMaterials;
    }
}
