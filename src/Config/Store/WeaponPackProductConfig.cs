/*
 * Store product for a weapon pack: its size, how many tier 2 and tier 3 weapons are guaranteed,
 * percent chances for tier 2 and tier 3, and the crate sprite.
 */
using UnityEngine;

namespace Config.Store
{
    [CreateAssetMenu(fileName="New Weapon Pack Product", menuName="Game Config/Store/Weapon Pack Product Config", order = 3)]
    public class WeaponPackProductConfig : ProductConfigBase
    {
        public int PackSize;
        public int NumGuaranteedTier2;
        public int NumGuaranteedTier3;
        public float PercentChanceTier2;
        public float PercentChanceTier3;

        public Sprite CrateSprite;
    }
}
