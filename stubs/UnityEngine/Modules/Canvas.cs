// Stand-in for UnityEngine.Canvas and CanvasGroup (Unity's UI module): plain holders of the values set on them; a canvas covers the screen.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public int sortingOrder;
        public int sortingLayerID;
        public string sortingLayerName = "Default";

        public Rect pixelRect
        {
            get { return new Rect(0f, 0f, Screen.width, Screen.height); }
        }

        // There is no layout pass to force.
        public static void ForceUpdateCanvases()
        {
        }
    }

    public class CanvasGroup : Behaviour
    {
    }
}
