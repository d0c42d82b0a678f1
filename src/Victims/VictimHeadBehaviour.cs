/*
 * Handles the head and its face renderers: skin, eyes, eyebrows, mouth and the optional glasses
 * and stubble. AddGlasses and AddStubble register their material and activate their child object.
 * They must come after Setup and before ApplyMaterials, and calling either one twice throws on the
 * duplicate material. ApplyMaterials requires skin, eyes, eyebrows and mouth, and sets glasses and
 * stubble only if they were added.
 */
using UnityEngine;

namespace Victims
{
    public class VictimHeadBehaviour : VictimPartBehaviourBase
    {
        public MeshRenderer MeshRenderer;
        public MeshRenderer EyesMeshRenderer;
        public MeshRenderer EyebrowsMeshRenderer;
        public MeshRenderer MouthMeshRenderer;
        public MeshRenderer GlassesMeshRenderer;
        public MeshFilter GlassesMeshFilter;
        public MeshRenderer StubbleMeshRenderer;

        /// <summary>
        /// Sets the mesh, registers the material and then activates the glasses object, so it is
        /// shown only once it has content.
        /// </summary>
        public void AddGlasses(Mesh glassesMesh, Material glassesMaterial)
        {
            GlassesMeshFilter.mesh = glassesMesh;
            AddMaterial(VictimMaterialType.Glasses, glassesMaterial);
            GlassesMeshRenderer.gameObject.SetActive(true);
        }

        public void AddStubble(Material stubbleMaterial)
        {
            AddMaterial(VictimMaterialType.Stubble, stubbleMaterial);
            StubbleMeshRenderer.gameObject.SetActive(true);
        }

        /// <summary>
        /// The four required materials are read with the indexer and throw if absent. The optional
        /// glasses and stubble materials are guarded by ContainsKey.
        /// </summary>
        public override void ApplyMaterials()
        {
            MeshRenderer.sharedMaterials = new[]
            {
                _materials[VictimMaterialType.Skin]
            };

            EyesMeshRenderer.sharedMaterials = new[]
            {
                _materials[VictimMaterialType.Eyes]
            };

            EyebrowsMeshRenderer.sharedMaterials = new[]
            {
                _materials[VictimMaterialType.Eyebrows]
            };

            // Without glasses, the renderer keeps its prefab materials; its object stays inactive
            // unless AddGlasses ran.
            if (_materials.ContainsKey(VictimMaterialType.Glasses))
            {
                GlassesMeshRenderer.sharedMaterials = new[]
                {
                    _materials[VictimMaterialType.Glasses]
                };
            }

            MouthMeshRenderer.sharedMaterials = new[]
            {
                _materials[VictimMaterialType.Mouth]
            };

            if (_materials.ContainsKey(VictimMaterialType.Stubble))
            {
                StubbleMeshRenderer.sharedMaterials = new[]
                {
                    _materials[VictimMaterialType.Stubble]
                };
            }
        }

        protected void Awake()
        {

        }
    }
}
