// Stand-in for UnityEngine.GUI (immediate-mode GUI): holds the values set on it; nothing is drawn.
namespace UnityEngine
{
    public static class GUI
    {
        public static int depth { get; set; }
    }
}
