namespace GameState.Models
{
    /// <summary>
    /// Saved as an int, so new members go at the end.
    /// </summary>
    public enum AppRatingChoice
    {
        Pending
    }
}
