/*
 * Tracks the player's soft currency and turns it into queued weapon loot drops. AddCurrency adds
 * an amount, and each time Currency reaches LootUnlockAmount it rolls over or resets and enqueues
 * a drop that GetNextPendingLootDropItems later hands out in order. PlayedGrind records marathon
 * runs, reports leaderboard scores and pays out through the same AddCurrency path. Configure must
 * run first with a GameModel parent, since _gameModel and the queue are created there. Currency,
 * drop count and grind stats are saved, while the pending queue is not part of the persisted
 * object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Config;
using GameState.Loot;
using GameState.Loot.Drops;
using GameState.Loot.Trades;
using GameState.Models;
using GameState.Persistence.Models;
using GameState.Persistence.Interfaces;

namespace GameState.Models
{
    public class LootModel : ModelBase
    {
        /// <summary>
        /// Parent cast once in Configure; used for level and weapon lookups, leaderboard reports
        /// and save flags.
        /// </summary>
        protected GameModel _gameModel;
        protected LootConfig _lootConfig;
        /// <summary>
        /// First in, first out: drops come back out in the order they were earned. Created empty in
        /// Configure and not restored on load.
        /// </summary>
        protected Queue<LootDropBase> _pendingLootDrops;

        public LootModel() : base() {}

        #region Properties
        /// <summary>
        /// Amount added to current level when a level is won
        /// </summary>
        public int WinAmount
        {
            get { return _lootConfig.WinAmount; }
        }

        /// <summary>
        /// Amount added to current level whan a level is lost
        /// </summary>
        public int LoseAmount
        {
            get { return _lootConfig.LoseAmount; }
        }

        /// <summary>
        /// Amount added to current level for watching an ad
        /// </summary>
        public int WatchAdAmount
        {
            get { return _lootConfig.WatchAdAmount; }
        }

        public float DropPercentChanceOfTier2
        {
            get { return _lootConfig.PercentChanceTier2Drop; }
        }

        public float DropPercentChanceOfTier3
        {
            get { return _lootConfig.PercentChanceTier3Drop; }
        }


        public float TradePercentChanceOfTier3
        {
            get { return _lootConfig.TradePercentChanceOfTier3; }
        }

        public int Currency { get; protected set; }

        public int LootDropCount { get; protected set; }

        public bool IsLootDropPending
        {
            get { return _pendingLootDrops.Count > 0; }
        }

        public int LootUnlockAmount
        {
            get {return _lootConfig.LootUnlockAmount;}
        }

        public int LootDropSize
        {
            get { return _lootConfig.LootDropSize; }
        }

        /// <summary>
        /// How far off the regular currency reward to give 
        /// when replaying a level
        /// </summary>
        public float ReplayLevelModifier
        {
            get { return _lootConfig.ReplayLevelModifier; }
        }

        public int GrindTimesPlayed { get; protected set; }
        public int GrindHighScore { get; protected set; }
        public int GrindTotalKills { get; protected set; }

        public WeaponTradeRecipe[] WeaponTradeRecipes { get; protected set; }

        public float GrindDifficultyModifier
        {
            get { return _lootConfig.GrindDifficultyModifier; }
        }

        public float GrindOneEasyHitChance
        {
            get { return _lootConfig.GrindOneEasyHitChance; }
        }

        public float GrindOneEasyHitMinRoundsBeforeActive
        {
            get { return _lootConfig.GrindOneEasyHitMinRoundsBeforeActive; }
        }

        public int DailyLootDropSize
        {
            get { return _lootConfig.DailyLootDropSize; }
        }

        public int DailyGuaranteedGold
        {
            get { return _lootConfig.DailyGuaranteedGold; }
        }

        public float PercentChanceOfferAd
        {
            get { return _lootConfig.PercentChanceOfferAd; }
        }
        #endregion

        #region Methods

        public bool ShouldOfferExtraCurrency(string afterLevelID = null)
        {
            // The daily-level check comes first, so after a daily level the offer is made even
            // when a loot drop is pending.
            if (!string.IsNullOrEmpty(afterLevelID))
            {
                LevelModel level = _gameModel.FindLevel(afterLevelID);
                if (level is DailyLevelModel)
                    return true;
            }

            //don't offer if a loot drop is pending
            if (IsLootDropPending)
                return false;

            //always show if they'll go over a drop w/ watching an ad
            if (Currency + WatchAdAmount >= LootUnlockAmount)
            {
                // With Currency 80, WatchAdAmount 30 and LootUnlockAmount 100, 110 >= 100, so the
                // offer is made without a roll.
                return true;
            }

            // Unity's integer Range excludes the max, so the roll is 1 to 99; a
            // PercentChanceOfferAd of 25 offers on 25 of those 99 values.
            float percentRoll = UnityEngine.Random.Range(1, 100);
            return percentRoll <= _lootConfig.PercentChanceOfferAd;
        }

        public int PlayedGrind(int numTimesWon)
        {
            // Total kills are reported on every run; the streak board is updated only when this
            // run beats GrindHighScore.
            GrindTimesPlayed++;
            GrindTotalKills += numTimesWon;
            _gameModel.ReportLeaderboardScore(LeaderboardType.TotalMurderMarathonKills, GrindTotalKills);

            if (numTimesWon > GrindHighScore)
            {
                GrindHighScore = numTimesWon;
                _gameModel.ReportLeaderboardScore(LeaderboardType.MurderMarathonStreak, GrindHighScore);
            }

            int amount = CalculateGrindAmount(numTimesWon);
            // Rollover is off here, so a payout that crosses LootUnlockAmount queues one drop and
            // sets Currency to 0. The value returned is the computed grind amount, not
            // AddCurrency's result.
            AddCurrency(amount, null, null, false);
            return amount;
        }

        public float PercentChanceDropForTier(WeaponTier tier)
        {
            switch (tier)
            {
                case WeaponTier.Tier2:
                    return _lootConfig.PercentChanceTier2Drop;
                case WeaponTier.Tier3:
                    return _lootConfig.PercentChanceTier3Drop;
                default:
                    // Any tier other than Tier2 or Tier3 drops at 100 percent.
                    return 100;
            }
        }

        public int AddCurrency(int amount, int? numIterations = null, float? modifier = null, bool allowCurrencyRollover = true)
        {
            // Zero or negative amounts throw before any state changes.
            if (amount <= 0)
                throw new ArgumentException("Currency amount to add must be greater than zero");

            // iterative modifier
            if (numIterations != null && modifier != null)
            {
                // Each pass multiplies and truncates: 100 with two iterations of 0.5 gives 50,
                // then 25. Scaling happens only when both numIterations and modifier are given.
                int i = 0;
                while (numIterations != null && i < numIterations)
                {
                    amount = (int)(amount * modifier.Value);
                    i++;
                }
            }

            // Scaling can round down to 0, so at least 1 is added: 3 with two passes of 0.2 gives
            // 0, then 0, then 1 here.
            amount = Math.Max(1, amount);

            Currency += amount;

            _gameModel.SetSaveFlag();

            // check if reach loot Threshold
            while (Currency >= _lootConfig.LootUnlockAmount)
            {
                // With both rollover flags on, the surplus carries: 90 + 230 with an unlock amount
                // of 100 goes 320, 220, 120, 20 and queues three drops. Otherwise Currency becomes
                // 0 after the first drop, so with a positive unlock amount the loop ends there.
                Currency = Currency > 0 && _lootConfig.CurrencyRollsOver && allowCurrencyRollover
                    ? Currency - _lootConfig.LootUnlockAmount
                    : 0;
                CreatePendingLootDrop();
            }

            // Returns the amount actually added, after scaling and the minimum of 1.
            return amount;
        }

        public IEnumerable<ILootItem> GetNextPendingLootDropItems()
        {
            // Callers should check IsLootDropPending first; an empty queue throws.
            if (!IsLootDropPending)
                throw new Exception("There are no pending loot drops");

            // Removes the oldest drop, so each drop is handed out once.
            LootDropBase pendingLootDrop = _pendingLootDrops.Dequeue();

            IEnumerable<ILootItem> lootItems = pendingLootDrop.UnwrapItems();

            _gameModel.SetSaveFlag();

            return lootItems;
        }

        protected int CalculateGrindAmount(int numTimesWon)
        {
            float amount = _lootConfig.GrindAmountPerKill;
            // The first kill is the starting amount, and each further kill adds one more per-kill
            // amount and then scales. With 10 per kill, modifier 1.5 and three kills, the amount
            // goes 10, then 20 * 1.5 = 30, then 40 * 1.5 = 60. A modifier of 0 or less leaves it
            // linear, and 0 or 1 kills both give one per-kill amount.
            for (int i = 0; i < numTimesWon - 1; i++)
            {
                amount += _lootConfig.GrindAmountPerKill;

                if (_lootConfig.GrindMultipleModifier > 0)
                {
                    amount *= _lootConfig.GrindMultipleModifier;
                }
            }

            // Truncated to int only after all the float math.
            return (int)amount;
        }

        #endregion

        protected override void Configure(ConfigBase config, ModelBase parent, int? setIndex)
        {
            base.Configure(config, parent, setIndex);
            // The queue is recreated empty on each Configure, discarding anything pending.
            _pendingLootDrops = new Queue<LootDropBase>();

            _lootConfig = (LootConfig)config;
            // Starting value from config; a loaded save replaces it through
            // FromPersistableObjectImplementation.
            Currency = _lootConfig.StartingCurrency;
            
            // Parent must be a GameModel or this cast throws; the recipe lookups just below depend
            // on it.
            _gameModel = (GameModel)Parent;

            LootDropCount = 0;

            if (_lootConfig.WeaponTradeRecipes != null)
            {
                // Each recipe's three input weapons and its prize are resolved to weapon models by
                // InternalID once, at configure time.
                WeaponTradeRecipes = _lootConfig.WeaponTradeRecipes
                    .Select(r =>
                        new WeaponTradeRecipe(
                            _gameModel.FindWeapon(r.Weapon1.InternalID),
                            _gameModel.FindWeapon(r.Weapon2.InternalID),
                            _gameModel.FindWeapon(r.Weapon3.InternalID),
                            _gameModel.FindWeapon(r.Prize.InternalID)
                        )).ToArray();
            }
            else
            {
                // An empty array rather than null when the config has no recipes.
                WeaponTradeRecipes = new WeaponTradeRecipe[0];
            }
        }

        public override PersistableObjectBase ToPersistableObject()
        {
            // Pending drops are not written, so only their count is carried in the saved object.
            return new PersistLoot()
            {
                ID = ID,
                Currency = Currency,
                LootDropCount = LootDropCount,
                GrindTimesPlayed = GrindTimesPlayed,
                GrindTotalKills = GrindTotalKills,
                GrindHighScore = GrindHighScore,
            };
        }

        protected override void FromPersistableObjectImplementation(PersistableObjectBase persistableObject)
        {
            // The base method is abstract, so there is nothing to call first; each saved field
            // replaces the configured value.
            PersistLoot persistLoot = (PersistLoot)persistableObject;

            Currency = persistLoot.Currency;
            LootDropCount = persistLoot.LootDropCount;
            GrindTimesPlayed = persistLoot.GrindTimesPlayed;
            GrindTotalKills = persistLoot.GrindTotalKills;
            GrindHighScore = persistLoot.GrindHighScore;
        }

        protected void CreatePendingLootDrop()
        {
            // Each drop is a weapon drop bound to the game model; its items come out later through
            // UnwrapItems.
            var lootDrop = new WeaponLootDrop(_gameModel);
            _pendingLootDrops.Enqueue(lootDrop);
            LootDropCount++;

            // Reports one more than the drop count, so after the first drop this sends 2.
            _gameModel.ReportLeaderboardScore(LeaderboardType.BloodlustRank, LootDropCount + 1);
        }
    }
}
