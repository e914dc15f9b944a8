// Stand-in for UnityEngine.EventSystems.UIBehaviour and BaseEventData: the base of the UI components and the event payload type.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class BaseEventData
    {
    }
}
