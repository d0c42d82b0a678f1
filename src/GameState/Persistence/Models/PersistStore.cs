/*
 * Serializable store save record: an array of purchased products and a string array of sold
 * weapons.
 */
using System;

namespace GameState.Persistence.Models
{
    [Serializable()]
    public class PersistStore : PersistableObjectBase
    {
        public PersistProduct[] Purchases;
        public string[] SoldWeapons;
    }
}
