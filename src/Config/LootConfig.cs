using System.Collections.Generic;
using Config.Store;
using GameState;
using UnityEngine;

namespace Config
{
    /// <summary>
    /// Currency, drop chances, grind scoring and trade recipes for loot.
    /// </summary>
    [CreateAssetMenu(fileName="Loot Config", menuName="Game Config/Loot Config", order = 100)]
    public class LootConfig : ConfigBase
    {
        public int StartingCurrency;

        /// <summary>
        /// After the an Episode's FinalKillSequence has been shown the first time
        /// - if the player hasn't purchased the episode
        /// - has random loot unlocked AND is unable to purchase the necessary items
        /// ... we upgrade the lock to purchasable and give the player LootUnlockAmount for free.
        /// This lets them unlock.
        /// </summary>
        public int LootUnlockAmount;

        /// <summary>
        /// Ultimately, not actually relevant right now, but this replaces WeaponsPerPackSize
        /// from the other store config
        /// </summary>
        public int LootDropSize;

        /// <summary>
        /// If you earn 100 golds and don't spend on Loot, do you get it tomorrow or is it lost?
        /// </summary>
        public bool CurrencyRollsOver;

        /// <summary>
        /// Winning nets you this much Gold
        /// </summary>
        public int WinAmount;

        /// <summary>
        /// Losing nets you this much Gold
        /// </summary>
        public int LoseAmount;

        /// <summary>
        /// Watching an ad nets you this much Gold
        /// </summary>
        public int WatchAdAmount;

        /// <summary>
        /// When you win a level, given some random chance an Ad will be shown to drop loot.
        /// </summary>
        public float PercentChanceOfferAd;
        /// <summary>
        /// Drop chances for higher weapon tiers, on the same scale as the other percent fields.
        /// </summary>
        public float PercentChanceTier2Drop;
        public float PercentChanceTier3Drop;

        /// <summary>
        /// Replaying a level modifies the percent chance of getting a tier 3 weapon.
        /// </summary>
        public float ReplayLevelModifier;

        /// <summary>
        /// Trading two Tier 1 weapons for a Tier 3 weapon actually has a percent chance of giving
        /// you a Tier 3 weapon, because we want an element of chance.
        /// You generally shouldn't end up being able to trade for two Tier 2's unless you're replaying
        /// already existing tier 3 weapons.
        /// </summary>
        public float TradePercentChanceOfTier3;

        #region Grind Config

        /// <summary>
        /// Grind scoring starts from a base amount per kill.
        /// </summary>
        [Space(10)]
        public float GrindAmountPerKill;
        /// <summary>
        /// The base amount is then adjusted for multiple kills and for difficulty.
        /// </summary>
        public float GrindMultipleModifier;
        public float GrindDifficultyModifier;
        /// <summary>
        /// GrindOneEasyHitMinRoundsBeforeActive is stored as a float even though it counts rounds.
        /// </summary>
        public float GrindOneEasyHitChance;
        public float GrindOneEasyHitMinRoundsBeforeActive;

        #endregion

        /// <summary>
        /// The daily drop size and guaranteed gold, separate from per-level rewards.
        /// </summary>
        [Space(10)]
        public int DailyLootDropSize;
        public int DailyGuaranteedGold;

        [Space(10)]
        public List<WeaponTradeRecipeConfig> WeaponTradeRecipes;
    }
}
