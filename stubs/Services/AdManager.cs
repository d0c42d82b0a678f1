// Stand-in for the ad service: no ad is ever ready or showing.
public class AdManager
{
    public enum Group
    {
        A,
        B
    }

    public static AdManager Instance { get; } = new AdManager();

    public static Group AssignedGroup { get; private set; }

    public static void AssignGroup(Group group)
    {
        AssignedGroup = group;
    }

    public bool IsShowing()
    {
        return false;
    }
}
