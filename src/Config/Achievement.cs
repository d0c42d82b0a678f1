/*
 * Editor-created asset describing one achievement: its type, per-store identifiers and a numeric
 * and text value.
 */
using UnityEngine;

namespace Config
{
    [CreateAssetMenu(fileName="New Achievement", menuName="Game Config/Achievement", order = 100)]
    public class Achievement : ScriptableObject
    {
        public AchievementType Type;

        public string AppStoreID;

        public string GooglePlayID;

        // Value one, i.e. 100 for Bodyguard Achievement etc.
        public int ValueInt;
        public string ValueString;

        /// <summary>
        /// Returns AppStoreID on every platform; GooglePlayID is never read here.
        /// </summary>
        public string RuntimeID
        {
            get { return AppStoreID; }
        }
    }
}
