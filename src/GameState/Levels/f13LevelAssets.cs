/*
 * Gathers what a level needs while it is played. The constructor copies the model's XML file,
 * decoration prefab, cinematics and music, while floor config and cop type are read live from the
 * model. It also picks the final victim design, that victim's text and a bonus-kill cinematic,
 * using the level's own choice first and wider sources otherwise. LevelVictims starts empty and is
 * searched by grid cell.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Config;
using Object = UnityEngine.Object; 


namespace GameState.Levels
{
    public class f13LevelAssets : LevelAssetsBase
    {         
        public f13LevelAssets (Models.LevelModel levelModel) : base(levelModel)
        {
            XmlFile = levelModel.XmlFile;
            LevelDecorationPrefab = levelModel.LevelDecorationPrefab;
            PreCinematic = levelModel.PreCinematic;
            PostCinematic = levelModel.PostCinematic;            
            BackgroundMusic = levelModel.BackgroundMusic;
            CreateFinalVictim ();
            SetBonusKillCinematic();
            LevelVictims = new List<Victims.VictimRestartInfo> ();
        }
        public TextAsset XmlFile
        {
            get;
            protected set;
        }

        public DecorationsBehaviour LevelDecorationPrefab
        {
            get;
            protected set;
        }

        public FloorConfig FloorConfig
        {
            get
            {
                return _levelModel.FloorConfig;
            }
        }

        public GameObject PreCinematic
        {
            get;
            protected set;
        }

        public GameObject PostCinematic
        {            
            get;
            protected set;
        }

        public GameObject BonusKillCinematic
        {
            get;
            protected set;
        }

        public Victims.VictimDesign FinalVictimDesign
        {
            get;
            protected set;
        }

        public AudioClip BackgroundMusic
        {
            get;
            protected set;
        }

        public List<Victims.VictimRestartInfo> LevelVictims
        {
            get;
            protected set;
        }

        /// <summary>
        /// Falls back to SwatCop when the level belongs to no episode.
        /// </summary>
        public SmartCopType CopType
        {
            get
            {
                if (_levelModel.Episode == null)
                {
                    return SmartCopType.SwatCop;
                }
                return _levelModel.Episode.CopType;
            }
        }

        /// <summary>
        /// Linear scan that returns the first entry at the given grid cell, or null when no entry
        /// matches.
        /// </summary>
        public Victims.VictimRestartInfo GetVictimDesignFor(int gridX, int gridY)
        {
            foreach (Victims.VictimRestartInfo item in LevelVictims)
            {
                if (item.GridX == gridX && item.GridY == gridY)
                {
                    return item;
                }
            }
            return null;
        }
        
        /// <summary>
        /// A level's own FinalVictim is designed directly. Otherwise the design comes from
        /// GameStateBehaviour: the daily design for daily levels, the episode's design for other
        /// levels. With no own victim and no GameStateBehaviour instance, FinalVictimDesign stays
        /// null.
        /// </summary>
        private void CreateFinalVictim () {
            if (_levelModel.FinalVictim != null) {
                Victims.VictimDesigner victimDesigner = new Victims.VictimDesigner (_levelModel.FinalVictim);
                FinalVictimDesign = victimDesigner.DesignVictim ();
            } else if (GameStateBehaviour.Instance != null) {
                if (_levelModel is Models.DailyLevelModel) {
                    FinalVictimDesign = GameStateBehaviour.Instance.GetDailyVictimDesign();
                } else {
                    FinalVictimDesign = GameStateBehaviour.Instance.GetVictimDesign (_levelModel.Episode.ID);
                }
            }

            SetFinalVictimText ();
        }

        private void SetFinalVictimText () {
            // Returns early when no GameStateBehaviour exists or the design already has text, so
            // existing text is never replaced. Episodic levels try the episode's text pool for the
            // victim's gender first. Daily levels, and episodes that yield empty text, use the
            // game-wide pool.
            if (GameStateBehaviour.Instance == null || !string.IsNullOrEmpty (FinalVictimDesign.FinalVictimText)) {
                return;
            }
            
            if (!(_levelModel is Models.DailyLevelModel)) {
                FinalVictimDesign.FinalVictimText = _levelModel.Episode.GetRandomFinalVictimText (FinalVictimDesign.Gender);    
            }

            if (string.IsNullOrEmpty (FinalVictimDesign.FinalVictimText)) {                
                FinalVictimDesign.FinalVictimText = _levelModel.Game.GetRandomFinalVictimText (FinalVictimDesign.Gender);
            }
        }

        /// <summary>
        /// Uses the level's own cinematic first, then a random one from the episode, then a random
        /// one from the game; a null result from the episode falls through to the game.
        /// </summary>
        private void SetBonusKillCinematic () {
            if (_levelModel.BonusKillCinematic != null) {
                BonusKillCinematic = _levelModel.BonusKillCinematic;
                return;
            }
            if (_levelModel.Episode != null) {
                BonusKillCinematic = _levelModel.Episode.GetRandomBonusKillCinematic ();
                if (BonusKillCinematic != null) {
                    return;
                }
            }
            BonusKillCinematic = _levelModel.Game.GetRandomBonusKillCinematic ();
        }  
    }
}
