/*
 * A list of these can hold named flags in a form that JsonUtility serializes, which it does not do
 * for dictionaries.
 */
#region

using System;

#endregion

namespace GameState.Persistence.Models
{
    [Serializable]
    public class PersistBool
    {
        public string Name;
        public bool Value;
    }
}
