// Stand-in for the puzzle board of the engine scene MainScene, whose code is not in the source: board helpers.
using System.Linq;

public static class Utils
{
    /// <summary>
    /// True while any actor on the board is in motion.
    /// </summary>
    public static bool IsStuffMoving()
    {
        return MapBehaviour.Instance != null && MapBehaviour.Instance.Actors.Any(a => a.IsInMotion);
    }
}
