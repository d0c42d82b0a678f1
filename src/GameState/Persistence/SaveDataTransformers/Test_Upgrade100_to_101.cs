/*
 * Upgrades a version 100 save by adding a fresh, uncompleted level record whose ID comes from the
 * fourth level of the first episode of the first series.
 */
using System.Linq;
using Config;
using GameState.Persistence.Models;

namespace GameState.Persistence.SaveDataTransformers
{
    public class Test_Upgrade100_to_101 : SaveGameTransformerBase
    {
        public Test_Upgrade100_to_101(GameConfig gameConfig)
            : base(gameConfig)
        {

        }

        public override PersistGameState Transform(PersistGameState originalSaveData)
        {
            // Needs the config to have at least four levels in that episode, or the index throws.
            var newLevelConfig = _gameConfig.Series[0].Episodes[0].Levels[3];
            var newLevel = new PersistLevel() { ID = newLevelConfig.InternalID, Completed = false };

            var levels = originalSaveData.Levels.ToList();
            // Inserted at index 2, so saved levels from index 2 onward move up one place. The
            // state passed in is changed in place and then returned.
            levels.Insert(2, newLevel);
            originalSaveData.Levels = levels.ToArray();

            return originalSaveData;
        }
    }
}
