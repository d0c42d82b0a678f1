// Stand-in for the puzzle board of the engine scene MainScene, whose code is not in the source: the undo control. Nothing animates, so an undo is over at once and RewindPressed stays as set.
using UnityEngine;

public class RewindBehaviour : MonoBehaviour
{
    public static RewindBehaviour Instance;

    public bool RewindPressed;
    public int UndoCount;

    private void Awake()
    {
        Instance = this;
    }

    public void OnUndoDown()
    {
        UndoCount++;
    }
}
