using Config;
using UnityEngine;

namespace Victims
{
    /// <summary>
    /// One victim's look, picked from a VictimConfig by VictimDesigner and built by VictimBuilder.
    /// A null clothing pick leaves that part bare, showing the skin.
    /// </summary>
    public class VictimDesign
    {
        public Gender Gender;
        public string FinalVictimText;

        public VictimSetupBehaviour Body;
        public Material Skin;
        public Material Guts;

        public OutfitConfig Outfit;
        public MaterialConfig ShirtOutside;
        public MaterialConfig ShirtInside;
        public Material ShirtDecal;
        public MaterialConfig UpperArm;
        public MaterialConfig LowerArm;
        public MaterialConfig UpperLegs;
        public MaterialConfig LowerLegs;
        public MaterialConfig Shoes;

        public Material Eyes;
        public Material Eyebrows;
        public Material Mouth;
        public Mesh GlassesMesh;
        public Material Glasses;
        public Material Stubble;

        /// <summary>
        /// Null for a bald hairstyle.
        /// </summary>
        public Mesh HairMesh;
        public Material HairPrimary;
        public Material HairSecondary;
    }
}
