/*
 * Runs a shop window that places its chest, offer, diamond and coin sections in one vertical
 * scroll view and keeps the tab buttons in step with what is on screen. SelectTab is the single
 * path for changing tabs, and it is reached from tab clicks, game events, the opening context, the
 * offer-player window's result and scroll-position detection. When asked to scroll, it starts a
 * coroutine that animates the content panel. The shared fields _activeTab and _scrollingToTab gate
 * SelectTab, so detection callbacks cannot fight that animation. PrepareToOpenWindow must run
 * before OnWindowOpened, because it records which tab to open on. A small struct checks per-rarity
 * free card limits against saved counters.
 */
using System;
using System.Collections;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.Rewarding;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Graphic.Buttons;
using Assets.Scripts.Graphic.Offers;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Timers;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Tutorial;
using DorlaVia;
using DorlaVia.ExtensionMethods;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;


namespace Assets.Scripts.Windows
{
	public class NewShopWindowController : Extensions.WindowControllerExtended
	{
		/// <summary>
		/// Undefined is only a reset value: it makes the first SelectTab after opening always
		/// apply, and SelectTab throws if it is passed Undefined.
		/// </summary>
		public enum Tab
		{
			Chests,
			Offers,
			Diamonds,
			Coins,
			Undefined,
		}


		#region Variables

        [Space(10)]
		public ScrollRect Scroller;
		public RectTransform ContentPanel;

		/// <summary>
		/// Marker whose world position is compared against each section root; being within 1 unit
		/// of a root selects that section's tab.
		/// </summary>
		public Transform PageChangeDetector;

		[Space(5)]
		public Button CloseButton;

		public CustomButtonEnabler ChestTabButton;
		public CustomButtonEnabler OfferTabButton;
		public CustomButtonEnabler DiamondTabButton;
		public CustomButtonEnabler CoinTabButton;
		/// <summary>
		/// SelectTab only ever switches this button off; no Tab value turns it on and no click
		/// handler is attached to it.
		/// </summary>
		public CustomButtonEnabler ShieldTabButton;

		public RectTransform ChestsRootObject;
		public RectTransform OffersRootObject;
		public ShopSpecialOfferDisplay SpecialOfferDisplay;

		public RectTransform DiamondsRootObject;
		public RectTransform CoinsRootObject;

		public FreeOfferTimerController FreeOfferTimer;
		public OfferPlayerWindowController playerOfferwindow;

		[Space(5)]
		public Button FreeCoins;

		// -----

		[Space(10)]
		public Tab DefaultTab = Tab.Offers;
		
		#endregion

		// -------------------------------------------------
		// Private Area
		// -------------------------------------------------
		#region Private area

		// local variables

		private Tab _activeTab;

		/// <summary>
		/// Written in PrepareToOpenWindow and read in OnWindowOpened.
		/// </summary>
		private Tab _onOpenedScrollToTab;
		/// <summary>
		/// True while the scroll coroutine is moving the panel; during that time SelectTab and
		/// scroll detection do nothing.
		/// </summary>
		private bool _scrollingToTab;
		/// <summary>
		/// Kept so that a new scroll request can stop the animation already running.
		/// </summary>
		private Coroutine _scrollCoroutine;

        /// <summary>
        /// Measured in anchored-position units per second of unscaled time, so the animation still
        /// runs when Time.timeScale is 0. For example, at 100, a 500-unit move takes about 5 s
        /// after the initial half-second wait.
        /// </summary>
        public float ScrollSpeed = 100f;

		#endregion

		/// <summary>
		/// When card offers exist, it dispatches the update signal and shows the offers tab and
		/// section. Otherwise it hides both and closes any open offer-player window.
		/// </summary>
		public void UpdateOffer()
		{
			// cards
			if (OfferManager.Instance.cardOffers.Count > 0)
			{
				OfferManager.Instance.SignalOnUpdateOffers.Dispatch();

				if (OfferTabButton != null)
				{
					OfferTabButton.gameObject.SetActive(true);
				}

				if (OffersRootObject != null)
				{
					OffersRootObject.gameObject.SetActive(true);
				}
			}
			else
			{
				if (OfferTabButton != null)
				{
					OfferTabButton.gameObject.SetActive(false);
				}

				if (OffersRootObject != null)
				{
					OffersRootObject.gameObject.SetActive(false);
				}

				if (playerOfferwindow != null)
				{
					playerOfferwindow.OnClose();
				}
			}

		}

		// window handlers

