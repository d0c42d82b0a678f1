/*
 * Shared base for victim body parts. It holds a per-part map from material type to material,
 * filled through AddMaterial and consumed by each subclass's ApplyMaterials. Calls must run in the
 * order Setup, then AddMaterial, then ApplyMaterials.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Victims
{
    public abstract class VictimPartBehaviourBase : MonoBehaviour
    {
        protected Dictionary<VictimMaterialType, Material> _materials;
        public abstract void ApplyMaterials();

        /// <summary>
        /// Replaces the map with an empty one; AddMaterial before the first call throws on the null
        /// map.
        /// </summary>
        public void Setup()
        {
            _materials = new Dictionary<VictimMaterialType, Material>();
        }

        /// <summary>
        /// Each type can be added once per Setup; a second material for the same type throws
        /// instead of overwriting.
        /// </summary>
        public void AddMaterial(VictimMaterialType type, Material material)
        {
            if (_materials.ContainsKey(type))
            {
                throw new Exception("Material already added for type: " + type.ToString());
            }

            _materials[type] = material;
        }
    }
}
