// Stand-in for the puzzle board of the engine scene MainScene, whose code is not in the source: a trap on a tile, with the state its callers read.
using UnityEngine;

public class TrapBehaviour : MonoBehaviour
{
    public TrapType Type;
    public bool Blocked;
    public bool HasCutscene;

    public bool IsFence
    {
        get { return Type == TrapType.FenceN || Type == TrapType.FenceE; }
    }

    public bool IsTeleport
    {
        get { return Type == TrapType.RedTeleport || Type == TrapType.BlueTeleport || Type == TrapType.GreenTeleport; }
    }
}
