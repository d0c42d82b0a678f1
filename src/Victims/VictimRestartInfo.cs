namespace Victims
{
    /// <summary>
    /// The design of the victim placed at a grid cell, kept so a restarted level shows the same
    /// victims.
    /// </summary>
    public class VictimRestartInfo
    {
        public int GridX;
        public int GridY;
        public VictimDesign Design;
    }
}
