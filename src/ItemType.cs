/// <summary>
/// Declares the item, outside tileset, snapshot, tile, trap and wall tileset enums. Every enum
/// except SnapType takes implicit values from zero, so inserting or reordering members shifts every
/// later value.
/// </summary>
public enum ItemType
{
    Attract,
    Stungun,
    Shotgun,
    Dig,
    X1,
    X2,
    MindControl,
    Swap,
    Werewolf,
    X3,
    Jump,
    Stealth,
    Slash,
    X4,
    Ghost,
    X5,
    X6,
    X7,
    X8,
    Trap,
    Scare,
    SideSlash,
    CopKiller,
    Machete,
    Spear,
    SpikedBat,
    ThrowingKnife
}

public enum OutsideTileset
{
    Carpet,
    Parquet,
    Dirt,
    Grass,
    RedCarpet
}

/// <summary>
/// Values are set explicitly, and with no access modifier the enum is internal to its assembly.
/// </summary>
enum SnapType
{
    Echo = 0,
    Muffled = 1,
    Videostore = 2,
    Default = 3
}

public enum TileType
{
    Floor,
    Wall,
    Hole,
    Stairs
}

/// <summary>
/// Four trap sorts numbered zero to three; the trailing comma after Leverable adds no member.
/// </summary>
public enum TrapSort
{
    Trigger,
    Lever,
    Triggerable,
    Leverable,
}

/// <summary>
/// The first fifteen members come in red, blue and green triples, so RedAlarm is 12 and GreenAlarm
/// is 14; Mine, at 15, ends that pattern.
/// </summary>
public enum TrapType
{
    RedSpikes,
    BlueSpikes,
    GreenSpikes,

    RedTrigger,
    BlueTrigger,
    GreenTrigger,

    RedDoors,
    BlueDoors,
    GreenDoors,

    RedLever,
    BlueLever,
    GreenLever,

    RedAlarm,
    BlueAlarm,
    GreenAlarm,

    Mine,
    RedDoorN,
    RedDoorE,
    BlueDoorN,
    BlueDoorE,
    GreenDoorN,
    GreenDoorE,
    BounceN2E,
    BounceN2W,
    BounceS2E,
    BounceS2W,
    RedTeleport,
    BlueTeleport,
    GreenTeleport,
    BearTrap,
    Fire,
    TippableHorizontal,
    TippableVertical,
    Water,
    SwitchN,
    SwitchW,
    FenceN,
    FenceE,
    PhoneBlue,
    PhoneRed,
    PhoneGreen,
    TrapHole,
    Sticky,
    SpecialTrigger
}

public enum WallTileset
{
    Brick,
    Fence,
    FencePanel,
    Metal,
    Funhouse01,
    Funhouse02,
    Funhouse03,
    Stone,
    BumperCar,
    Cabin,
    WashroomGrey,
    WhitePicket,
    WoodWhite,
    WoodBrown,
    WoodRed,
    WoodBlue,
    Pink,
    AmusementParkShort,
    GymnasiumShort,
    ClassroomShort,
    Snowrail,
    RailBlue,
    RailYellow,
    RailBlack,
    Caution,
    StoneFence,
    StoneResort,
    WoodResort,
    StoneDark,
    Tron
}
