using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Mobile.Facebook
{
    /// <summary>
    ///     A special button that will show the app invite on pressed.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class FacebookInviteButton : MonoBehaviour
    {
        private Button _button;

        private void Awake()
        {
            _button = GetComponent<Button>();
            // Clicks and state updates are wired in Awake so the first refresh sees an assigned
            // button.
            _button.onClick.AddListener(OnClick);

            // The signal is static, so the matching removal in OnDestroy must run or the destroyed
            // button stays listening.
            FacebookManager.OnStateChangeSignal.AddListener(OnStateChange);

            ForceUpdate();
        }

        protected virtual void OnDestroy()
        {
            _button.onClick.RemoveListener(OnClick);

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
            // Does nothing when no manager instance exists yet.
            if (FacebookManager.Instance != null)
            {
                FacebookManager.Instance.ShowAppInvite(OnAppInviteResult);
            }
        }

        /// <summary>
        ///     Callback that is called when the app invite has finished.
        /// </summary>
        private void OnAppInviteResult(bool invited)
        {
        }

        /// <summary>
        ///     Called when the facebook login state changed.
        /// </summary>
        private void OnStateChange()
        {
            var state = FacebookManager.GetState();
            
            // Invites are only allowed while logged in; every other state disables the button.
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
                    // A new state value throws here until a case is added for it.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
