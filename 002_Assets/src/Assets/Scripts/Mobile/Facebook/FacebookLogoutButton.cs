using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Mobile.Facebook
{
    /// <summary>
    ///     A special button that will call the facebook logout logic on pressed.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class FacebookLogoutButton : MonoBehaviour
    {
        private Button _button;

        /// <summary>
        /// Set up in Awake so OnDestroy can undo each subscription.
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

            // The static signal would otherwise keep this destroyed button subscribed.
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
            // Clicks do nothing without a manager instance.
            if (FacebookManager.Instance != null)
            {
                FacebookManager.Instance.LogOut();
            }
        }

        /// <summary>
        ///     Called when the facebook login state changed.
        /// </summary>
        private void OnStateChange()
        {
            var state = FacebookManager.GetState();
            
            // Logout is allowed only while logged in; every other state disables it.
            switch (state)
            {
                case FacebookState.Uninitialized:
                    _button.interactable = false;
                    break;

                case FacebookState.Initializing:
                    _button.interactable = false;
                    break;

                case FacebookState.Initialized:
                    _button.interactable = false;
                    break;

                case FacebookState.LoggingIn:
                    _button.interactable = false;
                    break;

                case FacebookState.LoggedIn:
                    _button.interactable = true;
                    break;

                default:
                    // Any new state throws until it gets its own case.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
