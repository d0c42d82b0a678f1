/*
 * Base for save upgrade steps. Each step keeps the target game config for subclasses and rewrites
 * a loaded game state in Transform, returning the result.
 */
using GameState.Persistence.Models;
using Config;

namespace GameState.Persistence.SaveDataTransformers
{
    public abstract class SaveGameTransformerBase
    {
        protected GameConfig _gameConfig;
        public SaveGameTransformerBase(GameConfig gameConfig)
        {
            _gameConfig = gameConfig;
        }

        public abstract PersistGameState Transform(PersistGameState originalSaveData);
    }
}
