namespace GameState.Levels.Events
{
    /// <summary>
    /// StartingCountdownLevel and TurnCompleted carry the turn count as an int, Kill the running body
    /// count, and CorpsePlaced a CorpsePlacedInfo.
    /// </summary>
    public enum PlayEventType
    {
        StartingLevelSetup,
        LevelSetupCompleted,
        StartingCountdownLevel,
        TurnCompleted,
        Kill,
        CorpsePlaced
    }
}
