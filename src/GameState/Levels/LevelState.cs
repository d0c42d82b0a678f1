namespace GameState.Levels
{
    /// <summary>
    /// States of the level runner, in the order a level goes through them.
    /// </summary>
    public enum LevelState
    {
        Null,
        AwaitingSetup,
        AwaitingLevel,
        ReadyToPlay,
        InPlay,
        Paused,
        Failed,
        WonLevel,
        SkippedLevel,
        Left,
        EndingEpisode,
        WonEpisode
    }
}
