/*
 * Swaps the hair mesh and puts the primary and secondary hair materials on the hair renderer.
 */
using UnityEngine;

namespace Victims
{
    public class VictimHairBehaviour : VictimPartBehaviourBase
    {
        public MeshRenderer MeshRenderer;
        public MeshFilter MeshFilter;

        /// <summary>
        /// Replaces the mesh on the filter directly; materials are set separately by
        /// ApplyMaterials.
        /// </summary>
        public void ChangeHair(Mesh newHairMesh)
        {
            MeshFilter.mesh = newHairMesh;
        }

        public override void ApplyMaterials()
        {
            MeshRenderer.sharedMaterials = new[]
            {
                _materials[VictimMaterialType.HairPrimary],
                _materials[VictimMaterialType.HairSecondary]
            };
        }

        protected void Awake()
        {

        }
    }
}
