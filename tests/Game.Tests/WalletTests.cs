/*
 * Runs xUnit checks on the coin wallet, saved card and campaign data, card syncing with the
 * server, and conditional reward trees. Every fact starts by building the scene with
 * ServerScene.Build. The wallet and card facts also mirror server scripts and log in, then pump
 * frames through StandIn so deferred work finishes before the asserts. The first three facts end
 * by requiring that StandIn recorded no exceptions, while the reward fact instead compares two
 * rolls made from the same seed.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.Rewarding;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Data.ConditionalReward;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.LeveledCards.Reward;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using Host;
using PlayFab;
using PlayFab.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class WalletTests : EngineTest
    {
        /// <summary>
        /// The window extensions' currency overlay showing the coins; returns the coins' display.
        /// </summary>
        private static CurrencyDisplay CoinsOverlay()
        {
            var item = new GameObject("CurrencyItem", typeof(RectTransform));
            // The template stays inactive, so every component below is attached and wired before
            // it is ever enabled.
            item.SetActive(false);
            var overlayItem = item.AddComponent<CurrencyOverlayItem>();
            overlayItem.Button = item.AddComponent<Button>();
            overlayItem.CurrencyController = item.AddComponent<CurrencyController>();
            overlayItem.CurrencyController.Display = item.AddComponent<CurrencyDisplay>();
            overlayItem.CurrencyController.Display.TextField = item.AddComponent<TextMeshProUGUI>();
            overlayItem.CurrencyController.Display.CurrencyImage = Scenes.Child<Image>(item.transform, "Icon");
            var overlay = new GameObject("CurrencyOverlay", typeof(RectTransform)).AddComponent<CurrencyOverlay>();
            // The inactive template becomes the overlay's item prefab, so the items it creates
            // carry this button, controller and display chain.
            overlay.CurrecnyItemPrefab = item;
            // Pumping a frame first lets the overlay's engine start-up callbacks run before it is
            // handed currencies.
            StandIn.RunFrame();
            overlay.SetWindowCurrencies(new[] { CurrencyID.Coins });
            // Only coins were requested, so the first item is the coins entry.
            return overlay.CurrencyItems[0].CurrencyController.Display;
        }

        [Fact]
        public void ASpendBeyondTheBalanceIsRefusedAndOneWithinItIsMirroredOnTheServerAndShown()
        {
            ServerScene.Build();
            ServerScene.MirrorWalletScripts();
            ServerScene.LogIn();
            var coins = CoinsOverlay();
            var wallet = Currency.Instance;
            // After login the wallet shows a balance of 1000 coins.
            Assert.Equal("1000", coins.TextField.text);

            // The balance drops from 1000 to 700, which must be too little for a rare card but
            // enough for a common one.
            wallet.SpendCurrency(CurrencyID.Coins, 300);
            Assert.False(wallet.HasEnoughCurrency(Currency.GetPrice(PriceNames.RareCardPrice)));
            var common = Currency.GetPrice(PriceNames.CommonCardPrice);
            Assert.True(wallet.HasEnoughCurrency(common));
            wallet.SpendCurrency(common);
            // The final 20600 implies a common card costs 100: 700 − 100 + 20000.
            wallet.AddCurrency(CurrencyID.Coins, 20000);
            // Three frames give the server call and the display refresh time to land.
            StandIn.RunFrames(3);

            Assert.Equal(20600, wallet.Coins);
            // "CN" is the server-side code that must hold the same coin total as the local wallet.
            Assert.Equal(20600, PlayFabServer.GetCurrency(PlayFabServer.CurrentPlayFabId, "CN"));
            // Large totals are shortened for display, so 20600 reads as "20.6K".
            Assert.Equal("20.6K", coins.TextField.text);
            Assert.Same(wallet.GetCurrencyDefinition(CurrencyID.Coins).NormalSprite, coins.CurrencyImage.sprite);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void AddedCardsTheCurrentCardTheTeamAndTheHintsAreAsTheyWereAfterARestart()
        {
            ServerScene.Build();
            Assert.True(CardUtils.AddCards(CardID.MechGolem_3, 3));
            Assert.True(CardUtils.AddCards(CardID.Priest_0, 1));
            Assert.True(CardUtils.SelectCard(CardID.MechGolem_3));
            // Selecting fails for a card that was never added.
            Assert.False(CardUtils.SelectCard(CardID.Troll_0));
            GlobalData.CampaignGlobalData.SetPlayerTeamCardID(1, CardID.MechGolem_3);
            GlobalData.CampaignGlobalDS.Save();
            // Each data set is saved through its own store, because only saved values can survive
            // the restart below.
            GlobalData.ApplicationData.AppOpenCount = 4;
            GlobalData.ApplicationDS.Save();
            GlobalData.StatsData.ChestStars = 9;
            GlobalData.StatsDS.Save();

            // A second run: new objects and stores on the same data folder.
            Restart();
            ServerScene.Build();

            var golem = CardData.GetCachedCardData(CardID.MechGolem_3);
            Assert.True(golem.Owned);
            // After the restart, the golem still carries its new-card flag and its count of 3
            // copies.
            Assert.True(golem.NewCard);
            Assert.Equal(3, golem.NumOfCardsOwned);
            Assert.Equal(1, golem.Level);
            // The priest, given a single copy, reloads without the new-card flag.
            Assert.False(CardData.GetCachedCardData(CardID.Priest_0).NewCard);
            // Two distinct cards are owned, however many copies each has.
            Assert.Equal(2, Singleton<LeveledCardPresets>.Instance.GetNumOfOwnedCards());
            Assert.Equal(new[] { CardID.MechGolem_3 }, CardUtils.GetCardOwnedWithRarity(PlayerRarityTag.Legendary));
            Assert.True(GlobalData.HintsData.NewPlayerInCollection);
            Assert.Equal(CardID.MechGolem_3, GlobalData.CampaignGlobalData.CurrentLeveledCardID);
            Assert.Equal(CardID.MechGolem_3, GlobalData.CampaignGlobalData.GetPlayerTeamCardID(1));
            Assert.Equal(4, GlobalData.ApplicationData.AppOpenCount);
            Assert.Equal(9, GlobalData.StatsData.ChestStars);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void NewCardsGoToTheServerWithTheExtraUseThatTheInventoryTakesOff()
        {
            ServerScene.Build();
            ServerScene.MirrorCardScripts();
            ServerScene.LogIn();

            CardUtils.UnlockAndAddCards(new List<CardAmount> { new CardAmount(CardID.MechGolem_3, 2), new CardAmount(CardID.Priest_0, 2) });
            Assert.True(CardData.GetCachedCardData(CardID.MechGolem_3).NewCard);
            Assert.Equal(2, CardData.GetCachedCardData(CardID.MechGolem_3).NumOfCardsOwned);
            // Frames are pumped before and after the resync, so the upload finishes and the pulled
            // state is applied.
            StandIn.RunFrames(3);
            Singleton<PlayfabManager>.Instance.ResyncData();
            StandIn.RunFrames(3);

            // Counts unchanged after the resync show that the server holds the same copies as the
            // local inventory.
            Assert.Equal(2, CardData.GetCachedCardData(CardID.MechGolem_3).NumOfCardsOwned);
            Assert.Equal(2, CardData.GetCachedCardData(CardID.Priest_0).NumOfCardsOwned);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void ARewardTreeRollsItsBranchesIntoCurrenciesAndCards()
        {
            ServerScene.Build();
            var tree = new ConditionalRewardLevel3 { Type = ConditionalRewardType.AND };
            tree.Rewards.Add(new ConditionalRewardLevel2
            {
                Type = ConditionalRewardType.Currency,
                RandomCurrencyAmount = new RandomCurrencyAmount { CurrencyID = CurrencyID.Coins, IsRandom = true, MinAmount = 10, MaxAmount = 20 }
            });
            tree.Rewards.Add(new ConditionalRewardLevel2
            {
                Type = ConditionalRewardType.Card,
                RandomCardAmount = new RandomCardAmount { Rarity = PlayerRarityTag.Legendary, Amount = 2 }
            });
            // OR picks one child by weight; the chosen AND child then rolls each of its own.
            var or = new ConditionalRewardLevel2 { Type = ConditionalRewardType.OR };
            // A zero weight leaves this diamonds branch unpickable, so the OR always takes the
            // weight-30 branch.
            or.Rewards.Add(new ConditionalRewardLevel1 { Probability = 0f, Type = ConditionalRewardType.Currency, RandomCurrencyAmount = new RandomCurrencyAmount { CurrencyID = CurrencyID.Diamonds, Amount = 5 } });
            var chosen = new ConditionalRewardLevel1 { Probability = 30f, Type = ConditionalRewardType.AND };
            chosen.Rewards.Add(new ConditionalRewardBase { CurrencyID = CurrencyID.Coins, Amount = 7 });
            // With zero probability, the energy child of the chosen AND is never granted.
            chosen.Rewards.Add(new ConditionalRewardBase { Probability = 0f, CurrencyID = CurrencyID.Energy, Amount = 1 });
            or.Rewards.Add(chosen);
            tree.Rewards.Add(or);
            // The brick branch also has zero probability and never appears in the result.
            tree.Rewards.Add(new ConditionalRewardLevel2 { Probability = 0f, Type = ConditionalRewardType.Currency, RandomCurrencyAmount = new RandomCurrencyAmount { CurrencyID = CurrencyID.Brick, Amount = 99 } });

            var rolls = new List<long>();
            for (var roll = 0; roll < 2; roll++)
            {
                // Reseeding on each pass makes both rolls draw the same numbers, which the final
                // assert depends on.
                UnityEngine.Random.InitState(11);
                List<CurrencyAmount> currencies = null;
                List<CardAmount> cards = null;
                tree.GenerateRewards(ref currencies, ref cards);

                // The coins from the random 10–20 roll and the fixed 7 add up into one entry, so a
                // roll of 12 gives 19 and the range is 17 to 27.
                var coins = Assert.Single(currencies);
                Assert.Equal(CurrencyID.Coins, coins.ID);
                Assert.InRange(coins.Value, 17, 27);
                rolls.Add(coins.Value);
                var card = Assert.Single(cards);
                // The two legendary copies resolve to MechGolem_3.
                Assert.Equal(CardID.MechGolem_3, card.CardID);
                Assert.Equal(2, card.Value);
            }
            Assert.Equal(rolls[0], rolls[1]);
        }
    }
}
