/// <summary>
/// Four indicator levels, numbered from zero in declaration order.
/// </summary>
public enum Indicator
{
    Danger,
    Warning,
    Normal,
    Confused
}
