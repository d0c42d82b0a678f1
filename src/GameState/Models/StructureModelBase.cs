/*
 * Shared base for game structures that can be locked, started and completed. It saves and loads
 * those flags and their dates, while subclasses supply the concrete persist object.
 */
using GameState.Persistence.Models;
using System;

namespace GameState.Models
{
	public abstract class StructureModelBase : ModelBase
	{
		public bool Started { get; protected set; }
		public bool Completed { get; protected set; }
		public DateTime? StartDate { get; protected set; }
		public DateTime? CompleteDate { get; protected set; }

		protected abstract PersistStructureBase ToPersistStructureObject();

		public sealed override PersistableObjectBase ToPersistableObject()
		{
			var persistObject = ToPersistStructureObject();

			persistObject.ID = ID;
			persistObject.Locked = Locked;
			persistObject.Started = Started;
			persistObject.Completed = Completed;
			// Each date is written only when its flag is set, and the flag being set requires the
			// date to have a value, or .Value throws.
			if (Started)
			{
				persistObject.StartDate = StartDate.Value;
			}
			if (Completed)
			{
				persistObject.CompleteDate = CompleteDate.Value;
			}

			return persistObject;
		}
		protected override void FromPersistableObjectImplementation(PersistableObjectBase persistableObject)
		{
			var structureObject = (PersistStructureBase)persistableObject;
			Locked = structureObject.Locked;
			Started = structureObject.Started;
			Completed = structureObject.Completed;
			// Loading clears a date whenever its flag is false, whatever date the saved object
			// holds.
			if (Started)
			{
				StartDate = structureObject.StartDate;
			}
			else
			{
				StartDate = null;
			}
			if (Completed)
			{
				CompleteDate = structureObject.CompleteDate;
			}
			else
			{
				CompleteDate = null;
			}

		}
	}
}
