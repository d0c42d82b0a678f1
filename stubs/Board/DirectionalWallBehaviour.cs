// Stand-in for the puzzle board of the engine scene MainScene, whose code is not in the source: a wall on one side of a tile.
using UnityEngine;

public class DirectionalWallBehaviour : MonoBehaviour
{
}
