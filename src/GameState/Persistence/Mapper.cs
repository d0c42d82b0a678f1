/*
 * Converts the live game model into the serializable PersistGameState. Each model object is asked
 * for its persistable form, which is then cast to the concrete type its field expects. Collections
 * become arrays with one entry per model. If a model's ToPersistableObject returns another type,
 * the direct casts throw InvalidCastException, and the Cast calls fail when ToArray runs.
 */
#region

using System.Linq;
using GameState.Persistence.Models;

#endregion

namespace GameState.Persistence
{
    public class Mapper
    {
        public PersistGameState MapToPersistGameState(GameState.Models.GameModel gameModel)
        {
            var saveGameData = new PersistGameState
            {
                Game = (PersistGame) gameModel.ToPersistableObject(),
                Series = gameModel.AllSeries.Select(s => s.ToPersistableObject()).Cast<PersistSeries>().ToArray(),
                Loot = (PersistLoot) gameModel.Loot.ToPersistableObject(),
                Daily = (PersistDaily) gameModel.Daily.ToPersistableObject(),
                Store = (PersistStore) gameModel.Store.ToPersistableObject(),
                Episodes = gameModel.AllEpisodes.Select(c => c.ToPersistableObject()).Cast<PersistEpisode>().ToArray(),
                Levels = gameModel.AllEpisodicLevels.Select(l => l.ToPersistableObject()).Cast<PersistLevel>().ToArray(),
                Weapons = gameModel.AllWeapons.Select(w => w.ToPersistableObject()).Cast<PersistWeapon>().ToArray(),
                Characters = gameModel.AllCharacters.Select(w => w.ToPersistableObject()).Cast<PersistCharacter>().ToArray()
            };

            return saveGameData;
        }
    }
}
