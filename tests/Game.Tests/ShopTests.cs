using System;
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Graphic.Offers;
using Assets.Scripts.Graphic.Rewards;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Mobile;
using Assets.Scripts.Timers;
using Assets.Scripts.Windows;
using DorlaVia.Purchasing;
using DorlaVia.Server.Playfab;
using DorlaVia.Timer;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using Host;
using PlayFab;
using PlayFab.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;
using static Game.Tests.ChestShopScene;

namespace Game.Tests
{
    public class ShopTests : EngineTest
    {
        public ShopTests(ITestOutputHelper output) : base(output)
        {
        }

        /// <summary>The shop window: its scroller, the four sections, the free coin offer and the first card offer.</summary>
        internal static NewShopWindowController ShopWindow()
        {
            return Window<NewShopWindowController>(WindowID.Shop, w =>
            {
                w.Scroller = Scenes.Child<ScrollRect>(w, "Scroller");
                w.ContentPanel = Scenes.Child<RectTransform>(w.Scroller, "Content");
                w.PageChangeDetector = Scenes.Child<RectTransform>(w, "PageChangeDetector");
                w.ChestsRootObject = Scenes.Child<RectTransform>(w.ContentPanel, "Chests");
                w.OffersRootObject = Scenes.Child<RectTransform>(w.ContentPanel, "Offers");
                w.DiamondsRootObject = Scenes.Child<RectTransform>(w.ContentPanel, "Diamonds");
                w.CoinsRootObject = Scenes.Child<RectTransform>(w.ContentPanel, "Coins");
                // The object is created inactive so that every field is wired before it is
                // enabled. Its Awake and OnEnable then see them set.
                w.FreeOfferTimer = Scenes.Inactive<FreeOfferTimerController>("FreeOffer", w.CoinsRootObject);
                w.FreeOfferTimer.GetRewardButton = Scenes.Child<Button>(w.FreeOfferTimer, "Get");
                w.FreeOfferTimer.TimerButton = Part(w.FreeOfferTimer, "Timer");
                w.FreeOfferTimer.RemainingTimeText = Scenes.Child<TextMeshProUGUI>(w.FreeOfferTimer, "Time");
                w.FreeOfferTimer.CurrencyText = Display("Amount", w.FreeOfferTimer);
                w.FreeOfferTimer.gameObject.SetActive(true);
                var cardOffer = Scenes.Child<CardBuyOffer>(w.OffersRootObject, "CardOffer0");
                cardOffer.BuyButton = Scenes.Child<Button>(cardOffer, "Buy");
                cardOffer.CardController = Scenes.Child<SimpleCardControler>(cardOffer, "Card");
                cardOffer.PriceDisplay = Display("Price", cardOffer);
                cardOffer.Shadow = Scenes.Child<Image>(cardOffer, "Shadow");
                cardOffer.Label = Part(cardOffer, "SoldOut");
                w.CloseButton = Scenes.Child<Button>(w, "Close");
            });
        }

        private static void OfferPlayerWindow()
        {
            Window<OfferPlayerWindowController>(WindowID.OfferPlayer, w =>
            {
                w.CloseBtn = Scenes.Child<Button>(w, "Close");
                w.BuyBtn = Scenes.Child<Button>(w, "Buy");
                w.BuyBtnCurrency = Display("BuyPrice", w);
                w.BuyAllBtn = Scenes.Child<Button>(w, "BuyAll");
                w.BuyAllBtnCurrency = Display("BuyAllPrice", w);
                w.MainCard = Scenes.Child<CardController>(w, "Card");
                w.MainCard.View = w.MainCard.gameObject.AddComponent<CardView>();
                w.CardLeft = Scenes.Child<TextMeshProUGUI>(w, "Left");
            });
        }

        /// <summary>A new offer period, as the server starts it: the day's card offer and the period's countdown.</summary>
        private static void NewPeriod(ChestShopScene scene)
        {
            // 86400 seconds is one day. The period's countdown must be running right after this.
            scene.Answer("ResetPeriodData", args => PlayFabSimpleJson.DeserializeObject("{\"Cards\":[{\"id\":\"Troll_0\",\"amount\":0}],\"TimeRemaining\":86400}"));
            Singleton<PlayfabManager>.Instance.ResetPlayerPeriodData();
            // The reset is applied over the next frames. The assertions that follow rely on them.
            StandIn.RunFrames(2);
        }

