using System;
using System.Collections.Generic;
using System.Linq;
using Config;
using GameState.Persistence;
using GameState.Persistence.Interfaces;
using GameState.Persistence.Models;

namespace GameState.Models
{
    /// <summary>
    /// Common identity, lock state and parent link for every model, plus save and load checked by
    /// ID.
    /// </summary>
    public abstract class ModelBase : IPersistable, IUnlockable
    {
        protected ModelBase() { }

        public bool IsConfigured { get; protected set; }

        /// <summary>
        /// Gets the unique ID of this model. This is mostly just used internally
        /// </summary>
        public string ID { get; protected set; }

        public string Name_BabelID { get; protected set; }

        /// <summary>
        /// Is this model locked return true until they unlock it
        /// </summary>
        public bool Locked { get; protected set; }

        /// <summary>
        /// What is the date this model was unlocked (assigned when Locked set to false)
        /// </summary>
        public DateTime? UnlockDate { get; protected set; }

        public int Price { get; protected set; }

        /// <summary>
        /// Returns the parent model. Cast as appropriate to get the information you need
        /// </summary>
        public ModelBase Parent { get; protected set; }

        /// <summary>
        /// Optional: Gets the numerical placement in a set of models 
        /// such as this model is one of an episode, this is a level.
        /// </summary>
        public int? IndexInSet { get; protected set; }

        /// <summary>
        /// Optional: The order of this model in a sequence
        /// Simply 1+ IndexInSet or 1 if IndexInSet==null 
        /// </summary>
        public int NumberInSet
        {
            get
            {
                // Index 0 gives 1, and a null index also gives 1.
                return IndexInSet == null ? 1 : IndexInSet.Value + 1;
            }
        }

        /// <summary>
        /// Unlock the model
        /// </summary>
        public virtual void Unlock()
        {
            // Each call overwrites UnlockDate, even if the model was already unlocked.
            this.Locked = false;
            this.UnlockDate = DateTime.Now;
        }


        #region Persist methods

        public void FromPersistableObject(PersistableObjectBase persistableObject)
        {
            // ID's need to match otherwise we are in the wrong mapping
            if (ID != persistableObject.ID)
            {
                throw new Exception("PersistableObject ID does not match Model ID");
            }

            FromPersistableObjectImplementation(persistableObject);
        }

        public abstract PersistableObjectBase ToPersistableObject();

        #endregion

        /// <summary>
        /// Throws unless config is non-null with a non-empty InternalID. Overrides call this first
        /// because they go on to read ID and Parent.
        /// </summary>
        protected virtual void Configure(ConfigBase config, ModelBase parent, int? setIndex = 0)
        {
            if (config == null)
                throw new Exception("Config was null when setting ID");

            if (string.IsNullOrEmpty(config.InternalID))
                throw new Exception("Model ID is null or empty");

            IsConfigured = true;
            ID = config.InternalID;
            Name_BabelID = config.Name_BabelID;
            Locked = config.Locked;
            Price = config.Price;
            Parent = parent;
            IndexInSet = setIndex;
        }

        protected T2[] CreateChildModels<T1, T2>(ModelBase parent, IEnumerable<T1> config)
            where T1 : ConfigBase
            where T2 : ModelBase, new()
        {
            // Throws on a null or empty list, so callers with optional children must guard first.
            if (config == null || config.Count() == 0)
                throw new Exception("Child list is null or empty for Internal ID " + this.ID);

            int index = 0;

            // ToArray runs the selector once per config, in order, so children get indices 0 to
            // n-1. Children get the given parent, which need not be this model.
            var childModels = config.Select(c =>
            {
                T2 model = new T2();
                model.Configure(c, parent, index++);
                return model;
            }).ToArray();

            return childModels;
        }

        /// <summary>
        /// Loads the child model state from the passedin PersistableObject array. Matches the persistableObjects against models.
        /// </summary>
        /// <param name="allowNewModels">This should be true for the case of updating existing models
        /// This should be false for the case of seeding actual models.</param>
        protected LoadObjectResult[] LoadChildModelState<T1, T2>(T1[] persistedObjects, T2[] models, 
            bool allowNewModels = false)
            where T1 : PersistableObjectBase
            where T2 : ModelBase, new()
        {
            // Takes the union of IDs from both sides, so persisted-only and model-only IDs each
            // get a result. An ID repeated on one side is handled once, using its first match.
            IEnumerable<string> uniqueIds = persistedObjects.Select(p => p.ID).Union(models.Select(m => m.ID));

            LoadObjectResult[] results = uniqueIds.Select(id =>
            {
                LoadGenericObjectResult<T1, T2> ret = new LoadGenericObjectResult<T1, T2>(
                    persistedObjects.FirstOrDefault(p => p.ID == id),
                    models.FirstOrDefault(m => m.ID == id),
                    allowNewModels
                );

                // Model loads its own state
                if (ret.Matched)
                {
                    ret.ModelObject.FromPersistableObject(ret.PersistableObject);
                }

                // Unmatched results are returned for the caller to handle.
                return ret;
            }).ToArray();

            return results;
        }

        protected abstract void FromPersistableObjectImplementation(PersistableObjectBase persistableObject);
    }
}
