/*
 * Base for loot trades. It requires a GameModel, and DoTrade runs the subclass's ExecuteTrade,
 * sets the model's save flag, and returns the item the trade produced.
 */
using System;
using System.Collections.Generic;
using GameState.Models;

namespace GameState.Loot.Trades
{
    public abstract class LootTradeBase
    {
        protected GameModel _gameModel;
        protected IEnumerable<ILootItem> _lootToTrade;

        public abstract LootType Type { get; }

        protected abstract ILootItem ExecuteTrade(IEnumerable<ILootItem> lootItems);

        public LootTradeBase(GameModel gameModel)
        {
            if (gameModel == null)
            {
                throw new ArgumentNullException("GameModel parameter is null");
            }

            _gameModel = gameModel;
        }

        public ILootItem DoTrade(IEnumerable<ILootItem> lootItems)
        {
            // If ExecuteTrade throws, the save flag is not set.
            var result = ExecuteTrade(lootItems);
            _gameModel.SetSaveFlag();
            return result;
        }
    }
}
