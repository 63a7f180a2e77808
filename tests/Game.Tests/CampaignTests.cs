using System.Collections.Generic;
using System.Linq;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Grahic.LeveledCards;
using Assets.Scripts.Graphic.Rewards;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Screens.CampaignScreen;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Windows;
using DorlaVia.View.Window;
using Host;
using I2.Loc;
using PlayFab;
using PlayFab.Json;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class CampaignTests : MatchSceneTest
    {
        /// <summary>
        /// Arguments of each onMatchFinished call, in call order; tests read the single entry by
        /// key.
        /// </summary>
        private readonly List<JsonObject> _finished = new List<JsonObject>();
        /// <summary>
        /// Arguments of each onMatchStarting call; it stays empty when a start is refused.
        /// </summary>
        private readonly List<JsonObject> _started = new List<JsonObject>();

        private void BootCampaign(string progress = null, int energy = 10)
        {
            // Registered before Boot, so each handler is in place before any match starts, and
            // each answers with null.
            PlayFabServer.RegisterCloudScript("onMatchStarting", a => { _started.Add(a); return null; });
            PlayFabServer.RegisterCloudScript("onMatchFinished", a => { _finished.Add(a); return null; });
            Boot(seed: id =>
            {
                // Saved as the player's CampaignProgress user data, so the campaign loads these
                // stars at boot.
                if (progress != null) PlayFabServer.SetUserData(id, "CampaignProgress", progress, true);
                // The amount is relative to a starting balance of 10: energy 3 adds -7, and the
                // default adds 0.
                PlayFabServer.AddCurrency(id, "EP", energy - 10);
            });
            // Every campaign test registers this window, so any finished match can open it.
            AfterLevelCampaignWindow();
        }

        private void AfterLevelCampaignWindow()
        {
            // The prefab parts the after-level controller uses: its animators, its next button and
            // the reward display whose chest button collects the coins.
            Window<AfterLevelCampaignController>(WindowID.AfterLevelCampaign, ctl =>
            {
                ctl.ContainerAnimator = ctl.gameObject.AddComponent<Animator>();
                ctl.StarContainerAnimator = Scenes.Child<Animator>(ctl, "Stars");
                ctl.NextButton = Scenes.Child<Button>(ctl, "Next");
                ctl.RewardsDisplay = RewardCards(ctl);
            });
        }

        /// <summary>The campaign screen with its before-match panel; a match button selects a match.</summary>
        private BeforeCampaignWindow SelectMatch(string seasonID, string matchID)
        {
            // The screen is built inactive so its fields are set before Unity enables it.
            var screen = Scenes.Inactive<CampaignScreenController>("Campaign");
            var before = Scenes.Child<BeforeCampaignWindow>(screen, "BeforeMatch");
            // Hidden first, so the assertion below shows that the selection signal is what opens
            // the panel.
            before.gameObject.SetActive(false);
            before.Animator = before.gameObject.AddComponent<Animator>();
            // Three star displays, named Star0 to Star2.
            before.StarDisplays = Enumerable.Range(0, 3).Select(i => Part(before, "Star" + i)).ToArray();
            before.OpponentCardIcons = new CardIconDisplay[0];
            screen.BeforeCampaignWindow = before;
            screen.gameObject.SetActive(true);
            // The match buttons raise this signal; here it is raised directly with the season and
            // match IDs.
            Campaigns.SignalOnMatchSelected.Dispatch(seasonID, matchID);
            Assert.True(before.gameObject.activeSelf);
            return before;
        }

        private SoccerMatch Match(int season, int match)
        {
            // Both indexes are zero-based: Match(0, 4) is the fifth match of the first season.
            return (SoccerMatch)Campaigns.GetSeason(season).GetSeasonMatch(match);
        }

        [Fact]
        public void SeasonUnlocksWhenTheCampaignReachesItsStars()
        {
            // Every match of the first season has one star: 5 stars, the second season asks for 6.
            BootCampaign("{\"s\":[{\"m\":[1,1,1,1,1],\"chestsClaimedAtDifficulty\":[0]}]}");
            // The last match of the first season is open.
            Assert.True(Match(0, 4).IsUnlocked);
            // The second season's first match has its own requirement met, yet stays locked while
            // its season has 5 of the 6 stars it needs.
            Assert.True(Match(1, 0).MatchRequirement.Unlocked);
            Assert.False(Match(1, 0).IsUnlocked);
            Assert.False(Campaigns.GetSeason(1).IsUnlocked);

            // A replay of the first match that loses one card earns its second star.
            FinishMatch((CampaignLevelSettings)Campaigns.GetCampaignLevelSettings("_season1", "_cmat1"), true, 1);
            // 1 star becomes 2, so the total goes from 5 to 6 and the second season opens.
            Assert.Equal(2, Match(0, 0).GetNumberOfUnlockedStars());
            Assert.Equal(6, Campaigns.GetTotalStarsUnlocked());
            Assert.True(Match(1, 0).IsUnlocked);
            Assert.True(Campaigns.GetSeason(1).IsUnlocked);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void WinningAMatchSavesItsStarsAndUnlocksTheNext()
        {
            // No saved progress and the default 10 energy.
            BootCampaign();
            Assert.False(Match(0, 1).IsUnlocked);
            var before = SelectMatch("_season1", "_cmat1");
            before.StartMatch();
            // Starting the match spends 5 energy: 10 becomes 5.
            Assert.Equal(5, Wallet.GetCurrency(CurrencyID.Energy));
            Assert.True(StandIn.RunUntil(() => Screens.CurrentScreenID == "Level", 100));
            // The level screen here is a probe that keeps the settings it was opened with.
            var settings = (CampaignLevelSettings)((MatchLevelScreenProbe)Screens.ActiveSceneController).Settings;
            Assert.Equal("A", settings.OpponentName);
            Assert.Equal(CardID.Troll_0, settings.OpponentTeam.Single().CardID);
            // Starting a match calls onMatchStarting once.
            Assert.Single(_started);

            // A win that loses no card earns all three stars.
            FinishMatch(settings, true);
            Assert.Equal(3, Match(0, 0).GetNumberOfUnlockedStars());
            Assert.True(Match(0, 1).IsUnlocked);
            Assert.Equal(new object[] { "_season1", 0UL, 1UL, 0UL, true, 0UL },
                new[] { "SeasonID", "MatchIndex", "LevelNumber", "PlayerLostCards", "Won", "Difficulty" }.Select(k => _finished.Single()[k]));
            // The last played match ID is kept in the global campaign data.
            Assert.Equal("_cmat1", Assets.Scripts.Data.GlobalData.CampaignGlobalData.LastCampMatchID);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void ReplayWithoutANewStarPaysAThirdOfTheCoins()
        {
            // The first match already has its 3 stars, so a win adds none.
            BootCampaign("{\"s\":[{\"m\":[3,0,0,0,0],\"chestsClaimedAtDifficulty\":[0]}]}");
            var coins = Wallet.Coins;
            FinishMatch((CampaignLevelSettings)Campaigns.GetCampaignLevelSettings("_season1", "_cmat1"), true);
            // The after-level window that the finished match opened.
            var ctl = (AfterLevelCampaignController)Windows.GetOpenedWindow(WindowID.AfterLevelCampaign).WindowController;
            // Tapping the chest collects the rewards, which arrive over the following 5 seconds.
            ctl.RewardsDisplay.ChestButton.onClick.Invoke();
            StandIn.RunFor(5f);
            // The season pays 30 coins a win; a replay with no new star pays ceil(30 / 3).
            Assert.Equal(coins + 10, Wallet.Coins);
            // The replay leaves the stars at 3.
            Assert.Equal(3, Match(0, 0).GetNumberOfUnlockedStars());
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void MatchIsRefusedWithoutEnergy()
        {
            // 3 energy, less than the 5 a match costs.
            BootCampaign(energy: 3);
            // Records what the single-offer window is opened with, so the offer can be checked.
            ProbeWindow(WindowID.SingleOffer);
            var before = SelectMatch("_season1", "_cmat1");
            before.StartMatch();
            StandIn.RunFrames(5);
            // A refused start spends nothing, changes no screen and calls no start script.
            Assert.Equal(3, Wallet.GetCurrency(CurrencyID.Energy));
            Assert.Null(Screens.CurrentScreenID);
            Assert.Empty(_started);
            var offer = (CurrencyAmount)OpenedWith(WindowID.SingleOffer);
            // The offer that opens in place of the match is for energy.
            Assert.Equal(CurrencyID.Energy, offer.ID);
            Assert.Equal(47, offer.Value);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void SeasonChestIsClaimedOnce()
        {
            // 3 and 2 stars give the season 5 stars.
            BootCampaign("{\"s\":[{\"m\":[3,2,0,0,0],\"chestsClaimedAtDifficulty\":[0]}]}");
            ProbeWindow(WindowID.ClaimChest);
            var claims = new List<JsonObject>();
            // The server answers with a chest worth 50 coins for the first season.
            PlayFabServer.RegisterCloudScript("ClaimCampaignChest", a =>
            {
                claims.Add(a);
                return new { Chest = new { Data = "{\"ChestId\":1,\"Currs\":[{\"ID\":\"CN\",\"Amount\":50}],\"Cards\":[]}" }, seasonId = "_season1" };
            });
            // Built inactive so its reward view parts are wired before it enables.
            var briefcase = Scenes.Inactive<BriefcaseRewardController>("Briefcase");
            briefcase.RewardView = Scenes.Child<UnlockableRewardView>(briefcase, "Reward");
            briefcase.RewardView.ClaimButtonGO = Part(briefcase.RewardView, "Claim");
            briefcase.RewardView.GeneratingButtonGO = Part(briefcase.RewardView, "Generating");
            briefcase.RewardView.Button = briefcase.RewardView.ClaimButtonGO.AddComponent<Button>();
            briefcase.gameObject.SetActive(true);
            var season = (SoccerSeason)Campaigns.GetSeason(0);
            // Setting the season updates the view; with the chest unclaimed, the claim button
            // shows.
            briefcase.Season = season;
            Assert.True(briefcase.RewardView.ClaimButtonGO.activeSelf);

            briefcase.RewardView.Button.onClick.Invoke();
            StandIn.RunFrames(5);
            // The claim names the first season, reward index 1 and difficulty 0.
            Assert.Equal(new object[] { 0UL, 1UL, 0UL }, new[] { "SeasonIndex", "RewardIndex", "Difficulty" }.Select(k => claims.Single()[k]));
            Assert.Equal(1, season.LastRewardClaimed);
            // The claimed chest opens in the claim window as a wooden chest.
            Assert.Equal(ChestID.Wooden, ((ClaimChestParams)OpenedWith(WindowID.ClaimChest)).ChestID);
            Assert.False(briefcase.RewardView.ClaimButtonGO.activeSelf);

            // onClick.Invoke fires even though the button is hidden, so this checks that the
            // controller itself refuses a second claim: no new call, no change.
            briefcase.RewardView.Button.onClick.Invoke();
            StandIn.RunFrames(5);
            Assert.Single(claims);
            Assert.Equal(1, season.LastRewardClaimed);
            Assert.Empty(StandIn.Exceptions);
        }

        /// <summary>
        /// The potions window prefab with its three potion views, and the game's language source
        /// with the potions' names (a potion without its name is not offered).
        /// </summary>
        private static void PotionsWindow()
        {
            // Loads the game's language source, whose potion names decide which potions are
            // offered.
            Scenes.RegisterLanguages();
            Window<OfferPotionsWindowController>(WindowID.OfferPotions, ctl =>
            {
                ctl.CloseBtn = Scenes.Child<Button>(ctl, "Close");
                // No potion icons.
                ctl.Icons = new OfferPotionsWindowController.IconPotion[0];
                // Three potion views, each built on a TextMeshPro label with its price, icon and
                // buy button; the Localize term on the label is how a test finds a given potion.
                ctl.PotionsView = Enumerable.Range(0, 3).Select(i =>
                {
                    var label = Scenes.Child<TextMeshProUGUI>(ctl, "Potion" + i);
                    var price = Scenes.Child<CurrencyDisplay>(label, "Price");
                    price.TextField = price.gameObject.AddComponent<TextMeshProUGUI>();
                    return new OfferPotionsWindowController.PotionView
                    {
                        Icon = Scenes.Child<Image>(label, "Icon"), Price = price, Label = label.gameObject.AddComponent<Localize>(),
                        ParamLabel = label.gameObject.AddComponent<LocalizationParamsManager>(), Buy = Scenes.Child<Button>(label, "Buy")
                    };
                }).ToArray();
            });
        }

        [Fact]
        public void APotionBoughtInACampaignMatchIsPaidOnTheServerAndStrengthensThePlayersCards()
        {
            BootCampaign();
            PotionsWindow();
            var payments = new List<JsonObject>();
            // Stands for the server script that charges the potion's price.
            PlayFabServer.RegisterCloudScript("PayFromPriceTable", a =>
            {
                // The server's script pays each price of the title data's Prices (the potions' are
                // in diamonds).
                payments.Add(a);
                // Each price name is parsed as a PriceNames value and its amount, looked up in the
                // local price table, is taken from the player's diamonds on the server.
                foreach (string name in (JsonArray)a["Prices"])
                {
                    var price = Currency.GetPrice((PriceNames)System.Enum.Parse(typeof(PriceNames), name));
                    PlayFabServer.AddCurrency(PlayFabServer.CurrentPlayFabId, "DM", -(int)price.Value);
                }
                return null;
            });
            // Registers the full level screen, so this match runs a real MatchManager instead of
            // the probe.
            SceneManager.Register(ScreenIDs.LEVEL_SCREEN, Scenes.MakeLevelScreen);
            SelectMatch("_season1", "_cmat1").StartMatch();
            Assert.True(StandIn.RunUntil(() => Screens.ActiveSceneController is LevelScreenController, 100));
            var screen = (LevelScreenController)Screens.ActiveSceneController;
            var match = screen.MatchManager;
            // Diamonds before the purchase, compared with both balances after it.
            var diamonds = Wallet.GetCurrency(CurrencyID.Diamonds);

            // The deal clip ends on both teams; the potions button shows with the turn control.
            match.player1.DealedAllCards();
            match.player2.DealedAllCards();
            // Allows up to 600 frames for the potions button to show.
            Assert.True(BattleScene.RunUntil(() => screen.Potions.isActiveAndEnabled, 600));
            // The player's first card; its attack is read before the potion.
            var troll = BattleScene.At(match.player1, 0).MatchCard;
            var attack = troll.Attack;
            Assert.True(ChestShopScene.Tap(screen.Potions));
            StandIn.RunFrames(2);
            var window = Opened<OfferPotionsWindowController>(WindowID.OfferPotions);
            // The view is found by its localization term rather than by position, since only named
            // potions are offered.
            var strength = System.Array.FindIndex(window.PotionsView, v => v.Label.Term == "Offers/StrengthPotion");
            Assert.True(ChestShopScene.Tap(window.PotionsView[strength].Buy));
            // A bought potion's buy button hides.
            Assert.False(window.PotionsView[strength].Buy.gameObject.activeSelf);
            // The local wallet loses 10 diamonds as soon as the potion is bought, before the
            // window closes.
            Assert.Equal(diamonds - 10, Wallet.GetCurrency(CurrencyID.Diamonds));
            Assert.True(ChestShopScene.Tap(window.CloseBtn));
            StandIn.RunFrames(5);

            // The server is charged once, with the single price BigPotion.
            Assert.Equal("BigPotion", (string)((JsonArray)Assert.Single(payments)["Prices"]).Single());
            // The server balance agrees with the local one.
            Assert.Equal(diamonds - 10, PlayFabServer.GetCurrency(PlayFabServer.CurrentPlayFabId, "DM"));
            // The strength potion adds 5 to the card's attack.
            Assert.Equal(attack + 5, troll.Attack);
            Assert.Empty(StandIn.Exceptions);
        }
    }
}
