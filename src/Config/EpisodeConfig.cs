/*
 * Episode asset made from the Game Config menu, holding its subtitle, default character,
 * visibility and purchase flags, completion achievement, cop type, levels and select screen
 * prefab.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Config
{
    [CreateAssetMenu(fileName = "New Episode", menuName = "Game Config/Episode Config", order = 2)]
    public class EpisodeConfig : ConfigBase
    {
        public string Subtitle_BabelID;

        public CharacterConfig DefaultCharacter;

        public bool IsHidden;
        public bool RequiresPurchase;

        public Achievement CompletedAchievement;

        public SmartCopType CopType;

        public List<LevelConfig> Levels;

        [Space(10)]
        public GameObject _EpisodeSelectScreenPrefab;

        /// <summary>
        /// Final victim text is kept as separate lists for male and female victims, next to the
        /// victim pools and the default bonus kill cinematic prefabs.
        /// </summary>
        [Space(10)]
        public List<string> MaleFinalVictimText;
        public List<string> FemaleFinalVictimText;
        public List<VictimConfig> RandomVictims;
        public List<VictimConfig> SpecialVictims;
        public List<GameObject> DefaultBonusKillCinematics;
    }
}
