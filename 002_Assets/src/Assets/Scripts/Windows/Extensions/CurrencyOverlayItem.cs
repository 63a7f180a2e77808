/*
 * Shows one currency in the window overlay. Clicking it opens the shop on a tab that matches the
 * controller's currency. Each display-value change for that same currency fires a Flash or Spent
 * animation. OnEnable and OnDisable attach and detach the click listener and the currency signal
 * listener. The Clickable setter can add or remove the click listener while the item is active.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Screens.MainScreen;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Extensions
{
    public class CurrencyOverlayItem : MonoBehaviour
    {
        public CurrencyController CurrencyController;
        public Button Button;
        public Animator animator;


        [SerializeField]
        private bool _clickable = true;
        /// <summary>
        /// Trigger names are hashed once per instance, so SetTrigger does not hash the string on
        /// every change.
        /// </summary>
        private readonly int _animatorHashFlash = Animator.StringToHash("Flash");
        private readonly int _animatorHashSpent = Animator.StringToHash("Spent");

        public bool Clickable
        {
            get
            {
                return _clickable;
            }

            set
            {
                SetClickable(value);
            }
        }

        private void OnEnable()
        {
            // The click listener is added only if the item is clickable at enable time. OnDisable
            // removes it under the same check.
            if (_clickable)
            {
                Button.onClick.AddListener(OnClick);
            }

            Currency.Instance.SignalOnCurrencyDisplayValueChange.AddListener(OnDisplayValueChanged);
        }
            
        private void OnDisable()
        {
            if (_clickable)
            {
                Button.onClick.RemoveListener(OnClick);
            }

            // Unlike OnEnable, this checks that Currency.Instance exists before unsubscribing.
            if(Currency.Instance!=null)
                Currency.Instance.SignalOnCurrencyDisplayValueChange.RemoveListener(OnDisplayValueChanged);
        }

        private void OnClick()
        {
              // Diamonds and Coins open their own shop tab. Any other currency calls ShowShop with
              // no tab argument.
              if (CurrencyController.CurrencyID == CurrencyID.Diamonds ) {
                WindowExt.ShowShop(NewShopWindowController.Tab.Diamonds);
            } else if (CurrencyController.CurrencyID == CurrencyID.Coins) {
                WindowExt.ShowShop(NewShopWindowController.Tab.Coins);
            } else {
                WindowExt.ShowShop();
            }
        }

        private void OnDisplayValueChanged(CurrencyID currencyID, long newValue, long diff)
        {
            // The signal reports changes for every currency, so changes for other currencies are
            // ignored here.
            if (currencyID != CurrencyController.CurrencyID)
                return;

            // A positive diff triggers Flash and a negative one triggers Spent. For example, diff
            // +50 plays Flash and diff -20 plays Spent. A diff of 0 or a missing animator plays
            // nothing.
            if (animator != null && diff != 0)
                animator.SetTrigger(diff > 0 ? _animatorHashFlash : _animatorHashSpent);
        }

        private void SetClickable(bool value)
        {
            // The field is written first, so OnDisable later sees the new value when deciding
            // whether to remove the listener.
            _clickable = value;

            if (_clickable)
            {
                Button.onClick.AddListener(OnClick);
            }
            else
            {
                Button.onClick.RemoveListener(OnClick);
            }
        }
    }
}
