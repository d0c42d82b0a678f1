/*
 * Base for loot drops that can be opened once: UnwrapItems hands out the subclass's GiveLoot
 * result and throws on any later call.
 */
using System;
using System.Collections.Generic;
using GameState.Models;


namespace GameState.Loot.Drops
{
    public abstract class LootDropBase
    {                       
        public LootDropBase(GameModel gameModel)
        {
            if(gameModel == null)
            {
                throw new ArgumentNullException("GameModel parameter is null");
            }
            _gameModel = gameModel;
        }

        public abstract LootType Type { get;  }

        public bool HasLootBeenGiven {
            get;
            private set;
        }
       
        public IEnumerable<ILootItem> UnwrapItems()
        {
            if(HasLootBeenGiven)
            {
                throw new Exception("Cannot drop the same loot twice");
            }
            // The flag is set before GiveLoot runs, so the drop counts as given even if GiveLoot
            // throws.
            HasLootBeenGiven = true;
            return GiveLoot();
        }

        protected abstract IEnumerable<ILootItem> GiveLoot();

        protected GameModel _gameModel;
    }
}
