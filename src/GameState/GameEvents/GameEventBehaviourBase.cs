using GameState.Models;
using UnityEngine;

namespace GameState.GameEvents
{
    /// <summary>
    /// Base of the behaviour that plays a level's scripted event. The game event model creates a
    /// copy under the map, hands itself over through Setup, and DoGameEvent then runs the event.
    /// </summary>
    public abstract class GameEventBehaviourBase : MonoBehaviour
    {
        protected GameEventModel GameEvent { get; private set; }

        public void Setup(GameEventModel gameEvent)
        {
            GameEvent = gameEvent;
        }

        /// <summary>
        /// Overrides play the event's media and call this base, which marks the event as fired.
        /// </summary>
        public virtual void DoGameEvent()
        {
            GameEvent.Fire();
        }
    }
}
