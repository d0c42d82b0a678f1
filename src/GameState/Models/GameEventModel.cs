using System;
using System.Security.Policy;
using GameState.GameEvents;
using GameState.Persistence.Models;
using UnityEngine;

namespace GameState.Models
{
	/// <summary>
	/// Represents the game state for a game event within a level.
	/// </summary>
	public class GameEventModel : ModelBase
	{
		private Config.GameEventConfig _gameEventConfig;

		public GameEventModel() { }

		public Config.GameEventSchedule Schedule
		{
			get { return _gameEventConfig.Schedule; }
		}

		public LevelModel Level { get; protected set; }

		/// <summary>
		/// Gets whether the game event has been triggered.
		/// </summary>
		public bool HasTriggered { get; protected set; }

		/// <summary>
		/// Gets whether the game event has been fired.
		/// </summary>
		public bool HasFired { get; protected set; }

		/// <summary>
		/// Attempt to trigger the game event. Returns whether the event was triggered.
		/// </summary>
		public bool TryTrigger(Config.TriggerType triggerType, string eventCondition = null)
		{
			// An event can trigger only once until Reset clears it, and never again after firing.
			if (HasTriggered || HasFired)
			{
				return false;
			}

			// A null condition matches any configured condition; only the trigger type must then
			// agree.
			bool triggered = _gameEventConfig.TriggerType == triggerType && (eventCondition == null || _gameEventConfig.EventCondition == eventCondition);
			// A failed attempt leaves HasTriggered false, so the event can be tried again later.
			HasTriggered = triggered;
			return triggered;
		}

		/// <summary>
		/// Instantiates a copy of the event's behaviour.
		/// </summary>
		/// <returns>The game event behaviour.</returns>
		public GameEventBehaviourBase InstantiateGameEventControl()
		{
			// Returns null unless the event is triggered and not yet fired, so each trigger spawns
			// at most one control.
			if (!HasTriggered || HasFired)
			{
				return null;
			}

			GameObject newGameEventContainer = GameObject.Instantiate(_gameEventConfig.GameEventControl.gameObject);
			// The control is parented under the map, so it shares the map's lifetime.
			newGameEventContainer.transform.SetParent(MapBehaviour.Instance.transform);
			GameEventBehaviourBase newGameEventControl = newGameEventContainer.GetComponent<GameEventBehaviourBase>();
			newGameEventControl.Setup(this);

			return newGameEventControl;
		}

		/// <summary>
		/// The game event's media is now fired
		/// </summary>
		public void Fire()
		{
			HasFired = true;
		}

		public void Reset(bool restartingLevel, bool force = false)
		{
			if (!force)
			{
				// A one-time-ever event that has fired stays fired unless forced, including across
				// levels and sessions.
				if (Schedule == Config.GameEventSchedule.OneTimeEver && HasFired)
				{
					return;
				}

				// If we're restarting a level, only reset the trigger if we need to
				if (restartingLevel && Schedule != Config.GameEventSchedule.Once)
				{
					return;
				}
			}

			HasTriggered = false;
			HasFired = false;
		}
		
		public override PersistableObjectBase ToPersistableObject()
		{
			// Only one-time-ever events are saved; all others return null and start fresh each
			// session.
			if (_gameEventConfig.Schedule != Config.GameEventSchedule.OneTimeEver) {return null;}
			
			return new PersistGameEvent() { ID = ID, Fired = HasFired };
		}

		protected override void FromPersistableObjectImplementation(PersistableObjectBase persistableObject)
		{
			// Catches events without a save entry
			if (persistableObject == null) { return; }
				
			if (persistableObject.ID != this.ID)
			{
				throw new Exception("Persisted game event ID does not match model");
			}
			
			var persistEvent = (PersistGameEvent)persistableObject;
			// A fired one-time event is restored as triggered as well, so TryTrigger and
			// InstantiateGameEventControl both refuse it.
			HasTriggered = persistEvent.Fired;
			HasFired = persistEvent.Fired;
		}

		protected override void Configure(Config.ConfigBase config, ModelBase parent, int? setIndex = 0)
		{
			base.Configure(config, parent, setIndex);
			_gameEventConfig = (Config.GameEventConfig)config;
			HasTriggered = false;
			HasFired = false;
			this.Level = (LevelModel)parent;
		}
	}
}
