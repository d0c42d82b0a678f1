/*
 * Names the outcome of a file operation, where a save game comes from, and whether a load is
 * running.
 */
namespace GameState.Persistence
{
    public enum FileOperationResult
    {
        Success,
        FileNotFound,
        Error
    }

    public enum SaveGameSource
    {
        Local,
        Cloud
    }

    public enum LoadState
    {
        Idle,
        Loading
    }
}
