// Stand-in for the puzzle board of the engine scene MainScene, whose code is not in the source: present when a level is run for testing.
using UnityEngine;

public class TestLevelBehaviour : MonoBehaviour
{
    public static TestLevelBehaviour Instance;

    private void Awake()
    {
        Instance = this;
    }
}
