/*
 * Serializable weapon save record: a locked flag, the quantity held and the times equipped.
 */
using System;

namespace GameState.Persistence.Models
{
    [Serializable()]
    public class PersistWeapon : PersistableObjectBase
    {
        public bool Locked;
        public int Quantity;
        public int NumTimesEquipped;
    }
}