        [Fact]
        public void DailyCardOfferSellsItsCardsAndRefusesWithoutCoins()
        {
            // With 350 coins the first two copies fit (350 - 100 - 200 = 50) and the third, at
            // 300, does not.
            var scene = new ChestShopScene(350);
            ShopWindow();
            OfferPlayerWindow();
            var bought = new List<JsonObject>();
            // Only one call is expected for the whole visit, carrying the offer index and the
            // total bought (2). There is not one call per copy.
            scene.Answer("BuyCardSpecialOffer", args => { bought.Add(args); return new JsonObject { { "valid", true } }; });
            NewPeriod(scene);
            Assert.Equal(CardID.Troll_0, OfferManager.Instance.cardOffers[0].cardID);
            Assert.Equal(TimerController.TimerState.Running, OfferManager.PeriodTimerRef.State);

            // The shop is kept once: showing it again only changes its tab.
            scene.WindowExt.ShowShop(NewShopWindowController.Tab.Chests);
            StandIn.RunFrames(2);
            scene.WindowExt.ShowShop(NewShopWindowController.Tab.Offers);
            StandIn.RunFrames(2);
            // Showing the shop twice leaves one window open, not two.
            Assert.Single(scene.Windows.OpenedWindows);
            var shop = Opened<NewShopWindowController>(WindowID.Shop);
            var cardOffer = shop.OffersRootObject.GetComponentInChildren<CardBuyOffer>();
            Assert.Equal("100", cardOffer.PriceDisplay.TextField.text);
            Assert.True(Tap(cardOffer.BuyButton));
            StandIn.RunFrames(2);
            var offer = Opened<OfferPlayerWindowController>(WindowID.OfferPlayer);

            // The first copy costs the common card price, the next one twice that.
            Assert.True(Tap(offer.BuyBtn));
            Assert.Equal(250, scene.Coins);
            Assert.Equal(1, Card.GetCachedCard(CardID.Troll_0).Data.NumOfCardsOwned);
            Assert.True(Tap(offer.BuyBtn));
            Assert.Equal(50, scene.Coins);
            Assert.Equal(2, Card.GetCachedCard(CardID.Troll_0).Data.NumOfCardsOwned);

            // The third (300) is more than the wallet holds: the window closes to the coin shop.
            Assert.True(Tap(offer.BuyBtn));
            StandIn.RunFrames(3);
            // A refused purchase closes the offer window without charging or counting a copy.
            Assert.Null(Opened<OfferPlayerWindowController>(WindowID.OfferPlayer));
            Assert.Equal(50, scene.Coins);
            Assert.Equal(2, Card.GetCachedCard(CardID.Troll_0).Data.NumOfCardsOwned);
            Assert.Equal(2, OfferManager.Instance.cardOffers[0].numBought);
            // The price grows by 100 with each copy bought: 100, 200, then 300 after two.
            Assert.Equal("300", cardOffer.PriceDisplay.TextField.text);
            Assert.Single(bought);
            // The arguments are compared as boxed objects, so whole numbers must be written as
            // ulong. An int literal would never equal them.
            Assert.Equal(0UL, bought[0]["Index"]);
            Assert.Equal(2UL, bought[0]["Bought"]);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void FreeCoinOfferPaysOncePerItsTimer()
        {
            var scene = new ChestShopScene(1000);
            ShopWindow();
            Window<SingleRewardWindowController>(WindowID.FreeCurrency, w =>
            {
                w.RewardDisplay = Display("Reward", w);
                w.ClaimButton = Scenes.Child<Button>(w, "Claim");
                w.VideoButton = Scenes.Child<Button>(w, "Video");
            });
            NewPeriod(scene);
            scene.WindowExt.ShowShop(NewShopWindowController.Tab.Coins);
            StandIn.RunFrames(2);
            var offer = Opened<NewShopWindowController>(WindowID.Shop).FreeOfferTimer;

            // The countdown starts when the shop is first seen; the reward waits for it.
            Assert.Equal(TimerController.TimerState.Running, offer.State);
            // The tap is refused while the countdown runs.
            Assert.False(Tap(offer.GetRewardButton));
            // One second past the hour, so the timer has expired.
            Wait(3601);
            Assert.Equal(TimerController.TimerState.Expired, offer.State);
            Assert.True(Tap(offer.GetRewardButton));
            StandIn.RunFrames(2);
            var window = Opened<SingleRewardWindowController>(WindowID.FreeCurrency);
            // 1000 + 24 = 1024 once claimed.
            Assert.Equal("24", window.RewardDisplay.TextField.text);
            Assert.True(Tap(window.ClaimButton));
            StandIn.RunFrames(2);

            Assert.Null(Opened<SingleRewardWindowController>(WindowID.FreeCurrency));
            Assert.Equal(1024, scene.Coins);
            Assert.Equal(TimerController.TimerState.Running, offer.State);
            // A claim restarts the full hour. The range allows for the frames that passed since
            // then.
            Assert.InRange(offer.GetRemainingTimeInSeconds(), 3590, 3600);
            Assert.False(Tap(offer.GetRewardButton));
            Assert.Empty(StandIn.Exceptions);
        }

        internal static void PiggyBankWindow()
        {
            Window<PiggyBankWindowController>(WindowID.PiggyBank, w =>
            {
                // The paid break button is the store's purchase button.
                w.BreakButtonPaid = Scenes.Inactive<Button>("BreakPaid", w);
                w.PurchaseButton = w.BreakButtonPaid.gameObject.AddComponent<PurchaseButton>();
                w.BreakButtonPaid.gameObject.SetActive(true);
                w.BreakButtonFree = Scenes.Child<Button>(w, "BreakFree");
                w.ClaimButton = Scenes.Child<Button>(w, "Claim");
                w.CloseButton = Scenes.Child<Button>(w, "Close");
                w.BalanceDisplay = Display("Balance", w);
                w.ClaimAmountDisplay = Display("ClaimAmount", w);
                w.RibbonFull = Part(w, "Full");
            });
        }

        [Fact]
        public void PiggyBankFillsBySpendingUpToItsCapAndBreaksForFree()
        {
            var scene = new ChestShopScene(10000);
            PiggyBankWindow();
            var claims = new List<JsonObject>();
            scene.Answer("ClaimPiggyBank", args =>
            {
                claims.Add(args);
                PlayFabServer.AddCurrency(scene.PlayerId, "CN", Convert.ToInt32(args["Balance"]));
                return new JsonObject { { "DataVersion", 1 }, { "Tier", 1 }, { "Balance", 2000 } };
            });
            var piggy = PiggyBankManager.Instance;
            Assert.Equal(20000, piggy.Capacity);
            piggy.Balance = 0;

            // Spending feeds the bank at twice the amount while it is nearly empty, at most MaxAdd a time.
            Currency.Instance.SpendCurrency(CurrencyID.Coins, 500);
            Assert.Equal(1000, piggy.Balance);
            // The balance goes from 1000 to 3000, a gain of 2000 rather than twice the 3000 spent.
            // The addition per spend is capped.
            Currency.Instance.SpendCurrency(CurrencyID.Coins, 3000);
            Assert.Equal(3000, piggy.Balance);
            Currency.Instance.AddCurrency(CurrencyID.Coins, 100);
            Assert.Equal(3000, piggy.Balance);
            piggy.Balance = 19500;
            // 19500 plus the addition would pass the 20000 capacity, so the balance stops at the
            // cap.
            Currency.Instance.SpendCurrency(CurrencyID.Coins, 1000);
            Assert.Equal(20000, piggy.Balance);
            Assert.True(piggy.IsFull);
            StandIn.RunFrames(2);
            var coins = PlayFabServer.GetCurrency(scene.PlayerId, "CN");
            // 10000 - 500 - 3000 - 1000 + 100 = 5600. The frames run before this let every spend
            // and gain reach the server.
            Assert.Equal(5600, coins);

            scene.Windows.OpenWindowOnRoot(WindowID.PiggyBank);
            StandIn.RunFrames(2);
            var window = Opened<PiggyBankWindowController>(WindowID.PiggyBank);
            Assert.True(window.RibbonFull.activeSelf);
            // A full bank hides the paid break, leaving the free one.
            Assert.False(window.BreakButtonPaid.gameObject.activeSelf);
            Assert.True(Tap(window.BreakButtonFree));
            StandIn.RunFrames(4);

            // The server pays the balance out, the wallet follows it and the bank starts again at the next tier.
            Assert.Single(claims);
            Assert.Equal(20000UL, claims[0]["Balance"]);
            // The wallet follows the server's balance, which the claim raised by the 20000 paid
            // out.
            Assert.Equal(coins + 20000, scene.Coins);
            Assert.Equal(1, piggy.CurrentTier);
            Assert.Equal(2000, piggy.Balance);
            Assert.True(Tap(window.ClaimButton));
            StandIn.RunFrames(2);
            Assert.Null(Opened<PiggyBankWindowController>(WindowID.PiggyBank));
            Assert.Equal(2000, piggy.Balance);
            // The free break is used up. A further full bank would need the paid one.
            Assert.Equal(0, piggy.FreeUsesRemaining);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void APaidPiggyBankBreakIsValidatedByTheServerPaysTheBalanceAndRestartsTheBankOnce()
        {
            var scene = new ChestShopScene(1000);
            PiggyBankWindow();
            var store = Scenes.MakeStore();
            Assert.True(StandIn.RunUntil(() => store.Initialized, 5));
            var claims = 0;
            scene.Answer("ClaimPiggyBank", args =>
            {
                claims++;
                PlayFabServer.AddCurrency(scene.PlayerId, "CN", Convert.ToInt32(args["Balance"]));
                return new JsonObject { { "DataVersion", 1 }, { "Tier", 1 }, { "Balance", 2000 } };
            });
            var piggy = PiggyBankManager.Instance;
            // Tier 1 is the second tier, which is why the tier2 item is expected in the inventory.
            piggy.CurrentTier = 1;
            piggy.Balance = 6000;
            scene.Windows.OpenWindowOnRoot(WindowID.PiggyBank);
            StandIn.RunFrames(2);
            var window = Opened<PiggyBankWindowController>(WindowID.PiggyBank);
            // The prefab hands the purchase button's validation result to the window.
            window.PurchaseButton.OnValidationResult.AddListener(window.OnPurchaseVerified);
            var validations = new List<bool>();
            window.PurchaseButton.OnValidationResult.AddListener((product, valid, error) => validations.Add(valid));
            // At 6000 of 20000 the bank is not full, so no free break is shown.
            Assert.False(window.BreakButtonFree.gameObject.activeSelf);

            UnityPurchasing.StandInPays = true;
            Assert.True(Tap(window.BreakButtonPaid));
            StandIn.RunFrames(6);

            // The server took the receipt of the second tier's product and paid the balance; the window breaks the bank.
            Assert.Equal(new[] { true }, validations);
            // The server had 1000 and paid the 6000 balance.
            Assert.Equal(7000, PlayFabServer.GetCurrency(scene.PlayerId, "CN"));
            Assert.Equal(1000 + 6000, scene.Coins);
            Assert.Single(PlayFabServer.GetInventory(scene.PlayerId), i => i.ItemId == "piggybank_tier2");
            Assert.False(window.BreakButtonPaid.gameObject.activeSelf);
            Assert.Equal("6000", window.ClaimAmountDisplay.TextField.text);
            Assert.True(Tap(window.ClaimButton));
            StandIn.RunFrames(3);

            Assert.Null(Opened<PiggyBankWindowController>(WindowID.PiggyBank));
            Assert.Equal(2000, piggy.Balance);
            // Claiming after a paid break validates nothing again, claims nothing again and pays
            // nothing again.
            Assert.Single(validations);
            Assert.Equal(1, claims);
            Assert.Equal(1000 + 6000, scene.Coins);
            Assert.Single(PlayFabServer.GetInventory(scene.PlayerId), i => i.ItemId == "piggybank_tier2");
            Assert.Empty(StandIn.Exceptions);
        }

        private static GameObject DayPrefab(string name)
        {
            // The day item stays inactive. It serves as a template for the calendar, and its
            // fields are set before any copy wakes.
            var item = Scenes.Inactive<DailyRewardItemController>(name);
            item.CurrencyDisplay = Display("Amount", item);
            item.CurrencyIconDisplay = Scenes.Child<CurrencyIconDisplay>(item, "Icon");
            item.CurrencyIconDisplay.Icon = item.CurrencyIconDisplay.gameObject.AddComponent<Image>();
            item.ClaimableGraphic = Part(item, "Claimable");
            item.ClaimedGraphic = Part(item, "Claimed");
            return item.gameObject;
        }

        /// <summary>The daily reward calendar window and the main screen's button that opens it.</summary>
        private static DailyRewardNotificationButton DailyRewardsWindow()
        {
            Window<DailyRewardsController>(WindowID.DailyRewards, w =>
            {
                w.Scroller = Scenes.Child<ScrollRect>(w, "Scroller");
                w.DailyRewardsRootTransform = Scenes.Child<RectTransform>(w.Scroller, "Days");
                w.RewardNormalPrefab = DayPrefab("Day");
                w.RewardSpecialPrefab = DayPrefab("SpecialDay");
                var thirtieth = DayPrefab("Day30");
                thirtieth.transform.SetParent(w.transform, false);
                // Unlike the two prefabs, the thirtieth day is a live child of the window and must
                // be active.
                thirtieth.SetActive(true);
                w.ThirtiethDayRewardItem = thirtieth.GetComponent<DailyRewardItemController>();
                w.TimerGameObject = Part(w, "Timer");
                w.TimerText = Scenes.Child<TextMeshProUGUI>(w, "Time");
                w.CloseButton = Scenes.Child<Button>(w, "Close");
                w.ClaimButton = Scenes.Child<Button>(w, "Claim");
                w.VideoButton = Scenes.Child<Button>(w, "Video");
                w.DoubleValue = Display("Double", w);
            });
            // The button is wired while inactive, then enabled so that it starts with its Button
            // and alert set.
            var button = Scenes.Inactive<DailyRewardNotificationButton>("DailyRewardButton");
            button.Button = button.gameObject.AddComponent<Button>();
            button.AlertGameObject = Part(button, "Alert");
            button.gameObject.SetActive(true);
            return button;
        }

        private static DailyRewardItemController Day(DailyRewardsController window, int day)
        {
            // Days are numbered from 1. A day below 1 or beyond the number of children makes
            // GetChild throw.
            return window.DailyRewardsRootTransform.GetChild(day - 1).GetComponent<DailyRewardItemController>();
        }

        [Fact]
        public void DailyRewardIsClaimedOnceAndTheNextDayUnlocksAtMidnight()
        {
            var scene = new ChestShopScene(1000);
            var notification = DailyRewardsWindow();
            var claims = new List<JsonObject>();
            scene.Answer("ClaimDailyReward", args =>
            {
                claims.Add(args);
                PlayFabServer.AddCurrency(scene.PlayerId, (string)args["Currency"], Convert.ToInt32(args["Value"]));
                // The answer moves the reward index on by one and counts every claim made, so the
                // next day's claim sends Index 1.
                return new JsonObject { { "Index", Convert.ToInt32(args["Index"]) + 1 }, { "AllTimeIndex", claims.Count } };
            });
            var daily = scene.DailyRewards;

            // A new player's first reward waits for the first timer.
            Assert.False(daily.Claimable);
            Assert.False(notification.AlertGameObject.activeSelf);
            Wait(daily.InitialTimerDuration + 1);
            Assert.True(daily.Claimable);
            Assert.True(notification.AlertGameObject.activeSelf);

            Assert.True(Tap(notification.Button));
            StandIn.RunFor(1f);
            var window = Opened<DailyRewardsController>(WindowID.DailyRewards);
            Assert.True(Day(window, 1).ClaimableGraphic.activeSelf);
            Assert.True(Tap(window.ClaimButton));
            StandIn.RunFrames(3);
            Assert.Null(Opened<DailyRewardsController>(WindowID.DailyRewards));
            // Day one pays 10 coins; day two pays 20, giving 1030 below.
            Assert.Equal(1010, scene.Coins);
            Assert.Single(claims);
            Assert.Equal(0UL, claims[0]["Index"]);
            Assert.Equal("CN", claims[0]["Currency"]);
            Assert.Equal(10UL, claims[0]["Value"]);
            Assert.Equal(false, claims[0]["Doubled"]);
            Assert.Equal(1010, PlayFabServer.GetCurrency(scene.PlayerId, "CN"));
            Assert.False(daily.Claimable);
            var untilMidnight = daily.DailyTimer.GetRemainingTimeInSeconds();
            // The timer should end at the next UTC midnight. Taking the gap modulo 86400 and then
            // the smaller of it and its complement keeps a run that crosses midnight within
            // tolerance. For example, 1 s computed against 86398 s remaining gives a gap of 86397,
            // which folds to 3, under the 5 s allowed.
            var offset = Math.Abs((DateTime.UtcNow.Date.AddDays(1) - DateTime.UtcNow).TotalSeconds - untilMidnight) % 86400;
            Assert.True(Math.Min(offset, 86400 - offset) < 5);

            // Claimed once: until midnight the calendar shows it claimed and closing claims nothing.
            Assert.True(Tap(notification.Button));
            StandIn.RunFor(1f);
            window = Opened<DailyRewardsController>(WindowID.DailyRewards);
            Assert.True(Day(window, 1).ClaimedGraphic.activeSelf);
            Assert.False(window.ClaimButton.gameObject.activeSelf);
            Assert.True(Tap(window.CloseButton));
            StandIn.RunFrames(3);
            Assert.Equal(1010, scene.Coins);
            Assert.Single(claims);

            // One second past the timer's end, so the next day is unlocked.
            Wait((float)daily.DailyTimer.GetRemainingTimeInSeconds() + 1);
            Assert.True(daily.Claimable);
            Assert.True(Tap(notification.Button));
            StandIn.RunFor(1f);
            window = Opened<DailyRewardsController>(WindowID.DailyRewards);
            Assert.True(Day(window, 1).ClaimedGraphic.activeSelf);
            Assert.True(Day(window, 2).ClaimableGraphic.activeSelf);
            Assert.True(Tap(window.ClaimButton));
            StandIn.RunFrames(3);
            Assert.Equal(1030, scene.Coins);
            Assert.Equal(2, claims.Count);
            Assert.Equal(1UL, claims[1]["Index"]);
            // The stored index is the server's answer to the second claim: 1 + 1.
            Assert.Equal(2, GlobalData.ApplicationData.DailyRewardIndex);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void DailyRewardIsDoubledOnlyByACompletedVideo()
        {
            var scene = new ChestShopScene(1000, 0, true);
            var notification = DailyRewardsWindow();
            var claims = new List<JsonObject>();
            // The answer carries only the index. The test checks what the client does with the
            // doubled reward, not the server's bookkeeping.
            scene.Answer("ClaimDailyReward", args => { claims.Add(args); return new JsonObject { { "Index", 1 } }; });
            scene.Answer("LogUseVideoReward", args => null);
            Wait(scene.DailyRewards.InitialTimerDuration + 1);
            Assert.True(Tap(notification.Button));
            StandIn.RunFor(1f);
            var window = Opened<DailyRewardsController>(WindowID.DailyRewards);
            Assert.Equal("20", window.DoubleValue.TextField.text);

            // A skipped video gives nothing and leaves the reward to claim.
            Assert.True(Tap(window.VideoButton));
            // Closing the video without the rewarded event must neither pay nor claim.
            scene.Press("HandleRewardVideoClosed");
            StandIn.RunFrames(2);
            Assert.Equal(1000, scene.Coins);
            Assert.Empty(claims);
            Assert.True(scene.DailyRewards.Claimable);

            // The second try waits until the window offers the video again and an ad is ready.
            Assert.True(StandIn.RunUntil(() => window.VideoButton.isActiveAndEnabled && AdsManager.Instance.IsRewardedVideoReady, 1000));
            Assert.True(Tap(window.VideoButton));
            scene.Press("HandleRewardVideoRewarded");
            StandIn.RunFrames(2);
            Assert.Equal(1020, scene.Coins);
            Assert.Single(claims);
            Assert.Equal(true, claims[0]["Doubled"]);
            // The server gets the base value with the Doubled flag, while the wallet gains twice
            // it: 1000 + 20.
            Assert.Equal(10UL, claims[0]["Value"]);
            Assert.Null(Opened<DailyRewardsController>(WindowID.DailyRewards));
            Assert.False(scene.DailyRewards.Claimable);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void ServerCoinMultiplierOfferIsBoughtThroughTheServerAndItsCountdownEndsTheNext()
        {
            var scene = new ChestShopScene(1000, 50);
            Window<SpecialOfferWindowController>(WindowID.ServerOffer, w =>
            {
                w.CoinsIncomeOfferDisplay = Scenes.Child<CoinsIncomeOfferDisplay>(w, "Coins");
                w.CoinsIncomeOfferDisplay.MultiplierVal = Scenes.Child<Text>(w.CoinsIncomeOfferDisplay, "Multiplier");
                w.CoinsIncomeOfferDisplay.DayDuration = Scenes.Child<Text>(w.CoinsIncomeOfferDisplay, "Days");
                w.CoinsIncomeOfferDisplay.Price = Display("Price", w.CoinsIncomeOfferDisplay);
                w.NoChestTimersOfferDisplay = Scenes.Child<NoChestTimersOfferDisplay>(w, "NoTimers");
                w.ServerOfferBuyButton = Scenes.Child<Button>(w, "Buy");
                w.CloseButton = Scenes.Child<Button>(w, "Close");
            });
            var bought = new List<JsonObject>();
            scene.Answer("BuySpecialOffer", args =>
            {
                bought.Add(args);
                PlayFabServer.AddCurrency(scene.PlayerId, "DM", -30);
                // The multiplier comes back as a JSON string inside the answer, not as a nested
                // object.
                return new JsonObject { { "IncomeMultiplier", "{\"Multiplier\":2}" }, { "offerID", args["offerID"] } };
            });
            // The server's offers, as its answer to CheckAvailableOffers at the end of the loading.
            Singleton<PlayfabManager>.Instance.GetComponent<Assets.Scripts.Playfab.PlayFabResultChecker>().CheckAvailableOffers(PlayFabSimpleJson.DeserializeObject(
                "[{\"ID\":\"coins\",\"type\":\"coinsincome\",\"timeRemaining\":3600,\"price\":{\"from\":60,\"to\":30},\"multiplier\":2,\"effectDuration\":72}," +
                "{\"ID\":\"timers\",\"type\":\"nochesttimers\",\"timeRemaining\":7200,\"price\":{\"from\":40,\"to\":20},\"effectDuration\":24}]"));
            // The button is enabled only after its fields are set, so its first update has the
            // offers already loaded.
            var button = Scenes.Inactive<Assets.Scripts.Graphic.Buttons.ServerSpecialOfferButton>("OfferButton");
            button.SpecialOfferButton = Scenes.Child<Button>(button, "Button");
            button.TimeRemainingText = Scenes.Child<TextMeshProUGUI>(button, "Time");
            button.gameObject.SetActive(true);
            StandIn.RunFrames(2);

            // The button counts down the first offer, which the host's offer timers run.
            Assert.Equal("1h 0m", button.TimeRemainingText.text);
            Assert.True(Tap(button.SpecialOfferButton));
            StandIn.RunFrames(2);
            var window = Opened<SpecialOfferWindowController>(WindowID.ServerOffer);
            Assert.Equal("x2", window.CoinsIncomeOfferDisplay.MultiplierVal.text);
            // effectDuration is in hours: 72 hours shows as 3 days.
            Assert.Equal("3", window.CoinsIncomeOfferDisplay.DayDuration.text);
            // The window shows the offer's "to" price, not the "from" one.
            Assert.Equal("30", window.CoinsIncomeOfferDisplay.Price.TextField.text);
            // A coin income offer hides the no-timers display.
            Assert.False(window.NoChestTimersOfferDisplay.gameObject.activeSelf);

            // Bought: the server takes the diamonds and sends the multiplier; the offer ends and its window closes.
            Assert.True(Tap(window.ServerOfferBuyButton));
            StandIn.RunFrames(3);
            Assert.Single(bought);
            Assert.Equal("coins", bought[0]["offerID"]);
            Assert.Equal(2, GlobalData.ApplicationData.CoinsMultiplier);
            // The 50 diamonds the scene starts with, less the 30 the server takes, leave 20.
            Assert.Equal(20, scene.Diamonds);
            Assert.Equal(20, PlayFabServer.GetCurrency(scene.PlayerId, "DM"));
            Assert.Null(Opened<SpecialOfferWindowController>(WindowID.ServerOffer));
            // The bought offer is removed, so the remaining one moves to the front.
            Assert.Equal("timers", Singleton<Assets.Scripts.Playfab.ServerSpecialOfferManager>.Instance.AvailableOffers[0].ID);

            // The next offer's countdown running out closes its window and the button with it.
            Assert.True(Tap(button.SpecialOfferButton));
            StandIn.RunFrames(2);
            Assert.True(Opened<SpecialOfferWindowController>(WindowID.ServerOffer).NoChestTimersOfferDisplay.gameObject.activeSelf);
            // One second past the second offer's 7200 s.
            Wait(7201);
            Assert.Null(Opened<SpecialOfferWindowController>(WindowID.ServerOffer));
            Assert.Empty(Singleton<Assets.Scripts.Playfab.ServerSpecialOfferManager>.Instance.AvailableOffers);
            Assert.False(button.SpecialOfferButton.gameObject.activeSelf);
            Assert.Single(bought);
            Assert.Empty(StandIn.Exceptions);
        }
    }
}
