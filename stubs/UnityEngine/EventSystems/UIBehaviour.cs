// Stand-in for UnityEngine.EventSystems.UIBehaviour (Unity's UI module): the base whose enable/disable messages UI components override.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }
    }
}
