/// <summary>
/// Lists actor kinds followed by three coloured block kinds; values count up from zero.
/// </summary>
public enum ActorType
{
    Crewman,
    X1,
    X2,
    X3,
    X4,
    X5,
    X6,
    X7,
    Victim1,
    SwatCop,
    DumbCop,
    Ghost,
    Cat,
    Victim2,
    X9,
    X10,
    X11,
    X12,
    Blast,

    RedBlock,
    BlueBlock,
    GreenBlock
}

public enum AnimationState
{
    Start,
    Slow,
    Restored,
    Done
}
