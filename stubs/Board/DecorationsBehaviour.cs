// Stand-in for the puzzle board of the engine scene MainScene, whose code is not in the source: the root of a level's decoration prefab.
using UnityEngine;

public class DecorationsBehaviour : MonoBehaviour
{
}
