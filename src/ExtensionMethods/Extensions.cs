using UnityEngine;

namespace ExtensionMethods
{
    public static class Extensions
    {
        /// <summary>
        /// The direction of a one-tile step: +Y is Up and +X is Right. A zero step gives Up.
        /// </summary>
        public static Direction ToDirection(this IntVector2 vector)
        {
            if (vector.X > 0)
            {
                return Direction.Right;
            }
            if (vector.X < 0)
            {
                return Direction.Left;
            }
            return vector.Y < 0 ? Direction.Down : Direction.Up;
        }

        /// <summary>
        /// Puts the object and all its children on the named layer.
        /// </summary>
        public static void SetLayer(this GameObject gameObject, string layerName)
        {
            int layer = LayerMask.NameToLayer(layerName);
            foreach (Transform t in gameObject.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.layer = layer;
            }
        }
    }
}
