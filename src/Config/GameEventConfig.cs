/*
 * Asset defining one game event: what triggers it, a condition string, its schedule, and the
 * behaviour object that controls it.
 */
using GameState.GameEvents;
using UnityEngine;

namespace Config
{
    [CreateAssetMenu(fileName="New Game Event", menuName="Game Config/Game Event Config", order = 10)]
    public class GameEventConfig : ConfigBase
    {
        public TriggerType TriggerType;

        public string EventCondition;

        public GameEventSchedule Schedule;

        public GameEventBehaviourBase GameEventControl;
    }
}
