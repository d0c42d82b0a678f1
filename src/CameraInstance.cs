using UnityEngine;

/// <summary>
/// A camera with a role: CameraManager layers it by that role while it is enabled.
/// </summary>
public class CameraInstance : MonoBehaviour
{
    public enum Type
    {
        Level,
        Cutscene,
        Characters,
        UI
    }

    public Camera _camera;
    public Type _type;

    private void OnEnable()
    {
        CameraManager._instance.RegisterCamera(this, _type);
    }

    private void OnDisable()
    {
        CameraManager._instance.Deregister(this, _type);
    }
}
