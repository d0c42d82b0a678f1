/// <summary>
/// Declares small shared enums for colours, directions, login status, face expressions, floor
/// tilesets and forced asset sets. Each member's integer value comes from its position, starting at
/// zero, so reordering members changes stored values.
/// </summary>
public enum ColorType
{
    Red,
    Blue,
    Green
}

/// <summary>
/// Directions run clockwise from Up, so Up is 0, Right 1, Down 2 and Left 3; adding 2 modulo 4
/// gives the opposite direction, as Right 1 becomes Left 3.
/// </summary>
public enum Direction
{
    Up,
    Right,
    Down,
    Left
}

public enum EPLayfabLogInStatus
{
    NotLogged,
    LoggedIn,
    Error
}

public enum FaceType
{
    Idle,
    Squint,
    Bored,
    Stoned,
    Drunk,
    Cocky,
    Shy,
    Asleep,
    Worried,
    RollingEyes,
    Nervous,
    Sad,
    Frustrated,
    Happy,
    Confused,
    Crying,
    Angry,
    TalkingHappy,
    TalkingBored,
    TalkingSad,
    TalkingMad,
    Laughing,
    Terrified,
    Screaming,
    Melting,
    Electrocuted,
    Scared,
    Dead
}

public enum FloorTileSet
{
    Carpet,
    Parquet,
    Dirt,
    Grass,
    RedCarpet,
    Brick,
    Concrete,
    DirtPale,
    GrassDead,
    GrassFlowers,
    GrassWavy,
    GymMat,
    Gymnasium,
    Hospital01,
    Hospital02,
    Metallic,
    OfficeCarpet,
    Sand,
    SandWavy,
    Swamp,
    WashroomTile01,
    WashroomTile02,
    Wood,
    BrickPurple,
    Funhouse,
    Stone01,
    Stone02,
    Cafeteria,
    GrassWavyDark,
    BrickGrey,
    OfficeCarpetBlue,
    Mall,
    Ice,
    DirtDark
}

public enum ForceAssets
{
    PC,
    Mobile
}
