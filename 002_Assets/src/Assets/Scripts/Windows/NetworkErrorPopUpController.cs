using Assets.Scripts.Data;
using System;
using System.Collections;
using Assets.Scripts.Windows.Extensions;
using I2.Loc;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    /// <summary>
    /// Pop-up shown when a server call fails. It shows the message term of its context; a retry
    /// button is shown only when the context gives a retry action, which runs after the pop-up has
    /// closed. It also closes by itself when the context's signal is dispatched, or after the
    /// context's delay.
    /// </summary>
    public class NetworkErrorPopUpController : WindowControllerExtended
    {
        /// <summary>
        /// What the pop-up is opened with. Message is a localization term; RetryAction, when set,
        /// is run by the retry button; CloseOnSignal, when set, closes the pop-up once dispatched;
        /// DelayToClose, when above 0, closes it after that many real-time seconds.
        /// </summary>
        public class NetworkErrorPopUpContext
        {
            public string Message;
            public Action RetryAction;
            public Signal CloseOnSignal;
            public float DelayToClose;
        }

        [Space(10)]
        public Localize MessageLocalize;
        public Button RetryButton;
        public Button CloseButton;

        private NetworkErrorPopUpContext _context;
        private Coroutine _delayedClose;

        public override void PrepareToOpenWindow(object context)
        {
            _context = context as NetworkErrorPopUpContext ?? new NetworkErrorPopUpContext();

            if (MessageLocalize != null && !string.IsNullOrEmpty(_context.Message))
            {
                MessageLocalize.SetTerm(_context.Message);
            }

            if (RetryButton != null)
            {
                RetryButton.gameObject.SetActive(_context.RetryAction != null);
            }

            if (_context.CloseOnSignal != null)
            {
                _context.CloseOnSignal.AddListener(OnCloseSignal);
            }

            if (_context.DelayToClose > 0f)
            {
                _delayedClose = StartCoroutine(CloseAfterDelay(_context.DelayToClose));
            }
        }

        public override void OnWindowClosed(bool onPreload)
        {
            base.OnWindowClosed(onPreload);

            if (_context != null && _context.CloseOnSignal != null)
            {
                _context.CloseOnSignal.RemoveListener(OnCloseSignal);
            }

            if (_delayedClose != null)
            {
                StopCoroutine(_delayedClose);
                _delayedClose = null;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            if (RetryButton != null)
            {
                RetryButton.onClick.AddListener(OnRetryClicked);
            }

            if (CloseButton != null)
            {
                CloseButton.onClick.AddListener(OnCloseClicked);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (RetryButton != null)
            {
                RetryButton.onClick.RemoveListener(OnRetryClicked);
            }

            if (CloseButton != null)
            {
                CloseButton.onClick.RemoveListener(OnCloseClicked);
            }
        }

        private void OnRetryClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            Action retryAction = _context != null ? _context.RetryAction : null;
            CloseWindow();

            if (retryAction != null)
            {
                retryAction();
            }
        }

        private void OnCloseClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            CloseWindow();
        }

        private void OnCloseSignal()
        {
            CloseWindow();
        }

        private IEnumerator CloseAfterDelay(float delay)
        {
            yield return new WaitForSecondsRealtime(delay);
            _delayedClose = null;
            CloseWindow();
        }
    }
}
