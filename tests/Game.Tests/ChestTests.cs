using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Scripts.Core;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Mobile;
using Assets.Scripts.Objects;
using Assets.Scripts.Graphic;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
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
using DorlaVia.View.Screen;
using DorlaVia.View.Window;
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
        public OfferManager Offers;
        public DailyRewardsManager DailyRewards;
        public MockRewardedVideoAds Video;
        public WindowManager Windows;
        public WindowExtensions WindowExt;
        public SoccerCurrency Wallet;
        public readonly List<string> CloudCalls = new List<string>();

        private static void Reset(Type type, string field, object value)
        {
            type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
        }

        public static void Set(object target, string field, object value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    f.SetValue(target, value);
                    return;
                }
            }
            throw new ArgumentException(field);
        }

        public static GameObject Go(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        public static T Ui<T>(string name, Transform parent) where T : Component
        {
            return Go(name, parent).AddComponent<T>();
        }

        /// <summary>A timer of the scene under its ID.</summary>
        public static T Timer<T>(string id, Transform parent) where T : TimerController
        {
            var go = Go(id, parent, false);
            var timer = go.AddComponent<T>();
            Set(timer, "_timerID", id);
            go.SetActive(true);
            return timer;
        }

        public static CurrencyDisplay Display(string name, Transform parent)
        {
            var display = Ui<CurrencyDisplay>(name, parent);
            display.TextField = Ui<TextMeshProUGUI>("Text", display.transform);
            return display;
        }

        /// <param name="videos">Whether the ad provider (the project's mock one) has rewarded videos.</param>
        public ChestShopScene(int coins = 1000, int diamonds = 0, bool videos = false, params Chest[] chests)
        {
            EngineTest.NewProcess();
            new GameObject("Timers").AddComponent<PSLTimerManager>();
            new GameObject("Sounds").AddComponent<SoundModel>();
            new GameObject("Server").AddComponent<PlayfabManager>();

            // The card presets hold the avatars; the cards themselves come with the title data.
            var presets = new GameObject("CardPresets");
            presets.SetActive(false);
            var avatars = ScriptableObject.CreateInstance<Avatars>();
            avatars.AvatarsForPlayers = new List<AvatarsAndID>();
            foreach (var card in new[] { CardID.Troll_0, CardID.Priest_0, CardID.MechGolem_3 })
            {
                avatars.AvatarsForPlayers.Add(new AvatarsAndID { CardId = card, AvatarDefinition = new PlayerAvatarDefinition { CardSprites = new Sprite[0] } });
            }
            presets.AddComponent<LeveledCardPresets>().AvatarsDefinition = avatars;
            presets.SetActive(true);

            var wallet = new GameObject("Wallet");
            wallet.SetActive(false);
            Wallet = wallet.AddComponent<SoccerCurrency>();
            Wallet.SetAsMainInstance = true;
            Wallet.Definitions = ScriptableObject.CreateInstance<CurrencyDefinitions>();
            Wallet.Chests = chests;
            wallet.SetActive(true);

            var campaigns = new GameObject("Campaigns");
            campaigns.SetActive(false);
            campaigns.AddComponent<Assets.Scripts.SoccerMatchManager.SoccerCampaignsManager>().SetAsMainCampaignManager = true;
            campaigns.SetActive(true);

            // The offer, piggy bank and daily reward managers with the timers that their scene gives them.
            var offers = new GameObject("Offers");
            offers.SetActive(false);
            Offers = offers.AddComponent<OfferManager>();
            Offers.SpecialOfferTimer = Timer<SpecialOfferTimer>("SpecialOfferTimer", offers.transform);
            Offers.PeriodTimer = Timer<TimerController>("PeriodTimer", offers.transform);
            offers.SetActive(true);

            var piggy = new GameObject("PiggyBank");
            piggy.SetActive(false);
            piggy.AddComponent<PiggyBankManager>().TierIDs = new List<string> { "Tier1", "Tier2" };
            piggy.SetActive(true);

            var daily = new GameObject("DailyRewards");
            daily.SetActive(false);
            DailyRewards = daily.AddComponent<DailyRewardsManager>();
            DailyRewards.DailyTimer = Timer<TimerController>("DailyRewardTimer", null);
            DailyRewards.DailyRewards = new CurrencyAmount[30];
            for (var day = 0; day < 30; day++)
            {
                DailyRewards.DailyRewards[day] = new CurrencyAmount(CurrencyID.Coins, 10 * (day + 1));
            }

            var ads = new GameObject("Ads");
            ads.SetActive(false);
            if (videos) Video = ads.AddComponent<MockRewardedVideoAds>();
            var adsManager = ads.AddComponent<AdsManager>();
            adsManager.Adverts = ads.AddComponent<MockAdverts>();
            ads.SetActive(true);

            var ui = Go("UI", null, false);
            Windows = ui.AddComponent<WindowManager>();
            Windows.PreloadWindowsOnStart = false;
            Windows.MainUI = (RectTransform)Go("Main", ui.transform).transform;
            Windows.TopUI = (RectTransform)Go("Top", ui.transform).transform;
            Windows.BottomUI = (RectTransform)Go("Bottom", ui.transform).transform;
            var screens = ui.AddComponent<ScreenManager>();
            screens.UseTransitionManager = false;
            WindowExt = ui.AddComponent<WindowExtensions>();
            var game = ui.AddComponent<Assets.Scripts.Core.Game>();
            game.RegisterWindowManager(Windows);
            game.RegisterScreenManager(screens);
            game.RegisterWindowExtensions(WindowExt);
            game.RegisterDailyRewardsManager(DailyRewards);
            ui.SetActive(true);
            daily.SetActive(true);

            // The start's loading step logs in; the player then holds these balances.
            PlayFabServer.SetTitleData("MatchStars", "{\"mStars\":[{\"r1\":{\"rType\":3,\"rVal\":1},\"r2\":{\"rType\":3,\"rVal\":0}}]}");
            PlayFabServer.SetTitleData("Campaign", "[{\"eq\":0,\"ts\":0,\"bg\":\"Default\",\"rMin\":30,\"rMax\":30,\"m\":[{\"n\":\"A\",\"o\":[\"Troll_0\",1]}]}]");
            PlayFabServer.RegisterCloudScript("GetTitleDataAB", args => null);
            PlayFabServer.RegisterCloudScript("addUserCurrency", args => ChangeCurrency(args, 1));
            PlayFabServer.RegisterCloudScript("subtractUserCurrency", args => ChangeCurrency(args, -1));
            PlayFabServer.RegisterCloudScript("CheckAvailableOffers", args => new JsonArray());
            PlayFabServer.RegisterCloudScript("GetOpponentTeam", args => PlayFabSimpleJson.DeserializeObject(
                "{\"opponentId\":\"OPP\",\"opponentName\":\"Rival\",\"opponentMPPoints\":40,\"opponentCountry\":\"CZ\",\"opponentXP\":100," +
                "\"team\":[{\"id\":\"Troll_0\",\"lvl\":1,\"data\":{\"lvl\":1,\"ability\":0,\"name\":\"\"}}]}"));
            var start = new GameObject("GameInitialization").AddComponent<GameInitialization>();
            var done = false;
            start.StartCoroutine(Then(start.LoadingCoroutine(), () => done = true));
            Assert.True(StandIn.RunUntil(() => done, 300));
            PlayerId = PlayFabServer.CurrentPlayFabId;
            PlayFabServer.AddCurrency(PlayerId, "CN", coins - PlayFabServer.GetCurrency(PlayerId, "CN"));
            PlayFabServer.AddCurrency(PlayerId, "DM", diamonds - PlayFabServer.GetCurrency(PlayerId, "DM"));
            Singleton<PlayfabManager>.Instance.ResyncCurrency();
            StandIn.RunFrames(2);
        }

        /// <summary>The server's side of a wallet change that the game reports.</summary>
        private static object ChangeCurrency(JsonObject args, int sign)
        {
            var code = (string)args["VirtualCurrency"];
            var balance = PlayFabServer.AddCurrency(PlayFabServer.CurrentPlayFabId, code, sign * Math.Abs(Convert.ToInt32(args["Amount"])));
            return new JsonObject { { "VirtualCurrency", code }, { "Balance", balance } };
        }

        private static System.Collections.IEnumerator Then(System.Collections.IEnumerator routine, Action after)
        {
            yield return routine;
            after();
        }

        /// <summary>Answers the named cloud script on the server stand-in, and records each call.</summary>
        public void Answer(string function, Func<JsonObject, object> handler)
        {
            PlayFabServer.RegisterCloudScript(function, args =>
            {
                CloudCalls.Add(function);
                return handler(args);
            });
        }

        /// <summary>A window's definition and its prefab (inactive, as an asset is), registered where the definition points.</summary>
        public T Window<T>(string id, Action<T, Transform> fill) where T : BaseWindowController
        {
            var prefab = Go(id + "Window", null, false);
            var controller = prefab.AddComponent<T>();
            fill(controller, prefab.transform);
            var definition = ScriptableObject.CreateInstance<WindowDefinition>();
            definition.ID = id;
            definition.ResourcePath = "Windows/" + id;
            definition.PoolingBehaviour = DorlaVia.View.Window.Behaviour.WindowHidingBehaviour.Deactivate;
            Resources.Register(definition.ResourcePath, prefab);
            Windows.WindowDefinitions.Add(definition);
            return controller;
        }

        public T Opened<T>(string id) where T : BaseWindowController
        {
            var detail = Windows.GetOpenedWindow(id);
            return detail == null ? null : (T)detail.WindowController;
        }

        /// <summary>A tap: it reaches the button only while the button is shown and interactable.</summary>
        public static bool Tap(Button button)
        {
            if (!button.isActiveAndEnabled || !button.interactable) return false;
            button.onClick.Invoke();
            return true;
        }

        /// <summary>Lets the given game time pass in at most a hundred frames.</summary>
        public static void Wait(float seconds)
        {
            var step = StandIn.FrameStep;
            try
            {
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
            typeof(MockRewardedVideoAds).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Video, null);
        }

        public long Coins { get { return Currency.Instance.GetCurrency(CurrencyID.Coins); } }
        public long Diamonds { get { return Currency.Instance.GetCurrency(CurrencyID.Diamonds); } }

        public static Chest NewChest(ChestID id, int unlockSeconds)
        {
            var chest = ScriptableObject.CreateInstance<Chest>();
            chest.ChestID = id;
            chest.UnlockSeconds = unlockSeconds;
            chest.ConditionalReward.Type = Assets.Scripts.Data.ConditionalReward.ConditionalRewardType.AND;
            return chest;
        }

        /// <summary>The chest speed-up window as its prefab holds it.</summary>
        public BriefcaseSpeedupWindowController SpeedupWindow()
        {
            return Window<BriefcaseSpeedupWindowController>(WindowID.ChestSpeedup, (w, root) =>
            {
                w.TimerAnim = Go("TimerAnim", root);
                w.TimerText = Ui<TextMeshProUGUI>("TimerText", root);
                w.TimerController = Ui<TimerController>("Timer", root);
                w.BriefcaseContentsDisplay = Ui<BriefcaseContentsDisplay>("Contents", root);
                foreach (var part in new[] { "Coins", "Common", "Rare", "Epic", "LeagueLockRareObj", "LeagueLockEpicObj" })
                {
                    Set(w.BriefcaseContentsDisplay, part, Go(part, w.BriefcaseContentsDisplay.transform));
                }
                foreach (var text in new[] { "CoinsAmount", "CommonAmount", "RareAmount", "EpicAmount", "LeagueLockRareTxt", "LeagueLockEpicTxt" })
                {
                    Set(w.BriefcaseContentsDisplay, text, Ui<TextMeshProUGUI>(text, w.BriefcaseContentsDisplay.transform));
                }
                w.OpenButton = Ui<Button>("Open", root);
                w.SkipButton = Ui<Button>("Skip", root);
                w.VideoButton = Ui<Button>("Video", root);
                w.GenerateButton = Ui<Button>("Generate", root);
                w.CloseButton = Ui<Button>("Close", root);
                w.SkipText = Ui<TextMeshProUGUI>("SkipText", root);
                w.SkipPrice = Display("SkipPrice", root);
                w.ChestController = Ui<TutorialChestController>("Tutorial", root);
            });
        }

        /// <summary>The chest claim window, with the reward display that reveals one reward per tap.</summary>
        public ClaimChestController ClaimWindow()
        {
            return Window<ClaimChestController>(WindowID.ClaimChest, (w, root) =>
            {
                var display = Ui<ChestRewardsDisplay>("Rewards", root);
                display.ChestButton = Ui<Button>("Chest", display.transform);
                display.ChestAnimator = display.ChestButton.gameObject.AddComponent<Animator>();
                display.ChestAnimationControll = display.ChestButton.gameObject.AddComponent<ChestAnimationControllerScript>();
                display.RewardContainerTransform = (RectTransform)Go("Summary", display.transform).transform;
                display.RewardPreviewContainerTransform = (RectTransform)Go("Preview", display.transform).transform;
                display.CardRewardDisplayPrefab = Go("CardReward", null, false);
                display.CardRewardDisplayPrefab.AddComponent<RewardedCardController>();
                display.CurrencyRewardDisplayPrefab = Display("CurrencyReward", null).gameObject;
                display.CurrencyRewardDisplayPrefab.SetActive(false);
                w.ChestRewardsDisplay = display;
                w.CloseButton = Ui<Button>("Close", root);
            });
        }
    }

    public class ChestTests : EngineTest
    {
        private readonly ITestOutputHelper _out;

        public ChestTests(ITestOutputHelper output)
        {
            _out = output;
        }

        public override void Dispose()
        {
            foreach (var e in StandIn.Exceptions) _out.WriteLine(e.ToString());
            base.Dispose();
            // What these tests saved stays out of the next test's way.
            EngineTest.NewProcess();
        }

        /// <summary>A chest slot of the main screen, sharing the chest timer with the other slots.</summary>
        private static LinkedChestTimer Slot(int index, TimerController groupTimer)
        {
            var root = ChestShopScene.Go("Slot" + index, null, false);
            var slot = root.AddComponent<LinkedChestTimer>();
            slot.SlotIndex = index;
            slot.UniqueID = "slot" + index;
            slot.GroupTimer = groupTimer;
            slot.OpenButton = ChestShopScene.Ui<Button>("Open", root.transform);
            slot.PreviewButton = ChestShopScene.Ui<Button>("Preview", root.transform);
            slot.SkipButton = ChestShopScene.Ui<Button>("Skip", root.transform);
            slot.ClaimButton = ChestShopScene.Ui<Button>("Claim", root.transform);
            slot.EmptyChestGO = ChestShopScene.Go("Empty", root.transform);
            slot.ChestGO = ChestShopScene.Go("Chest", root.transform);
            slot.ChestImage = ChestShopScene.Ui<Image>("Image", root.transform);
            slot.NoTimerIco = ChestShopScene.Go("NoTimer", root.transform);
            slot.TimerText = ChestShopScene.Ui<TextMeshProUGUI>("Time", root.transform);
            root.SetActive(true);
            return slot;
        }

        private static string SlotData(int slot, int chest, int seconds, string card, int cards, int coins)
        {
            return "{\"SlotRewards\":[{\"ChestId\":" + chest + ",\"SlotId\":" + slot + ",\"UT\":" + seconds +
                   ",\"Cards\":[{\"ID\":\"" + card + "\",\"Amount\":" + cards + "}],\"Currs\":[{\"ID\":\"CN\",\"Amount\":" + coins + "}],\"Gift\":0}]}";
        }

        [Fact]
        public void SlotChestUnlocksOverTimeAndOpensThroughTheServer()
        {
            var silver = ChestShopScene.NewChest(ChestID.Silver, 3600);
            var scene = new ChestShopScene(1000, 0, false, silver);
            scene.SpeedupWindow();
            scene.ClaimWindow();
            scene.Answer("AddChestToPlayer", args => new JsonObject { { "Data", SlotData(0, (int)ChestID.Silver, 3600, "Troll_0", 3, 50) }, { "firstUpdate", -1 } });
            scene.Answer("AddChestTimestamp", args => null);
            scene.Answer("OpenChest", args => new JsonObject { { "Slot", 0 } });
            var slot = Slot(1, ChestShopScene.Timer<TimerController>("ChestSlotsTimer", null));
            StandIn.RunFrames(2);

            Singleton<PlayfabManager>.Instance.AddChestToPlayer(ChestSlotID.Slot1, ChestID.Silver);
            StandIn.RunFrames(2);
            Assert.Equal(ChestID.Silver, GlobalData.TruhlyData.Truhla1.ChestID);
            Assert.True(slot.OpenButton.gameObject.activeSelf);
            Assert.False(slot.ClaimButton.gameObject.activeSelf);

            Assert.True(ChestShopScene.Tap(slot.OpenButton));
            StandIn.RunFrames(2);
            var speedup = scene.Opened<BriefcaseSpeedupWindowController>(WindowID.ChestSpeedup);
            Assert.NotNull(speedup);
            Assert.True(ChestShopScene.Tap(speedup.OpenButton));
            StandIn.RunFrames(2);
            Assert.Equal(TimerController.TimerState.Running, slot.GroupTimer.State);
            Assert.Equal("slot1", slot.GroupTimer.TimerParam);
            Assert.True(slot.SkipButton.gameObject.activeSelf);
            Assert.Contains("AddChestTimestamp", scene.CloudCalls);

            ChestShopScene.Wait(3601f);
            Assert.Null(scene.Opened<BriefcaseSpeedupWindowController>(WindowID.ChestSpeedup));
            Assert.True(slot.ClaimButton.gameObject.activeSelf);

            Assert.True(ChestShopScene.Tap(slot.ClaimButton));
            StandIn.RunFrames(3);
            Assert.Contains("OpenChest", scene.CloudCalls);
            var claim = scene.Opened<ClaimChestController>(WindowID.ClaimChest);
            Assert.NotNull(claim);
            var display = claim.ChestRewardsDisplay;
            Assert.True(ChestShopScene.Tap(display.ChestButton));
            display.ChestAnimationControll.ChestOpened();
            StandIn.RunFrames(2);
            Assert.Equal(1000, scene.Coins);
            while (ChestShopScene.Tap(display.ChestButton)) StandIn.RunFrames(30);

            Assert.Equal(1050, scene.Coins);
            Assert.Equal(3, Card.GetCachedCard(CardIDUtils.ToEnum("Troll_0")).Data.NumOfCardsOwned);
            Assert.Equal(ChestID.Undefined, GlobalData.TruhlyData.Truhla1.ChestID);
            Assert.Null(Singleton<ChestManager>.Instance.GetSlotReward(ChestSlotID.Slot1));
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void TimerRunsOutOnceSurvivesARestartAndIsConsumedOnce()
        {
            var consumed = 0;
            Action onExpired = () => consumed++;
            ConsumedTimersChecker.OnFreeChestTimerExpired.AddListener(onExpired);
            try
            {
                new GameObject("Timers").AddComponent<PSLTimerManager>();
                new GameObject("Consumer").AddComponent<ConsumedTimersChecker>();
                var timer = ChestShopScene.Timer<TimerController>(FreeChestTimer.Timer1ID, null);
                StandIn.RunFrames(1);
                Assert.Equal(TimerController.TimerState.WaitingToStart, timer.State);
                timer.StartTimer(60);
                Assert.Equal(TimerController.TimerState.Running, timer.State);
                Assert.InRange(timer.GetRemainingTimeInSeconds(), 59.9, 60);

                // The game quits and starts again: the timer goes on by its saved expiry.
                var dataDir = Application.persistentDataPath;
                StandIn.ApplicationQuit();
                StandIn.Reset(dataDir);
                new GameObject("Timers").AddComponent<PSLTimerManager>();
                new GameObject("Consumer").AddComponent<ConsumedTimersChecker>();
                timer = ChestShopScene.Timer<TimerController>(FreeChestTimer.Timer1ID, null);
                StandIn.RunFrames(1);
                Assert.Equal(TimerController.TimerState.Running, timer.State);
                Assert.InRange(timer.GetRemainingTimeInSeconds(), 50, 60);

                ChestShopScene.Wait(30);
                Assert.Equal(TimerController.TimerState.Running, timer.State);
                Assert.InRange(timer.GetRemainingTimeInSeconds(), 20, 30);
                Assert.Equal(0, consumed);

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
                timer = ChestShopScene.Timer<TimerController>(FreeChestTimer.Timer1ID, null);
                StandIn.RunFrames(3);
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
            scene.SpeedupWindow();
            scene.ClaimWindow();
            var skipped = new List<JsonObject>();
            scene.Answer("AddChestToPlayer", args => new JsonObject { { "Data", SlotData(0, (int)ChestID.Silver, 3600, "Troll_0", 3, 50) }, { "firstUpdate", 0 } });
            scene.Answer("AddChestTimestamp", args => null);
            scene.Answer("SkipSlotChest", args => { skipped.Add(args); return new JsonObject { { "Slot", args["Slot"] } }; });
            scene.Answer("OpenChest", args => new JsonObject { { "Slot", args["Slot"] } });
            var slot = Slot(1, ChestShopScene.Timer<TimerController>("ChestSlotsTimer", null));
            StandIn.RunFrames(2);
            Singleton<PlayfabManager>.Instance.AddChestToPlayer(ChestSlotID.Slot1, ChestID.Silver);
            StandIn.RunFrames(2);
            slot.GroupTimer.StartTimer(3600, "slot1");
            StandIn.RunFrames(2);
            Assert.True(ChestShopScene.Tap(slot.SkipButton));
            StandIn.RunFrames(2);
            var speedup = scene.Opened<BriefcaseSpeedupWindowController>(WindowID.ChestSpeedup);

            // 3600 s left cost 5 diamonds: without them the window closes and nothing is spent.
            Assert.True(ChestShopScene.Tap(speedup.SkipButton));
            StandIn.RunFrames(2);
            Assert.Null(scene.Opened<BriefcaseSpeedupWindowController>(WindowID.ChestSpeedup));
            Assert.Empty(skipped);
            Assert.Equal(0, scene.Diamonds);
            Assert.Equal(TimerController.TimerState.Running, slot.GroupTimer.State);
            Assert.Equal(ChestID.Silver, GlobalData.TruhlyData.Truhla1.ChestID);

            Currency.Instance.AddCurrencyLocal(CurrencyID.Diamonds, 5);
            PlayFabServer.AddCurrency(scene.PlayerId, "DM", 5);
            Assert.True(ChestShopScene.Tap(slot.SkipButton));
            StandIn.RunFrames(2);
            speedup = scene.Opened<BriefcaseSpeedupWindowController>(WindowID.ChestSpeedup);
            Assert.True(ChestShopScene.Tap(speedup.SkipButton));
            StandIn.RunFrames(3);
            Assert.Single(skipped);
            Assert.Equal(0UL, skipped[0]["Slot"]);
            Assert.Equal(5UL, skipped[0]["Price"]);
            Assert.Equal(0, scene.Diamonds);
            Assert.Equal(TimerController.TimerState.WaitingToStart, slot.GroupTimer.State);
            Assert.NotNull(scene.Opened<ClaimChestController>(WindowID.ClaimChest));
            Assert.Contains("OpenChest", scene.CloudCalls);
            Assert.Equal(ChestID.Undefined, GlobalData.TruhlyData.Truhla1.ChestID);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void CompletedVideoCutsTheChestTimer()
        {
            var silver = ChestShopScene.NewChest(ChestID.Silver, 3600);
            var scene = new ChestShopScene(1000, 0, true, silver);
            scene.SpeedupWindow();
            var videoCuts = new List<JsonObject>();
            scene.Answer("AddChestToPlayer", args => new JsonObject { { "Data", SlotData(0, (int)ChestID.Silver, 3600, "Troll_0", 3, 50) }, { "firstUpdate", 0 } });
            scene.Answer("AddChestTimestamp", args => null);
            scene.Answer("LogUseVideoReward", args => null);
            scene.Answer("UpdateVideoTimestamp", args => { videoCuts.Add(args); return null; });
            // A player past the tutorials, as the saved stats say.
            GlobalData.StatsData.MatchesWonMultiplayer = 4;
            var slot = Slot(1, ChestShopScene.Timer<TimerController>("ChestSlotsTimer", null));
            Singleton<PlayfabManager>.Instance.AddChestToPlayer(ChestSlotID.Slot1, ChestID.Silver);
            StandIn.RunFrames(2);
            slot.GroupTimer.StartTimer(3600, "slot1");
            Assert.True(StandIn.RunUntil(() => AdsManager.Instance.IsRewardedVideoReady, 1000));
            Assert.True(ChestShopScene.Tap(slot.SkipButton));
            StandIn.RunFrames(2);
            var speedup = scene.Opened<BriefcaseSpeedupWindowController>(WindowID.ChestSpeedup);

            // A skipped video cuts nothing; a watched one cuts the title data's 30 minutes.
            Assert.True(ChestShopScene.Tap(speedup.VideoButton));
            scene.Press("HandleRewardVideoClosed");
            StandIn.RunFrames(2);
            Assert.InRange(slot.GroupTimer.GetRemainingTimeInSeconds(), 3500, 3600);
            Assert.True(StandIn.RunUntil(() => speedup.VideoButton.isActiveAndEnabled, 1000));
            var before = slot.GroupTimer.GetRemainingTimeInSeconds();
            Assert.True(ChestShopScene.Tap(speedup.VideoButton));
            scene.Press("HandleRewardVideoRewarded");
            StandIn.RunFrames(1);
            Assert.InRange(before - slot.GroupTimer.GetRemainingTimeInSeconds(), 1800, 1801);
            Assert.Equal(TimerController.TimerState.Running, slot.GroupTimer.State);
            Assert.Equal(1, GlobalData.ApplicationData.UsedVideoAdRemoveTime);
            Assert.Single(videoCuts);
            Assert.Equal(0UL, videoCuts[0]["Slot"]);
            Assert.Empty(StandIn.Exceptions);
        }
    }
}
