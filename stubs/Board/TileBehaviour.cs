// Stand-in for the puzzle board of the engine scene MainScene, whose code is not in the source: one grid cell, with the actors and traps on it.
using System.Collections.Generic;
using UnityEngine;

public class TileBehaviour : MonoBehaviour
{
    public int GridX;
    public int GridY;
    public TileType Type = TileType.Floor;
    public List<ActorBehaviour> Actors = new List<ActorBehaviour>();
    public List<TrapBehaviour> Traps = new List<TrapBehaviour>();
}
