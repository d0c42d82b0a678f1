/*
 * Converts a bloodlust gain into before and after fill fractions for a progress bar. When the gain
 * fills the bar, it raises the rank by one and, if the game state singleton exists, sends a
 * level-up analytics event with per-tier weapon figures.
 */
using System.Linq;

namespace GameState.UIModels
{
    public class BloodlustFillUIModel
    {
        private float _fullAmount;

        public BloodlustFillUIModel(int fullAmount, int before, int amountToAdd, int bloodlustRank)
        {
            _fullAmount = fullAmount;
            NormalizedBefore = NormalizeAmount(before);
            NormalizedAfter = NormalizeAmount(before + amountToAdd);

            BloodlustRankBefore = bloodlustRank;
            BloodlustRankAfter = bloodlustRank;

            // Exact equality works because NormalizeAmount returns exactly 1f for any sum at or
            // above the full amount. For example, with full 100, before 80 and add 30, after
            // clamps from 1.1 to 1 and the rank goes up.
            if (NormalizedAfter == 1f)
            {
                BloodlustRankAfter++;

                if (GameStateBehaviour.Instance != null)
                {
                    var gameState = GameStateBehaviour.Instance;
                    if (gameState != null)
                    {
                        // The first three tier values count only unlocked weapons, while the last
                        // three sum Quantity over every weapon of the tier, locked or not.
                        gameState.Analytics.BloodlustLevelUp(BloodlustRankAfter,
                            gameState.UIGameModel.Weapons.Count(w => w.Tier == GameState.Models.WeaponTier.Tier1 && !w.Locked),
                            gameState.UIGameModel.Weapons.Count(w => w.Tier == GameState.Models.WeaponTier.Tier2 && !w.Locked),
                            gameState.UIGameModel.Weapons.Count(w => w.Tier == GameState.Models.WeaponTier.Tier3 && !w.Locked),
                            gameState.UIGameModel.Weapons.Where(w => w.Tier == GameState.Models.WeaponTier.Tier1).Sum(w => w.Quantity),
                            gameState.UIGameModel.Weapons.Where(w => w.Tier == GameState.Models.WeaponTier.Tier2).Sum(w => w.Quantity),
                            gameState.UIGameModel.Weapons.Where(w => w.Tier == GameState.Models.WeaponTier.Tier3).Sum(w => w.Quantity));
                    }
                }
            }
        }

        public float NormalizedBefore { get; private set; }
        public float NormalizedAfter { get; private set; }
        public int BloodlustRankBefore { get; private set; }
        public int BloodlustRankAfter { get; private set; }

        private float NormalizeAmount(float amount)
        {
            // Only the top is clamped, so a negative amount gives a negative fraction; a zero full
            // amount divides by zero in float.
            var normaliedAmount = amount / _fullAmount;
            if (normaliedAmount > 1f)
            {
                normaliedAmount = 1f;
            }
            return normaliedAmount;
        }
    }
}