		protected override void ShowWindow()
		{
			base.ShowWindow();

			// cards
			if (OfferManager.Instance.cardOffers != null && OfferManager.Instance.cardOffers.Count > 0)
			{
				if (OfferTabButton != null)
				{
					OfferTabButton.gameObject.SetActive(true);
				}

				if (OffersRootObject != null)
				{
					OffersRootObject.gameObject.SetActive(true);
				}

				// The manager only holds a reference to the shop when offers exist, and HideWindow
				// clears it again.
				OfferManager.Instance.Shop = this;
			}
			else
			{
				if (OfferTabButton != null)
				{
					OfferTabButton.gameObject.SetActive(false);
				}

				if (OffersRootObject != null)
				{
					OffersRootObject.gameObject.SetActive(false);
				}
			}

			// set events
			Scroller.onValueChanged.AddListener(OnScrollerValueChange);

			// Each handler added here is removed in HideWindow, so handlers do not pile up when
			// the window is opened again.
			if (CloseButton != null) 	{ CloseButton.onClick.AddListener(OnCloseClick); }

			if (ChestTabButton != null)	{ ChestTabButton.OnClickEvent += OnChestTabClicked; }
			if (OfferTabButton != null)	{ OfferTabButton.OnClickEvent += OnOfferTabClicked; }
			if (DiamondTabButton != null) { DiamondTabButton.OnClickEvent += OnDiamondTabClicked; }
			if (CoinTabButton != null) { CoinTabButton.OnClickEvent += OnCoinTabClicked; }
		}

		protected override void HideWindow()
		{
			base.HideWindow();

			// reset events
			Scroller.onValueChanged.RemoveListener(OnScrollerValueChange);

			if (CloseButton != 	null) 	{ CloseButton.onClick.RemoveListener(OnCloseClick); }

			if (ChestTabButton != 	null)	{ ChestTabButton.OnClickEvent -= OnChestTabClicked; }
			if (OfferTabButton != 	null)	{ OfferTabButton.OnClickEvent -= OnOfferTabClicked; }
			if (DiamondTabButton != null) { DiamondTabButton.OnClickEvent -= OnDiamondTabClicked; }
			if (CoinTabButton != null) { CoinTabButton.OnClickEvent -= OnCoinTabClicked; }


			if (OfferManager.Instance)
			{
				// Detaches DeactivateShopPart from the special offer timer's expiry signal so a
				// hidden shop no longer reacts to it.
				OfferManager.SpecialOfferTimerRef.OnTimerExpiredSignal.RemoveListener(DeactivateShopPart);
				OfferManager.Instance.Shop = null;
			}
		}

		public override void HandleGameEvent(string eventID, out bool stopPropagation, object param = null)
		{
			// Set for every event, whether or not it is handled.
			stopPropagation = true;
			if (eventID == SingleRewardWindowController.GameEventID)
			{
				FreeOfferTimer.ResetTimer();
			}
			else if (eventID == SelectShopStash.SelectEventID)
			{
				// Unboxes param as int, so a null or non-int param throws. Only the value 1 jumps
				// to the coins section.
				if ((int)param == 1)
				{
					SelectTab(Tab.Coins, true);
				}
			}
		}

		public override void PrepareToOpenWindow(object context)
		{
			// reset
			_activeTab					= Tab.Undefined;
			// Both resets matter because SelectTab returns early when the tab equals _activeTab or
			// a scroll is running.
			_scrollingToTab				= false;

			var tab = DefaultTab;
			// For example, a context of Tab.Coins opens on the coins section, while null or any
			// other type falls back to DefaultTab.
			if (context is Tab)
			{
				tab = (Tab)context;
			}

			_onOpenedScrollToTab 		= tab;
		}

		public override void OnWindowOpened()
		{
			base.OnWindowOpened();

			// The scroller is enabled only while the window is open; OnWindowClosed disables it.
			Scroller.enabled 			= true;

			SelectTab(_onOpenedScrollToTab, true);

			// firebase
			FirebaseManager.LogNewScreen(WindowID.Shop.ToString(), FirebaseManager.PuppetScreenClass.Menu);
		}

		public override void OnWindowClosed(bool onPreload)
		{
			base.OnWindowClosed(onPreload);

			Scroller.enabled 			= false;
		}

		public void OpenPlayerCardOffer(int index)
		{
		    // notification
		    var wd = WindowMgr.OpenWindow(WindowID.OfferPlayer, GetOpenedWindowDetail(), index, ClosePlayerOffer);
            // The reference is kept so UpdateOffer can close this window if the offers run out;
            // ClosePlayerOffer clears it.
            playerOfferwindow = wd.WindowController as OfferPlayerWindowController;
		}

