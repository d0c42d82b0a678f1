/*
 * Serializable base for level and series records, holding locked, started and completed flags plus
 * start and completion dates.
 */
using System;

namespace GameState.Persistence.Models
{
    [Serializable()]
    public class PersistStructureBase : PersistableObjectBase
    {
        public bool Locked;
        public bool Started;
        public bool Completed;
        public JsonDateTime StartDate;
        public JsonDateTime CompleteDate;
    }
}
