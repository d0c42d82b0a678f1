/*
 * Lists the states a level's progress can hold.
 */
namespace GameState.Models
{
    public enum LevelProgressState
    {
        NotPlayedYet,
        Open,
        Won,
        Skipped
    }
}