		private void ClosePlayerOffer(WindowReturnData windowReturnData)
		{
            // A null result or any other currency leaves the tab unchanged, while coins or
            // diamonds jump to the matching section.
            CurrencyAmount currencyAmount = windowReturnData.Result as CurrencyAmount;
            playerOfferwindow = null;
            if (currencyAmount != null)
            {
                switch (currencyAmount.ID)
                {
                    case CurrencyID.Coins:
                        SelectTab(Tab.Coins, true);
                        break;
                    case CurrencyID.Diamonds:
                        SelectTab(Tab.Diamonds, true);
                        break;
                    default:
                        break;
                }

            }
        }

		// gui manager

		public void SelectTab(Tab tab, bool scroll)
		{
			// A request made while an animated scroll is running is dropped, not queued, so a tab
			// click during the animation is ignored.
			if (_activeTab == tab || _scrollingToTab)
			{
				return;
			}

			_activeTab = tab;


			// Each case scrolls only when asked to and when its root exists, then turns on exactly
			// its own button and turns off the rest.
			switch (tab)
			{
				case Tab.Chests:
					if (scroll && ChestsRootObject != null)
					{
						ScrollToObject(ChestsRootObject);
					}

					if (ChestTabButton != null)		 ChestTabButton.State 	= true;
					if (DiamondTabButton != null) 	 DiamondTabButton.State 	= false;
					if (OfferTabButton != null)	 	 OfferTabButton.State 	= false;
					if (CoinTabButton != null) 		 CoinTabButton.State 	= false;
					if (ShieldTabButton != null) 	 ShieldTabButton.State 	= false;
					break;
				
				case Tab.Offers:
					if (scroll && OffersRootObject != null)
					{
						ScrollToObject(OffersRootObject);
					}

					if (ChestTabButton != null)	 	 ChestTabButton.State 	= false;
					if (DiamondTabButton != null)	 DiamondTabButton.State 	= false;
					if (OfferTabButton != null) 	 OfferTabButton.State 	= true;
					if (CoinTabButton != null) 		 CoinTabButton.State 	= false;
					if (ShieldTabButton != null) 	 ShieldTabButton.State 	= false;
					break;
				
				case Tab.Diamonds:
					if (scroll && DiamondsRootObject != null)
					{
						ScrollToObject(DiamondsRootObject);
					}

					if (ChestTabButton != null)	 	 ChestTabButton.State 	= false;
					if (DiamondTabButton != null) 	 DiamondTabButton.State 	= true;
					if (OfferTabButton != null)  	 OfferTabButton.State 	= false;
					if (CoinTabButton != null) 		 CoinTabButton.State 	= false;
					if (ShieldTabButton != null) 	 ShieldTabButton.State 	= false;
					break;

			    case Tab.Coins:
			        if (scroll && CoinsRootObject != null)
			        {
			            ScrollToObject(CoinsRootObject);
			        }

			        if (ChestTabButton != null)     ChestTabButton.State    = false;
			        if (DiamondTabButton != null)   DiamondTabButton.State  = false;
			        if (OfferTabButton != null)     OfferTabButton.State    = false;
			        if (CoinTabButton != null)      CoinTabButton.State     = true;
			        if (ShieldTabButton != null)    ShieldTabButton.State   = false;
			        break;
				
				default:
					throw new ArgumentOutOfRangeException("tab");
			}
		}

		// events

		private void OnCloseClick()
		{
			// Example: with SHOP_CHANCE at 30, the threshold is 0.3, so about 70% of closes try
			// the special offer and the rest try the cross promo. In either branch the window
			// closes afterwards, whether or not anything opened.
			if (Random.Range(0f, 1f) > GlobalData.StatsData.SHOP_CHANCE / 100f)
			{
				// coin shop
				if (OfferManager.Instance.RewardTimerRunning)
				{
					RewardPack rewardPack = OfferManager.Instance.GetNewActualOffer();
					if (rewardPack != null)
					{
						// Opens only while the reward timer runs and a pack is actually returned.
						WindowMgr.OpenWindow(WindowID.SpecialOffer, GetOpenedWindowDetail(), rewardPack, null);
					}
				}
			}
			else
			{
				// cross promo
				CrossPromoRecord	crossPromoRecord = PlayfabManager.Instance.CrossPromo.GetActualCrossPromo();
				if (crossPromoRecord != null)
				{
					WindowMgr.OpenWindowOnRoot(WindowID.CrossPromo, crossPromoRecord);
				}
			}

			// close
			CloseWindow();
		}

		//  ----> scroller helper

