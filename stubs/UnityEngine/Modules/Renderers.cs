// Stand-in for Unity's renderers and MeshFilter (rendering module): plain holders of materials, mesh and settings (there is no renderer).
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] _sharedMaterials = new Material[0];
        private bool _instanced;

        public bool enabled = true;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public int sortingLayerID;
        public string sortingLayerName = "Default";
        public int sortingOrder;

        public Material[] sharedMaterials
        {
            get { return (Material[])_sharedMaterials.Clone(); }
            set { _sharedMaterials = value == null ? new Material[0] : (Material[])value.Clone(); _instanced = false; }
        }

        // The first read gives this renderer its own copies of its materials, as in Unity.
        public Material material
        {
            get { return materials.Length > 0 ? _sharedMaterials[0] : null; }
            set { _sharedMaterials = new[] { value }; _instanced = true; }
        }

        /// <summary>
        /// Unlike Unity's Renderer.materials, this one has no setter.
        /// </summary>
        public Material[] materials
        {
            get
            {
                if (!_instanced)
                {
                    for (int i = 0; i < _sharedMaterials.Length; i++)
                    {
                        if (_sharedMaterials[i] != null)
                            _sharedMaterials[i] = Object.Instantiate(_sharedMaterials[i]);
                    }
                    _instanced = true;
                }
                return (Material[])_sharedMaterials.Clone();
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        /// <summary>
        /// Here mesh is a plain field. In Unity, reading MeshFilter.mesh gives a copy of the shared
        /// mesh, which is also reachable as sharedMesh.
        /// </summary>
        public Mesh mesh;
    }
}
