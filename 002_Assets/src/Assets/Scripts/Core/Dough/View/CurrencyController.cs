/*
 * Keeps a CurrencyDisplay in step with the display value that the Currency singleton reports for
 * one currency. OnEnable subscribes to the display-value signal and pushes the current value, each
 * signal for the tracked currency pushes it again, and OnDisable unsubscribes. Setting CurrencyID
 * through the property refreshes at once. SetCurrency writes the field directly and shows the
 * given amount; with AutoUpdate on, the next signal for that currency overwrites it.
 */
using UnityEngine;

namespace Assets.Scripts.Core.Dough.View
{
    /// <summary>
    /// Shows the wallet's display value of one currency on a CurrencyDisplay and, with AutoUpdate
    /// on, follows its changes. With AutoUpdate off the owner pushes the amount through
    /// SetCurrency.
    /// </summary>
    public class CurrencyController : MonoBehaviour
    {
        [SerializeField]
        private CurrencyID _currencyID = CurrencyID.Coins;

        public bool AutoUpdate = true;
        public CurrencyDisplay Display;

        public CurrencyID CurrencyID
        {
            get { return _currencyID; }
            set
            {
                _currencyID = value;
                UpdateValue();
            }
        }

        public void SetCurrency(CurrencyID currencyID, long amount)
        {
            _currencyID = currencyID;
            if (Display != null)
            {
                Display.SetCurrency(currencyID, amount);
            }
        }

        protected virtual void OnEnable()
        {
            // Currency.Instance must already exist when this component is enabled.
            Currency.Instance.SignalOnCurrencyDisplayValueChange.AddListener(OnDisplayValueChange);
            UpdateValue();
        }

        protected virtual void OnDisable()
        {
            if (Currency.Instance != null)
            {
                Currency.Instance.SignalOnCurrencyDisplayValueChange.RemoveListener(OnDisplayValueChange);
            }
        }

        private void OnDisplayValueChange(CurrencyID currencyID, long newValue, long diff)
        {
            // Signals for other currencies are ignored, and the diff is not used; the full display
            // value is read again instead.
            if (currencyID == _currencyID)
            {
                UpdateValue();
            }
        }

        protected virtual void UpdateValue()
        {
            // With AutoUpdate off nothing is pushed here, so the display keeps whatever
            // SetCurrency last showed.
            if (AutoUpdate && Display != null && Currency.Instance != null)
            {
                Display.SetCurrency(_currencyID, Currency.Instance.GetDisplayValue(_currencyID));
            }
        }
    }
}
