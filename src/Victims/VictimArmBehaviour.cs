/*
 * Puts the arm's skin, sleeve and guts materials on its skinned mesh, in the order of its material
 * slots.
 */
using UnityEngine;

namespace Victims
{
    public class VictimArmBehaviour : VictimPartBehaviourBase
    {
        public SkinnedMeshRenderer SkinnedMeshRenderer;

        public override void ApplyMaterials()
        {
            // The array order matches the mesh's material slots. The dictionary indexer throws if
            // any of these four types was never added.
            SkinnedMeshRenderer.sharedMaterials = new[]
            {
                _materials[VictimMaterialType.Skin],
                _materials[VictimMaterialType.LowerArm],
                _materials[VictimMaterialType.UpperArm],
                _materials[VictimMaterialType.Guts]
            };
        }

        protected void Awake()
        {

        }
    }
}
