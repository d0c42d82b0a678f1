namespace GameState.Models.CurrentDate
{
    /// <summary>
    /// The calendar day the daily levels and streak are measured against.
    /// </summary>
    public interface IDate
    {
        int Year { get; }
        int Month { get; }
        int Day { get; }
    }
}
