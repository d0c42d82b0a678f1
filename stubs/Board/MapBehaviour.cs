// Stand-in for the puzzle board of the engine scene MainScene, whose code is not in the source: a grid of tiles that holds actors and traps, with the board state its callers set and read.
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapBehaviour : MonoBehaviour, IMapBehaviour
{
    public enum DeathType
    {
        Unknown,
        WrongWeapon,
        Hole,
        Water,
        Fire,
        Mine,
        Fridge,
        Fence,
        DumbCop,
        SwatCop,
        EscapedVictim,
        NoMoreTurns,
        CatDeath,
        EscapedCat,
        BearTrap
    }

    public static MapBehaviour Instance;

    public ActorBehaviour Player;
    public List<ActorBehaviour> Actors = new List<ActorBehaviour>();

    public bool SpawningKiller;
    public bool IsUndoing;
    public bool IsRewindingLevel;
    public bool LevelDone;
    public bool IsGameOver;
    public bool CutScenePlaying;
    public int TurnsLeft;
    public int NumKills;
    public GameObject DropSwat;

    public int Height { get; set; }
    public int Width { get; set; }
    public Transform MapTransform { get { return transform; } }
    public TileBehaviour Stairs { get; set; }
    public TileBehaviour[,] Tiles { get; set; }
    public IntVector2 Entry { get; set; }

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Makes an empty floor grid of the given size.
    /// </summary>
    public void SetSize(int width, int height)
    {
        Width = width;
        Height = height;
        Tiles = new TileBehaviour[width, height];
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                var tile = NewChild<TileBehaviour>("Tile " + x + "," + y);
                tile.GridX = x;
                tile.GridY = y;
                OnPlaceTile(tile);
            }
        }
    }

    public void OnPlaceTile(TileBehaviour tile)
    {
        Tiles[tile.GridX, tile.GridY] = tile;
        if (tile.Type == TileType.Stairs)
        {
            Stairs = tile;
        }
    }

    /// <summary>
    /// Null outside the grid.
    /// </summary>
    public TileBehaviour GetTile(int x, int y)
    {
        if (Tiles == null || x < 0 || y < 0 || x >= Width || y >= Height)
        {
            return null;
        }
        return Tiles[x, y];
    }

    public ActorBehaviour NewActor(int x, int y, ActorType type, bool isPlayer, Direction? facing = null, int victimID = 0)
    {
        var actor = NewChild<ActorBehaviour>(type.ToString());
        actor.Type = type;
        actor.IsPlayer = isPlayer;
        actor.LogicalGridX = x;
        actor.LogicalGridY = y;
        actor.transform.position = new Vector3(x, 0f, y);
        actor.Face(ToVector(facing ?? Direction.Down));
        GetTile(x, y).Actors.Add(actor);
        Actors.Add(actor);
        if (isPlayer)
        {
            Player = actor;
        }
        return actor;
    }

    public TrapBehaviour NewTrap(int x, int y, TrapType type, bool alreadyActivated, Direction? dir = null, int trapModel = 0)
    {
        var trap = NewChild<TrapBehaviour>(type.ToString());
        trap.Type = type;
        GetTile(x, y).Traps.Add(trap);
        return trap;
    }

    public DirectionalWallBehaviour NewDirectionalWall(int gridX, int gridY, Direction wallType, Direction? allows, bool isBlockingSight)
    {
        var wall = NewChild<DirectionalWallBehaviour>("Wall " + wallType);
        wall.transform.position = new Vector3(gridX, 0f, gridY);
        return wall;
    }

    public GameObject PlaceWallExit(int gridX, int gridY, Direction type, bool isWindow)
    {
        var exit = new GameObject(isWindow ? "Window" : "Exit");
        exit.transform.SetParent(transform);
        exit.transform.position = new Vector3(gridX, 0f, gridY);
        return exit;
    }

    // Rails, blocks and the map file's decorations have no stand-in state.
    public void NewRail(int xx, int yy, ColorType railType)
    {
    }

    public void NewBlock(int xx, int yy, BlockType blockType)
    {
    }

    public void CompleteReadMap(XmlReaderBehaviour xmlReader, TextAsset xmlFile, DecorationsBehaviour levelDecorationPrefab)
    {
    }

    private readonly List<Action> _whenDoneMoving = new List<Action>();

    /// <summary>
    /// Runs the action at once when no actor is in motion, else in the first frame after they all stop.
    /// </summary>
    public void ExecuteWhenEveryoneDoneMoving(Action action)
    {
        if (Utils.IsStuffMoving())
        {
            _whenDoneMoving.Add(action);
            return;
        }
        action();
    }

    private void Update()
    {
        while (_whenDoneMoving.Count > 0 && !Utils.IsStuffMoving())
        {
            var action = _whenDoneMoving[0];
            _whenDoneMoving.RemoveAt(0);
            action();
        }
    }

    /// <summary>
    /// True when the actor stands on the stairs.
    /// </summary>
    public bool OnExit(ActorBehaviour actor)
    {
        return Stairs != null && actor.LogicalGridX == Stairs.GridX && actor.LogicalGridY == Stairs.GridY;
    }

    /// <summary>
    /// Ends the player's turn: one turn fewer is left.
    /// </summary>
    public void EndMove()
    {
        if (TurnsLeft > 0)
        {
            TurnsLeft--;
        }
    }

    private T NewChild<T>(string childName) where T : Component
    {
        var child = new GameObject(childName);
        child.transform.SetParent(transform);
        return child.AddComponent<T>();
    }

    private static IntVector2 ToVector(Direction direction)
    {
        switch (direction)
        {
            case Direction.Up: return new IntVector2(0, 1);
            case Direction.Right: return new IntVector2(1, 0);
            case Direction.Down: return new IntVector2(0, -1);
            default: return new IntVector2(-1, 0);
        }
    }
}
