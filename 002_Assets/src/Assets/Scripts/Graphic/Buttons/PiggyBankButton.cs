/*
 * Shows the piggy bank's tier icon, balance and full state, and opens the piggy bank window when
 * clicked. OnShowView registers click listeners and subscribes to the manager's balance, full and
 * tier signals, then syncs the current values. OnHideView removes those subscriptions. A parent
 * window's closed signal hides the button, and an optional trigger button keeps it hidden until
 * that button is clicked. A click flag blocks reopening until the opened window reports it has
 * closed.
 */
#region

using Assets.Scripts.Core.Dough.View;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using Assets.Scripts.Objects;
using Assets.Scripts.Windows;
using DorlaVia.Utils;
using DorlaVia.View.Behaviour;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using WindowManager = DorlaVia.View.Window.WindowManager;

#endregion

namespace Assets.Scripts.Graphic.Buttons {
    public class PiggyBankButton : AViewBehaviour {
        public Button PigButton;

        public Image PigIcon;
        public GameObject IndicatorFull;
        public GameObject ArrowFull;

        public CurrencyDisplay BalanceDisplay;

        [Tooltip(
            "The pig button will hide until this button is clicked. Leave blank (null) if the pig button should appear straight away")]
        public Button TriggerButton;

        public Sprite[] TierIcons;

        [SerializeField]
        private Animator animator;

        /// <summary>
        /// The trigger names are hashed once per instance so SetTrigger can take int ids.
        /// </summary>
        private readonly int _animatorHashAddCoins = Animator.StringToHash("AddCoins");
        private readonly int _animatorHashSlideIn = Animator.StringToHash("SlideIn");

        private WindowDetail _parentWindow;

        /// <summary>
        /// These flags keep repeated OnShowView calls from adding the same click listener twice.
        /// </summary>
        private bool _listenerRegistered;
        /// <summary>
        /// Set after the piggy bank window opens and cleared by OnWindowClosedCallback, so repeated
        /// taps open only one window.
        /// </summary>
        private bool _buttonClicked;
        private bool _triggerButtonRegistered;

        public bool SlideInAnimation = true;

        public WindowDetail ParentWindow {
            get => _parentWindow;
            // Moves the DisableButton listener from the old controller to the new one. Assigning
            // the same window removes the listener and adds it back, leaving one subscription.
            set {
                UnregisterParentWindowClosedCallback();
                _parentWindow = value;
                RegisterParentWindowClosedCallback();
            }
        }

        public override void OnShowView(BaseParentViewBehaviour parentView) {
            base.OnShowView(parentView);

            // Once the trigger has been clicked the flag is reset, so the next OnShowView
            // registers it again and hides the button again.
            if (TriggerButton != null && !_triggerButtonRegistered) {
                TriggerButton.onClick.AddListener(OnTriggerButtonClicked);
                _triggerButtonRegistered = true;

                //Leave the gameObject to hidden until they click the trigger button
                gameObject.SetActive(false);
            }

            if (PigButton != null && !_listenerRegistered) {
                _listenerRegistered = true;
                PigButton.onClick.AddListener(OnPigClick);
            }

            //Register for PiggyBank changes in balance
            Singleton<PiggyBankManager>.Instance.SignalOnPiggyBankBalanceChanged.AddListener(OnBalanceChanged);
            Singleton<PiggyBankManager>.Instance.SignalOnPiggyBankFull.AddListener(OnPiggyFullChanged);
            Singleton<PiggyBankManager>.Instance.SignalOnPiggyBankTierChanged.AddListener(SetTier);

            // The signals only report later changes, so the current tier, balance and full state
            // are applied here.
            SetTier(Singleton<PiggyBankManager>.Instance.CurrentTier);

            if (BalanceDisplay != null) {
                BalanceDisplay.SetCurrency(Singleton<PiggyBankManager>.Instance.Balance);
            }

            SetPiggyFull(Singleton<PiggyBankManager>.Instance.IsFull);

            if (SlideInAnimation && animator != null) {
                animator.SetTrigger(_animatorHashSlideIn);
            }

            RegisterParentWindowClosedCallback();
        }

        public override void OnHideView(BaseParentViewBehaviour parentView) {
            base.OnHideView(parentView);

            if (PigButton != null) {
                PigButton.onClick.RemoveListener(OnPigClick);
            }

            _listenerRegistered = false;

            // Instance is checked before the manager's signals are touched here.
            if (Singleton<PiggyBankManager>.Instance != null) {
                Singleton<PiggyBankManager>.Instance.SignalOnPiggyBankBalanceChanged.RemoveListener(OnBalanceChanged);
                Singleton<PiggyBankManager>.Instance.SignalOnPiggyBankFull.RemoveListener(OnPiggyFullChanged);
                Singleton<PiggyBankManager>.Instance.SignalOnPiggyBankTierChanged.RemoveListener(SetTier);
            }

            UnregisterParentWindowClosedCallback();
        }

