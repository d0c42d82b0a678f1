// Stand-in for the puzzle board of the engine scene MainScene, whose code is not in the source: switches the frame rate between full (while moving) and resting.
using UnityEngine;

public class FpsThrottleBehaviour : MonoBehaviour
{
    public static void SetFullFps()
    {
    }

    public static void SetRestingFps()
    {
    }
}
