using GameState.Persistence.Models;

namespace GameState.Persistence.Interfaces
{
    /// <summary>
    /// A model that copies its state to and from a save object with the same ID.
    /// </summary>
    public interface IPersistable
    {
        PersistableObjectBase ToPersistableObject();
        void FromPersistableObject(PersistableObjectBase persistableObject);
    }
}
