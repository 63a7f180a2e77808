using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.Buttons;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Windows.DailyQuests;
using DorlaVia.Server.Playfab;
using DorlaVia.View.Window;
using Host;
using PlayFab;
using PlayFab.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The social tests' scene: the wallet and the server link with its parts, logged in on the
    /// PlayFab stand-in.
    /// </summary>
    public static class SocialScene
    {
        /// <summary>
        /// Logs a fresh device in through PlayfabManager, with its quest and clan parts as the
        /// scene holds them. The card presets hold an avatar for every card.
        /// </summary>
        public static PlayfabManager LogIn()
        {
            Scenes.MakeCardPresets((CardID[])Enum.GetValues(typeof(CardID)));
            return EngineTest.LogIn(null, typeof(QuestboardPlayfab), typeof(ClanPlayFab));
        }

        /// <summary>
        /// The main screen's quests button with its badge, and the daily quests window's prefab
        /// that it opens, with its entries' claim buttons.
        /// </summary>
        public static QuestboardButton QuestsButton()
        {
            var entry = Scenes.Prefab<DailyQuestEntryDisplay>("Quest");
            entry.ClaimButton = Scenes.Child<Button>(entry, "Claim");
            EngineTest.Window<DailyQuestsWindowController>(WindowID.DailyQuests, w =>
            {
                w.EntryPrefab = entry;
                w.ListParent = Scenes.Child<RectTransform>(w, "List");
            });
            var button = Scenes.Inactive<QuestboardButton>("Quests");
            button.alert = new GameObject("Badge");
            button.Button = Scenes.Child<Button>(button);
            button.gameObject.SetActive(true);
            return button;
        }

        /// <summary>Drops the saved data held in memory, so the next read loads what was saved.</summary>
        public static void ReloadSaves()
        {
            EngineTest.SetStatic(typeof(GlobalData), "_campaignGlobalDS", null);
        }

        /// <summary>Makes server players with the given value of a statistic; returns their ids.</summary>
        public static List<string> Players(string statistic, params int[] values)
        {
            var ids = new List<string>();
            for (var i = 0; i < values.Length; i++)
            {
                ids.Add(PlayFabServer.CreatePlayer("Player" + i));
                PlayFabServer.SetStatistic(ids[i], statistic, values[i]);
            }
            return ids;
        }
    }

    public class LeaderboardTests : EngineTest
    {
        private static Leaderboard Load(Leaderboard board)
        {
            board.UpdateFromServer();
            Assert.True(StandIn.RunUntil(() => !board.IsLoading && !board.IsLoadingOwnPosition, 20));
            return board;
        }

        [Fact]
        public void GlobalAndAroundPlayerBoardsRankTheServersStatistics()
        {
            var manager = SocialScene.LogIn();
            var others = SocialScene.Players("MPPoints", 300, 100, 200);
            PlayFabServer.SetStatistic(manager.PlayfabId, "MPPoints", 150);

            var global = Load(Leaderboards.Instance.Global);
            Assert.Equal(new[] { others[0], others[2], manager.PlayfabId, others[1] }, global.Entries.Select(e => e.PlayFabId));
            Assert.Equal(2, global.OwnEntry.Position);
            Assert.Equal(150, global.OwnEntry.StatValue);

            Load(Leaderboards.Instance.Player);
            Assert.Equal(3, manager.PlayerPosition);
            Assert.Equal(150, manager.Crowns);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void OwnRowOutsideThePageIsFetchedAndANilScoreHasNoRank()
        {
            var manager = SocialScene.LogIn();
            SocialScene.Players("CampaignTotalStars", 30, 20, 10);
            PlayFabServer.SetStatistic(manager.PlayfabId, "CampaignTotalStars", 5);

            var top = Load(new Leaderboard("CampaignTotalStars", false, 2));
            Assert.Equal(2, top.Entries.Count);
            Assert.Equal(manager.PlayfabId, top.OwnEntry.PlayFabId);
            Assert.Equal(3, top.OwnEntry.Position);

            PlayFabServer.SetStatistic(manager.PlayfabId, "CampaignTotalStars", 0);
            Assert.Equal(-1, Load(top).OwnEntry.Position);
        }

        [Fact]
        public void CountryBoardMarksThePlayersCountry()
        {
            var manager = SocialScene.LogIn();
            PlayFabServer.RegisterCloudScript("GetCountries", args => new[] { new { Country = "DE", Crowns = 900 }, new { Country = manager.PlayerCountry, Crowns = 500 } });

            var country = Load(Leaderboards.Instance.Country);
            Assert.Equal(new[] { "Unknown", manager.PlayfabId }, country.Entries.Select(e => e.PlayFabId));
            Assert.Equal(1, country.OwnEntry.Position);
            Assert.Equal(500, country.OwnEntry.StatValue);
        }

        [Fact]
        public void FinishedQuestIsClaimedOnceAndItsRewardReachesTheWallet()
        {
            var manager = SocialScene.LogIn();
            GameWindows();
            var button = SocialScene.QuestsButton();
            var badge = button.alert;
            PlayFabServer.SetUserData(manager.PlayfabId, "DQuests",
                "{\"QuestsData\":[{\"id\":\"Win3\",\"value\":3,\"threshold_value\":3,\"reward\":40,\"claimed\":false}," +
                "{\"id\":\"Play5\",\"value\":1,\"threshold_value\":5,\"reward\":20,\"claimed\":false}]}", true);
            manager.GetQuestboard();
            StandIn.RunFrames(2);
            Assert.True(badge.activeSelf);

            // The server's rule: a finished, unclaimed quest pays its reward once.
            PlayFabServer.RegisterCloudScript("ClaimDailyQuest", args =>
            {
                var id = (string)args["Id"];
                var board = (JsonObject)PlayFabSimpleJson.DeserializeObject(PlayFabServer.GetUserData(manager.PlayfabId, "DQuests", true));
                var quest = ((JsonArray)board["QuestsData"]).Cast<JsonObject>().First(q => (string)q["id"] == id);
                if (!(bool)quest["claimed"] && System.Convert.ToInt32(quest["value"]) >= System.Convert.ToInt32(quest["threshold_value"]))
                {
                    quest["claimed"] = true;
                    PlayFabServer.SetUserData(manager.PlayfabId, "DQuests", board.ToString(), true);
                    PlayFabServer.AddCurrency(manager.PlayfabId, "CN", System.Convert.ToInt32(quest["reward"]));
                }
                return new { Id = id, Flag = !(bool)quest["claimed"] };
            });
            var coins = Assets.Scripts.Core.Dough.Currency.Instance.Coins;
            button.Button.onClick.Invoke();
            StandIn.RunFrames(2);
            var window = Opened<DailyQuestsWindowController>(WindowID.DailyQuests);
            var rows = window.ListParent.GetComponentsInChildren<DailyQuestEntryDisplay>();
            Assert.Equal(2, rows.Length);
            // The unfinished quest offers no claim; the finished one is claimed from its row.
            Assert.False(rows[1].ClaimButton.gameObject.activeSelf);
            rows[0].ClaimButton.onClick.Invoke();
            StandIn.RunFrames(2);

            var claimed = manager.Qboard.QuestsData.First(q => q.id == "Win3");
            Assert.True(claimed.claimed);
            Assert.Equal(0, claimed.value);
            rows = window.ListParent.GetComponentsInChildren<DailyQuestEntryDisplay>();
            Assert.DoesNotContain(rows, r => r.ClaimButton.gameObject.activeSelf);
            // The quests window closes: the claimed quest no longer counts on the badge.
            window.CloseWindowImmediately();
            StandIn.RunFrames(2);
            Assert.False(badge.activeSelf);
            // A second claim is refused: the quest stays claimed and pays nothing more.
            QuestboardPlayfab.instance.ClaimQuest("Win3", 40, false);
            StandIn.RunFrames(2);
            Assert.True(claimed.claimed);
            // Back from a pause the wallet takes the server's balance.
            StandIn.ApplicationPause(true);
            StandIn.ApplicationPause(false);
            StandIn.RunFrames(2);
            Assert.Equal(coins + 40, Assets.Scripts.Core.Dough.Currency.Instance.Coins);
            Assert.Empty(StandIn.Exceptions);
        }
    }
}
