/*
 * Puts the leg, shoe and guts materials on the legs' skinned mesh, in the order of its material
 * slots.
 */
using UnityEngine;

namespace Victims
{
    public class VictimLegsBehaviour : VictimPartBehaviourBase
    {
        public SkinnedMeshRenderer SkinnedMeshRenderer;

        public override void ApplyMaterials()
        {
            // The slot order is upper legs, shoes, lower legs, then guts. All four types must be
            // registered, even when an outfit skips one.
            SkinnedMeshRenderer.sharedMaterials = new[]
            {
                _materials[VictimMaterialType.UpperLegs],
                _materials[VictimMaterialType.Shoes],
                _materials[VictimMaterialType.LowerLegs],
                _materials[VictimMaterialType.Guts]
            };
        }

        protected void Awake()
        {

        }
    }
}
