/*
 * Offers extra switches in exchange for currency or a rewarded video and returns the outcome to
 * the opener. PrepareToOpenWindow receives a SwitchOfferInfo, shows the price and grant counts,
 * and hides the video option once the video allowance is used up. Each exit path sets
 * BoughtSwitches in that struct and passes it to CloseWindow: the configured purchase count after
 * paying, the video count after a completed video, or zero on close.
 */
using System;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Extensions;
using I2.Loc;
using DorlaVia.Adverts;
using DorlaVia.I2Utils;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    public class SwitchOfferWindowController : WindowControllerExtended
    {
        #region Structs
		
		/// <summary>
		/// Travels in as the open context and back out as the close result. This window reads or
		/// writes only BoughtSwitches and UsedVideoSwitches.
		/// </summary>
		public struct SwitchOfferInfo
		{
			public Int32 BoughtSwitches;
			public Int32 UsedVideoSwitches;
			public Int32 CoinsAhead;
			public Int32 WarMasteryAhead;
		}
		
		#endregion

		#region GameObject Fields
		
		public Button VideoButton;
		
		public Button BuyButton;
		
		public CurrencyDisplay BuyButtonDisplay;
		
		public Button CloseButton;
		
		public GameObject ClickHereHint;
		
		public TMPro.TextMeshProUGUI CountText;
		
		public TMPro.TextMeshProUGUI CountVideoText;

		#endregion
		
		#region Fields

        /// <summary>
        /// Copy of the context struct. Changes to it reach the caller only through CloseWindow.
        /// </summary>
        private SwitchOfferInfo               _info;

        public int MaxFreeSwitch = 3;

        private int   _priceMultiplier;
        private int   _usedVideoRevive;
        private bool  _freeRevive = true;
        /// <summary>
        /// Looked up in PrepareToOpenWindow and reused by OnBuyClicked for both the affordability
        /// check and the spend.
        /// </summary>
        private CurrencyAmount _currentPrice;
        private bool  _reviveBought;
        private const string
                      SwitchOfferVideoID = "switchOfferVideo";

        #endregion

        #region Window Callbacks

        public override void PrepareToOpenWindow(object context)
        {
            // A null context leaves _info and _currentPrice from any earlier open untouched. The
            // unboxing cast throws InvalidCastException for anything but a SwitchOfferInfo.
            if (context != null)
            {
                _info          = (SwitchOfferInfo) context;
                _currentPrice = Currency.GetPrice(PriceNames.SwitchCardPrice);

                if (BuyButtonDisplay != null)
                {
                    this.BuyButtonDisplay.SetCurrency (_currentPrice);
                }

                if (CountText)
                {
                    CountText.text = GlobalData.ApplicationDataLoaded.BuyNumSwitch + "x";
                }
                
                // The video option stays available while under the limit. With MaxUsedVideoSwitch
                // 2, a count of 1 shows the button and a count of 2 hides it along with the hint.
                if (_info.UsedVideoSwitches < GlobalData.ApplicationDataLoaded.MaxUsedVideoSwitch)
                {
                    if (VideoButton)
                    {
                        VideoButton.gameObject.SetActive (true);
                    }

                    if (CountVideoText)
                    {
                        CountVideoText.text = GlobalData.ApplicationDataLoaded.VideoBuyNumSwitch + "x";
                    }
                }
                else
                {
                    if (this.ClickHereHint != null)
                    {
                    	this.ClickHereHint.SetActive (false);
                    }
                    
                    if (VideoButton)
                    {
                        VideoButton.gameObject.SetActive (false);
                    }
                }
            }
        }
        
        public override void OnWindowOpened()
        {
            base.OnWindowOpened();
            
            // The screen is logged under the ReviveOffer window ID with the gameplay screen class.
            FirebaseManager.LogNewScreen(WindowID.ReviveOffer.ToString(),
                                         FirebaseManager.PuppetScreenClass.Gameplay);
        }

        #endregion

        #region Listeners

        private void OnEnable()
        {
            // The three buttons are used without null checks, so each must be assigned. The ad
            // signal subscription is paired with its removal in OnDisable.
            BuyButton.onClick.AddListener(this.OnBuyClicked);
            CloseButton.onClick.AddListener(this.OnCloseClicked);
            VideoButton.onClick.AddListener(OnVideoClicked);
            
            Singleton<AAdsManager>.Instance.OnRewardedVideoResultSignal.AddListener(OnVideoCompleted);
        }

        private void OnDisable()
        {
            // Re-enables the video button on every disable so the next open starts with it
            // visible. PrepareToOpenWindow hides it again when the limit is reached.
            VideoButton.gameObject.SetActive(true);
            BuyButton.onClick.RemoveListener(this.OnBuyClicked);
            CloseButton.onClick.RemoveListener(this.OnCloseClicked);
            VideoButton.onClick.RemoveListener(OnVideoClicked);
            
            Singleton<AAdsManager>.Instance.OnRewardedVideoResultSignal.RemoveListener(OnVideoCompleted);
        }

        private void OnBuyClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            // When the balance in the price's currency is below the price, the diamond tab of the
            // shop opens and nothing is spent or closed.
            if (_currentPrice.Value > Currency.Instance.GetCurrency(_currentPrice.ID))
            {
                WindowExt.ShowShop(GetOpenedWindowDetail(), NewShopWindowController.Tab.Diamonds);
            }
            else
            {
                _info.BoughtSwitches = GlobalData.ApplicationDataLoaded.BuyNumSwitch;
                // The result goes to CloseWindow first. After that the currency is spent, the
                // purchase event is dispatched and the spend is logged with the price's ID and
                // value.
                CloseWindow(_info);
                
                Currency.Instance.SpendCurrency(_currentPrice);
                Singleton<PlayfabManager>.Instance.OnSwapBought.Dispatch();
                
                FirebaseManager.LogVirtualCurrencySpend(FirebaseManager.CurrencySpendContext.SwapOffer,
                                                        "swap_offer",
                                                        _currentPrice.ID,
                                                        _currentPrice.Value);
            }

        }

        private void OnCloseClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            // Zero tells the opener that no switches were gained.
            _info.BoughtSwitches = 0;
            CloseWindow(_info);
        }

        private void OnVideoClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            // If no video is ready, the click only plays the sound.
            if (Singleton<AAdsManager>.Instance.IsRewardedVideoReady)
            {
                _reviveBought = true;
                Singleton<AAdsManager>.Instance.ShowRewardedVideoIfReady(SwitchOfferVideoID);
            }
        }
        
        private void OnVideoCompleted(string locationID, bool completed)
        {
            // The rewarded-video signal is shared, so results for other location IDs and
            // unfinished views are ignored.
            if (locationID == SwitchOfferVideoID && completed)
            {
                FirebaseManager.LogVideoAdWatch(FirebaseManager.VideoAdWatchContext.SwapOffer);
                Singleton<PlayfabManager>.Instance.LogUseVideoReward();
                // The returned struct carries the incremented count. The next PrepareToOpenWindow
                // compares it against MaxUsedVideoSwitch if it is passed in again.
                ++_info.UsedVideoSwitches;
                _info.BoughtSwitches = GlobalData.ApplicationDataLoaded.VideoBuyNumSwitch;
                CloseWindow(_info);
            }
        }

        #endregion

    }
}
