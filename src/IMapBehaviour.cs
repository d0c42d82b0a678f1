/*
 * Contract for a grid map: it holds its size, a two-dimensional tile array, an entry point and
 * stairs, and it creates actors, traps, walls, rails and blocks at grid coordinates.
 */
using UnityEngine;

public interface IMapBehaviour
{

    int Height { get; set; }
    int Width { get; set; }
    Transform MapTransform { get; }
    TileBehaviour Stairs { get; set; }
    TileBehaviour[,] Tiles { get; set; }
    IntVector2 Entry { get; set; }

    /// <summary>
    /// When callers omit them, facing is null and victimID is zero; NewTrap likewise defaults dir
    /// to null and trapModel to zero.
    /// </summary>
    ActorBehaviour NewActor(int x, int y, ActorType type, bool isPlayer, Direction? facing = null, int victimID = 0);
    TrapBehaviour NewTrap(int x, int y, TrapType type, bool alreadyActivated, Direction? dir = null, int trapModel = 0);
    void CompleteReadMap (XmlReaderBehaviour xmlReader, TextAsset xmlFile, DecorationsBehaviour levelDecorationPrefab);
    GameObject PlaceWallExit(int gridX, int gridY, Direction type, bool isWindow);
    void OnPlaceTile(TileBehaviour tile);
    DirectionalWallBehaviour NewDirectionalWall(int gridX, int gridY, Direction wallType, Direction? allows, bool isBlockingSight);
    void NewRail(int xx, int yy, ColorType railType);
    void NewBlock(int xx, int yy, BlockType blockType);
    void SetSize(int width, int height);
}
