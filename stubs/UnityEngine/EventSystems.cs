// Stand-in for UnityEngine.EventSystems (Unity UI): the event system, pointer event data and the
// handler interfaces that the game's components implement. No input is routed by itself: a test
// calls a handler with the event data it makes.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>Marks the handlers of UI events.</summary>
    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    /// <summary>Routes input to the UI; the stand-in routes nothing by itself.</summary>
    public class EventSystem : UIBehaviour
    {
    }

    /// <summary>The data of a UI event.</summary>
    public class BaseEventData
    {
    }

    /// <summary>A hit of a raycast against the UI.</summary>
    public struct RaycastResult
    {
        public Vector2 screenPosition;
    }

    /// <summary>The data of a pointer (touch or mouse) event.</summary>
    public class PointerEventData : BaseEventData
    {
        /// <summary>The objects under the pointer.</summary>
        public List<GameObject> hovered = new List<GameObject>();

        public RaycastResult pointerCurrentRaycast { get; }

        /// <summary>The camera of the press (null for a screen-space overlay canvas).</summary>
        public Camera pressEventCamera { get; }
    }

    /// <summary>Base of the raycasters.</summary>
    public abstract class BaseRaycaster : UIBehaviour
    {
    }
}
