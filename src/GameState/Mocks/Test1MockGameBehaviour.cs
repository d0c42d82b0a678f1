/*
 * Assembles a complete GameModel from generated config for testing. The config has 12 characters,
 * one series of 10 episodes with 10 levels each, 108 weapons split into three tiers, and loot,
 * daily and store configs from MockGameConfigCreator. The model is then started with NewGame, the
 * first character is given body count, and every weapon gets a random quantity.
 */
using System.Linq;
using Config;
using GameState.Interfaces;
using GameState.Models;
using Purchasing;
using UnityEngine;

namespace GameState.Mocks
{
    public class Test1MockGameBehaviour : GameStateMockBase
    {
        private IPurchaser _purchaser;

        public Test1MockGameBehaviour()
        {
            _purchaser = new MockPurchaser();
        }

        public override GameModel CreateMockGameState()
        {
            var characters = CreateCharacterConfigs(12);
            // With 10 episodes, only characters 0–9 become episode defaults; characters 10 and 11
            // belong to no episode.
            var series = CreateSeriesConfig(1, 10, 10, characters);
            var configCreator = new MockGameConfigCreator();
            // Episode select spawns each episode's cover.
            series[0].Episodes.ForEach(e => e._EpisodeSelectScreenPrefab = configCreator.CreateEpisodeCoverPrefab(e.InternalID));
            // Gives 59 Tier1 weapons (0–58), 36 Tier2 (59–94) and 13 Tier3 (95–107).
            var weapons = CreateWeaponConfigs(108, 59, 95);
            // Each character takes the weapon of its own index as its default.
            characters.ForEach(c => c.DefaultWeapon = weapons[characters.IndexOf(c)]);
            
            var config = ScriptableObject.CreateInstance<GameConfig>();
            config.GameConfigVersion = 8;
            config.SaveFileCompressionType = Persistence.Compressors.CompressionType.PlainText;
            config.Series = series;
            config.Characters = characters;
            config.WeaponList = ScriptableObject.CreateInstance<WeaponListsConfig>();
            config.WeaponList.Tier1 = weapons.Where(w => w.Tier == WeaponTier.Tier1).ToList();
            config.WeaponList.Tier2 = weapons.Where(w => w.Tier == WeaponTier.Tier2).ToList();
            config.WeaponList.Tier3 = weapons.Where(w => w.Tier == WeaponTier.Tier3).ToList();
            // Weapon 0 is also character 0's default weapon.
            config.StartingWeapon = weapons[0];
            config.UnarmedWeapon = weapons[0];
            config.Loot = configCreator.CreateLootConfig();
            config.Daily = configCreator.CreateDailyConfig();
            config.Store = configCreator.CreateStoreConfig();

            var mock = new GameModel(config, new MockPurchaser());
            mock.NewGame();
            // The first character gets 41 kills.
            mock.AllCharacters[0].AddToBodyCount(41);
            foreach (var weapon in mock.AllWeapons)
            {
                // The integer overload excludes its upper bound, so each weapon gets 0 to 11
                // increments. The generator isn't seeded here, so quantities differ between runs.
                var numWeaponCounts = Random.Range(0, 12);
                for (var i = 0; i < numWeaponCounts; i++)
                {
                    weapon.IncrementQuantity();
                }
            }
            return mock;
        }
    }
}
