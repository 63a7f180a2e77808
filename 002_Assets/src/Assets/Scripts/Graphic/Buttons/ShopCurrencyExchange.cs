/*
 * Shop button that buys one currency with another through a PlayFab bundle. The first time its
 * view is shown, it reads the bundle's content and virtual price from the loaded currency data.
 * These replace the inspector values of BoughtCurrency and ExchangePrice when the bundle holds one
 * currency for one price. While the view is shown it listens to the button and to currency
 * changes. A click with enough balance sends the purchase, updates local balances at once, logs
 * the spend and opens the bought-currency window; otherwise it opens the shop on the Diamonds tab.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using Assets.Scripts.Utils.Firebase;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Behaviour;
using DorlaVia.View.Window;
using DorlaVia.View.Window.Behaviour;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Buttons
{
    [RequireComponent(typeof(Button))]
    public class ShopCurrencyExchange : AWindowBehaviour
    {
        #region Public Fields

        /// <summary>
        /// Price paid; set in the inspector and overwritten by the bundle's single virtual price
        /// during setup.
        /// </summary>
        public CurrencyAmount ExchangePrice;
        
        /// <summary>
        /// Currency received; overwritten by the bundle's single currency content during setup.
        /// </summary>
        public CurrencyAmount BoughtCurrency;
        
        public CurrencyDisplay ExchangePriceDisplay;
        
        public CurrencyDisplay BoughtCurrencyDisplay;

        public string PlayfabBundleID;

        public Utils.OneShotAnimInstantiator AnimInstantiator;
        #endregion

        #region Private Fields

        private Button _button;
        private BundleInfo _bundleInfo;
        /// <summary>
        /// Set after the first Setup attempt whatever its outcome, so setup runs at most once per
        /// instance even if the server data was not loaded then.
        /// </summary>
        private bool _setupDone;

        #endregion

        protected override void Awake()
        {
            base.Awake();

            _button = GetComponent<Button>();
        }

        private void Setup()
        {
            // Bundle data is read only after the currency data came from the server; otherwise the
            // inspector values stay and an error is logged.
            if (Currency.Instance.IsLoadedFromServer)
            {
                if (!string.IsNullOrEmpty(PlayfabBundleID))
                {
                    _bundleInfo = Currency.Instance.GetBundleInfo(PlayfabBundleID);
                    SetUpByBundles();
                }
                else
                    Debug.LogError("Not set playfabID"); 
            }
            else
                Debug.LogError("Not loaded from server");
            
            UpdateGraphic();
        }
        
        public override void OnShowView(BaseParentViewBehaviour viewBehaviour)
        {
            base.OnShowView(viewBehaviour);

            // Listeners are added on each show and removed in OnHideView, so show and hide are
            // expected to alternate.
            if (!_setupDone)
            {
                Setup();
                _setupDone = true;
            }

            if (_button != null)
            {
                _button.onClick.AddListener(OnButtonClicked);
            }

            Currency.Instance.SignalOnCurrencyChange.AddListener(OnCurrencyChanged);
            UpdateGraphic();
        }

        public override void OnHideView(BaseParentViewBehaviour viewBehaviour)
        {
            base.OnHideView(viewBehaviour);

            if (_button != null)
            {
                _button.onClick.RemoveListener(OnButtonClicked);
            }

            if (Currency.Instance != null)
            {
                Currency.Instance.SignalOnCurrencyChange.RemoveListener(OnCurrencyChanged);
            }
        }

        private void OnButtonClicked()
        {
            if(string.IsNullOrEmpty(PlayfabBundleID))
            {
                Debug.LogError("Missing PlayfabBundleID! Purchase ignored");
                return;
            }

            Currency currency = Currency.Instance;

            // Example: with an ExchangePrice of 100 and a balance of 150 the purchase goes ahead;
            // with a balance of 80 the shop opens instead.
            if (currency.GetCurrency(ExchangePrice.ID) >= ExchangePrice.Value)
            {
                // VC Purchase
                Singleton<PlayfabManager>.Instance.PurchaseItem(PlayfabBundleID, (int)ExchangePrice.Value, "DM");

                Singleton<PlayfabManager>.Instance.OnCurrencyExchanged.Dispatch(BoughtCurrency, ExchangePrice);

                // The local balance changes without waiting for the server response, so displays
                // update at once and a repeated click checks against the reduced balance.
                currency.AddCurrencyLocal(BoughtCurrency);
                currency.SpendCurrencyLocal(ExchangePrice);

                FirebaseManager.LogVirtualCurrencySpend(FirebaseManager.CurrencySpendContext.ShopVC, PlayfabBundleID, ExchangePrice.ID, ExchangePrice.Value);

                if (AnimInstantiator != null)
                {
                    AnimInstantiator.CreateOneShotAnim();
                }

                SoundManager.PlaySFX(SoundModel.Instance.Coins);
                Singleton<WindowManager>.Instance.OpenWindow(WindowID.BoughtCurrency,
                                                             WindowManager.GetParentWindowDetail(gameObject),
                                                             new List<CurrencyAmount> {BoughtCurrency},
                                                             null);
            }
            else
            {
                // With too small a balance the player is sent to the Diamonds tab of the shop.
                WindowExt.ShowShop(Windows.NewShopWindowController.Tab.Diamonds);
            }

            UpdateGraphic();
        }

        private void OnCurrencyChanged(CurrencyID currencyID, long amount, long difference, Vector3 position)
        {
            UpdateGraphic();
        }

        private void UpdateGraphic()
        {
            if (ExchangePriceDisplay != null)
            {
                ExchangePriceDisplay.SetCurrency(ExchangePrice);
            }

            if (BoughtCurrencyDisplay != null)
            {
                BoughtCurrencyDisplay.SetCurrency(BoughtCurrency);
            }
        }

        private void SetUpByBundles()
        {
            if(_bundleInfo == null)
            {
                Debug.LogError("Not load bundles");
                return;
            }
            
            // Only a bundle with exactly one currency and no items sets BoughtCurrency. Item-only
            // or mixed bundles log an error listing their contents and leave the current value.
            if (_bundleInfo.ContentCurrencies.Count == 1 && _bundleInfo.ContentItems.Count == 0)
            {
                BoughtCurrency = _bundleInfo.ContentCurrencies[0];
            }
            else if (_bundleInfo.ContentItems.Count == 1 && _bundleInfo.ContentCurrencies.Count == 0)
            {
                Debug.LogError("Shop bundle try set items for bought ");
            }
            else
            {
                string s = " Try add multiple curenties to shop: ";
                foreach (var b in _bundleInfo.ContentCurrencies)
                {
                    s += b.ID + ", ";
                }
                foreach (var thing in _bundleInfo.ContentItems)
                {
                    s += thing.Key + ", ";
                }

                Debug.LogError(s);
                
            }

            // Likewise, the price is taken only from a bundle with exactly one virtual price; zero
            // or several prices log the IDs and keep the inspector price.
            if (_bundleInfo.VirtualPrices.Count == 1)
            {
                ExchangePrice = _bundleInfo.VirtualPrices[0];
            }
            else
            {
                string s = " Try add multiple curenties price to shop: ";
                foreach (var b in _bundleInfo.VirtualPrices)
                {
                    s += b.ID + ", ";
                }

                Debug.LogError(s);
            }
            
        }
    }
}
