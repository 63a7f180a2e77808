using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.Buttons;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Screens.MainScreen;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.UI;
using Assets.Scripts.Windows.Historyboard;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using Host;
using PlayFab;
using PlayFab.Json;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Runs on MatchSceneTest, whose Boot sets up the game; the level screen's controller is read
    /// as MatchLevelScreenProbe to get the settings the match was started with.
    /// </summary>
    public class FollowUpRevengeTests : MatchSceneTest
    {
        /// <summary>The match history list with its row prefab, as the history window holds it.</summary>
        private static HistoryboardDisplayController HistoryList()
        {
            // Each display field of the row prefab is wired to a child found by name, so the rows
            // the list spawns from it show the names, crowns and revenge price that the test
            // reads.
            var row = Scenes.Prefab<HistoryboardEntryDisplay>("Row");
            row.FirstNameText = Scenes.Child<TextMeshProUGUI>(row, "First");
            row.SecondNameText = Scenes.Child<TextMeshProUGUI>(row, "Second");
            row.FirstFlagText = Scenes.Child<TextMeshProUGUI>(row, "FirstFlag");
            row.SecondFlagText = Scenes.Child<TextMeshProUGUI>(row, "SecondFlag");
            row.CrownsNumber = Scenes.Child<TextMeshProUGUI>(row, "Crowns");
            row.RevengeNumber = Scenes.Child<TextMeshProUGUI>(row, "Price");
            row.RevengeButton = Scenes.Child<Button>(row, "Revenge");
            row.Victory = Scenes.Child<ValueDisplay>(row, "Victory");
            row.Defeat = Scenes.Child<ValueDisplay>(row, "Defeat");
            // Built inactive so EntryPrefab and LoadingPopUp are set before its Awake and OnEnable
            // run, which happens only at the SetActive below.
            var list = Scenes.Inactive<HistoryboardDisplayController>("History");
            list.EntryPrefab = row.gameObject;
            list.LoadingPopUp = new GameObject("Loading");
            list.gameObject.SetActive(true);
            return list;
        }

        [Fact]
        public void ARevengeFromTheMatchHistoryIsPlayedAgainstTheAvengedOpponent()
        {
            Boot();
            Singleton<PiggyBankManager>.Instance.TierIDs = new List<string> { "Tier1" };
            var revenges = new List<JsonObject>();
            // Records every argument object sent to updateRevenge and answers an empty object; the
            // test expects exactly one call, carrying the history entry's ID 7.
            PlayFabServer.RegisterCloudScript("updateRevenge", a => { revenges.Add(a); return new { }; });
            // The avenged player as the server holds him: his name, his deck and his card's level.
            var avenger = PlayFabServer.CreatePlayer("Avenger");
            PlayFabServer.GrantItem(avenger, "MechGolem_3", new Dictionary<string, string> { { "lvl", "2" } });
            // The deck names the level-2 card and an Undefined slot, yet the test expects a
            // one-card opponent team, so the Undefined entry must not become a team member.
            PlayFabServer.SetUserData(avenger, "MainDeck", "[\"MechGolem_3\",\"Undefined\"]", true);
            Scenes.RegisterServerAnswers();
            // A lost match (1 to 3) against the avenger's server id; its Crowns of -12 is expected
            // to show as the row's crowns text.
            PlayFabServer.SetUserData(PlayfabManager.Instance.PlayfabId, "History",
                "{\"Matches\":[{\"ID\":7,\"OID\":\"" + avenger + "\",\"Oname\":\"Avenger\",\"Country\":\"CZ\",\"Yscore\":1,\"Oscore\":3,\"Crowns\":-12,\"Initiator\":true,\"Revenge\":false}]}", true);
            SceneManager.Register(ScreenIDs.MAIN_SCREEN, () => new GameObject("Main").AddComponent<MainScreenController>());
            Screens.ChangeScreen(ScreenIDs.MAIN_SCREEN);
            // Waits up to 100 frames for the main screen to be current with its transition over,
            // so the history loads on a settled screen.
            Assert.True(StandIn.RunUntil(() => Screens.CurrentScreenID == ScreenIDs.MAIN_SCREEN && !Screens.TransitionManager.Active, 100));
            var list = HistoryList();
            PlayfabManager.Instance.GetHistoryboard();
            // Three frames let the server's answer arrive and the list build its row.
            StandIn.RunFrames(3);
            var row = list.GetComponentInChildren<HistoryboardEntryDisplay>();
            // A player who has not chosen a name yet goes by the game's default one.
            Assert.Equal(new[] { "Unnamed", "Avenger", "-12" }, new[] { row.FirstNameText.text, row.SecondNameText.text, row.CrownsNumber.text });
            // Read before the tap so the charge can be checked: with 1000 coins and a row price of
            // 50, the wallet must end at 950.
            var coins = Wallet.Coins;

            // The revenge asks for the avenged player's team; the match waits for it.
            row.RevengeButton.onClick.Invoke();
            Assert.True(StandIn.RunUntil(() => Screens.CurrentScreenID == ScreenIDs.LEVEL_SCREEN, 100));
            var settings = (MultiplayerLevelSettings)((MatchLevelScreenProbe)Screens.ActiveSceneController).Settings;
            Assert.Equal(CardID.MechGolem_3, settings.OpponentTeam.Single().CardID);
            Assert.Equal(2, settings.OpponentTeam.Single().Level);
            Assert.Equal("Avenger", PlayfabManager.Instance.OpponentName);
            Assert.Equal(coins - long.Parse(row.RevengeNumber.text), Wallet.Coins);
            Assert.Equal(7, Convert.ToInt32(revenges.Single()["ID"]));
            Assert.Empty(StandIn.Exceptions);
        }
    }

    /// <summary>
    /// Every handler, the promo button and the saved app data stay in the one process, so claims
    /// counts server calls across both runs.
    /// </summary>
    public class FollowUpPromoTests : EngineTest
    {
        /// <summary>
        /// Built inactive and activated last, so the button's startup sees Button,
        /// RewardAmountDisplay and the promo type already set.
        /// </summary>
        private static PromoButton FacebookPromo()
        {
            var go = new GameObject("Promo");
            go.SetActive(false);
            var promo = go.AddComponent<PromoButton>();
            promo.Button = go.AddComponent<Button>();
            promo.RewardAmountDisplay = new GameObject("Amount");
            promo.RewardAmountDisplay.transform.SetParent(go.transform);
            promo.RewardAmountDisplay.AddComponent<TextMeshProUGUI>();
            promo.Promo = PromoButton.PromoType.FB;
            go.SetActive(true);
            return promo;
        }

        [Fact]
        public void AClaimedSocialPromoRewardStaysClaimedAfterARestart()
        {
            var claims = 0;
            // One counting handler is registered again after the restart, so claims counts calls
            // from both runs.
            Func<JsonObject, object> claim = a => { claims++; return new { }; };
            PlayFabServer.RegisterCloudScript("RequestFBromoReward", claim);
            LogIn(null);
            var promo = FacebookPromo();
            Assert.Equal("+100", promo.RewardAmountDisplay.GetComponent<TextMeshProUGUI>().text);
            promo.Button.onClick.Invoke();
            StandIn.RunFrames(2);
            // A claimed promo hides its own button.
            Assert.False(promo.gameObject.activeSelf);
            // The app data is saved by the next of the game's saves.
            GlobalData.ApplicationDS.Save();

            // Keeps the data folder, so the new run loads the app data saved just above.
            Restart();
            PlayFabServer.RegisterCloudScript("RequestFBromoReward", claim);
            LogIn(null);
            promo = FacebookPromo();
            // On the second run the amount is hidden, and a tap must leave claims at 1.
            Assert.False(promo.RewardAmountDisplay.activeSelf);
            promo.Button.onClick.Invoke();
            StandIn.RunFrames(2);
            Assert.Equal(1, claims);
        }
    }
}
