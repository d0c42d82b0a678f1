using System.Collections.Generic;
using Config;
using Random = UnityEngine.Random;

namespace Victims
{
    /// <summary>
    /// Designs victims from one VictimConfig: each part is a random pick from the config's pools.
    /// </summary>
    public class VictimDesigner
    {
        private readonly VictimConfig _config;

        public VictimDesigner(VictimConfig config)
        {
            _config = config;
        }

        public VictimDesign DesignVictim()
        {
            var design = new VictimDesign
            {
                Gender = _config.Gender,
                FinalVictimText = _config.FinalVictimText_BabelID,
                Body = Pick(_config.Bodies),
                Skin = Pick(_config.SkinMaterials),
                Guts = _config.GutsMaterial,
                Outfit = Pick(_config.Outfits)
            };

            // The outfit flags say which parts are bare; a bare part gets no pick. The shirt
            // outside is also picked for a shirtless outfit whose guts show clothing.
            var outfit = design.Outfit;
            if (outfit != null)
            {
                if (!outfit.IsShirtless)
                {
                    design.ShirtInside = Pick(outfit.ShirtInside);
                    design.ShirtDecal = Pick(outfit.ShirtDecals);
                }
                if (!outfit.IsShirtless || !outfit.GutsIsSkin)
                {
                    design.ShirtOutside = Pick(outfit.ShirtOutside);
                }
                if (!outfit.IsShirtless && !outfit.IsSleeveless)
                {
                    design.UpperArm = Pick(outfit.UpperArm);
                }
                if (!outfit.IsShirtless && !outfit.IsSleeveless && !outfit.IsShortSleeve)
                {
                    design.LowerArm = Pick(outfit.LowerArm);
                }
                if (!outfit.IsBikini)
                {
                    design.UpperLegs = Pick(outfit.UpperLegs);
                }
                if (!outfit.IsShorts)
                {
                    design.LowerLegs = Pick(outfit.LowerLegs);
                }
                if (!outfit.IsBarefoot)
                {
                    design.Shoes = Pick(outfit.Shoes);
                }
            }

            var face = Pick(_config.Faces);
            if (face != null)
            {
                design.Eyes = Pick(face.EyeMaterials);
                design.Eyebrows = Pick(face.EyebrowMaterials);
                design.Mouth = Pick(face.Mouths);
                // The chances are whole percents.
                if (Random.Range(0, 100) < face.PercentChanceGlasses)
                {
                    design.GlassesMesh = Pick(face.GlassesMeshes);
                    design.Glasses = Pick(face.GlassesMaterials);
                }
                if (Random.Range(0, 100) < face.PercentChanceStubble)
                {
                    design.Stubble = Pick(face.StubbleMaterials);
                }
            }

            // A hairstyle with empty lists is bald.
            var hairstyle = Pick(_config.Hairstyles);
            if (hairstyle != null)
            {
                design.HairMesh = Pick(hairstyle.Meshes);
                design.HairPrimary = Pick(hairstyle.PrimaryMaterials);
                design.HairSecondary = Pick(hairstyle.SecondaryMaterials);
            }

            return design;
        }

        /// <summary>
        /// A random entry, or null when the pool is missing or empty.
        /// </summary>
        private static T Pick<T>(List<T> pool) where T : class
        {
            if (pool == null || pool.Count == 0)
            {
                return null;
            }
            return pool[Random.Range(0, pool.Count)];
        }
    }
}
