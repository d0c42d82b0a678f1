/*
 * Abstract base for config assets, with an internal ID, a name text ID, a lock flag and a price.
 */
using UnityEngine;

namespace Config
{
    public abstract class ConfigBase : ScriptableObject
    {
        public string InternalID;
        public string Name_BabelID;
        public bool Locked;
        public int Price;
    }
}
