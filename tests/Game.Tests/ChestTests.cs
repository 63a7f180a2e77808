/*
 * Builds a test scene for chests, shop, offers and daily rewards, and uses it in tests that drive
 * chests from a server grant through their timers, skips and videos to the claim window.
 * ChestShopScene assembles timers, transitions, the server and wallet, campaigns, offers, ads and
 * window managers, then logs the player in and sets exact coin and diamond balances. Its static
 * helpers build slot, speed-up and claim-window prefabs, tap buttons the way a player could, and
 * let game time pass. Tests answer cloud scripts through Answer, so CloudCalls shows which scripts
 * ran. They then compare the local wallet, the cards, the slot data and the server balances.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using Assets.Scripts.Mobile;
using Assets.Scripts.Graphic;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Timers;
using Assets.Scripts.UI;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.Extensions;
using Assets.Scripts.Windows.Tutorial;
using DorlaVia.Adverts.MockAds;
using DorlaVia.Server.Playfab;
using DorlaVia.Timer;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using Host;
using PlayFab;
using PlayFab.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    /// <summary>
    /// The scene that the chest, shop, offer and daily reward jobs run in: the game's managers as
    /// the main scene holds them, a logged-in player on the server stand-in, and window prefabs
    /// registered where their definitions point.
    /// </summary>
    internal class ChestShopScene
    {
        public string PlayerId;
        public DailyRewardsManager DailyRewards;
        public MockRewardedVideoAds Video;
        public WindowManager Windows;
        public WindowExtensions WindowExt;
        /// <summary>
        /// Names of the cloud scripts answered through Answer, one entry per call, in call order.
        /// </summary>
        public readonly List<string> CloudCalls = new List<string>();

        /// <summary>
        /// A currency display whose text field is a TextMeshPro child named Text; with a null
        /// parent it stands alone, as a prefab.
        /// </summary>
        public static CurrencyDisplay Display(string name, Component parent)
        {
            var display = Scenes.Child<CurrencyDisplay>(parent, name);
            display.TextField = Scenes.Child<TextMeshProUGUI>(display, "Text");
            return display;
        }

        /// <param name="videos">Whether the ad provider (the project's mock one) has rewarded videos.</param>
        public ChestShopScene(int coins = 1000, int diamonds = 0, bool videos = false, params Chest[] chests)
        {
            Scenes.MakeTimers();
            Scenes.MakeTransitions();
            // The server's, the wallet's and the windows' part of the scene, with this scene's chests if any.
            var wallet = ServerScene.Build();
            // The wallet's chest list is replaced only when chests are given; otherwise it keeps
            // what ServerScene.Build set.
            if (chests.Length > 0) wallet.Chests = chests;

            Scenes.MakeCampaigns();
            Scenes.MakeOffers();

            // The Ads object is inactive while its components are added, so their Awake runs only
            // once the mock adverts and video are wired.
            var ads = new GameObject("Ads");
            ads.SetActive(false);
            // Without videos, Video stays null and Press cannot be used.
            if (videos) Video = ads.AddComponent<MockRewardedVideoAds>();
            var adsManager = ads.AddComponent<AdsManager>();
            adsManager.Adverts = ads.AddComponent<MockAdverts>();
            ads.SetActive(true);

            Windows = Assets.Scripts.Core.Game.WindowMgr;
            WindowExt = Assets.Scripts.Core.Game.WindowExt;
            // Daily rewards are built on the game singleton, after the window managers are read
            // from it.
            DailyRewards = Scenes.MakeDailyRewards(Singleton<Assets.Scripts.Core.Game>.Instance);

            // The start's loading step logs in; the player then holds these balances.
            PlayFabServer.RegisterCloudScript("GetTitleDataAB", args => null);
            // Wallet and offer scripts are answered before LogIn, since logging in calls them.
            ServerScene.MirrorWalletScripts();
            PlayFabServer.RegisterCloudScript("CheckAvailableOffers", args => new JsonArray());
            ServerScene.LogIn();
            PlayerId = PlayFabServer.CurrentPlayFabId;
            // Adds the difference to whatever the login left, so the balance ends exactly at
            // coins: if the server holds 200, it adds 800 for coins 1000.
            PlayFabServer.AddCurrency(PlayerId, "CN", coins - PlayFabServer.GetCurrency(PlayerId, "CN"));
            PlayFabServer.AddCurrency(PlayerId, "DM", diamonds - PlayFabServer.GetCurrency(PlayerId, "DM"));
            // The local wallet rereads the server balances set just above.
            Singleton<PlayfabManager>.Instance.ResyncCurrency();
            // Two frames let the resync's callbacks land.
            StandIn.RunFrames(2);
        }

        /// <summary>Answers the named cloud script on the server stand-in, and records each call.</summary>
        public void Answer(string function, Func<JsonObject, object> handler)
        {
            // The name is recorded before the handler runs, so the call is counted even if the
            // handler throws.
            PlayFabServer.RegisterCloudScript(function, args =>
            {
                CloudCalls.Add(function);
                return handler(args);
            });
        }

        /// <summary>A tap: it reaches the button only while the button is shown and interactable.</summary>
        public static bool Tap(Button button)
        {
            // A disabled, hidden or non-interactable button returns false without invoking, so
            // loops that tap until the button hides stop on their own.
            if (!button.isActiveAndEnabled || !button.interactable) return false;
            button.onClick.Invoke();
            return true;
        }

        /// <summary>Lets the given game time pass in at most a hundred frames.</summary>
        public static void Wait(float seconds)
        {
            // The old frame step is restored in finally, even if a frame throws.
            var step = StandIn.FrameStep;
            try
            {
                // The step grows to a hundredth of the wait unless it is already larger:
                // Wait(3601) steps about 36 seconds per frame.
                StandIn.FrameStep = Math.Max(step, seconds / 100f);
                StandIn.RunFor(seconds);
            }
            finally
            {
                StandIn.FrameStep = step;
            }
        }

        /// <summary>The player presses one of the mock video's buttons ("HandleRewardVideoRewarded" or "HandleRewardVideoClosed").</summary>
        public void Press(string handler)
        {
            // Invokes the mock video's named handler, as the player pressing its button would.
            EngineTest.Call(Video, handler);
        }

        public long Coins { get { return Currency.Instance.GetCurrency(CurrencyID.Coins); } }
        public long Diamonds { get { return Currency.Instance.GetCurrency(CurrencyID.Diamonds); } }

        public static Chest NewChest(ChestID id, int unlockSeconds)
        {
            // A fresh Chest asset with its ID and unlock time.
            var chest = ScriptableObject.CreateInstance<Chest>();
            chest.ChestID = id;
            chest.UnlockSeconds = unlockSeconds;
            chest.ConditionalReward.Type = Assets.Scripts.Data.ConditionalReward.ConditionalRewardType.AND;
            return chest;
        }

        /// <summary>A chest slot of the main screen, sharing the chest timer with the other slots.</summary>
        public static LinkedChestTimer Slot(int index, TimerController groupTimer, Component parent = null)
        {
            // Built inactive so every part is assigned before the slot enables and reads its
            // chest.
            var slot = Scenes.Inactive<LinkedChestTimer>("Slot" + index, parent);
            slot.SlotIndex = index;
            // The unique ID "slot1" is the parameter the shared timer carries while this slot's
            // chest unlocks.
            slot.UniqueID = "slot" + index;
            // All slots share one group timer, so only one chest unlocks at a time.
            slot.GroupTimer = groupTimer;
            slot.OpenButton = Scenes.Child<Button>(slot, "Open");
            slot.PreviewButton = Scenes.Child<Button>(slot, "Preview");
            slot.SkipButton = Scenes.Child<Button>(slot, "Skip");
            slot.ClaimButton = Scenes.Child<Button>(slot, "Claim");
            slot.EmptyChestGO = EngineTest.Part(slot, "Empty");
            slot.ChestGO = EngineTest.Part(slot, "Chest");
            slot.ChestImage = Scenes.Child<Image>(slot, "Image");
            slot.NoTimerIco = EngineTest.Part(slot, "NoTimer");
            slot.TimerText = Scenes.Child<TextMeshProUGUI>(slot, "Time");
            slot.gameObject.SetActive(true);
            return slot;
        }

        /// <summary>The chest speed-up window as its prefab holds it.</summary>
        public static BriefcaseSpeedupWindowController SpeedupWindow()
        {
            return EngineTest.Window<BriefcaseSpeedupWindowController>(WindowID.ChestSpeedup, w =>
            {
                w.TimerAnim = EngineTest.Part(w, "TimerAnim");
                w.TimerText = Scenes.Child<TextMeshProUGUI>(w, "TimerText");
                w.TimerController = Scenes.Child<TimerController>(w, "Timer");
                w.BriefcaseContentsDisplay = Scenes.Child<BriefcaseContentsDisplay>(w, "Contents");
                // The contents display's parts are set by name through Scenes.Set: one object per
                // reward part, then one text per amount.
                foreach (var part in new[] { "Coins", "Common", "Rare", "Epic", "LeagueLockRareObj", "LeagueLockEpicObj" })
                {
                    Scenes.Set(w.BriefcaseContentsDisplay, part, EngineTest.Part(w.BriefcaseContentsDisplay, part));
                }
                foreach (var text in new[] { "CoinsAmount", "CommonAmount", "RareAmount", "EpicAmount", "LeagueLockRareTxt", "LeagueLockEpicTxt" })
                {
                    Scenes.Set(w.BriefcaseContentsDisplay, text, Scenes.Child<TextMeshProUGUI>(w.BriefcaseContentsDisplay, text));
                }
                w.OpenButton = Scenes.Child<Button>(w, "Open");
                w.SkipButton = Scenes.Child<Button>(w, "Skip");
                w.VideoButton = Scenes.Child<Button>(w, "Video");
                w.GenerateButton = Scenes.Child<Button>(w, "Generate");
                w.CloseButton = Scenes.Child<Button>(w, "Close");
                w.SkipText = Scenes.Child<TextMeshProUGUI>(w, "SkipText");
                w.SkipPrice = Display("SkipPrice", w);
                // The tutorial chest controller the speed-up window holds.
                w.ChestController = Scenes.Child<TutorialChestController>(w, "Tutorial");
            });
        }

        /// <summary>The chest claim window, with the reward display that reveals one reward per tap.</summary>
        public static ClaimChestController ClaimWindow()
        {
            return EngineTest.Window<ClaimChestController>(WindowID.ClaimChest, w =>
            {
                // The display reveals one reward per tap of the chest button, after the chest
                // animation reports that the chest is open.
                var display = Scenes.Child<ChestRewardsDisplay>(w, "Rewards");
                display.ChestButton = Scenes.Child<Button>(display, "Chest");
                display.ChestAnimator = display.ChestButton.gameObject.AddComponent<Animator>();
                display.ChestAnimationControll = display.ChestButton.gameObject.AddComponent<ChestAnimationControllerScript>();
                display.RewardContainerTransform = Scenes.Child<RectTransform>(display, "Summary");
                display.RewardPreviewContainerTransform = Scenes.Child<RectTransform>(display, "Preview");
                // Card and currency prefabs stay inactive; the display copies them for each
                // reward.
                display.CardRewardDisplayPrefab = Scenes.Inactive<RewardedCardController>("CardReward").gameObject;
                display.CurrencyRewardDisplayPrefab = Display("CurrencyReward", null).gameObject;
                display.CurrencyRewardDisplayPrefab.SetActive(false);
                w.ChestRewardsDisplay = display;
                w.CloseButton = Scenes.Child<Button>(w, "Close");
            });
        }
    }

    public class ChestTests : EngineTest
    {
        public ChestTests(ITestOutputHelper output) : base(output)
        {
        }

        /// <summary>
        /// JSON for a single slot reward: SlotData(0, 8, 3600, "Troll_0", 3, 50) describes slot 0
        /// holding chest 8 with 3600 seconds to unlock, 3 Troll_0 cards and 50 coins, and no gift.
        /// </summary>
        private static string SlotData(int slot, int chest, int seconds, string card, int cards, int coins)
        {
            return "{\"SlotRewards\":[{\"ChestId\":" + chest + ",\"SlotId\":" + slot + ",\"UT\":" + seconds +
                   ",\"Cards\":[{\"ID\":\"" + card + "\",\"Amount\":" + cards + "}],\"Currs\":[{\"ID\":\"CN\",\"Amount\":" + coins + "}],\"Gift\":0}]}";
        }

        [Fact]
        public void SlotChestUnlocksOverTimeAndOpensThroughTheServer()
        {
            // A silver chest that takes an hour to unlock.
            var silver = ChestShopScene.NewChest(ChestID.Silver, 3600);
            var scene = new ChestShopScene(1000, 0, false, silver);
            ChestShopScene.SpeedupWindow();
            ChestShopScene.ClaimWindow();
            // The server grants slot 0 the silver chest with 3 Troll_0 cards and 50 coins.
            scene.Answer("AddChestToPlayer", args => new JsonObject { { "Data", SlotData(0, (int)ChestID.Silver, 3600, "Troll_0", 3, 50) }, { "firstUpdate", -1 } });
            scene.Answer("AddChestTimestamp", args => null);
            // Opening answers with the slot that was opened.
            scene.Answer("OpenChest", args => new JsonObject { { "Slot", 0 } });
            // Slot index 1 maps to ChestSlotID.Slot1 and to the saved chest Truhla1.
            var slot = ChestShopScene.Slot(1, Scenes.MakeTimer<TimerController>(null, "ChestSlotsTimer"));
            StandIn.RunFrames(2);

            Singleton<PlayfabManager>.Instance.AddChestToPlayer(ChestSlotID.Slot1, ChestID.Silver);
            StandIn.RunFrames(2);
            // The granted chest is stored in the first slot's data.
            Assert.Equal(ChestID.Silver, GlobalData.TruhlyData.Truhla1.ChestID);
            // A locked chest shows its open button and not its claim button.
            Assert.True(slot.OpenButton.gameObject.activeSelf);
            Assert.False(slot.ClaimButton.gameObject.activeSelf);

            Assert.True(ChestShopScene.Tap(slot.OpenButton));
            StandIn.RunFrames(2);
            var speedup = Opened<BriefcaseSpeedupWindowController>(WindowID.ChestSpeedup);
            Assert.NotNull(speedup);
            // Opening from the speed-up window starts the shared timer for this slot and tells the
            // server when it started.
            Assert.True(ChestShopScene.Tap(speedup.OpenButton));
            StandIn.RunFrames(2);
            Assert.Equal(TimerController.TimerState.Running, slot.GroupTimer.State);
            Assert.Equal("slot1", slot.GroupTimer.TimerParam);
            Assert.True(slot.SkipButton.gameObject.activeSelf);
            Assert.Contains("AddChestTimestamp", scene.CloudCalls);

            // One second past the hour; the speed-up window closes by itself once the chest is
            // unlocked.
            ChestShopScene.Wait(3601f);
            Assert.Null(Opened<BriefcaseSpeedupWindowController>(WindowID.ChestSpeedup));
            Assert.True(slot.ClaimButton.gameObject.activeSelf);

            // Claiming calls OpenChest and opens the claim window.
            Assert.True(ChestShopScene.Tap(slot.ClaimButton));
            StandIn.RunFrames(3);
            Assert.Contains("OpenChest", scene.CloudCalls);
            var claim = Opened<ClaimChestController>(WindowID.ClaimChest);
            Assert.NotNull(claim);
            var display = claim.ChestRewardsDisplay;
            Assert.True(ChestShopScene.Tap(display.ChestButton));
            // The first tap starts the chest animation; ChestOpened is called by hand, as the
            // animation would when it ends.
            display.ChestAnimationControll.ChestOpened();
            StandIn.RunFrames(2);
            // Nothing is paid before the rewards are revealed.
            Assert.Equal(1000, scene.Coins);
            while (ChestShopScene.Tap(display.ChestButton)) StandIn.RunFrames(30);

            // 50 coins and 3 cards are paid, and the slot is emptied.
            Assert.Equal(1050, scene.Coins);
            Assert.Equal(3, Card.GetCachedCard(CardIDUtils.ToEnum("Troll_0")).Data.NumOfCardsOwned);
            Assert.Equal(ChestID.Undefined, GlobalData.TruhlyData.Truhla1.ChestID);
            Assert.Null(Singleton<ChestManager>.Instance.GetSlotReward(ChestSlotID.Slot1));
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void TheMainScreensFreeChestOnceReadyPaysWhatTheServerPaid()
        {
            var scene = new ChestShopScene(1000);
            ChestShopScene.ClaimWindow();
            // The period reset makes the free chest ready, with a day until the next one.
            scene.Answer("ResetPeriodData", args => new JsonObject { { "FreeChest", true }, { "TimeRemaining", 86400 } });
            scene.Answer("AddChestToPlayer", args =>
            {
                // The server pays the chest itself, so its balance can be compared with the local
                // one.
                PlayFabServer.AddCurrency(scene.PlayerId, "CN", 25);
                PlayFabServer.GrantItem(scene.PlayerId, "Troll_0");
                return new JsonObject { { "Data", "{\"ChestId\":" + (int)ChestID.Free + ",\"Cards\":[{\"ID\":\"Troll_0\",\"Amount\":1}],\"Currs\":[{\"ID\":\"CN\",\"Amount\":25}]}" } };
            });
            // Built inactive so its parts are set before it enables.
            var chest = Scenes.Inactive<FreeChestTimer>("FreeChest");
            chest.ChestID = ChestID.Free;
            chest.OpenButton = Scenes.Child<Button>(chest, "Open");
            chest.TimerText = Scenes.Child<TextMeshProUGUI>(chest, "Time");
            chest.TimerDisplay = Part(chest, "Timer");
            chest.OpenChestObj = Part(chest, "Chest");
            chest.LoadingChestObj = Part(chest, "Loading");
            chest.Backgrnd = Scenes.Child<Image>(chest, "Background");
            chest.Chest1Image = Scenes.Child<Image>(chest, "Image");
            chest.gameObject.SetActive(true);
            // Card count before the chest, since the login may already hold some.
            var cards = Card.GetCachedCard(CardID.Troll_0).Data.NumOfCardsOwned;
            // Before the period reset, the free chest cannot be opened.
            Assert.False(ChestShopScene.Tap(chest.OpenButton));
            Singleton<PlayfabManager>.Instance.ResetPlayerPeriodData();
            StandIn.RunFrames(2);

            Assert.True(ChestShopScene.Tap(chest.OpenButton));
            StandIn.RunFrames(3);
            var display = Opened<ClaimChestController>(WindowID.ClaimChest).ChestRewardsDisplay;
            Assert.True(ChestShopScene.Tap(display.ChestButton));
            display.ChestAnimationControll.ChestOpened();
            while (ChestShopScene.Tap(display.ChestButton)) StandIn.RunFrames(30);

            // The local wallet and the server both end at 1000 + 25.
            Assert.Equal(1025, scene.Coins);
            Assert.Equal(1025, PlayFabServer.GetCurrency(scene.PlayerId, "CN"));
            Assert.Equal(cards + 1, Card.GetCachedCard(CardID.Troll_0).Data.NumOfCardsOwned);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void TimerRunsOutOnceSurvivesARestartAndIsConsumedOnce()
        {
            // Counts expiries that reach the consumer; the listener is removed in finally, since
            // the static event outlives this test.
            var consumed = 0;
            Action onExpired = () => consumed++;
            ConsumedTimersChecker.OnFreeChestTimerExpired.AddListener(onExpired);
            try
            {
                // The timer manager and the consumer, as at game start, then the free chest's
                // timer by its ID.
                new GameObject("Timers").AddComponent<PSLTimerManager>();
                new GameObject("Consumer").AddComponent<ConsumedTimersChecker>();
                var timer = Scenes.MakeTimer<TimerController>(null, FreeChestTimer.Timer1ID);
                StandIn.RunFrames(1);
                // A fresh timer waits to start.
                Assert.Equal(TimerController.TimerState.WaitingToStart, timer.State);
                timer.StartTimer(60);
                Assert.Equal(TimerController.TimerState.Running, timer.State);
                // Just started: between 59.9 and 60 seconds remain.
                Assert.InRange(timer.GetRemainingTimeInSeconds(), 59.9, 60);

                // The game quits and starts again: the timer goes on by its saved expiry.
                var dataDir = Application.persistentDataPath;
                StandIn.ApplicationQuit();
                StandIn.Reset(dataDir);
                new GameObject("Timers").AddComponent<PSLTimerManager>();
                new GameObject("Consumer").AddComponent<ConsumedTimersChecker>();
                timer = Scenes.MakeTimer<TimerController>(null, FreeChestTimer.Timer1ID);
                StandIn.RunFrames(1);
                Assert.Equal(TimerController.TimerState.Running, timer.State);
                // After the restart, the timer goes on running with 50 to 60 seconds left.
                Assert.InRange(timer.GetRemainingTimeInSeconds(), 50, 60);

                // 30 more seconds leave 20 to 30, and nothing has expired yet.
                ChestShopScene.Wait(30);
                Assert.Equal(TimerController.TimerState.Running, timer.State);
                Assert.InRange(timer.GetRemainingTimeInSeconds(), 20, 30);
                Assert.Equal(0, consumed);

                // 31 more seconds pass the 60: the timer expires, shows 0 and is consumed once.
                ChestShopScene.Wait(31);
                Assert.Equal(TimerController.TimerState.Expired, timer.State);
                Assert.Equal(0d, timer.GetRemainingTimeInSeconds());
                Assert.Equal(1, consumed);
                StandIn.RunFrames(5);

                // Seen once: the next start does not hand it over again.
                StandIn.ApplicationQuit();
                StandIn.Reset(dataDir);
                new GameObject("Timers").AddComponent<PSLTimerManager>();
                new GameObject("Consumer").AddComponent<ConsumedTimersChecker>();
                timer = Scenes.MakeTimer<TimerController>(null, FreeChestTimer.Timer1ID);
                StandIn.RunFrames(3);
                // The restored timer is still expired, but the count stays 1.
                Assert.Equal(TimerController.TimerState.Expired, timer.State);
                Assert.Equal(1, consumed);
                Assert.Empty(StandIn.Exceptions);
            }
            finally
            {
                ConsumedTimersChecker.OnFreeChestTimerExpired.RemoveListener(onExpired);
            }
        }

        [Fact]
        public void SpeedupIsRefusedWithoutDiamondsAndSkipsForThem()
        {
            var silver = ChestShopScene.NewChest(ChestID.Silver, 3600);
            var scene = new ChestShopScene(1000, 0, false, silver);
            ChestShopScene.SpeedupWindow();
            ChestShopScene.ClaimWindow();
            var skipped = new List<JsonObject>();
            // Like the first slot test, but with firstUpdate 0.
            scene.Answer("AddChestToPlayer", args => new JsonObject { { "Data", SlotData(0, (int)ChestID.Silver, 3600, "Troll_0", 3, 50) }, { "firstUpdate", 0 } });
            scene.Answer("AddChestTimestamp", args => null);
            // The skip script answers with the slot it was asked to skip.
            scene.Answer("SkipSlotChest", args => { skipped.Add(args); return new JsonObject { { "Slot", args["Slot"] } }; });
            scene.Answer("OpenChest", args => new JsonObject { { "Slot", args["Slot"] } });
            var slot = ChestShopScene.Slot(1, Scenes.MakeTimer<TimerController>(null, "ChestSlotsTimer"));
            StandIn.RunFrames(2);
            Singleton<PlayfabManager>.Instance.AddChestToPlayer(ChestSlotID.Slot1, ChestID.Silver);
            StandIn.RunFrames(2);
            // The timer is started by hand for slot1, with an hour left.
            slot.GroupTimer.StartTimer(3600, "slot1");
            StandIn.RunFrames(2);
            // The skip button opens the speed-up window.
            Assert.True(ChestShopScene.Tap(slot.SkipButton));
            StandIn.RunFrames(2);
            var speedup = Opened<BriefcaseSpeedupWindowController>(WindowID.ChestSpeedup);

            // 3600 s left cost 5 diamonds: without them the window closes and nothing is spent.
            Assert.True(ChestShopScene.Tap(speedup.SkipButton));
            StandIn.RunFrames(2);
            Assert.Null(Opened<BriefcaseSpeedupWindowController>(WindowID.ChestSpeedup));
            Assert.Empty(skipped);
            Assert.Equal(0, scene.Diamonds);
            Assert.Equal(TimerController.TimerState.Running, slot.GroupTimer.State);
            Assert.Equal(ChestID.Silver, GlobalData.TruhlyData.Truhla1.ChestID);

            // Adds the 5 diamonds both locally and on the server, so the two agree.
            Currency.Instance.AddCurrencyLocal(CurrencyID.Diamonds, 5);
            PlayFabServer.AddCurrency(scene.PlayerId, "DM", 5);
            Assert.True(ChestShopScene.Tap(slot.SkipButton));
            StandIn.RunFrames(2);
            speedup = Opened<BriefcaseSpeedupWindowController>(WindowID.ChestSpeedup);
            Assert.True(ChestShopScene.Tap(speedup.SkipButton));
            StandIn.RunFrames(3);
            Assert.Single(skipped);
            // The skip names slot 0 and the price of 5 diamonds.
            Assert.Equal(0UL, skipped[0]["Slot"]);
            Assert.Equal(5UL, skipped[0]["Price"]);
            // The 5 diamonds are spent.
            Assert.Equal(0, scene.Diamonds);
            // The skipped chest stops the shared timer and opens the claim window.
            Assert.Equal(TimerController.TimerState.WaitingToStart, slot.GroupTimer.State);
            Assert.NotNull(Opened<ClaimChestController>(WindowID.ClaimChest));
            Assert.Contains("OpenChest", scene.CloudCalls);
            Assert.Equal(ChestID.Undefined, GlobalData.TruhlyData.Truhla1.ChestID);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void CompletedVideoCutsTheChestTimer()
        {
            var silver = ChestShopScene.NewChest(ChestID.Silver, 3600);
            // This scene has rewarded videos.
            var scene = new ChestShopScene(1000, 0, true, silver);
            ChestShopScene.SpeedupWindow();
            var videoCuts = new List<JsonObject>();
            scene.Answer("AddChestToPlayer", args => new JsonObject { { "Data", SlotData(0, (int)ChestID.Silver, 3600, "Troll_0", 3, 50) }, { "firstUpdate", 0 } });
            scene.Answer("AddChestTimestamp", args => null);
            // The video's use and its time cut are logged on the server; the cuts are recorded.
            scene.Answer("LogUseVideoReward", args => null);
            scene.Answer("UpdateVideoTimestamp", args => { videoCuts.Add(args); return null; });
            // A player past the tutorials, as the saved stats say.
            GlobalData.StatsData.MatchesWonMultiplayer = 4;
            var slot = ChestShopScene.Slot(1, Scenes.MakeTimer<TimerController>(null, "ChestSlotsTimer"));
            Singleton<PlayfabManager>.Instance.AddChestToPlayer(ChestSlotID.Slot1, ChestID.Silver);
            StandIn.RunFrames(2);
            slot.GroupTimer.StartTimer(3600, "slot1");
            // Waits up to 1000 frames for the mock video to load.
            Assert.True(StandIn.RunUntil(() => AdsManager.Instance.IsRewardedVideoReady, 1000));
            Assert.True(ChestShopScene.Tap(slot.SkipButton));
            StandIn.RunFrames(2);
            var speedup = Opened<BriefcaseSpeedupWindowController>(WindowID.ChestSpeedup);

            // A skipped video cuts nothing; a watched one cuts the title data's 30 minutes.
            Assert.True(ChestShopScene.Tap(speedup.VideoButton));
            scene.Press("HandleRewardVideoClosed");
            StandIn.RunFrames(2);
            // A closed video leaves between 3500 and 3600 seconds.
            Assert.InRange(slot.GroupTimer.GetRemainingTimeInSeconds(), 3500, 3600);
            // The video button shows again once another video is ready.
            Assert.True(StandIn.RunUntil(() => speedup.VideoButton.isActiveAndEnabled, 1000));
            var before = slot.GroupTimer.GetRemainingTimeInSeconds();
            Assert.True(ChestShopScene.Tap(speedup.VideoButton));
            scene.Press("HandleRewardVideoRewarded");
            StandIn.RunFrames(1);
            // The cut is 1800 seconds, plus up to one second of the frame that passed.
            Assert.InRange(before - slot.GroupTimer.GetRemainingTimeInSeconds(), 1800, 1801);
            Assert.Equal(TimerController.TimerState.Running, slot.GroupTimer.State);
            // The used-video count is 1.
            Assert.Equal(1, GlobalData.ApplicationData.UsedVideoAdRemoveTime);
            Assert.Single(videoCuts);
            // The cut names slot 0.
            Assert.Equal(0UL, videoCuts[0]["Slot"]);
            Assert.Empty(StandIn.Exceptions);
        }
    }
}
