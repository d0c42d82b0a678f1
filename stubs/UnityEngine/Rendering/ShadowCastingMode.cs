// Stand-in for UnityEngine.Rendering (Unity's rendering enums): the shadow-casting modes the game sets.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1
    }
}
