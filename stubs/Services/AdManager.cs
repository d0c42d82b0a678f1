// Stand-in for the ad service: no ad is ever ready or showing.
public class AdManager
{
    public enum Group
    {
    }

    public static AdManager Instance { get; } = new AdManager();

    public static void AssignGroup(Group group)
    {
    }

    public bool IsShowing()
    {
        return false;
    }
}
