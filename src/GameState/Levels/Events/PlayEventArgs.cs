/*
 * Play event arguments: the base class holds only the event type, and the generic subclass adds
 * one typed value alongside it.
 */
using System;

namespace GameState.Levels.Events
{
	public class PlayEventArgs : EventArgs
	{
		public PlayEventArgs(PlayEventType type)
		{
			Type = type;
		}

		public PlayEventType Type { get; private set; }
	}

	public class PlayEventArgsGeneric<T> : PlayEventArgs
	{
		public PlayEventArgsGeneric(PlayEventType type, T value) : base(type)
		{
			Value = value;
		}

		public T Value { get; protected set; }
	}
}
