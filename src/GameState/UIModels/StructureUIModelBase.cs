/*
 * Adds position-in-set, completion and start/complete dates to the shared wrapper for series,
 * episodes and levels. Each value is read live from the model.
 */
using System;

namespace GameState.UIModels
{
    public abstract class StructureUIModelBase : UIModelBase
    {
        GameState.Models.StructureModelBase _model;
        public StructureUIModelBase(Models.StructureModelBase model) : base(model)
        {
            _model = model;
        }

        /// <summary>
        /// Reads the model's NumberInSet value.
        /// </summary>
        public int Number
        {
            get { return _model.NumberInSet; }
        }

        public bool Completed
        {
            get { return _model.Completed; }
        }

        public DateTime? StartDate
        {
            get { return _model.StartDate; }
        }

        public DateTime? CompleteDate
        {
            get { return _model.CompleteDate; }
        }
    }
}
