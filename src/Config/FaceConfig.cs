/*
 * Asset holding the pools of face parts a victim can be given: eyebrow, eye and mouth materials,
 * plus glasses and stubble, each paired with a percent-chance field.
 */
using GameState;
using System.Collections.Generic;
using UnityEngine;

namespace Config
{
    [CreateAssetMenu(fileName = "New Face", menuName = "Game Config/Victim/Face Config", order = 1)]
    public class FaceConfig : ScriptableObject
    {
        public List<Material> EyebrowMaterials;

        public List<Material> EyeMaterials;

        public List<Material> Mouths;

        public int PercentChanceGlasses;
        public List<Mesh> GlassesMeshes;
        public List<Material> GlassesMaterials;

        public int PercentChanceStubble;
        public List<Material> StubbleMaterials;
    }
}
