// Stand-in for the puzzle board of the engine scene MainScene, whose code is not in the source: a sound-effect word shown over the board; _instances holds those on screen.
using System.Collections.Generic;
using UnityEngine;

public class SFXTextBehaviour : MonoBehaviour
{
    public static List<SFXTextBehaviour> _instances = new List<SFXTextBehaviour>();

    private void OnEnable()
    {
        _instances.Add(this);
    }

    private void OnDisable()
    {
        _instances.Remove(this);
    }
}
