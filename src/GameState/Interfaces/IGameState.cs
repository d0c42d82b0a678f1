/*
 * Gathers the game-wide services, configs and display flags that the UI and gameplay reach through
 * a single game state object, together with helpers for looking up victim designs, running
 * callback methods under a timeout, resetting progress and entering codes.
 */
using System;
using AnalyticsClient;
using Config;
using GameState.GameSettings;
using GameState.UIModels;
using Victims;

namespace GameState.Interfaces
{
    /// <summary>
    /// What the UI and gameplay reach through GameStateBehaviour.Instance.
    /// </summary>
    public interface IGameState
    {
        GameUIModel UIGameModel { get; }
        ILevelRunner LevelRunner { get; }
        AnalyticsClientManager Analytics { get; }
        SettingsBundle Settings { get; }
        ISocial SocialLiaison { get; }
        FinalKillConfig FinalKillConfig { get; }
        bool DisablePurchaseInterfaces { get; }
        bool ShowFPS { get; }
        bool ShowLog { get; }

        VictimDesign GetVictimDesign(string episodeID, int? victimID = null);
        VictimDesign GetDailyVictimDesign(int? victimID = null);
        void RunCallbackMethodWithTimeout(Action<Action<bool>> method, Action<bool> callback, Action timeoutCallback, float timeoutSeconds);
        void ResetProgress();
        bool EnterCode(string code);
    }
}
