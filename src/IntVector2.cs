/// <summary>
/// A tile offset or grid position. A class, so callers share and change one instance in place.
/// </summary>
public class IntVector2
{
    public int X;
    public int Y;

    public IntVector2()
    {
    }

    public IntVector2(int x, int y)
    {
        X = x;
        Y = y;
    }

    public void Set(IntVector2 other)
    {
        X = other.X;
        Y = other.Y;
    }

    public void Set(int x, int y)
    {
        X = x;
        Y = y;
    }

    public bool Equals(IntVector2 other)
    {
        return other != null && X == other.X && Y == other.Y;
    }
}
