/*
 * Chooses the upgrade step for a save's version. Only a version 100 save loaded under a config
 * version above 100 gets a transformer; every other pair gets null.
 */
using Config;
using GameState.Persistence.SaveDataTransformers;

namespace GameState.Persistence.SaveDataTransformers
{
    public class SaveGameTransformerFactory
    {
        public SaveGameTransformerBase CreateTransformer(int saveFileVersion, GameConfig targetGameConfig)
        {
            if(saveFileVersion == 100 && targetGameConfig.GameConfigVersion > 100)
            {
                return new Test_Upgrade100_to_101(targetGameConfig);
            }
            return null;
        }
    }
}
