using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Core
{
    /// <summary>
    /// Tells whether an on-screen control is held down: a press on the object sets IsDown until the
    /// pointer is released. A disabled listener ignores presses and reports released.
    /// </summary>
    public class PointerDownListener : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public bool IsDown { get; private set; }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (enabled)
            {
                IsDown = true;
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            IsDown = false;
        }

        private void OnDisable()
        {
            IsDown = false;
        }
    }
}
