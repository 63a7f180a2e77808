using System;
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Windows;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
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
    /// What the game's scenes hold for the server and the wallet: the main wallet with its
    /// currencies and chests, the piggy bank's tiers, the card presets with the cards' avatars,
    /// the window managers, and the next opponent's cloud script.
    /// </summary>
    internal static class ServerScene
    {
        /// <summary>
        /// Only MechGolem_3 is made Legendary. After login Priest_0 is owned and MechGolem_3 is
        /// not.
        /// </summary>
        public static readonly CardID[] AvatarCards = { CardID.Troll_0, CardID.Priest_0, CardID.MechGolem_3 };

        /// <summary>
        /// The card presets (with the three cards' definitions), the wallet, the piggy bank and the
        /// window managers as the managers' scene holds them, and the server's answer for the next
        /// opponent.
        /// </summary>
        public static SoccerCurrency Build()
        {
            var definitions = new CardDefinition[AvatarCards.Length];
            for (var i = 0; i < definitions.Length; i++)
            {
                definitions[i] = ScriptableObject.CreateInstance<CardDefinition>();
                definitions[i].ID = AvatarCards[i];
                definitions[i].Rarity = AvatarCards[i] == CardID.MechGolem_3 ? PlayerRarityTag.Legendary : PlayerRarityTag.Common;
                definitions[i].AvailableFromArena = 0;
            }
            Scenes.MakeCardPresets(AvatarCards, definitions);

            var currency = Scenes.MakeWallet();
            Scenes.MakePiggyBank();
            EngineTest.GameWindows();
            Scenes.RegisterServerAnswers();
            return currency;
        }

        /// <summary>The network error pop-up (its retry and close buttons) as a loadable window prefab.</summary>
        public static void NetworkErrorWindow()
        {
            EngineTest.Window<NetworkErrorPopUpController>(WindowID.NetworkError, popUp =>
            {
                popUp.RetryButton = Scenes.Child<Button>(popUp, "Retry");
                popUp.CloseButton = Scenes.Child<Button>(popUp, "Close");
            });
        }

        /// <summary>
        /// The server's wallet scripts: each applies the change that it is sent (the game sends a
        /// spend as a negative change) and answers the new balance.
        /// </summary>
        public static void MirrorWalletScripts()
        {
            // One function serves both scripts, since a spend arrives as a negative amount. The
            // answer is the server's new balance.
            Func<JsonObject, object> apply = args =>
            {
                var code = (string)args["VirtualCurrency"];
                // The amount is converted because a parsed JSON number may arrive as a long or a
                // double.
                var balance = PlayFabServer.AddCurrency(PlayFabServer.CurrentPlayFabId, code, Convert.ToInt32(args["Amount"]));
                return new { VirtualCurrency = code, Balance = balance };
            };
            PlayFabServer.RegisterCloudScript("addUserCurrency", apply);
            PlayFabServer.RegisterCloudScript("subtractUserCurrency", apply);
        }

        /// <summary>
        /// The server's card scripts: AddUserItemsUses grants each card it is sent as many times
        /// as its amount, UpdatePlayerTeam keeps the deck in the player's read-only data.
        /// </summary>
        public static void MirrorCardScripts()
        {
            PlayFabServer.RegisterCloudScript("AddUserItemsUses", args =>
            {
                foreach (JsonObject card in (JsonArray)args["Cards"])
                {
                    // An Amount of 3 grants the card three times, one item per grant.
                    for (var i = 0; i < Convert.ToInt32(card["Amount"]); i++)
                    {
                        PlayFabServer.GrantItem(PlayFabServer.CurrentPlayFabId, (string)card["ID"]);
                    }
                }
                return null;
            });
            PlayFabServer.RegisterCloudScript("UpdatePlayerTeam", args =>
            {
                // Only MainDeck is read from Data and kept. Any other key in Data is dropped.
                PlayFabServer.SetUserData(PlayFabServer.CurrentPlayFabId, "MainDeck", (string)((JsonObject)args["Data"])["MainDeck"], true);
                return null;
            });
        }

        /// <summary>
        /// Runs the start's loading step (GameInitialization) until it ends.
        /// </summary>
        public static PlayfabManager LogIn(bool waitForEnd = true)
        {
            var initialization = new GameObject("GameInitialization").AddComponent<GameInitialization>();
            // Started is reset so it reflects only this LogIn's loading step.
            Started = false;
            // Then wraps the loading coroutine, so Started turns true only after the coroutine has
            // ended.
            initialization.StartCoroutine(Then(initialization.LoadingCoroutine(), () => Started = true));
            // With waitForEnd false the caller runs the frames itself, e.g. to answer the error
            // pop-up.
            if (waitForEnd)
            {
                Assert.True(StandIn.RunUntil(() => Started, 300));
            }
            return Singleton<PlayfabManager>.Instance;
        }

        /// <summary>Whether the loading step of the last LogIn has ended.</summary>
        public static bool Started;

        private static System.Collections.IEnumerator Then(System.Collections.IEnumerator routine, Action after)
        {
            // Yielding the routine runs it to its end before after() is called.
            yield return routine;
            after();
        }
    }

    public class ServerTests : EngineTest
    {
        [Fact]
        public void LoginLoadsTheTitleDataAndThePlayersInventoryIntoTheGame()
        {
            ServerScene.Build();

            var manager = ServerScene.LogIn();

            Assert.Equal(1f, manager.LoadingProgress);
            Assert.Equal(PlayFabServer.CurrentPlayFabId, manager.PlayfabId);
            var golem = Singleton<LeveledCardPresets>.Instance.GetCardDefinition(CardID.MechGolem_3);
            Assert.Equal(PlayerRarityTag.Legendary, golem.Rarity);
            // The health of 300 comes from the loaded title data, since Build never sets it.
            Assert.Equal(300, golem.Health);
            Assert.Equal(1000, Currency.GetPrice(PriceNames.RareCardPrice).Value);
            Assert.Equal(CurrencyID.Coins, Currency.GetPrice(PriceNames.RareCardPrice).ID);
            Assert.Equal(1000, Currency.Instance.Coins);
            Assert.Equal(10, Currency.Instance.GetCurrency(CurrencyID.Energy));
            Assert.Equal(1000, Currency.Instance.GetBundleInfo("CoinsPack1").ContentCurrencies[0].Value);
            Assert.True(CardData.GetCachedCardData(CardID.Priest_0).Owned);
            Assert.False(CardData.GetCachedCardData(CardID.MechGolem_3).Owned);
            Assert.Equal("Rival", MultiplayerData.NextOpponent.Name);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void AFailedLoginOpensTheNetworkErrorWindowWhoseRetryLogsIn()
        {
            ServerScene.Build();
            ServerScene.NetworkErrorWindow();
            // Only the first login call fails; the login started by Retry goes through.
            PlayFabServer.FailNext("LoginWithAndroidDeviceID", PlayFabErrorCode.ServiceUnavailable);

            var manager = ServerScene.LogIn(false);
            Assert.True(StandIn.RunUntil(() => Opened<NetworkErrorPopUpController>(WindowID.NetworkError) != null, 30));
            StandIn.RunFrames(5);
            // While the pop-up waits, the manager is still loading and not logged in.
            Assert.True(manager.IsLoading);
            Assert.False(manager.IsLoggedIn);
            var popUp = Opened<NetworkErrorPopUpController>(WindowID.NetworkError);
            Assert.True(popUp.RetryButton.gameObject.activeSelf);

            popUp.RetryButton.onClick.Invoke();

            Assert.True(StandIn.RunUntil(() => ServerScene.Started, 300));
            Assert.True(manager.IsLoggedIn);
            Assert.Equal(1f, manager.LoadingProgress);
            StandIn.RunFrames(2);
            Assert.Null(Opened<NetworkErrorPopUpController>(WindowID.NetworkError));
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void CloudScriptRetriesAThrottledCallAfterTheBusyWindowAndFailsAfterTheThirdSend()
        {
            ServerScene.Build();
            ServerScene.NetworkErrorWindow();
            ServerScene.LogIn();
            PlayFabServer.RegisterCloudScript("Ping", args => "pong");
            var failures = new List<PlayFabError>();
            var answers = 0;

            PlayFabServer.FailNext("ExecuteCloudScript", PlayFabErrorCode.APIClientRequestRateLimitExceeded);
            CloudScript.Execute<string>("Ping", result => answers++, failures.Add);
            // Each throttled send opens the pop-up, and no failure is reported before the third.
            // Sends 1 and 2 queue one more throttle each, so all three fail.
            for (var send = 1; send <= 3; send++)
            {
                Assert.True(StandIn.RunUntil(() => Opened<NetworkErrorPopUpController>(WindowID.NetworkError) != null, 30));
                Assert.Empty(failures);
                if (send < 3)
                {
                    PlayFabServer.FailNext("ExecuteCloudScript", PlayFabErrorCode.APIClientRequestRateLimitExceeded);
                }
                // The pop-up closes by itself once the busy window has passed and the call is sent
                // again.
                Assert.True(StandIn.RunUntil(() => Opened<NetworkErrorPopUpController>(WindowID.NetworkError) == null, 400));
            }
            StandIn.RunFrames(3);

            // After the third send the throttle is reported once and the answer callback never
            // runs.
            Assert.Equal(PlayFabErrorCode.APIClientRequestRateLimitExceeded, Assert.Single(failures).Error);
            Assert.Equal(0, answers);

            // Once the server is free again, a throttled call goes through on its retry.
            PlayFabServer.FailNext("ExecuteCloudScript", PlayFabErrorCode.APIClientRequestRateLimitExceeded);
            CloudScript.Execute<string>("Ping", result => answers++, failures.Add);
            Assert.True(StandIn.RunUntil(() => answers == 1, 400));
            Assert.Single(failures);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void CloudScriptReportsAnUnlistedErrorOnceThroughTheFailCallback()
        {
            ServerScene.Build();
            ServerScene.LogIn();
            PlayFabServer.RegisterCloudScript("Ping", args => "pong");
            var failures = new List<PlayFabError>();

            PlayFabServer.FailNext("ExecuteCloudScript", PlayFabErrorCode.ConnectionError);
            CloudScript.Execute<string>("Ping", result => { }, failures.Add);
            // Running past TimeoutDuration shows the error is reported once, not once per attempt.
            StandIn.RunFor(CloudScript.TimeoutDuration + 1);

            Assert.Equal(PlayFabErrorCode.ConnectionError, Assert.Single(failures).Error);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void TheResultCheckerHandsAResultToTheMethodOfItsFunctionsName()
        {
            ServerScene.Build();
            // The answer holds a ProfileLvlUpRew list, which the result checker hands to the
            // method for "GetTitleDataAB" so it fills Player.LevelUpReward.
            PlayFabServer.RegisterCloudScript("GetTitleDataAB", args => PlayFabSimpleJson.DeserializeObject("{\"ProfileLvlUpRew\":[{\"VC\":\"DM\",\"Base\":7,\"Increment\":2}]}"));

            var manager = ServerScene.LogIn();
            StandIn.RunFrames(3);

            var reward = Assert.Single(manager.Player.LevelUpReward);
            Assert.Equal(7, reward.Base);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void AReturnFromAPauseReloadsTheWalletFromTheServerUnlessThatWasPrevented()
        {
            ServerScene.Build();
            var manager = ServerScene.LogIn();
            // The server's balance goes from 50 to 75 without the game being told.
            PlayFabServer.AddCurrency(PlayFabServer.CurrentPlayFabId, "DM", 25);

            // The prevention covers one resume only: the first keeps 50 and the second reloads 75.
            manager.PreventNextResyncOnUnpause();
            StandIn.ApplicationPause(true);
            StandIn.ApplicationPause(false);
            StandIn.RunFrames(3);
            Assert.Equal(50, Currency.Instance.Diamonds);

            StandIn.ApplicationPause(true);
            StandIn.ApplicationPause(false);
            StandIn.RunFrames(3);
            Assert.Equal(75, Currency.Instance.Diamonds);
            Assert.Empty(StandIn.Exceptions);
        }
    }
}
