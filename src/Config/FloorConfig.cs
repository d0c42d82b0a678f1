/*
 * Asset naming the three materials used to draw a level floor: the top face, the right edge and
 * the bottom edge.
 */
using UnityEngine;

namespace Config
{
    [CreateAssetMenu(fileName = "Floor Config", menuName = "Level Config/Floor Config", order = 100)]
    public class FloorConfig : ScriptableObject
    {
        public Material TopMaterial;

        public Material RightEdgeMaterial;

        public Material BottomEdgeMaterial;
    }
}
