/*
 * Pairs a persisted record with the live model that has the same ID, and records which of the two
 * were found. The constructor throws when both are present but their IDs differ. Matched is set
 * when both exist, or when only the model exists and allowNewModels is true. ID is taken from the
 * persisted object first, then from the model, and is null when neither was found.
 */
#region

using System;
using GameState.Models;
using GameState.Persistence.Models;

#endregion

namespace GameState.Persistence
{
    public abstract class LoadObjectResult
    {
        public string ID { get; protected set; }
        public bool PersistableObjectFound { get; protected set; }
        public bool ModelFound { get; protected set; }
        public bool Matched { get; protected set; }
    }

    public class LoadGenericObjectResult<T1, T2> : LoadObjectResult
        where T1 : PersistableObjectBase
        where T2 : ModelBase, new()
    {
        public T1 PersistableObject { get; private set; }
        public T2 ModelObject { get; private set; }

        public LoadGenericObjectResult(T1 persistableObject, T2 modelObject, bool allowNewModels = false)
        {
            PersistableObject = persistableObject;
            ModelObject = modelObject;

            PersistableObjectFound = PersistableObject != null;
            ModelFound = ModelObject != null;

            if (PersistableObjectFound && ModelFound)
            {
                if (PersistableObject.ID != ModelObject.ID)
                {
                    throw new Exception("Attempted to create load object result with objects of different IDs");
                }
            }

            // If the persistable object is null, a model is present and allowNewModels is true,
            // Matched is true and ID comes from the model. The same inputs without allowNewModels
            // give Matched = false.
            if (!PersistableObjectFound && ModelFound && allowNewModels)
            {
                Matched = true;
            }
            else
            {
                Matched = PersistableObjectFound && ModelFound;
            }

            ID = PersistableObjectFound ? PersistableObject.ID : (ModelFound ? ModelObject.ID : null);
        }
    }
}
