// Stand-in for the puzzle board of the engine scene MainScene, whose code is not in the source: an actor on the tile grid, with the state its callers set and read. Nothing animates, so moves finish at once.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ActorBehaviour : MonoBehaviour, IAnimated
{
    public class FinalKillState
    {
        public bool _isFinalKill;
    }

    public static bool FinishedLevel;

    public ActorType Type;
    public bool IsPlayer;
    public int LogicalGridX;
    public int LogicalGridY;
    public int Health = 1;
    public bool DontTriggerTraps;
    public bool CanGoToNextLevel;
    public bool IsAnimationRunning;
    public bool IsInMotion;
    public bool ScaresSomeone;
    public FinalKillState _finalKillState = new FinalKillState();

    public float LastTriggerCalled { get; set; }
    public string LastTriggerName { get; set; }
    public Animator Animate { get; set; }

    public IntVector2 PreviousMovementVector { get; set; }
    public IntVector2 MovementVector { get; set; }
    public IntVector2 FacingVector { get; set; }
    public bool IsBumping { get; set; }

    public bool IsDead
    {
        get { return Health <= 0; }
    }

    private void Awake()
    {
        PreviousMovementVector = new IntVector2();
        MovementVector = new IntVector2();
        FacingVector = new IntVector2();
        Animate = GetComponentInChildren<Animator>();
        if (Animate == null)
        {
            Animate = gameObject.AddComponent<Animator>();
        }
    }

    public bool CanMove()
    {
        return !IsDead;
    }

    /// <summary>
    /// Steps one tile by dir when that tile is on the grid, not a wall and holds no actor.
    /// </summary>
    public bool Walk(IntVector2 dir)
    {
        var map = MapBehaviour.Instance;
        var target = map.GetTile(LogicalGridX + dir.X, LogicalGridY + dir.Y);
        if (target == null || target.Type == TileType.Wall || target.Actors.Count > 0)
        {
            MovementVector = new IntVector2();
            return false;
        }

        map.GetTile(LogicalGridX, LogicalGridY).Actors.Remove(this);
        target.Actors.Add(this);
        LogicalGridX = target.GridX;
        LogicalGridY = target.GridY;
        transform.position = new Vector3(LogicalGridX, 0f, LogicalGridY);
        MovementVector = new IntVector2(dir.X, dir.Y);
        return true;
    }

    public void Face(IntVector2 dir)
    {
        FacingVector = new IntVector2(dir.X, dir.Y);
    }

    /// <summary>
    /// True when another actor stands on the next tile in dir; (nx, ny) is that tile.
    /// </summary>
    public bool CanBump(IntVector2 dir, out int nx, out int ny)
    {
        nx = LogicalGridX + dir.X;
        ny = LogicalGridY + dir.Y;
        var tile = MapBehaviour.Instance.GetTile(nx, ny);
        return tile != null && tile.Actors.Any(a => a != this);
    }

    public bool BumpIntoWall(IntVector2 dir)
    {
        var tile = MapBehaviour.Instance.GetTile(LogicalGridX + dir.X, LogicalGridY + dir.Y);
        return tile == null || tile.Type == TileType.Wall;
    }

    public bool BumpIntoPhoneIfYouCan(IntVector2 dir)
    {
        var tile = MapBehaviour.Instance.GetTile(LogicalGridX + dir.X, LogicalGridY + dir.Y);
        return tile != null && tile.Traps.Any(t => t.Type == TrapType.PhoneBlue || t.Type == TrapType.PhoneRed || t.Type == TrapType.PhoneGreen);
    }

    public void Bump(int nx, int ny)
    {
        IsBumping = false;
    }

    public bool IsOnTrap(out List<TrapBehaviour> traps)
    {
        traps = new List<TrapBehaviour>(MapBehaviour.Instance.GetTile(LogicalGridX, LogicalGridY).Traps);
        return traps.Count > 0;
    }

    public bool WillScareSomeone()
    {
        return ScaresSomeone;
    }

    // Targets are marked by the board's actor logic, which has no stand-in.
    public void UnmarkTargets()
    {
    }

    public void ExecuteWhenDoneMoving(Action action, bool afterAnimation = true)
    {
        action();
    }

    public void ExitIfYouCan()
    {
        if (CanGoToNextLevel && MapBehaviour.Instance.OnExit(this))
        {
            FinishedLevel = true;
        }
    }
}
