/*
 * Builds in-memory game configuration for mock game states, as ScriptableObject instances made at
 * run time. Subclasses implement CreateMockGameState and call the protected helpers to make
 * characters, series with their episodes and levels, and weapons. Art and asset references are
 * copied from the Default* configs assigned on the component. CreateCharacterConfigs must run
 * before CreateSeriesConfig, because episodes take their default characters from that list. In
 * every generated list, item 0 starts unlocked and the rest start locked.
 */
using System.Collections.Generic;
using System.Linq;
using Config;
using GameState.Models;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GameState.Mocks
{
    public abstract class GameStateMockBase : MonoBehaviour
    {
        /// <summary>
        /// Optional: when null, generated levels get null XmlFile and LevelDecorationPrefab instead
        /// of failing.
        /// </summary>
        public LevelConfig DefaultLevelConfig;
        /// <summary>
        /// Must be assigned before CreateCharacterConfigs, which reads its Prefab without a null
        /// check.
        /// </summary>
        public CharacterConfig DefaultCharacterConfig;
        /// <summary>
        /// Must be assigned before CreateWeaponConfigs, which copies its prefab and UI presentation
        /// values unchecked.
        /// </summary>
        public WeaponConfig DefaultWeaponConfig;

        public abstract GameModel CreateMockGameState();

        protected List<SeriesConfig> CreateSeriesConfig(int numSeries, int numEpisodesPerSeries, int numLevelsPerEpisode, List<CharacterConfig> characters)
        {
            // Captured by every episode lambda, so characters are handed out in order across all
            // series. Once the list runs out, every later episode gets characters[0]. With 12
            // characters and 2 series of 10 episodes, the second series gets characters 10, 11,
            // then 0 eight times. The list must not be empty if any episodes are made.
            var charIndex = 0;
            return Enumerable.Range(0, numSeries).Select(si =>
            {
                var series = ScriptableObject.CreateInstance<SeriesConfig>();
                series.InternalID = "TestSeries_" + si;
                series.Name_BabelID = "series_" + si;
                series.Locked = si > 0;
                // Price scales with index, e.g. series 2 costs 2000.
                series.Price = si * 1000;
                series.Episodes = Enumerable.Range(0, numEpisodesPerSeries).Select(ci =>
                {
                    var episode = ScriptableObject.CreateInstance<EpisodeConfig>();
                    episode.InternalID = "TestEpisode_" + ci;
                    episode.Name_BabelID = "episode_" + ci;
                    episode.Locked = ci > 0;
                    // Episode 3 of a series costs 1500. Episode IDs restart at 0 in each series,
                    // so they repeat across series.
                    episode.Price = ci * 500;
                    episode.DefaultCharacter = charIndex >= characters.Count? characters[0] : characters[charIndex++];
                    episode.RandomVictims = new List<VictimConfig> { new VictimConfig { InternalID = "FakeVictim" } };
                    episode.DefaultBonusKillCinematics = new List<GameObject>();
                    episode.Levels = Enumerable.Range(0, numLevelsPerEpisode).Select(li =>
                    {
                        var level = ScriptableObject.CreateInstance<LevelConfig>();
                        // Level IDs restart at 0 in every episode.
                        level.InternalID = "TestLevel_"+li;
                        level.Name_BabelID = "level_"+li;
                        level.Difficulty = LevelDifficulty.Medium;
                        level.Locked = li>0;
                        level.Price = 0;

                        // some defaults because the tests require them but they could be null
                        level.XmlFile = DefaultLevelConfig == null? null: DefaultLevelConfig.XmlFile;
                        level.LevelDecorationPrefab = DefaultLevelConfig == null? null: DefaultLevelConfig.LevelDecorationPrefab;
                        return level;
                    }).ToList();
                    return episode;
                }).ToList();
                // Needs numEpisodesPerSeries of at least 1; with zero episodes the index is -1 and
                // this throws.
                series.PlayCreditsEpisode = series.Episodes[series.Episodes.Count - 1];
                return series;
            }).ToList();
        }

        protected List<CharacterConfig> CreateCharacterConfigs(int numCharacters)
        {
            return Enumerable.Range(0, numCharacters).Select(i =>
            {
                var character = ScriptableObject.CreateInstance<CharacterConfig>();
                character.InternalID = "character_" + i;
                character.Price = 0;
                character.Name_BabelID = "character_name_" + i;
                character.Locked = i>0;
                character.Prefab = DefaultCharacterConfig.Prefab;
                character.Description_BabelID = "character_description_" + i;
                return character;
            }).ToList();
        }

        protected List<WeaponConfig> CreateWeaponConfigs(int numWeapons, int tier2StartIndex, int tier3StartIndex)
        {
            return Enumerable.Range(0, numWeapons).Select(i =>
            {
                var weapon = ScriptableObject.CreateInstance<WeaponConfig>();
                weapon.InternalID = "weapon_" + i;
                // Weapon 10 costs 50.
                weapon.Price = i * 5;
                weapon.Name_BabelID = "weapon_" + i;
                weapon.Locked = i>0;
                // Indices below tier2StartIndex are Tier1, those below tier3StartIndex are Tier2,
                // and the rest are Tier3. With 59 and 95: 0–58, 59–94 and 95 upward.
                weapon.Tier = i < tier2StartIndex ? WeaponTier.Tier1 : (i < tier3StartIndex ? WeaponTier.Tier2 : WeaponTier.Tier3);
                weapon.WeaponPrefab = DefaultWeaponConfig.WeaponPrefab;

                // some defaults because the tests require them but they could be null
                weapon.UIPresentationPosition = DefaultWeaponConfig.UIPresentationPosition;
                weapon.UIPresentationScale = DefaultWeaponConfig.UIPresentationScale;
                weapon.UIPresentationRotation = DefaultWeaponConfig.UIPresentationRotation;
                return weapon;
            }).ToList();
        }
    }
}
