/*
 * Forwards a Unity Button's clicks to a settable callback. The listener is registered only while
 * the component is enabled, and each click first runs the overridable OnButtonClicked hook, then
 * the assigned action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DorlaVia.View
{
    public class SingleButtonViewBehaviour : MonoBehaviour
    {
        public Button Button;

        private event Action ClickEvent;
        /// <summary>
        /// Assigning replaces any earlier handler instead of adding to it.
        /// </summary>
        public Action OnClickEvent
        {
            get { return ClickEvent; }
            set { ClickEvent = value; }
        }

        public void DispatchClickEvent()
        {
            OnButtonClicked();

            ClickEvent?.Invoke();
        }

        void OnEnable()
        {
            if (Button != null)
            {
                Button.onClick.AddListener(DispatchClickEvent);
            }
        }

        void OnDisable()
        {
            if (Button != null)
            {
                Button.onClick.RemoveListener(DispatchClickEvent);
            }
        }

        protected virtual void OnButtonClicked()
        {
        }
    }
}
