// Stand-in for UnityEngine.EventSystems.UIBehaviour (Unity UI): the base of the UI components.
namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}

namespace UnityEngine.UI
{
    /// <summary>Base of the UI components (also reachable from UnityEngine.UI).</summary>
    public abstract class UIBehaviour : EventSystems.UIBehaviour
    {
    }
}
