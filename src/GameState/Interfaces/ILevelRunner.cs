using System;
using GameState.Levels;
using GameState.Levels.Events;
using GameState.Models;
using GameState.UIModels;

namespace GameState.Interfaces
{
    /// <summary>
    /// Runs one level at a time: Setup once, then SetLevel and StartPlay for each level, with the
    /// play calls allowed only in the states LevelRunnerBase checks.
    /// </summary>
    public interface ILevelRunner
    {
        event EventHandler<PlayEventArgs> PlayEvent;

        LevelState State { get; }
        bool IsPaused { get; }
        string LevelID { get; }
        string LastLevelID { get; }
        LevelType LevelType { get; }
        LevelAssetsBase LevelAssets { get; }
        bool UsedHint { get; set; }

        void Setup(GameModel gameModel);
        bool SetLevel(LevelUIModel level);
        bool SetLevel(string levelID);
        void StartPlay();
        void Pause();
        void Resume();
        void WinLevel();
        void SkipLevel();
        void Fail(MapBehaviour.DeathType deathType);
        void Restart();
        void Leave();
        void WinEpisode();
    }
}
