/*
 * Wraps a boost purchase button. It forwards price data to a CurrencyDisplay, shows the boost
 * amount as text, and re-raises clicks of the Unity Button as a parameterless Signal, so other
 * code can listen without touching the Button. The click listener exists only while the component
 * is enabled.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using strange.extensions.signal.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Buttons
{
    public class BoostButtonController : MonoBehaviour
    {
        public CurrencyDisplay CurrencyDisplay;

        public TextMeshProUGUI BoostText;

        public Button ButtonComponent;
        
        /// <summary>
        /// Created once per instance, so listeners added through OnButtonClickedSignal remain
        /// across enable and disable cycles.
        /// </summary>
        private Signal _onBtnClickedSignal = new Signal();

        public Signal OnButtonClickedSignal
        {
            get { return _onBtnClickedSignal; }
        }

        private void OnEnable()
        {
            if (ButtonComponent != null)
            {
                ButtonComponent.onClick.AddListener(OnButtonClick);
            }
        }

        private void OnDisable()
        {
            if (ButtonComponent != null)
            {
                ButtonComponent.onClick.RemoveListener(OnButtonClick);
            }
        }

        public void SetPrice(CurrencyID currecyID, long amount)
        {
            // With no CurrencyDisplay assigned, the price is ignored.
            if (CurrencyDisplay != null)
            {
                CurrencyDisplay.SetCurrency(currecyID, amount);
            }    
        }

        public void SetBoostAmount(int amount)
        {
            BoostText.text = amount.ToString();
        }

        private void OnButtonClick()
        {
            _onBtnClickedSignal.Dispatch();
        }
    }
}
