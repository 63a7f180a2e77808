using System.Collections.Generic;
using System.Reflection;
using System;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data.LiveOps;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Playfab;
using Assets.Scripts.Screens.LiveOps;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Windows.Extensions;
using Assets.Scripts.Windows.Leaderboard;
using Assets.Scripts.Windows;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Screen;
using DorlaVia.View.Window.Behaviour;
using DorlaVia.View.Window;
using PlayFab;
using TMPro;
using UnityEngine.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The scene of the live-ops, achievement, tutorial and profile tests: the wallet and the
    /// server link with the given parts, logged in on the PlayFab stand-in, on a fresh start.
    /// </summary>
    internal static class MetaScene
    {
        /// <summary>Ends the run and starts a new one on the same device (its saved data kept).</summary>
        public static void Restart()
        {
            StandIn.Reset(Application.persistentDataPath);
            EngineTest.NewProcess();
        }

        private static void SetStatic(Type type, string name, object value)
        {
            type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
        }

        /// <summary>
        /// Logs the device in with the given parts on the server object and waits for the loading;
        /// serverSetUp then changes the player's server data and the device logs in again.
        /// </summary>
        public static PlayfabManager LogIn(Action<string> serverSetUp, params Type[] parts)
        {
            EngineTest.NewProcess();
            var wallet = new GameObject("Wallet");
            wallet.SetActive(false);
            wallet.AddComponent<SoccerCurrency>().SetAsMainInstance = true;
            wallet.SetActive(true);
            GlobalData.CampaignGlobalData.SetPlayerTeamCardID(0, CardID.Troll_0);
            PlayFabServer.RegisterCloudScript("GetOpponentTeam", args => new { opponentId = "Bot", opponentName = "Bot", team = new object[0] });
            var manager = PlayfabManager.Instance;
            foreach (var part in parts)
            {
                manager.gameObject.AddComponent(part);
            }
            manager.Login();
            Assert.True(StandIn.RunUntil(() => !manager.IsLoading, 300));
            if (serverSetUp != null)
            {
                serverSetUp(manager.PlayfabId);
                manager.Login();
                Assert.True(StandIn.RunUntil(() => !manager.IsLoading, 300));
            }
            return manager;
        }

        /// <summary>
        /// The window manager, the window extensions (the loading overlay) and the screen manager
        /// on Game, as the managers' scene holds them.
        /// </summary>
        public static WindowManager Windows()
        {
            var managerObject = new GameObject("WindowManager");
            managerObject.SetActive(false);
            var manager = managerObject.AddComponent<WindowManager>();
            manager.PreloadWindowsOnStart = false;
            manager.TopUI = new GameObject("TopUI", typeof(RectTransform)).GetComponent<RectTransform>();
            manager.MainUI = new GameObject("MainUI", typeof(RectTransform)).GetComponent<RectTransform>();
            manager.BottomUI = new GameObject("BottomUI", typeof(RectTransform)).GetComponent<RectTransform>();
            managerObject.SetActive(true);
            var game = Singleton<Assets.Scripts.Core.Game>.Instance;
            game.RegisterWindowManager(manager);
            game.RegisterScreenManager(new GameObject("ScreenManager").AddComponent<ScreenManager>());
            game.RegisterWindowExtensions(new GameObject("WindowExtensions").AddComponent<WindowExtensions>());
            var sounds = new GameObject("Sounds");
            sounds.SetActive(false);
            sounds.AddComponent<SoundModel>()._IgnoreListOnBuild = new List<AudioClip>();
            sounds.SetActive(true);
            StandIn.RunFrame();
            return manager;
        }

        /// <summary>
        /// A window prefab with its controller, wired by the caller, registered at its resource
        /// path under its ID.
        /// </summary>
        public static T Window<T>(string id, Action<T, Func<string, GameObject>> wire) where T : BaseWindowController
        {
            var prefab = new GameObject(id, typeof(RectTransform));
            prefab.SetActive(false);
            var controller = prefab.AddComponent<T>();
            wire(controller, name =>
            {
                var go = new GameObject(name, typeof(RectTransform));
                go.transform.SetParent(prefab.transform);
                return go;
            });
            Resources.Register("Windows/" + id, prefab);
            var definition = ScriptableObject.CreateInstance<WindowDefinition>();
            definition.ID = id;
            definition.ResourcePath = "Windows/" + id;
            definition.PoolingBehaviour = WindowHidingBehaviour.Deactivate;
            Singleton<WindowManager>.Instance.WindowDefinitions.Add(definition);
            return controller;
        }

        /// <summary>The controller of the opened window with the ID, or null.</summary>
        public static T Opened<T>(string id) where T : BaseWindowController
        {
            var window = Singleton<WindowManager>.Instance.GetOpenedWindow(id);
            return window == null ? null : (T)window.WindowController;
        }
    }

    public class LiveOpsTests : EngineTest
    {
        private const string Event = "{\"CurrentEvent\":{\"EventTier\":\"Tier1\",\"ClaimedRewards\":[]}}";

        private static void LogInToEvent(string liveOpsData = Event)
        {
            MetaScene.LogIn(id => PlayFabServer.SetUserData(id, "LiveOpsData", liveOpsData, true), typeof(LiveOpsPlayfab));
        }

        [Fact]
        public void TheEventsRewardsAndTheProgressLoadAtLogin()
        {
            LogInToEvent();

            var manager = LiveOpsManager.Instance;
            Assert.Equal("Tier1", manager.LiveOpsUserData.CurrentEvent.EventTier);
            Assert.Equal(new[] { 100, 300 }, manager.LiveOpsRewards.ProgressRewards.ConvertAll(r => r.Points));
            Assert.Equal("Silver", manager.LiveOpsRewards.ProgressRewards[1].Rewards[0].Name);
            Assert.Equal("DM", manager.LiveOpsRewards.FinalRewards[0].Rewards[0].Name);
            Assert.Empty(StandIn.Exceptions);
        }

        private static LiveOpsProgressDisplay ProgressDisplay()
        {
            var display = Make<LiveOpsProgressDisplay>("Progress");
            Func<string, GameObject> child = name =>
            {
                var go = new GameObject(name, typeof(RectTransform));
                go.transform.SetParent(display.transform);
                return go;
            };
            Func<string, TextMeshProUGUI> text = name => child(name).AddComponent<TextMeshProUGUI>();
            display.ProgressPoints = text("Points");
            display.ProgressBonusPoints = text("Bonus");
            display.ProgressPointsAmount = text("Amount");
            display.NormalGO = child("Normal");
            display.BonusGO = child("BonusRow");
            display.NormalImageGO = child("NormalImage");
            display.BonusImageGO = child("BonusImage");
            display.ProgressionAlert = child("Alert");
            display.ProgressBtnGlow = child("Glow");
            display.DefeatGO = child("Defeat");
            display.RewardsGO = child("Rewards");
            display.ProgressButton = child("Button").AddComponent<Button>();
            display.ChunkManager = child("Chunks").AddComponent<PointsChunksManager>();
            display.ChunkManager.UICanvas = child("Canvas").AddComponent<Canvas>();
            display.ChunkManager.TweenTargetPos = child("Target").transform;
            var chunk = new GameObject("Chunk", typeof(RectTransform));
            new GameObject("Image", typeof(RectTransform)).AddComponent<Image>().transform.SetParent(chunk.transform);
            display.ChunkManager.XPChunkPrefab = chunk;
            return display;
        }

        [Fact]
        public void ARewardListInTheTitleDataGivesThePlayerTheSetOfTheirTier()
        {
            PlayFabServer.SetTitleData("LiveOpsRewards", "[{\"Tiers\":[\"Tier1\"],\"ProgressRewards\":[{\"Points\":100}],\"FinalRewards\":[]}," +
                "{\"Tiers\":[\"Tier2\",\"Tier3\"],\"ProgressRewards\":[{\"Points\":250}],\"FinalRewards\":[]}]");

            LogInToEvent("{\"CurrentEvent\":{\"EventTier\":\"Tier3\",\"ClaimedRewards\":[]}}");

            Assert.Equal(250, LiveOpsManager.Instance.LiveOpsRewards.ProgressRewards[0].Points);
            Assert.Equal(250, LiveOpsManager.Instance.GetNextRewardPointValue());
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void AMissionEnteredAndFinishedOnTheServerAddsItsPoints()
        {
            LogInToEvent();
            object sentDeck = null;
            PlayFabServer.RegisterCloudScript("LiveOpsEnterMission", args =>
            {
                sentDeck = args["Deck"];
                return new { Success = true, Tickets = 4 };
            });
            PlayFabServer.RegisterCloudScript("LiveOpsFinishMission", args => new
            {
                Success = true,
                ProgressUpdate = new { PointsBefore = 100, MissionBaseReward = 40, TotalChallengeReward = 15 }
            });
            var manager = LiveOpsManager.Instance;

            LiveOpsPlayfab.Instance.SendPreMatchData(0, new List<string> { "Troll_0" });
            StandIn.RunFrames(3);
            Assert.NotNull(sentDeck);
            Assert.Null(manager.MissionResultData);
            LiveOpsPlayfab.Instance.SendPostMatchData(0, 1, new List<CardID> { CardID.Troll_0 });
            Assert.True(StandIn.RunUntil(() => manager.ServerDataLoaded, 10));

            var display = ProgressDisplay();
            display.UpdateProgression(true);
            Assert.Equal(155, manager.LiveOpsPoints);
            StandIn.RunFor(5f);
            Assert.Equal("155", display.ProgressPointsAmount.text);
            Assert.Equal("+15", display.ProgressBonusPoints.text);
            // 155 points reach the first milestone (100), not yet claimed.
            Assert.True(display.ProgressBtnGlow.activeSelf);
            Assert.False(display.DefeatGO.activeSelf);
            Assert.Empty(StandIn.Exceptions);
        }

        /// <summary>A milestone row of the event's reward track, set up for the entry.</summary>
        private static LiveOpsRewardController Milestone(LiveOpsRewardEntry entry, int index)
        {
            var go = new GameObject("Milestone", typeof(RectTransform));
            go.SetActive(false);
            var row = go.AddComponent<LiveOpsRewardController>();
            Func<string, GameObject> child = name =>
            {
                var c = new GameObject(name, typeof(RectTransform));
                c.transform.SetParent(go.transform);
                return c;
            };
            Func<string, CurrencyDisplay> currency = name =>
            {
                var display = child(name).AddComponent<CurrencyDisplay>();
                display.TextField = display.gameObject.AddComponent<TextMeshProUGUI>();
                return display;
            };
            row.CurrencyCoinsDisplay = currency("Coins");
            row.CurrencyDiamondsDisplay = currency("Diamonds");
            row.ChestCoinsDisplay = currency("ChestCoins");
            row.ChestDiamondsDisplay = currency("ChestDiamonds");
            row.ChestGO = child("Chest");
            row.ChestSprite = child("ChestSprite").AddComponent<Image>();
            row.CrownGO = child("Crown");
            row.CrownPts = child("CrownPoints").AddComponent<TextMeshProUGUI>();
            row.RewardClaimed = child("Claimed");
            row.RewardNotClaimed = child("NotClaimed");
            row.MysteryReward = child("Mystery");
            row.ClaimBtn = child("Claim").AddComponent<Button>();
            row.Checkpoints = child("Checkpoints").AddComponent<TextMeshProUGUI>();
            go.SetActive(true);
            row.Setup(entry, index);
            return row;
        }

        [Fact]
        public void AReachedMilestonesChestsAndCurrenciesAreHandedOutOnceOneAfterTheOther()
        {
            LogInToEvent();
            MetaScene.Windows();
            MetaScene.Window<ClaimChestController>(WindowID.ClaimChest, (c, child) =>
            {
                c.CloseButton = child("Close").AddComponent<Button>();
                c.ChestRewardsDisplay = child("Rewards").AddComponent<ChestRewardsDisplay>();
            });
            MetaScene.Window<BoughtCurrencyController>(WindowID.BoughtCurrency, (c, child) =>
            {
                c.CoinsGO = child("CoinsRow");
                c.Coins = child("Coins").AddComponent<TextMeshProUGUI>();
                c.Close = child("Close").AddComponent<Button>();
            });
            var claims = 0;
            PlayFabServer.RegisterCloudScript("ClaimProgressReward", args =>
            {
                Assert.Equal(0, Convert.ToInt32(args["rewardIndex"]));
                return claims++ > 0 ? (object)new { Count = 0 } : new
                {
                    Count = 1,
                    ChestRewards = new[] { "{\"ChestId\":\"Silver\",\"Currs\":[],\"Cards\":[]}" },
                    CurrencyRewards = new[] { new { VirtualCurrency = "CN", BalanceChange = 100 } }
                };
            });
            var manager = LiveOpsManager.Instance;
            manager.LiveOpsPoints = 150;
            var coins = Currency.Instance.Coins;
            var row = Milestone(manager.LiveOpsRewards.ProgressRewards[0], 0);
            Assert.True(row.ClaimBtn.gameObject.activeSelf);
            Assert.Equal("100", row.CurrencyCoinsDisplay.TextField.text);

            row.ClaimBtn.onClick.Invoke();
            Assert.True(StandIn.RunUntil(() => MetaScene.Opened<ClaimChestController>(WindowID.ClaimChest) != null, 30));
            Assert.Null(MetaScene.Opened<BoughtCurrencyController>(WindowID.BoughtCurrency));
            MetaScene.Opened<ClaimChestController>(WindowID.ClaimChest).CloseButton.onClick.Invoke();
            Assert.True(StandIn.RunUntil(() => MetaScene.Opened<BoughtCurrencyController>(WindowID.BoughtCurrency) != null, 30));
            var bought = MetaScene.Opened<BoughtCurrencyController>(WindowID.BoughtCurrency);
            Assert.Equal("100", bought.Coins.text);
            Assert.Equal(coins, Currency.Instance.Coins);
            bought.Close.onClick.Invoke();
            StandIn.RunFrames(30);
            Assert.Equal(coins + 100, Currency.Instance.Coins);
            Assert.True(manager.IsRewardClaimed(0));
            Assert.True(row.RewardClaimed.activeSelf);
            Assert.False(row.RewardNotClaimed.activeSelf);

            row.ClaimBtn.onClick.Invoke();
            StandIn.RunFrames(30);
            Assert.Equal(2, claims);
            Assert.Null(MetaScene.Opened<ClaimChestController>(WindowID.ClaimChest));
            Assert.Null(MetaScene.Opened<BoughtCurrencyController>(WindowID.BoughtCurrency));
            Assert.Equal(coins + 100, Currency.Instance.Coins);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void WhenTheEventEndsTheRankRewardOfThePlayersPlaceIsClaimedOnce()
        {
            LogInToEvent();
            var rival = PlayFabServer.CreatePlayer("Rival");
            var me = PlayfabManager.Instance.PlayfabId;
            PlayFabServer.RegisterCloudScript("GetLiveOpsLeaderboard", args => new
            {
                Leaderboard = new[] { new { PlayFabId = rival, Position = 0, StatValue = 400 }, new { PlayFabId = me, Position = 1, StatValue = 155 } }
            });
            var claims = 0;
            PlayFabServer.RegisterCloudScript("ClaimFinalReward", args =>
            {
                Assert.Equal(2, Convert.ToInt32(args["rewardIndex"]));
                claims++;
                return new
                {
                    Count = 1,
                    ChestRewards = new string[0],
                    CurrencyRewards = new[] { new { VirtualCurrency = "DM", BalanceChange = 50 } }
                };
            });
            MetaScene.Windows();
            MetaScene.Window<BoughtCurrencyController>(WindowID.BoughtCurrency, (c, child) =>
            {
                c.DiamondGO = child("DiamondsRow");
                c.Diamonds = child("Diamonds").AddComponent<TextMeshProUGUI>();
                c.Close = child("Close").AddComponent<Button>();
            });
            MetaScene.Window<LiveOpsOverWindowController>("LiveOpsOver", (c, child) =>
            {
                c.Chest = child("Chest");
                c.Trophy = child("Trophy");
                c.NoRewards = child("NoRewards");
                c.ChestSprite = child("ChestSprite").AddComponent<Image>();
                c.CurrencyCoinsDisplay = child("Coins").AddComponent<CurrencyDisplay>();
                c.CurrencyDiamondsDisplay = child("Diamonds").AddComponent<CurrencyDisplay>();
                c.CurrencyDiamondsDisplay.TextField = c.CurrencyDiamondsDisplay.gameObject.AddComponent<TextMeshProUGUI>();
                c.EventPoints = child("Points").AddComponent<TextMeshProUGUI>();
                c.PositionText = child("Position").AddComponent<TextMeshProUGUI>();
                c.Continue = child("Continue").AddComponent<Button>();
            });
            LiveOpsManager.Instance.LiveOpsPoints = 155;
            var board = Leaderboards.Instance.GetLeaderboard(LeaderboardType.LiveOpsEvent);
            board.UpdateFromServer();
            Assert.True(StandIn.RunUntil(() => board.OwnEntry != null, 10));
            var diamonds = Currency.Instance.Diamonds;

            Singleton<WindowManager>.Instance.OpenWindowOnRoot("LiveOpsOver");
            StandIn.RunFrames(5);
            var over = MetaScene.Opened<LiveOpsOverWindowController>("LiveOpsOver");
            Assert.Equal("#2", over.PositionText.text);
            Assert.Equal("155", over.EventPoints.text);
            Assert.Equal("50", over.CurrencyDiamondsDisplay.TextField.text);
            Assert.False(over.Trophy.activeSelf);
            over.Continue.onClick.Invoke();
            Assert.True(StandIn.RunUntil(() => MetaScene.Opened<BoughtCurrencyController>(WindowID.BoughtCurrency) != null, 30));
            MetaScene.Opened<BoughtCurrencyController>(WindowID.BoughtCurrency).Close.onClick.Invoke();
            StandIn.RunFrames(30);
            Assert.Equal(diamonds + 50, Currency.Instance.Diamonds);
            Assert.True(LiveOpsManager.Instance.LiveOpsUserData.CurrentEvent.ClaimedFinalReward);
            Assert.Null(MetaScene.Opened<LiveOpsOverWindowController>("LiveOpsOver"));
            Assert.Equal(1, claims);
            Assert.Empty(StandIn.Exceptions);
        }
    }
}
