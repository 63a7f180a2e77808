using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Mobile.Facebook
{
    /// <summary>
    ///     A special button that will call the facebook login logic on pressed.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class FacebookLoginButton : MonoBehaviour
    {
        private Button _button;

        /// <summary>
        /// Subscribes and refreshes at once so the button is right before any state change arrives.
        /// </summary>
        private void Awake()
        {
            _button = GetComponent<Button>();
            _button.onClick.AddListener(OnClick);

            FacebookManager.OnStateChangeSignal.AddListener(OnStateChange);

            ForceUpdate();
        }

        protected virtual void OnDestroy()
        {
            _button.onClick.RemoveListener(OnClick);

            // Unsubscribing is required because the static signal would otherwise call into a
            // destroyed button.
            FacebookManager.OnStateChangeSignal.RemoveListener(OnStateChange);

            _button = null;
        }

        /// <summary>
        ///     Force update the facebook login state. This call should not be necessary
        ///     since the state changes are monitored ~and anybody should be able to react on them.
        /// </summary>
        public void ForceUpdate()
        {
            OnStateChange();
        }

        /// <summary>
        ///     Callback that is called when this button is pressed.
        /// </summary>
        private void OnClick()
        {
            // Clicks are ignored when no manager instance exists.
            if (FacebookManager.Instance != null)
            {
                FacebookManager.Instance.LogIn();
            }
        }

        /// <summary>
        ///     Called when the facebook login state changed.
        /// </summary>
        private void OnStateChange()
        {
            var state = FacebookManager.GetState();
            
            // Login is allowed only from Initialized; loading, logging in and logged in all
            // disable it.
            switch (state)
            {
                case FacebookState.Uninitialized:
                    _button.interactable = false;
                    break;

                case FacebookState.Initializing:
                    _button.interactable = false;
                    break;

                case FacebookState.Initialized:
                    _button.interactable = true;
                    break;

                case FacebookState.LoggingIn:
                    _button.interactable = false;
                    break;

                case FacebookState.LoggedIn:
                    _button.interactable = false;
                    break;

                default:
                    // An unhandled state throws, so each new state needs a case.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