		private void OnScrollerValueChange(Vector2 pos)
		{
			// Ignores value changes caused by the coroutine's own movement, so tabs do not flicker
			// mid-animation.
			if (_scrollingToTab)
			{
				return;
			}

			// Sections are tested in a fixed order (chests, diamonds, coins, offers) and the first
			// match wins. Scrolling is off because the view is already at that section.
			const float maxDist = 1f;

			// chests
			if (Vector2.Distance(PageChangeDetector.transform.position, ChestsRootObject.position) < maxDist)
            {
	            SelectTab(Tab.Chests, false);
            }
            // diamonds
			else if (Vector2.Distance(PageChangeDetector.transform.position, DiamondsRootObject.position) < maxDist)
			{
				SelectTab(Tab.Diamonds, false);
			}
            // coins
			else if (Vector2.Distance(PageChangeDetector.transform.position, CoinsRootObject.position) < maxDist)
			{
				SelectTab(Tab.Coins, false);
			}
            // offers
            else if (Vector2.Distance(PageChangeDetector.transform.position, OffersRootObject.position) < maxDist)
            {
                SelectTab(Tab.Offers, false);
            }
        }

		//  ----> button callbacks

		private void OnChestTabClicked()
		{
			SelectTab(Tab.Chests, true);
		}

		private void OnOfferTabClicked()
		{
			SelectTab(Tab.Offers, true);
		}

		private void OnDiamondTabClicked()
		{
			SelectTab(Tab.Diamonds, true);
		}

		private void OnCoinTabClicked()
		{
			SelectTab(Tab.Coins, true);
		}

		// offer handlers

		private void DeactivateShopPart()
		{
			if (OfferTabButton != null)
			{
				OfferTabButton.gameObject.SetActive(false);
			}

			if (OffersRootObject != null)
			{
				OffersRootObject.gameObject.SetActive(false);
			}
		}

		// sub routines

		private void ScrollToObject(RectTransform selectedObject)
		{
			// Forces a layout pass so the positions measured below are current.
			Canvas.ForceUpdateCanvases();

			// Both points are converted into the scroller's local space. Example: a section 300
			// units below the content panel's pivot gives pos.y = 300. Only y is replaced in the
			// target, so x stays where it is.
			Vector2 pos =
				(Vector2)Scroller.transform.InverseTransformPoint(ContentPanel.position)
				- (Vector2)Scroller.transform.InverseTransformPoint(selectedObject.position);

			// Prevents two coroutines from driving the panel at once.
			if (_scrollCoroutine != null)
			{
				StopCoroutine(_scrollCoroutine);
			}
			_scrollCoroutine = StartCoroutine(ScrollTowardsTheCard(ContentPanel.anchoredPosition.WithY(pos.y)));
		}

		private IEnumerator ScrollTowardsTheCard(Vector2 to)
		{
			// Waits half a second of scaled time before moving.
			yield return new WaitForSeconds(0.5f);
			// Pulls the normalized position back into range, because the loop below stops as soon
			// as it leaves 0..1. A value below 0 becomes 0.1 and a value above 1 becomes 1.
			if (Scroller.verticalNormalizedPosition < 0)
			{
				Scroller.verticalNormalizedPosition = 0.1f;
			}
			if (Scroller.verticalNormalizedPosition > 1)
			{
				Scroller.verticalNormalizedPosition = 1;
			}

			// Each frame moves the panel at most ScrollSpeed × unscaled delta until it is within 1
			// unit of the target, or stops early if the normalized position leaves 0..1. The flag
			// is cleared either way.
			while (Vector2.Distance(ContentPanel.anchoredPosition, to) > 1)
			{
				_scrollingToTab = true;
				if (Scroller.verticalNormalizedPosition < 0 || Scroller.verticalNormalizedPosition > 1)
				{
					break;
				}
				ContentPanel.anchoredPosition = Vector2.MoveTowards(ContentPanel.anchoredPosition, to, ScrollSpeed * Time.unscaledDeltaTime);

				yield return null;
			}

			_scrollingToTab = false;
		}
    }


    /// <summary>
    /// Holds per-rarity card offer limits: the maximum number of cards and how many of them may be
    /// free.
    /// </summary>
    public struct LimitsCardsOffers
    {
        public int Rarity;
        public int MaxCards;
        public int MaxFreeCards;

        public LimitsCardsOffers(int rarity, int maxCards, int maxFreeCards)
        {
            Rarity = rarity;
            MaxCards = maxCards;
            MaxFreeCards = maxFreeCards;
        }

        /// <summary>
        /// Rarity 0 is checked against the common counter and 1 against the rare counter; any other
        /// rarity returns false. Example: with MaxFreeCards 3, a count of 2 gives true and a count
        /// of 3 gives false.
        /// </summary>
        public bool IsLeftFreeCard() {

            switch (Rarity) {
                case 0:
                    return GlobalData.ApplicationData.FreeCommonCardGot < MaxFreeCards;
                case 1:
                    return GlobalData.ApplicationData.FreeRareCardGot < MaxFreeCards;
                default:
                    return false;
            }
        }
    }
}
