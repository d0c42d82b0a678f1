// Stand-in for Unity's UI input modules (UnityEngine.EventSystems): components with no device to read.
namespace UnityEngine.EventSystems
{
    public class StandaloneInputModule : UIBehaviour
    {
    }
}
