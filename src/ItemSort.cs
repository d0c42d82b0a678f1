/// <summary>
/// Classifies items as active or passive, charged by pickups or kills.
/// </summary>
public enum ItemSort
{
    ActivePickUpUses,
    ActiveChargeByKill,
    PassivePickUpUses,
    PassiveChargeByKill,
    PassiveAlwaysOn
}
