/*
 * Tests the live-ops event. Each test logs in with LiveOpsData seeded as user data and fakes the
 * server's cloud-script answers. They check that the event state and the reward set for the
 * player's tier load at login, even with no title data, and that a mission entered and finished on
 * the server adds its points. Claiming a reached milestone must open the chest window, then the
 * currency window, and credit only once. The event-over window must show the player's place and
 * claim the rank reward once.
 */
using System.Collections.Generic;
using System;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data.LiveOps;
using Assets.Scripts.Graphic;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects;
using Assets.Scripts.Playfab;
using Assets.Scripts.Screens.LiveOps;
using Assets.Scripts.Windows.Leaderboard;
using Assets.Scripts.Windows;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using Host;
using PlayFab;
using TMPro;
using UnityEngine.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LiveOpsTests : EngineTest
    {
        /// <summary>
        /// Default event user data: Tier1 with nothing claimed.
        /// </summary>
        private const string Event = "{\"CurrentEvent\":{\"EventTier\":\"Tier1\",\"ClaimedRewards\":[]}}";

        private static void LogInToEvent(string liveOpsData = Event)
        {
            // Logging in with LiveOpsPlayfab added makes the seeded event data load as part of
            // login.
            LogIn(id => PlayFabServer.SetUserData(id, "LiveOpsData", liveOpsData, true), typeof(LiveOpsPlayfab));
        }

        [Fact]
        public void TheEventsRewardsAndTheProgressLoadAtLogin()
        {
            LogInToEvent();

            var manager = LiveOpsManager.Instance;
            Assert.Equal("Tier1", manager.LiveOpsUserData.CurrentEvent.EventTier);
            // The default title data gives Tier1 two milestones, at 100 and 300 points.
            Assert.Equal(new[] { 100, 300 }, manager.LiveOpsRewards.ProgressRewards.ConvertAll(r => r.Points));
            Assert.Equal("Silver", manager.LiveOpsRewards.ProgressRewards[1].Rewards[0].Name);
            Assert.Equal("DM", manager.LiveOpsRewards.FinalRewards[0].Rewards[0].Name);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void APlayerInAnEventStillLogsInWhenTheTitleDataHasNoEventRewards()
        {
            // With no reward title data, login must still load the user data and leave
            // ProgressRewards empty.
            PlayFabServer.SetTitleData("LiveOpsRewards", null);

            LogInToEvent();

            Assert.Equal("Tier1", LiveOpsManager.Instance.LiveOpsUserData.CurrentEvent.EventTier);
            Assert.Empty(LiveOpsManager.Instance.LiveOpsRewards.ProgressRewards);
            Assert.Empty(StandIn.Exceptions);
        }

        /// <summary>
        /// A progress display with every part UpdateProgression touches. The chunk prefab needs a
        /// RectTransform and an Image child for the point chunks that fly to the target.
        /// </summary>
        private static LiveOpsProgressDisplay ProgressDisplay()
        {
            var display = Make<LiveOpsProgressDisplay>("Progress");
            display.ProgressPoints = Scenes.Child<TextMeshProUGUI>(display, "Points");
            display.ProgressBonusPoints = Scenes.Child<TextMeshProUGUI>(display, "Bonus");
            display.ProgressPointsAmount = Scenes.Child<TextMeshProUGUI>(display, "Amount");
            display.NormalGO = Part(display, "Normal");
            display.BonusGO = Part(display, "BonusRow");
            display.NormalImageGO = Part(display, "NormalImage");
            display.BonusImageGO = Part(display, "BonusImage");
            display.ProgressionAlert = Part(display, "Alert");
            display.ProgressBtnGlow = Part(display, "Glow");
            display.DefeatGO = Part(display, "Defeat");
            display.RewardsGO = Part(display, "Rewards");
            display.ProgressButton = Scenes.Child<Button>(display, "Button");
            display.ChunkManager = Scenes.Child<PointsChunksManager>(display, "Chunks");
            display.ChunkManager.UICanvas = Scenes.Child<Canvas>(display, "Canvas");
            display.ChunkManager.TweenTargetPos = Part(display, "Target").transform;
            var chunk = new GameObject("Chunk", typeof(RectTransform));
            Scenes.Child<Image>(chunk.transform, "Image");
            display.ChunkManager.XPChunkPrefab = chunk;
            return display;
        }

        [Fact]
        public void ARewardListInTheTitleDataGivesThePlayerTheSetOfTheirTier()
        {
            // Reward sets are chosen by tier: Tier3 appears in the second set, so its first
            // milestone is 250.
            PlayFabServer.SetTitleData("LiveOpsRewards", "[{\"Tiers\":[\"Tier1\"],\"ProgressRewards\":[{\"Points\":100}],\"FinalRewards\":[]}," +
                "{\"Tiers\":[\"Tier2\",\"Tier3\"],\"ProgressRewards\":[{\"Points\":250}],\"FinalRewards\":[]}]");

            LogInToEvent("{\"CurrentEvent\":{\"EventTier\":\"Tier3\",\"ClaimedRewards\":[]}}");

            Assert.Equal(250, LiveOpsManager.Instance.LiveOpsRewards.ProgressRewards[0].Points);
            // The next reward value is the first milestone of the player's own set.
            Assert.Equal(250, LiveOpsManager.Instance.GetNextRewardPointValue());
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void AMissionEnteredAndFinishedOnTheServerAddsItsPoints()
        {
            LogInToEvent();
            object sentDeck = null;
            // Captures the deck sent on entering and answers with success and 4 tickets.
            PlayFabServer.RegisterCloudScript("LiveOpsEnterMission", args =>
            {
                sentDeck = args["Deck"];
                return new { Success = true, Tickets = 4 };
            });
            // Finishing adds the base and challenge rewards to the points before: 100 + 40 + 15 =
            // 155.
            PlayFabServer.RegisterCloudScript("LiveOpsFinishMission", args => new
            {
                Success = true,
                ProgressUpdate = new { PointsBefore = 100, MissionBaseReward = 40, TotalChallengeReward = 15 }
            });
            var manager = LiveOpsManager.Instance;

            LiveOpsPlayfab.Instance.SendPreMatchData(0, new List<string> { "Troll_0" });
            StandIn.RunFrames(3);
            Assert.NotNull(sentDeck);
            // Entering alone leaves no mission result; only the finish answer sets it.
            Assert.Null(manager.MissionResultData);
            LiveOpsPlayfab.Instance.SendPostMatchData(0, 1, new List<CardID> { CardID.Troll_0 });
            Assert.True(StandIn.RunUntil(() => manager.ServerDataLoaded, 10));

            var display = ProgressDisplay();
            display.UpdateProgression(true);
            // The 155 points are in place right after UpdateProgression; the text follows once the
            // 5 seconds of animation have run.
            Assert.Equal(155, manager.LiveOpsPoints);
            StandIn.RunFor(5f);
            Assert.Equal("155", display.ProgressPointsAmount.text);
            // The bonus line shows only the challenge reward of 15.
            Assert.Equal("+15", display.ProgressBonusPoints.text);
            // 155 points reach the first milestone (100), not yet claimed.
            Assert.True(display.ProgressBtnGlow.activeSelf);
            // The match counted as won, so the defeat part stays hidden.
            Assert.False(display.DefeatGO.activeSelf);
            Assert.Empty(StandIn.Exceptions);
        }

        /// <summary>A milestone row of the event's reward track, set up for the entry.</summary>
        private static LiveOpsRewardController Milestone(LiveOpsRewardEntry entry, int index)
        {
            // The row is activated before Setup, which fills it for the entry and index.
            var row = Scenes.Inactive<LiveOpsRewardController>("Milestone");
            row.CurrencyCoinsDisplay = ChestShopScene.Display("Coins", row);
            row.CurrencyDiamondsDisplay = ChestShopScene.Display("Diamonds", row);
            row.ChestCoinsDisplay = ChestShopScene.Display("ChestCoins", row);
            row.ChestDiamondsDisplay = ChestShopScene.Display("ChestDiamonds", row);
            row.ChestGO = Part(row, "Chest");
            row.ChestSprite = Scenes.Child<Image>(row, "ChestSprite");
            row.CrownGO = Part(row, "Crown");
            row.CrownPts = Scenes.Child<TextMeshProUGUI>(row, "CrownPoints");
            row.RewardClaimed = Part(row, "Claimed");
            row.RewardNotClaimed = Part(row, "NotClaimed");
            row.MysteryReward = Part(row, "Mystery");
            row.ClaimBtn = Scenes.Child<Button>(row, "Claim");
            row.Checkpoints = Scenes.Child<TextMeshProUGUI>(row, "Checkpoints");
            row.gameObject.SetActive(true);
            row.Setup(entry, index);
            return row;
        }

        [Fact]
        public void AReachedMilestonesChestsAndCurrenciesAreHandedOutOnceOneAfterTheOther()
        {
            LogInToEvent();
            GameWindows();
            Window<ClaimChestController>(WindowID.ClaimChest, c =>
            {
                c.CloseButton = Scenes.Child<Button>(c, "Close");
                c.ChestRewardsDisplay = Scenes.Child<ChestRewardsDisplay>(c, "Rewards");
            });
            Window<BoughtCurrencyController>(WindowID.BoughtCurrency, c =>
            {
                c.CoinsGO = Part(c, "CoinsRow");
                c.Coins = Scenes.Child<TextMeshProUGUI>(c, "Coins");
                c.Close = Scenes.Child<Button>(c, "Close");
            });
            // Counts claim calls. The first gets a Silver chest and 100 coins; every later one
            // gets Count 0, which must hand out nothing.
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
            // 150 points pass the first milestone at 100, so its claim button shows.
            manager.LiveOpsPoints = 150;
            var coins = Currency.Instance.Coins;
            var row = Milestone(manager.LiveOpsRewards.ProgressRewards[0], 0);
            Assert.True(row.ClaimBtn.gameObject.activeSelf);
            Assert.Equal("100", row.CurrencyCoinsDisplay.TextField.text);

            row.ClaimBtn.onClick.Invoke();
            // The chest window comes first, and the currency window opens only after the chest
            // window is closed.
            Assert.True(StandIn.RunUntil(() => Opened<ClaimChestController>(WindowID.ClaimChest) != null, 30));
            Assert.Null(Opened<BoughtCurrencyController>(WindowID.BoughtCurrency));
            Opened<ClaimChestController>(WindowID.ClaimChest).CloseButton.onClick.Invoke();
            Assert.True(StandIn.RunUntil(() => Opened<BoughtCurrencyController>(WindowID.BoughtCurrency) != null, 30));
            var bought = Opened<BoughtCurrencyController>(WindowID.BoughtCurrency);
            Assert.Equal("100", bought.Coins.text);
            // Coins are credited when the currency window closes, not when it opens.
            Assert.Equal(coins, Currency.Instance.Coins);
            bought.Close.onClick.Invoke();
            StandIn.RunFrames(30);
            Assert.Equal(coins + 100, Currency.Instance.Coins);
            Assert.True(manager.IsRewardClaimed(0));
            Assert.True(row.RewardClaimed.activeSelf);
            Assert.False(row.RewardNotClaimed.activeSelf);

            // Tapping again still reaches the server (claims becomes 2), but the Count 0 answer
            // opens no window and pays nothing.
            row.ClaimBtn.onClick.Invoke();
            StandIn.RunFrames(30);
            Assert.Equal(2, claims);
            Assert.Null(Opened<ClaimChestController>(WindowID.ClaimChest));
            Assert.Null(Opened<BoughtCurrencyController>(WindowID.BoughtCurrency));
            Assert.Equal(coins + 100, Currency.Instance.Coins);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void WhenTheEventEndsTheRankRewardOfThePlayersPlaceIsClaimedOnce()
        {
            LogInToEvent();
            var rival = PlayFabServer.CreatePlayer("Rival");
            var me = PlayfabManager.Instance.PlayfabId;
            // The rival is at position 0 and the player at position 1, which the window shows as
            // "#2".
            PlayFabServer.RegisterCloudScript("GetLiveOpsLeaderboard", args => new
            {
                Leaderboard = new[] { new { PlayFabId = rival, Position = 0, StatValue = 400 }, new { PlayFabId = me, Position = 1, StatValue = 155 } }
            });
            var claims = 0;
            PlayFabServer.RegisterCloudScript("ClaimFinalReward", args =>
            {
                // The claim for this place must ask for reward index 2, and it pays 50 diamonds.
                Assert.Equal(2, Convert.ToInt32(args["rewardIndex"]));
                claims++;
                return new
                {
                    Count = 1,
                    ChestRewards = new string[0],
                    CurrencyRewards = new[] { new { VirtualCurrency = "DM", BalanceChange = 50 } }
                };
            });
            GameWindows();
            Window<BoughtCurrencyController>(WindowID.BoughtCurrency, c =>
            {
                c.DiamondGO = Part(c, "DiamondsRow");
                c.Diamonds = Scenes.Child<TextMeshProUGUI>(c, "Diamonds");
                c.Close = Scenes.Child<Button>(c, "Close");
            });
            Window<LiveOpsOverWindowController>("LiveOpsOver", c =>
            {
                c.Chest = Part(c, "Chest");
                c.Trophy = Part(c, "Trophy");
                c.NoRewards = Part(c, "NoRewards");
                c.ChestSprite = Scenes.Child<Image>(c, "ChestSprite");
                c.CurrencyCoinsDisplay = Scenes.Child<CurrencyDisplay>(c, "Coins");
                c.CurrencyDiamondsDisplay = ChestShopScene.Display("Diamonds", c);
                c.EventPoints = Scenes.Child<TextMeshProUGUI>(c, "Points");
                c.PositionText = Scenes.Child<TextMeshProUGUI>(c, "Position");
                c.Continue = Scenes.Child<Button>(c, "Continue");
            });
            LiveOpsManager.Instance.LiveOpsPoints = 155;
            // The leaderboard is loaded before the window opens so OwnEntry is already set for it.
            var board = Leaderboards.Instance.GetLeaderboard(LeaderboardType.LiveOpsEvent);
            board.UpdateFromServer();
            Assert.True(StandIn.RunUntil(() => board.OwnEntry != null, 10));
            var diamonds = Currency.Instance.Diamonds;

            Singleton<WindowManager>.Instance.OpenWindowOnRoot("LiveOpsOver");
            StandIn.RunFrames(5);
            var over = Opened<LiveOpsOverWindowController>("LiveOpsOver");
            Assert.Equal("#2", over.PositionText.text);
            Assert.Equal("155", over.EventPoints.text);
            Assert.Equal("50", over.CurrencyDiamondsDisplay.TextField.text);
            // The trophy stays hidden for second place.
            Assert.False(over.Trophy.activeSelf);
            // Continue triggers the claim and the diamond window, and the over window is closed by
            // the end.
            over.Continue.onClick.Invoke();
            Assert.True(StandIn.RunUntil(() => Opened<BoughtCurrencyController>(WindowID.BoughtCurrency) != null, 30));
            Opened<BoughtCurrencyController>(WindowID.BoughtCurrency).Close.onClick.Invoke();
            StandIn.RunFrames(30);
            Assert.Equal(diamonds + 50, Currency.Instance.Diamonds);
            Assert.True(LiveOpsManager.Instance.LiveOpsUserData.CurrentEvent.ClaimedFinalReward);
            Assert.Null(Opened<LiveOpsOverWindowController>("LiveOpsOver"));
            // Exactly one final-reward claim reached the server.
            Assert.Equal(1, claims);
            Assert.Empty(StandIn.Exceptions);
        }
    }
}
