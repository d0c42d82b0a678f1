namespace GameState.Loot
{
    public enum LootType
    {
        Weapon
    }

    /// <summary>
    /// Anything a loot drop or trade can hand out.
    /// </summary>
    public interface ILootItem
    {
        LootType LootType { get; }
    }
}
