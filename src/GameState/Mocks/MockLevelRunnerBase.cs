/*
 * Level runner that always reports zero kills for the level.
 */
using GameState.Levels;

namespace GameState.Mocks
{
    public class MockLevelRunnerBase : LevelRunnerBase
    {
        protected override int GetLevelKills()
        {
            return 0;
        }
    }
}
