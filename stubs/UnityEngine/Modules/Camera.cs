// Stand-in for UnityEngine.Camera and Skybox (Unity's rendering module): plain holders of the values set on them; a screen point's ray is plain perspective math.
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public class Camera : Behaviour
    {
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public float depth;
        public int cullingMask = -1;
        public float fieldOfView = 60f;

        // The ray from the camera through a screen point (in pixels), for a perspective camera filling the screen.
        public Ray ScreenPointToRay(Vector3 position)
        {
            float halfHeight = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float aspect = (float)Screen.width / Screen.height;
            float x = (2f * position.x / Screen.width - 1f) * halfHeight * aspect;
            float y = (2f * position.y / Screen.height - 1f) * halfHeight;
            Vector3 direction = transform.rotation * new Vector3(x, y, 1f);
            return new Ray(transform.position, direction);
        }
    }

    public class Skybox : Behaviour
    {
    }
}
