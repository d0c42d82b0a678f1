namespace Config
{
    /// <summary>
    /// Config assets store these by value, so new members go at the end of each list.
    /// </summary>
    public enum AchievementType
    {
        CompleteEpisode1,
        BronzeWeapon,
        SilverWeapon,
        GoldWeapon,
        FirstTrade,
        DailyStreakCompleted,
        ChChChHahHahHah,
        Kill3NamedVictims
    }

    public enum LeaderboardType
    {
        BodyCount,
        BloodlustRank,
        MurderMarathonStreak,
        TotalMurderMarathonKills
    }

    public enum Gender
    {
        Male,
        Female
    }

    public enum SmartCopType
    {
        SwatCop,
        TimeCop
    }

    public enum LevelDifficulty
    {
        Medium
    }

    public enum TriggerType
    {
        LevelStart
    }

    /// <summary>
    /// Once events can fire again each time the level starts or restarts; OneTimeEver events fire
    /// once for good and are saved.
    /// </summary>
    public enum GameEventSchedule
    {
        Once,
        OneTimeEver
    }

    /// <summary>
    /// The names feed the character animator's "WeaponIs" bools, so they match its parameters.
    /// </summary>
    public enum WeaponType
    {
        Unarmed,
        Blade,
        Blunt,
        FistWeapon,
        SmallWeapon,
        Spear,
        Unique
    }

    /// <summary>
    /// The language setting holds one of these names, and each has a locale file of that name under
    /// Resources/Locales.
    /// </summary>
    public enum Languages
    {
        English
    }
}
