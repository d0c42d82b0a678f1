using UnityEngine;

namespace Victims
{
    /// <summary>
    /// Root of a victim body prefab: its parts, and the transform that scales the model.
    /// </summary>
    public class VictimSetupBehaviour : MonoBehaviour
    {
        public VictimHeadBehaviour Head;
        public VictimBodyBehaviour Body;
        public VictimHairBehaviour Hair;
        public VictimArmBehaviour LeftArm;
        public VictimArmBehaviour RightArm;
        public VictimLegsBehaviour Legs;
        public Transform Scale;
    }
}
