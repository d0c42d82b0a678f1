/*
 * Serializable save record for one product, holding the quantity provisioned.
 */
using System;

namespace GameState.Persistence.Models
{
    [Serializable()]
    public class PersistProduct : PersistableObjectBase
    {
        public int QuantityProvisioned;
    }
}
