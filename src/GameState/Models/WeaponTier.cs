namespace GameState.Models
{
    /// <summary>
    /// Starts at 0 with no gaps, as the weapon select screen uses a tier as an array index.
    /// </summary>
    public enum WeaponTier
    {
        Tier1,
        Tier2,
        Tier3
    }
}
