namespace Config
{
    /// <summary>
    /// Trading in these three weapons always gives the prize weapon.
    /// </summary>
    [System.Serializable]
    public class WeaponTradeRecipeConfig
    {
        public WeaponConfig Weapon1;
        public WeaponConfig Weapon2;
        public WeaponConfig Weapon3;
        public WeaponConfig Prize;
    }
}
