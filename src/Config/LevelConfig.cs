/*
 * Asset describing one level: hint text, difficulty, the XML layout file, decoration prefab,
 * floor, final victim, music, level events, cinematics and framing padding.
 */
using System.Collections.Generic;
using GameState;
using UnityEngine;

namespace Config
{
    [CreateAssetMenu(fileName = "New Level", menuName = "Game Config/Level Config", order = 1)]
    public class LevelConfig : ConfigBase
    {
        public string Hint_BabelID;

        public string Hint_Solution;

        public LevelDifficulty Difficulty;

        public TextAsset XmlFile;

        public DecorationsBehaviour LevelDecorationPrefab;

        public FloorConfig Floor;

        public VictimConfig FinalVictim;

        public AudioClip BackgroundMusic;

        public bool KeepDirectionalWalls;

        [Space(10)]
        public List<GameEventConfig> LevelEvents;

        /// <summary>
        /// Cinematic prefabs for before the level, after it, and its bonus kill.
        /// </summary>
        public GameObject PreCinematic;
        public GameObject PostCinematic;
        public GameObject BonusKillCinematic;
        public float WidthPadding;
        public float HeightPadding;
        /// <summary>
        /// Flag marking this level's hint as free.
        /// </summary>
        public bool FreeHint;
    }
}
