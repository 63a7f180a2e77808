using System;
using I2.Loc;
using DorlaVia.I2Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Mobile.Facebook
{
    /// <summary>
    ///     Will display the current login state of the Facebook SDK.
    ///     Displays a farily standard approach -> could be more contionized.
    /// </summary>
    [RequireComponent(typeof(Localize))]
    public class FacebookLoginStateDisplay : MonoBehaviour
    {
        [Header("Terms")]
        public I2TermSelector Unavailable;

        public I2TermSelector LoggedOut;

        public I2TermSelector LoggingIn;

        public I2TermSelector LoggedIn;

        private Localize _localize;

        /// <summary>
        /// Needs the Localize component, which RequireComponent guarantees, before the first
        /// refresh.
        /// </summary>
        private void Awake()
        {
            _localize = GetComponent<Localize>();

            FacebookManager.OnStateChangeSignal.AddListener(OnStateChange);

            ForceUpdate();
        }

        protected virtual void OnDestroy()
        {
            // Unsubscribes from the static signal so no call reaches a released Localize.
            FacebookManager.OnStateChangeSignal.RemoveListener(OnStateChange);
            _localize = null;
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
        ///     Called when the facebook login state changed.
        /// </summary>
        private void OnStateChange()
        {
            var state = FacebookManager.GetState();
            
            // Uninitialized and Initializing share the Unavailable term; Initialized reads as
            // logged out.
            switch (state)
            {
                case FacebookState.Uninitialized:
                    // Each term selector must be assigned in the inspector or this throws.
                    _localize.SetTerm(Unavailable.Term);
                    break;

                case FacebookState.Initializing:
                    _localize.SetTerm(Unavailable.Term);
                    break;

                case FacebookState.Initialized:
                    _localize.SetTerm(LoggedOut.Term);
                    break;

                case FacebookState.LoggingIn:
                    _localize.SetTerm(LoggingIn.Term);
                    break;

                case FacebookState.LoggedIn:
                    _localize.SetTerm(LoggedIn.Term);
                    break;

                default:
                    // A state with no term throws rather than leaving old text showing.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
