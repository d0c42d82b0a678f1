/*
 * Root configuration asset tying the game together: save-file name and compression, default
 * settings per platform, and references to the loot, daily, store, achievement, leaderboard,
 * weapon, series, character, bonus-kill and final-kill configs.
 */
using System.Collections.Generic;
using Config.Store;
using GameState.Persistence.Compressors;
using UnityEngine;

namespace Config
{
    [CreateAssetMenu(fileName="New Game", menuName="Game Config/Game Config", order = 3)]
    public class GameConfig : ScriptableObject
    {
        public int GameConfigVersion;

        public string SaveGameFilename;

        public CompressionType SaveFileCompressionType;

        /// <summary>
        /// Space(10) inserts a 10-pixel gap in the Unity inspector, splitting the fields into
        /// visual groups.
        /// </summary>
        [Space(10)]
        public SettingsConfig DefaultSettings;

        /// <summary>
        /// Separate settings assets per platform, alongside the general DefaultSettings above.
        /// </summary>
        public SettingsConfig iOSDefaultSettings;
        public SettingsConfig AndroidDefaultSettings;
        public SettingsConfig StandaloneDefaultSettings;

        

        [Space(10)]
        public LootConfig Loot;

        [Space(10)]
        public DailyConfig Daily;

        [Space(10)]
        public StoreConfig Store;

        [Space(10)]
        public AchievementsConfig Achievements;

        public LeaderboardsConfig Leaderboards;

        [Space(10)]
        public WeaponConfig StartingWeapon;

        /// <summary>
        /// A weapon config separate from StartingWeapon, held for the unarmed case.
        /// </summary>
        public WeaponConfig UnarmedWeapon;

        /// <summary>
        /// Default final-victim text comes in two variants, one per gender.
        /// </summary>
        public string FemaleDefaultFinalVictimText;

        public string MaleDefaultFinalVictimText;

        public List<SeriesConfig> Series;

        public WeaponListsConfig WeaponList;

        public List<CharacterConfig> Characters;

        public List<GameObject> DefaultBonusKillCinematics;

        public WeaponBonusKillConfig WeaponTypeBonusKillConfig;

        public FinalKillConfig FinalKillConfig;
    }
}
