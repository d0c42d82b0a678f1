// Stand-in for the puzzle board of the engine scene MainScene, whose code is not in the source: the board camera, switching between the isometric and the overhead view.
using UnityEngine;

public class CameraBehaviour : MonoBehaviour
{
    public static CameraBehaviour Instance;

    public bool OverHeadView;

    private void Awake()
    {
        Instance = this;
    }

    public void ToggleView()
    {
        OverHeadView = !OverHeadView;
    }
}
