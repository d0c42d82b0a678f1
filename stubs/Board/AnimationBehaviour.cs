// Stand-in for the puzzle board of the engine scene MainScene, whose code is not in the source: an actor model's animation, with the speed factor its callers read.
using UnityEngine;

public class AnimationBehaviour : MonoBehaviour
{
    public static float SpeedFactor = 1f;

    // The slow-motion camera zoom has no stand-in.
    public void ZoomOut()
    {
    }
}