        public void OnWindowClosedCallback(WindowReturnData windowReturnData) {
            // Reopens the pig for clicks once the piggy bank window has closed.
            _buttonClicked = false;
        }

        /// <summary>
        /// The pig button will be disabled. Called when the parent window is closed
        /// </summary>
        public void DisableButton() {
            gameObject.SetActive(false);
        }

        public void PlayCoinSound() {
            SoundManager.PlaySFX(SoundModel.Instance.CoinOneTime);
        }

        #region Private methods

        private void SetTier(int tier) {
            if (TierIcons == null || TierIcons.Length < 1)
                return;

            // Tiers beyond the last icon reuse it. With 3 icons, tier 5 gives Min(5, 2) = 2.
            PigIcon.sprite = TierIcons[Mathf.Min(tier, TierIcons.Length - 1)];
        }

        private void OnBalanceChanged(int newBalance, int oldBalance) {
            // Balance changes are ignored while the parent window is not active, per
            // IsParentWindowActive.
            if (!IsParentWindowActive())
                return;

            if (BalanceDisplay != null) {
                BalanceDisplay.SetCurrency(newBalance);
            }

            // only when change is triggered by IAP, play animation
            if (newBalance - oldBalance >= 3 && animator != null &&
                !Singleton<PiggyBankManager>.Instance.IsSupressedSemaphor) {
                animator.SetTrigger(_animatorHashAddCoins);
            }
        }

        private void OnPiggyFullChanged(bool isFull) {
            SetPiggyFull(isFull);
        }

        private void OnPigClick() {
            if (_buttonClicked) return;

            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            Singleton<WindowManager>.Instance.OpenWindow(WindowID.PiggyBank,
                WindowManager.GetParentWindowDetail(gameObject), onClosedCallback: OnWindowClosedCallback);
            // The flag is set after the window is requested; OnWindowClosedCallback is passed as
            // its close callback to clear it.
            _buttonClicked = true;

            // halt countdown if active in AfterLevelWindow
            if (_parentWindow == null || _parentWindow.WindowDefinition.ID != WindowID.AfterLevel ||
                _parentWindow.WindowController == null) {
                return;
            }

            // The as cast gives null if the controller is some other type, so the stop is then
            // skipped.
            var afterLevelWindow = _parentWindow.WindowController as AfterLevelController;
            if (afterLevelWindow != null) {
                afterLevelWindow.StopCountdown();
            }
        }

        private void RegisterParentWindowClosedCallback() {
            if (_parentWindow != null && _parentWindow.WindowController != null)
                _parentWindow.WindowController.OnWindowClosedSignal.AddListener(DisableButton);
        }

        private void UnregisterParentWindowClosedCallback() {
            if (_parentWindow != null && _parentWindow.WindowController != null)
                _parentWindow.WindowController.OnWindowClosedSignal.RemoveListener(DisableButton);
        }

        private void OnTriggerButtonClicked() {
            // Reveals the button and drops the one-shot listener. Clearing the flag lets
            // OnShowView register the trigger again.
            gameObject.SetActive(true);
            if (TriggerButton != null) {
                TriggerButton.onClick.RemoveListener(OnTriggerButtonClicked);
            }

            _triggerButtonRegistered = false;
        }

        /// <summary>
        /// Makes indicator visible/invisible depended on pigBankFull
        /// </summary>
        private void SetPiggyFull(bool isFull) {
            IndicatorFull.SetActive(isFull);
            //if pig is full and there are still free spins left
            //show arrow to inform player
            if (ArrowFull != null) {
                // The arrow needs both a full bank and at least one free use left. For example, a
                // full bank with 0 free uses shows the indicator but not the arrow.
                ArrowFull.SetActive(isFull && Singleton<PiggyBankManager>.Instance.FreeUsesRemaining > 0);
            }
        }

        private bool IsParentWindowActive() {
            var parentWindowDetail = WindowManager.GetParentWindowDetail(gameObject);
            // A button with a parent window always counts as active. Without one, it counts only
            // when no windows are open (Count 0 gives true).
            return parentWindowDetail == null ? WindowMgr.OpenedWindows.Count < 1 : true;
        }
        #endregion

    }
}
