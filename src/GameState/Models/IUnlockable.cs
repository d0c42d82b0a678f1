/*
 * Lets a piece of content report through Locked whether it is locked and be opened through Unlock.
 */
namespace GameState.Models
{
    public interface IUnlockable
    {
        bool Locked { get; }
        void Unlock();
    }
}
