namespace GameState.Persistence.Models
{
    // data structure of all objects that hold meta data
    // (objects that hold game state such as levels, weapons, characters, coins, story events)
    // we use this structure to save to a file
    // we use the following classes (ModelBase) to carry out operations on them
    public class PersistableObjectBase
    {
        /// <summary>
        /// The ID pairs a persisted object with its model on load.
        /// </summary>
        public string ID;

        /// <summary>
        /// Empty by default; subclasses override it to adjust their own serialization.
        /// </summary>
        public virtual void CustomSerialization()
        {
        }
    }
}
