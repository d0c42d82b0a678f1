/*
 * Saved state of one game event, recording only whether it has fired.
 */
namespace GameState.Persistence.Models
{
    using System;


    [Serializable]
    public class PersistGameEvent : PersistableObjectBase
    {
        public bool Fired;
    }
}
