using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Mobile;
using Assets.Scripts.Mobile.Purchasing;
using DorlaVia.Adverts.MockAds;
using DorlaVia.Purchasing;
using DorlaVia.Server.Playfab;
using Firebase.Analytics;
using Host;
using PlayFab;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class AdsAndPurchasesTests : EngineTest
    {
        /// <summary>
        /// Id of the player that Wallet creates; the asserts read this player's server balance.
        /// </summary>
        private string _player;
        /// <summary>
        /// The server's coin balance read at login, the baseline that every wallet assertion adds
        /// to.
        /// </summary>
        private int _coins;

        /// <summary>
        /// The wallet as the game holds it once loaded: the player logged in on the server and the
        /// main Currency built from the server's coins.
        /// </summary>
        private Currency Wallet()
        {
            // Login and the mirrored wallet scripts come before the balance is read, and
            // Currencies is filled before MakeWallet runs, so the wallet starts at exactly _coins.
            _player = PlayFabServer.CreatePlayer();
            PlayFabServer.LoginAs(_player);
            ServerScene.MirrorWalletScripts();
            _coins = PlayFabServer.GetCurrency(_player, "CN");
            PlayfabManager.Currencies = new Dictionary<string, int> { { "CN", _coins } };
            return Scenes.MakeWallet();
        }

        /// <summary>The mock provider (a video and an interstitial) under the game's ad manager.</summary>
        private static MockRewardedVideoAds MockAds(out AdsManager manager)
        {
            // The components are added to inactive objects, which are switched on afterwards, so
            // under Unity's rules their enable-time code runs only once the whole provider and the
            // manager's Adverts link are in place.
            var provider = new GameObject("MockAds");
            provider.SetActive(false);
            var video = provider.AddComponent<MockRewardedVideoAds>();
            provider.AddComponent<MockInterstitialAds>();
            var adverts = provider.AddComponent<MockAdverts>();
            provider.SetActive(true);
            var managerObject = new GameObject("AdsManager");
            managerObject.SetActive(false);
            manager = managerObject.AddComponent<AdsManager>();
            manager.Adverts = adverts;
            managerObject.SetActive(true);
            return video;
        }

        /// <summary>A chest's gift card offering 50 coins for a video, shown once a video is ready.</summary>
        private RewardVideoGiftCard GiftCard(AdsManager ads, out List<GameObject> spawned)
        {
            // Waits up to 1000 frames for the mock to report a loaded video; if it never does, the
            // assert fails the test.
            Assert.True(StandIn.RunUntil(() => ads.IsRewardedVideoReady, 1000));
            // The card stays inactive while its button, display, prefab and spawn listener are
            // wired, and it is activated last.
            var card = Scenes.Inactive<RewardVideoGiftCard>("GiftCard");
            card.VideoButton = Scenes.Child<Button>(card, "Watch");
            card.CurrencyDisplay = ChestShopScene.Display("Display", card);
            // The offered amount is 50 coins, which the tests later find in the wallet and in the
            // spawned card's text.
            card.CurrencyDisplay.SetCurrency(CurrencyID.Coins, 50);
            // The prefab is a second, unparented display; each reward card the gift card creates
            // is reported through OnRewardCardSpawned into the returned list.
            card.CurrencyRewardCardPrefab = ChestShopScene.Display("Display", null).gameObject;
            var cards = spawned = new List<GameObject>();
            card.OnRewardCardSpawned.AddListener(cards.Add);
            card.gameObject.SetActive(true);
            return card;
        }

        [Fact]
        public void AWatchedVideoGivesTheGiftCardsCoinsOnce()
        {
            var wallet = Wallet();
            var video = MockAds(out var ads);
            List<GameObject> spawned;
            var card = GiftCard(ads, out spawned);
            Assert.True(card.VideoButton.gameObject.activeSelf);

            // A tap on Watch starts the video, so the manager no longer reports one as ready.
            card.VideoButton.onClick.Invoke();
            Assert.False(ads.IsRewardedVideoReady);
            // Calls the mock provider's reward handler by name in place of the network's
            // watched-through callback; two frames then let the reward be processed.
            Call(video, "HandleRewardVideoRewarded");
            StandIn.RunFrames(2);

            // With the server at, say, 100 coins, both the local wallet and the server must now
            // hold 150, and the card hides itself after spawning one reward card that reads "50".
            Assert.Equal(_coins + 50, wallet.GetCurrency(CurrencyID.Coins));
            Assert.Equal(_coins + 50, PlayFabServer.GetCurrency(_player, "CN"));
            Assert.Single(spawned);
            Assert.Equal("50", spawned[0].GetComponent<CurrencyDisplay>().TextField.text);
            Assert.False(card.gameObject.activeSelf);
            Assert.Contains(FirebaseAnalytics.StandInEvents, e => e.Name == "video_ad_watched" && (string)e.Parameters["context"] == "RewardedChestGift");

            // The next video's result, for another caller, gives this card nothing more.
            Assert.True(StandIn.RunUntil(() => ads.IsRewardedVideoReady, 1000));
            // A second video, shown for the DailyReward context and rewarded, must leave the coins
            // at +50 and the spawned list at one entry.
            ads.ShowRewardedVideoIfReady("DailyReward");
            Call(video, "HandleRewardVideoRewarded");
            StandIn.RunFrames(2);
            Assert.Equal(_coins + 50, wallet.GetCurrency(CurrencyID.Coins));
            Assert.Single(spawned);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void ASkippedVideoGivesNothingAndTheCardOffersTheNextVideo()
        {
            var wallet = Wallet();
            var video = MockAds(out var ads);
            List<GameObject> spawned;
            var card = GiftCard(ads, out spawned);
            var results = new List<bool>();
            // Records only the completed flag of each rewarded-video result that the manager
            // publishes.
            ads.OnRewardedVideoResultSignal.AddListener((id, completed) => results.Add(completed));

            card.VideoButton.onClick.Invoke();
            // While the video runs, the button is locked against a second tap.
            Assert.False(card.VideoButton.interactable);
            // Closing without calling the reward handler is a skipped video: it gives one false
            // result, no coins and no reward card.
            Call(video, "HandleRewardVideoClosed");

            Assert.Equal(new[] { false }, results);
            Assert.Equal(_coins, wallet.GetCurrency(CurrencyID.Coins));
            Assert.Empty(spawned);
            // The card stays open with its button usable again, but the button is hidden until the
            // manager has a new video; the test then waits up to 1000 frames for it to reappear.
            Assert.True(card.gameObject.activeSelf);
            Assert.True(card.VideoButton.interactable);
            Assert.False(card.VideoButton.gameObject.activeSelf);
            Assert.True(StandIn.RunUntil(() => card.VideoButton.gameObject.activeSelf, 1000));
            Assert.Empty(StandIn.Exceptions);
        }

        /// <summary>The store with the shop's coin bundle and its reward, and the bundle's buy button.</summary>
        private static PurchaseButton Store(out IAPManager store)
        {
            // The reward has its after-purchase window switched off and is mapped to the
            // CoinsPack1 product in the store's Rewards before the store object is enabled.
            var reward = ScriptableObject.CreateInstance<PlayfabAutoCurrencyReward>();
            reward.OpenRewardWindowAfterPurchase = false;
            var go = new GameObject("IAPManager");
            go.SetActive(false);
            store = go.AddComponent<IAPManager>();
            store.Rewards.Add(new RewardForPurchase { ProductID = new ProductID { ID = "CoinsPack1" }, Reward = reward });
            go.SetActive(true);

            // The buy button object carries RectTransform and Button from the start, because the
            // tests read the Button through GetComponent on the PurchaseButton; it is enabled only
            // after ProductID and PriceText are set.
            var buttonObject = new GameObject("Buy", typeof(RectTransform), typeof(Button));
            buttonObject.SetActive(false);
            var button = buttonObject.AddComponent<PurchaseButton>();
            button.ProductID = "CoinsPack1";
            button.PriceText = new GameObject("Price").AddComponent<Text>();
            buttonObject.SetActive(true);
            return button;
        }

        [Fact]
        public void AnUnpaidPurchaseReportsItsReasonAndGivesNothing()
        {
            var wallet = Wallet();
            var button = Store(out var store);
            // Before the store initializes, the price reads N/A and the button is locked; up to 5
            // frames are allowed for initialization to unlock it.
            Assert.Equal("N/A", button.PriceText.text);
            Assert.False(button.GetComponent<Button>().interactable);
            Assert.True(StandIn.RunUntil(() => store.Initialized, 5));
            Assert.True(button.GetComponent<Button>().interactable);
            var results = new List<PurchaseFailureReason>();
            // A successful purchase is recorded as Unknown, so only a declined payment can match
            // the expected single PaymentDeclined.
            button.OnPurchaseResult.AddListener((product, paid, reason) => results.Add(paid ? PurchaseFailureReason.Unknown : reason));

            button.GetComponent<Button>().onClick.Invoke();
            // During the purchase the store holds the product id and the button stays locked;
            // after two frames the failure clears the id, unlocks the button and leaves both
            // balances unchanged.
            Assert.Equal("CoinsPack1", store.CurrentPurchaseID);
            Assert.False(button.GetComponent<Button>().interactable);
            StandIn.RunFrames(2);

            Assert.Equal(new[] { PurchaseFailureReason.PaymentDeclined }, results);
            Assert.Null(store.CurrentPurchaseID);
            Assert.True(button.GetComponent<Button>().interactable);
            Assert.Equal(_coins, wallet.GetCurrency(CurrencyID.Coins));
            Assert.Equal(_coins, PlayFabServer.GetCurrency(_player, "CN"));
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void APaidPurchaseGivesItsRewardOnce()
        {
            // This test uses the chest shop scene's player and wallet, which start at 1020 coins,
            // instead of Wallet().
            var scene = new ChestShopScene(1020);
            var wallet = Currency.Instance;
            var button = Store(out var store);
            Assert.True(StandIn.RunUntil(() => store.Initialized, 5));
            var added = new List<long>();
            wallet.SignalOnCoinsChange.AddListener((total, amount, position) => added.Add(amount));
            var bought = new List<string>();
            PlayfabManager.Instance.OnPurchaseMade.AddListener(bought.Add);
            var paid = new List<Product>();
            button.OnPurchaseResult.AddListener((product, success, reason) => { if (success) paid.Add(product); });

            UnityPurchasing.StandInPays = true;
            button.GetComponent<Button>().onClick.Invoke();
            Assert.True(StandIn.RunUntil(() => paid.Count > 0, 5));
            // The wallet's coin-change signal must report exactly one addition, of 1000, the
            // bundle's amount.
            Assert.Equal(new long[] { 1000 }, added);
            StandIn.RunFrames(3);

            // The server validated the receipt and granted the bundle: the resync keeps the coins.
            Assert.Single(paid);
            // 1020 + 1000 = 2020 both in the scene and on the server; the extra frames let the
            // receipt check and the resync run without undoing the grant, and PlayfabManager
            // reports one CoinsPack1 purchase.
            Assert.Equal(2020, scene.Coins);
            Assert.Equal(2020, PlayFabServer.GetCurrency(scene.PlayerId, "CN"));
            Assert.Equal(new[] { "CoinsPack1" }, bought);
            Assert.True(button.GetComponent<Button>().interactable);
            Assert.Empty(StandIn.Exceptions);
        }
    }
}
