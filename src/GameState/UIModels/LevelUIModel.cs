/*
 * Exposes a LevelModel to the UI and fires the level's game events. Every property reads the model
 * live. FireGameEvent asks the model which events match a trigger and optional condition. It then
 * creates and runs a control for each matching event, in the order the model returns them.
 */
using GameState.GameEvents;
using GameState.Models;
using JetBrains.Annotations;
using System;
using UnityEngine;

namespace GameState.UIModels
{
    /// <summary>
    /// Distinguishes ordinary levels from daily levels.
    /// </summary>
    public enum LevelType
    {
        Level,
        Daily
    }
    
    public class LevelUIModel : StructureUIModelBase
    {
        LevelModel _levelModel;
        /// <summary>
        /// Takes a null episode for daily levels, which GameUIModel builds without a series.
        /// </summary>
        public LevelUIModel(EpisodeUIModel episode, LevelModel model) : base(model)
        {
            this.Episode = episode;
            _levelModel = model;
        }

        public EpisodeUIModel Episode { get; private set; }
        
        public LevelType LevelType
        {
            get
            {
                // Decided by the model's runtime type, not by whether Episode is null.
                return _levelModel is DailyLevelModel
                    ? LevelType.Daily
                    : LevelType.Level;
            }
        }

        public LevelProgressState Progress
        {
            get { return _levelModel.ProgressState; }
        }

        public string Hint_BabelID
        {
            get { return _levelModel.Hint_BabelID; }
        }

        public string Hint_Solution
        {
            get { return _levelModel.Hint_Solution; }
        }

        public bool HasPreCinematic
        {
            // True whenever the model has a pre-cinematic assigned.
            get { return _levelModel.PreCinematic != null; }
        }

        public float WidthPadding
        {
            get
            {
                return _levelModel.WidthPadding;
            }
        }

        public float HeightPadding
        {
            get
            {
                return _levelModel.HeightPadding;
            }
        }

        public bool FreeHint
        {
            get
            {
                return _levelModel.FreeHint;
            }
        }

        public void FireGameEvent(Config.TriggerType triggerType)
        {
            // Passes no condition, so the model filters events by trigger type alone.
            this.FireGameEvent(triggerType, null);
        }

        public void FireGameEvent(Config.TriggerType triggerType, [CanBeNull] string eventCondition)
        {
            // A null result means nothing matched, and the call does nothing.
            var triggeredGameEvents = _levelModel.GetTriggeredGameEvents(triggerType, eventCondition);

            if (triggeredGameEvents != null)
            {
                foreach (var gameEvent in triggeredGameEvents)
                {
                    // Creates a new control for each triggered event and runs it immediately.
                    var gameEventControl = gameEvent.InstantiateGameEventControl();

                    gameEventControl.DoGameEvent();

                }

            }
        }
    }
}
