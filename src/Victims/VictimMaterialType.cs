namespace Victims
{
    /// <summary>
    /// The material slots of a victim's parts.
    /// </summary>
    public enum VictimMaterialType
    {
        Skin,
        LowerArm,
        UpperArm,
        Guts,
        ShirtOutside,
        ShirtInside,
        ShirtDecal,
        HairPrimary,
        HairSecondary,
        Eyes,
        Eyebrows,
        Mouth,
        Glasses,
        Stubble,
        UpperLegs,
        LowerLegs,
        Shoes
    }
}
