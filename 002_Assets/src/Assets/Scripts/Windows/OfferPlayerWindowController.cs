/*
 * Runs a window that sells copies of one offered card, where each further copy costs its ordinal
 * times the base rarity price, so the nth copy costs n times the price. PrepareToOpenWindow picks
 * the offer by index, loads its card and rarity limits and draws the display. Buy, BuyAll and the
 * rewarded-video or free paths then grant cards and deduct currency locally at once, and write the
 * offer back into OfferManager. Counts, paid totals and video-obtained copy ordinals build up over
 * the session and are sent to the server, a purchase signal and the piggy bank only when the
 * window closes. ShowWindow adds the button and ad listeners and HideWindow removes them.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.UI;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Extensions;
using Facebook.Unity;
using DorlaVia.Adverts;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;

namespace Assets.Scripts.Windows
{
    public class OfferPlayerWindowController : WindowControllerExtended
    {
        public Button CloseBtn;

        public Button BuyBtn;
        public CurrencyDisplay BuyBtnCurrency;
    
        public Button BuyAllBtn;
        public CurrencyDisplay BuyAllBtnCurrency;
    
        public CardController MainCard;
        public List<Image> BgCards;
    
        public TextMeshProUGUI CardLeft;
        public TextMeshProUGUI CardName;
        public TextMeshProUGUI LevelValue;
        public TextMeshProUGUI LevelText;
	
        public Button ButtonFree;
        public Button VideoButton;
        public GameObject VideoProgressBarGO;
        public Image VideoProgressBar;
    
        /// <summary>
        /// Placement ID passed to the ad manager and matched in CompletedVideo; a result for any
        /// other ID only re-enables the button.
        /// </summary>
        public string VideoRewardID = "CardOfferVideo";
        /// <summary>
        /// Ordinals of the copies obtained through video or the free button in this session,
        /// recorded after the increment in Buy and sent to the server on close; a video copy after
        /// two earlier purchases records 3.
        /// </summary>
        private List<int> indexVideobought = new List<int>();

        /// <summary>
        /// Index into OfferManager.Instance.cardOffers, given as the window content; indexes 0 and
        /// 1 also pick which video counters and analytics events are used.
        /// </summary>
        private int _index;
        private int _cardLeft;
        private CardOffer _offer;
        private Card _card;
        private CurrencyAmount _price;

        /// <summary>
        /// _nowBought counts copies taken this session and decides whether OnClose reports
        /// anything; _pricePaidLocal sums the currency spent locally, which is forwarded to the
        /// purchase signal and the piggy bank.
        /// </summary>
        private int _nowBought;
        private int _pricePaidLocal;

        /// <summary>
        /// Purchase cap and free-copy cap for the card's rarity, set in PrepareToOpenWindow;
        /// UpdateDisplay, BuyAll and ShowVideoBtn read it, so they rely on that call having run.
        /// </summary>
        private LimitsCardsOffers limits;

        /// <summary>
        /// The listeners added here are the ones HideWindow removes, so reopening the window does
        /// not stack duplicate handlers. The video button is re-enabled in case an earlier video
        /// attempt left it disabled.
        /// </summary>
        protected override void ShowWindow() {
            base.ShowWindow();
            if (CloseBtn)
                CloseBtn.onClick.AddListener(OnClose);
            if (BuyBtn)
                BuyBtn.onClick.AddListener(Buy);
            if (BuyAllBtn)
                BuyAllBtn.onClick.AddListener(BuyAll);
            if (VideoButton) {
                VideoButton.onClick.AddListener(UseVideoBuy);
                VideoButton.interactable = true;
            }
            if (ButtonFree)
                ButtonFree.onClick.AddListener(BuyForFree);

            if (AAdsManager.Instance)
                AAdsManager.Instance.OnRewardedVideoResultSignal.AddListener(CompletedVideo);
            if (AAdsManager.Instance)
                AAdsManager.Instance.OnRewardedVideoAvailabilityChangeSignal.AddListener(ShowVideoBtn);
        }

        protected override void HideWindow() {
            base.HideWindow();
            if (CloseBtn)
                CloseBtn.onClick.RemoveListener(OnClose);
            if (BuyBtn)
                BuyBtn.onClick.RemoveListener(Buy);
            if (BuyAllBtn)
                BuyAllBtn.onClick.RemoveListener(BuyAll);
            if (VideoButton)
                VideoButton.onClick.RemoveListener(UseVideoBuy);
            if (ButtonFree)
                ButtonFree.onClick.RemoveListener(BuyForFree);

            if (AAdsManager.Instance)
                AAdsManager.Instance.OnRewardedVideoResultSignal.RemoveListener(CompletedVideo);
            if (AAdsManager.Instance)
                AAdsManager.Instance.OnRewardedVideoAvailabilityChangeSignal.RemoveListener(ShowVideoBtn);
        }

        /// <summary>
        /// Only a completed video for VideoRewardID grants a copy through Buy(true, false); for
        /// offer 0 it also counts and saves the video use first. The button is made interactable
        /// again on every outcome, failures included.
        /// </summary>
        void CompletedVideo(string ID, bool complete) {
            if (complete && ID == VideoRewardID) {
                if (_index == 0) {
                    GlobalData.ApplicationData.UsedVideoAdCardOffer++;
                    GlobalData.ApplicationData.Save();

                    if (GlobalData.ApplicationData.UsedVideoAdCardOffer < GlobalData.ApplicationData.MaxUseVideoAdCardOffer) {
                        VideoButton.interactable = true;
                    }
                }
                Singleton<PlayfabManager>.Instance.LogUseVideoReward();
                Buy(true, false);
            }
            VideoButton.interactable = true;
        }

        /// <summary>
        /// Disables the button while the ad runs so it cannot be pressed twice, and asks PlayFab to
        /// skip the resync that would run when the app resumes after the ad. If no ad is ready, the
        /// failed result sent to CompletedVideo only re-enables the button.
        /// </summary>
        void UseVideoBuy() {
            VideoButton.interactable = false;
            Singleton<PlayfabManager>.Instance.PreventNextResyncOnUnpause();
            if (!AAdsManager.Instance.ShowRewardedVideoIfReady(VideoRewardID)) {
                CompletedVideo(VideoRewardID, false);
            }
        }

        private void Start() {
        }

        /// <summary>
        /// Recomputes remaining copies and prices from the offer's numBought. The single-copy price
        /// is the next copy's ordinal times the base price, e.g. base 10 with 2 bought shows 30.
        /// </summary>
        private void UpdateDisplay() {
            int maxCards = limits.MaxCards;
            _price = GetPrice(_card.Definition.Rarity);
            _cardLeft = maxCards - _offer.numBought;
            CardLeft.text = _cardLeft.ToString();
            BuyBtnCurrency.SetCurrency(new CurrencyAmount(_price.ID, _price.Value * (_offer.numBought + 1)));
            // The sum of k*price for k = 1..n is (n + n(n-1)/2) * price; the buy-all price is that
            // total for all copies minus the total already bought. With maxCards 5, numBought 2
            // and base 10: (15 - 3) * 10 = 120, i.e. 30 + 40 + 50.
            float allCopiesPrice = (maxCards + 0.5f * maxCards * (maxCards - 1)) * _price.Value;
            float boughtCopiesPrice = (_offer.numBought + 0.5f * _offer.numBought * (_offer.numBought - 1)) * _price.Value;
            BuyAllBtnCurrency.SetCurrency(new CurrencyAmount(_price.ID, (long) (allCopiesPrice - boughtCopiesPrice)));

            // Buy-all is shown only when at least two copies remain; with none left, every
            // purchase button, video and free included, is hidden.
            if (_cardLeft > 0) {
                BuyBtn.gameObject.SetActive(true);
                if (_cardLeft > 1) {
                    BuyAllBtn.gameObject.SetActive(true);
                }
                else {
                    BuyAllBtn.gameObject.SetActive(false);
                }
            }
            else {
                BuyBtn.gameObject.SetActive(false);
                BuyAllBtn.gameObject.SetActive(false);
                if (VideoButton) {
                    VideoButton.gameObject.SetActive(false);
                }
                if (ButtonFree) {
                    ButtonFree.gameObject.SetActive(false);
                }
            }
            MainCard.InAlbum = false;
            MainCard.LinkCard(_offer.cardID);
            if (MainCard.View.ShadowImage)
                MainCard.View.ShadowImage.gameObject.SetActive(false);
            MainCard.Interactable = false;
            for (int i = 0; i < BgCards.Count; i++) {
                BgCards[i].sprite = LeveledCardPresets.Instance.GetBackgroundSprite(_card.Definition.Rarity, _card.Definition.IsTaunt());
            }
            
            // Passes true so the video button's visibility depends only on limits, ad readiness
            // and the copies remaining.
            ShowVideoBtn(true);
        }

        /// <summary>
        /// The buy cap comes from OfferManager's per-rarity table, indexed by the enum value. Only
        /// Common and Rare get a free-copy cap from application data; every other rarity gets 0.
        /// </summary>
        public static LimitsCardsOffers GetLimits(PlayerRarityTag player) {
            LimitsCardsOffers limits = new LimitsCardsOffers();
            int rairyInt = (int) player;

            int maxCards = OfferManager.Instance.BuyCardLimitsByRarity[rairyInt];
            int maxFreeCards = 0;
            switch (rairyInt) {
                case (int) PlayerRarityTag.Common:
                    maxFreeCards = GlobalData.ApplicationData.FreeMaxCommonCard;
                    break;
                case (int) PlayerRarityTag.Rare:
                    maxFreeCards = GlobalData.ApplicationData.FreeMaxRareCard;
                    break;
            }

            limits.MaxFreeCards = maxFreeCards;
            
            return new LimitsCardsOffers(rairyInt, maxCards, maxFreeCards);
        }
        

        /// <summary>
        /// Maps a rarity to its configured base card price; any rarity outside the four listed
        /// falls back to the common price.
        /// </summary>
        public static CurrencyAmount GetPrice(PlayerRarityTag player) {
            switch (player) {
                case PlayerRarityTag.Common:
                    return Currency.GetPrice(PriceNames.CommonCardPrice);
                case PlayerRarityTag.Rare:
                    return Currency.GetPrice(PriceNames.RareCardPrice);
                case PlayerRarityTag.Epic:
                    return Currency.GetPrice(PriceNames.EpicCardPrice);
                case PlayerRarityTag.Legendary:
                    return Currency.GetPrice(PriceNames.LegendaryCardPrice);
                default:
                    return Currency.GetPrice(PriceNames.CommonCardPrice);
            }
        }

        public void OnClose() {
            OnClose(null);
        }

        /// <summary>
        /// Reports this session's purchases before closing: the server gets the offer index, copy
        /// count and video ordinals, while the local signal and the piggy bank get the currency
        /// paid. When _price is set, priceTemp is passed to CloseWindow; it is null on a normal
        /// close and the base price when funds ran short.
        /// </summary>
        private void OnClose(CurrencyAmount priceTemp) {
            if (_nowBought > 0) {
                //Global
                Singleton<PlayfabManager>.Instance.BuyCardSpecialOfferServer(_index, _nowBought, indexVideobought.ToArray());
                //Local
                Singleton<PlayfabManager>.Instance.OnShopCardBought.Dispatch(_card.ID, _pricePaidLocal);
                Singleton<PiggyBankManager>.Instance.AddCoinsLimited(_pricePaidLocal, true);

                //Reset
                _pricePaidLocal = 0;
            }
            if (_price != null) {
                base.CloseWindow(priceTemp);
            }
            else {
                base.CloseWindow();
            }
        }

        private void BuyForFree() {
            Buy(false, true);
        }

        private void Buy() {
            Buy(false,false);
        }

        /// <summary>
        /// Buys one copy. Video and free purchases skip the balance check; a paid one needs at
        /// least the next copy's price.
        /// </summary>
        private void Buy(bool buyVideo, bool buyForFree) {
            if (buyVideo || buyForFree || Currency.Instance.GetCurrency(_price.ID) >= (_price.Value * (_offer.numBought + 1))) {
                if(_index==1 && buyVideo)
                    FirebaseManager.LogVideoAdWatch(FirebaseManager.VideoAdWatchContext.FreeRareCard_Instant);
                FirebaseManager.LogVirtualCurrencySpend(FirebaseManager.CurrencySpendContext.ShopCard, "card_"+_offer.cardID, _price.ID, _price.Value * (_offer.numBought + 1));
                FirebaseManager.LogCardPurchase(_offer.cardID.ToString(), (int)(_price.Value * (_offer.numBought + 1)));
                // The count is raised before the spend, so price * numBought below equals the
                // amount just checked: with 1 bought and base 10, 20 is checked and 20 is spent.
                _offer.numBought++;
                if (buyVideo || buyForFree) {
                    indexVideobought.Add(_offer.numBought);
                    AddFreeCardsUsed(_card);
                }
                _nowBought++;
                // Writes the updated offer back into the manager's list so the signal dispatched
                // below and any other readers see the new count.
                OfferManager.Instance.cardOffers[_index] = _offer;

                Assets.Scripts.Objects.LeveledCards.CardAmount amount = new Assets.Scripts.Objects.LeveledCards.CardAmount(_card.ID, 1);
                CardUtils.UnlockAndAddCards(new List<Assets.Scripts.Objects.LeveledCards.CardAmount>{amount}, true);

                if (buyVideo) {
                    if (_index == 0) {
                        FirebaseManager.LogVideoAdWatch(FirebaseManager.VideoAdWatchContext.FreeCommonCard);
                    }
                }
                else if (buyForFree) {
                    GlobalData.ApplicationDS.Save();
                }
                else {
                    // The piggy bank's suppression flag is held during the local spend; the amount
                    // paid reaches the piggy bank later, in OnClose.
                    Singleton<PiggyBankManager>.Instance.IsSupressedSemaphor = true;
                    Currency.Instance.SpendCurrencyLocal(_price.ID, _price.Value * _offer.numBought);
                    _pricePaidLocal += Convert.ToInt32(_price.Value * _offer.numBought);
                    Singleton<PiggyBankManager>.Instance.IsSupressedSemaphor = false;
                }

                UpdateDisplay();
                
                OfferManager.Instance.SignalOnUpdateOffers.Dispatch();
            }
            else {
                // Not enough currency: closes the window and passes on the base price.
                OnClose(_price);
            }
        }

        /// <summary>
        /// Counts a free copy against the per-rarity free allowance; rarities other than Common and
        /// Rare are not counted.
        /// </summary>
        private void AddFreeCardsUsed(Card card) {
            switch (card.Definition.Rarity) {
                case PlayerRarityTag.Common:
                    GlobalData.ApplicationData.FreeCommonCardGot++;
                    break;
                case PlayerRarityTag.Rare:
                    GlobalData.ApplicationData.FreeRareCardGot++;
                    break;
            }
        }

        /// <summary>
        /// Buys every remaining copy for the same remainder total that UpdateDisplay shows, and
        /// only when the balance is strictly greater than it; otherwise it closes with the base
        /// price.
        /// </summary>
        private void BuyAll() {
            int maxCards = limits.MaxCards;
            float allCopiesPrice = (maxCards + 0.5f * maxCards * (maxCards - 1)) * _price.Value;
            float boughtCopiesPrice = (_offer.numBought + 0.5f * _offer.numBought * (_offer.numBought - 1)) * _price.Value;
            long remainingPrice = (long) (allCopiesPrice - boughtCopiesPrice);
            if (Currency.Instance.GetCurrency(_price.ID) > remainingPrice) {
                FirebaseManager.LogVirtualCurrencySpend(FirebaseManager.CurrencySpendContext.ShopCard, "card_all_" + _offer.cardID, _price.ID, remainingPrice);
                FirebaseManager.LogCardPurchase("all_"+_offer.cardID, (int)remainingPrice);
                // copiesLeft must be taken before numBought is set to the cap, because it is both
                // the card amount granted and the amount added to _nowBought.
                int copiesLeft = maxCards - _offer.numBought;
                _offer.numBought = maxCards;
                _nowBought += copiesLeft;
                OfferManager.Instance.cardOffers[_index] = _offer;

                Assets.Scripts.Objects.LeveledCards.CardAmount amount = new Assets.Scripts.Objects.LeveledCards.CardAmount(_card.ID, copiesLeft);
                CardUtils.UnlockAndAddCards(new List<Assets.Scripts.Objects.LeveledCards.CardAmount>{amount}, true);
                Singleton<PiggyBankManager>.Instance.IsSupressedSemaphor = true;
                Currency.Instance.SpendCurrencyLocal(_price.ID, remainingPrice);
                _pricePaidLocal += Convert.ToInt32(remainingPrice);
                Singleton<PiggyBankManager>.Instance.IsSupressedSemaphor = false;
                
                UpdateDisplay();
                
                OfferManager.Instance.SignalOnUpdateOffers.Dispatch();
            }
            else {
                OnClose(_price);
            }
        }

        /// <summary>
        /// Converts content to the offer index, clears the session counters and video ordinals, and
        /// loads the offer, card and limits before the first UpdateDisplay.
        /// </summary>
        public override void PrepareToOpenWindow(object content)
        {
            _index = Convert.ToInt32(content);

            _nowBought = 0;
            _pricePaidLocal = 0;
            _offer = OfferManager.Instance.cardOffers[_index];
            _card = Card.GetCachedCard(_offer.cardID);
            limits = GetLimits(_card.Definition.Rarity);

            if (indexVideobought != null) {
                indexVideobought.Clear();
            }
            else {
                indexVideobought = new List<int>();
            }

            UpdateDisplay();
        }

        /// <summary>
        /// Also serves as the ad-availability listener. The free button is always hidden here; the
        /// video button appears only for Common or Rare cards with free copies still allowed, an ad
        /// ready, copies remaining, video ads enabled and show true.
        /// </summary>
        void ShowVideoBtn(bool show) {
            if (VideoButton) {
                if (ButtonFree) {
                    ButtonFree.gameObject.SetActive(false);
                }
                bool commonCardLimit = limits.Rarity == (int) PlayerRarityTag.Common && limits.IsLeftFreeCard() && AAdsManager.Instance.IsRewardedVideoReady && _cardLeft>0;
                bool rareCardLimit = limits.Rarity == (int)PlayerRarityTag.Rare && limits.IsLeftFreeCard() && AAdsManager.Instance.IsRewardedVideoReady && _cardLeft > 0;
                if ((commonCardLimit || rareCardLimit) && !GlobalData.ApplicationData.VideoAdsOff && show) {
                    VideoButton.gameObject.SetActive(true);
                }
                else {
                    VideoButton.gameObject.SetActive(false);
                }
            }
        }
    }
}
