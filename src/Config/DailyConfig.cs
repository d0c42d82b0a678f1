/*
 * Daily mode asset made from the Game Config menu, holding the streak length, decoration prefab,
 * floor, random and special victim pools, and the level XML files for each day.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Config
{
    [CreateAssetMenu(fileName = "Daily Config", menuName = "Game Config/Daily Config", order = 100)]
    public class DailyConfig : ConfigBase
    {
        public int StreakLength;

        public DecorationsBehaviour LevelDecorationPrefab;

        public FloorConfig Floor;

        [Space(20)]
        public List<VictimConfig> RandomVictims;
        public List<VictimConfig> SpecialVictims;

        /// <summary>
        /// The Space attributes only add inspector gaps between the field groups.
        /// </summary>
        [Space(20)]
        [Header("XML files must have a unique filename. Order in this list does not matter.")]
        public List<TextAsset> DailyLevelXmlFiles;
    }
}
