/*
 * Lets a UI Button close the window it belongs to. The button subscribes its click handler each
 * time the view is shown and unsubscribes when it is hidden. On a click it calls the inherited
 * CloseWindow with the CloseImmediately flag and at most one return value, chosen by
 * SendReturnType.
 */
namespace DorlaVia.View.Window.Util
{
    using System;

    using DorlaVia.View.Behaviour;
    using DorlaVia.View.Window.Behaviour;
    using DorlaVia.View.Window;
    using UnityEngine;


    public class CloseWindowButton : Window.Behaviour.AWindowBehaviour
    {
        public bool                      CloseImmediately = false;
        public ReturnType                SendReturnType   = ReturnType.Nothing;
        public string                    ReturnString;
        public int                       ReturnInt        = default;
        public bool                      ReturnBool       = false;
        
        public override void OnShowView(BaseParentViewBehaviour viewBehaviour)
        {
            base.OnShowView(viewBehaviour);

            // The Button on this GameObject is looked up on the first show and then cached across
            // later show/hide cycles.
            if (_button == null)
            {
                _button = GetComponent<UnityEngine.UI.Button>();
            }

            _button.onClick.AddListener(OnClicked);
        }

        public override void OnHideView(BaseParentViewBehaviour viewBehaviour)
        {
            base.OnHideView(viewBehaviour);
            // Guards against a hide that arrives before any show, when no Button has been cached
            // yet.
            if (_button != null)
            {
            _button.onClick.RemoveListener(OnClicked);
                }
        }

        private void OnClicked()
        {
            // Only the field matching SendReturnType is sent and the other return fields are
            // ignored. For example, Integer with ReturnInt 3 calls CloseWindow(CloseImmediately,
            // 3).
            switch (SendReturnType)
            {
                case ReturnType.Nothing:
                    CloseWindow(CloseImmediately);
                    break;
                case ReturnType.String:
                    CloseWindow(CloseImmediately, ReturnString);
                    break;
                case ReturnType.Integer:
                    CloseWindow(CloseImmediately, ReturnInt);
                    break;
                case ReturnType.Bool:
                    CloseWindow(CloseImmediately, ReturnBool);
                    break;
                default:
                    // Any SendReturnType value outside the four handled cases throws instead of
                    // closing.
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override void OnDestroy()
        {
            // The cached reference is dropped before the base class teardown runs.
            _button = null;
            base.OnDestroy();
        }

        private UnityEngine.UI.Button _button;
    }
}
