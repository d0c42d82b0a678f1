namespace GameState.UIModels
{
    /// <summary>
    /// PendingUnlock lasts until the unlock sequence has been shown once.
    /// </summary>
    public enum UnlockViewState
    {
        Locked,
        PendingUnlock,
        Unlocked
    }

    /// <summary>
    /// PendingCompleted lasts until the complete sequence has been shown once.
    /// </summary>
    public enum CompleteViewState
    {
        Incomplete,
        PendingCompleted,
        Completed
    }

    public interface IViewableUnlock
    {
        UnlockViewState UnlockViewState { get; }
        void UnlockSequenceViewed();
    }

    public interface IViewableComplete
    {
        CompleteViewState CompleteViewState { get; }
        void CompleteSequenceViewed();
    }
}
