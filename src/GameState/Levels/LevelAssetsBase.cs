/*
 * Holds the level model that a level's asset set is built from, rejects a null model, and fixes
 * LevelID from the model's ID at construction.
 */
using System;
using UnityEngine;
using GameState.Models;


namespace GameState.Levels
{
     public class LevelAssetsBase
     {
        public LevelAssetsBase (LevelModel levelModel) {
            if (levelModel == null) {
                throw new Exception ("Cannot create level assets with null level model");
            }
            _levelModel = levelModel;
            LevelID = _levelModel.ID;
        }

        public string LevelID
        {
            get;
            private set;
        }

        protected LevelModel _levelModel;   
     }
}
