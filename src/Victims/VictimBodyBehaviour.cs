/*
 * Puts the body's shirt, skin and guts materials on its skinned mesh and shows the shirt decal
 * renderer only when a decal material was added.
 */
using UnityEngine;

namespace Victims
{
    public class VictimBodyBehaviour : VictimPartBehaviourBase
    {
        public SkinnedMeshRenderer SkinnedMeshRenderer;
        public SkinnedMeshRenderer ShirtDecalMeshRenderer;

        public override void ApplyMaterials()
        {
            // The array order matches the mesh's material slots. Both shirt layers must be
            // registered, or the indexer throws.
            SkinnedMeshRenderer.sharedMaterials = new[]
            {
                _materials[VictimMaterialType.ShirtOutside],
                _materials[VictimMaterialType.Skin],
                _materials[VictimMaterialType.Guts],
                _materials[VictimMaterialType.ShirtInside]
            };

            // The decal is optional; without one, its renderer is disabled instead of keeping the
            // prefab's material.
            if (_materials.ContainsKey(VictimMaterialType.ShirtDecal))
            {
                ShirtDecalMeshRenderer.sharedMaterials = new[]
                {
                    _materials[VictimMaterialType.ShirtDecal]
                };
            }
            else
            {
                ShirtDecalMeshRenderer.enabled = false;
            }
        }

        protected void Awake()
        {

        }
    }
}
