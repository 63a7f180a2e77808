using DorlaVia.View.Behaviour;
using UnityEngine;

namespace DorlaVia.View.Window.Behaviour
{
    /// <summary>
    /// A view behaviour inside a window prefab. Besides showing and hiding with its window, it can
    /// ask that window to close, with or without a result.
    /// </summary>
    public abstract class AWindowBehaviour : AViewBehaviour
    {
        /// <summary>
        /// The request goes to the nearest window above this object, which hands it to the window
        /// manager through its close request signal.
        /// </summary>
        public void CloseWindow(bool immediately, object result = null)
        {
            var windowController = GetComponentInParent<BaseWindowController>(true);
            if (windowController == null)
            {
                Debug.LogWarningFormat("[AWindowBehaviour] '{0}' is not inside a window, nothing to close.", name);
                return;
            }

            windowController.OnCloseRequestSignal.Dispatch(immediately, result, null);
        }
    }
}
