using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.UnlockRequirement;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Achievements;
using Assets.Scripts.Data.ConditionalReward;
using Assets.Scripts.Graphic;
using Assets.Scripts.Graphic.UI;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.Server.Playfab;
using DorlaVia.View.Screen;
using DorlaVia.View.Window;
using DorlaVia.View.Window.Behaviour;
using PlayFab;
using PlayFab.Json;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The level screen as a scene holds it: records the settings it was opened with.</summary>
    public class MatchLevelScreenProbe : BaseScreenController
    {
        public LevelSettings Settings;

        public override void PrepareScreen(params object[] list)
        {
            base.PrepareScreen(list);
            Settings = list.OfType<LevelSettings>().FirstOrDefault();
        }
    }

    /// <summary>A window of the scene whose prefab is not in the tree: records what it was opened with.</summary>
    public class MatchWindowProbe : BaseWindowController
    {
        public object Context;

        public override void PrepareToOpenWindow(object context)
        {
            base.PrepareToOpenWindow(context);
            Context = context;
        }
    }

    /// <summary>
    /// The game scene that league and campaign matches run in: wallet, card presets, Game with its
    /// screen and window managers, both campaign managers, a logged-in player.
    /// </summary>
    public abstract class MatchSceneTest : EngineTest
    {
        protected SoccerCurrency Wallet;
        protected MultiplayerLeaguesManager Leagues;
        protected SoccerCampaignsManager Campaigns;
        protected WindowManager Windows;
        protected ScreenManager Screens;

        protected const string CampaignJson =
            "[{\"eq\":0,\"ts\":0,\"bg\":\"Default\",\"rMin\":30,\"rMax\":30,\"m\":[{\"n\":\"A\",\"o\":[\"Troll_0\",1]},{\"n\":\"B\",\"o\":[\"Troll_0\",1]},{\"n\":\"C\",\"o\":[\"Troll_0\",1]},{\"n\":\"D\",\"o\":[\"Troll_0\",1]},{\"n\":\"E\",\"o\":[\"Troll_0\",1]}]}," +
            "{\"eq\":0,\"ts\":6,\"bg\":\"Default\",\"rMin\":30,\"rMax\":30,\"m\":[{\"n\":\"F\",\"o\":[\"Priest_0\",1]},{\"n\":\"G\",\"o\":[\"Priest_0\",1]},{\"n\":\"H\",\"o\":[\"Priest_0\",1]},{\"n\":\"I\",\"o\":[\"Priest_0\",1]},{\"n\":\"J\",\"o\":[\"Priest_0\",1]}]}]";

        protected MatchSceneTest()
        {
            EngineTest.NewProcess();
        }

        protected static void Set(object target, string field, object value)
        {
            var t = target.GetType();
            FieldInfo f = null;
            for (; f == null && t != null; t = t.BaseType) f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            f.SetValue(target, value);
        }

        protected static T Inactive<T>(string name, Transform parent = null) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            if (parent != null) go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        protected static T Child<T>(Component parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Builds the scene and logs in (the server answers the opponent); seed then puts on the
        /// server what the player has earned before, and the game reloads it when resumed.
        /// </summary>
        protected void Boot(Action<string> seed = null, int xp = 1000)
        {
            PlayFabServer.SetTitleData("MatchStars", "{\"mStars\":[{\"r1\":{\"rType\":3,\"rVal\":1},\"r2\":{\"rType\":3,\"rVal\":0}}]}");
            PlayFabServer.SetTitleData("Campaign", CampaignJson);
            PlayFabServer.RegisterCloudScript("GetOpponentTeam", a => new
            {
                opponentId = "opp1", opponentName = "Rival", opponentMPPoints = 120, opponentCountry = "CZ", opponentXP = 1000,
                team = new[] { new { id = "Priest_0", lvl = 2, data = new { lvl = 2, ability = 0, name = "" } } }
            });

            Wallet = Inactive<SoccerCurrency>("Currency");
            Wallet.SetAsMainInstance = true;
            Wallet.Chests = new[] { Chest(ChestID.Wooden), Chest(ChestID.Tutorial), Chest(ChestID.Silver), Chest(ChestID.Gold) };
            Wallet.gameObject.SetActive(true);

            var presets = Inactive<LeveledCardPresets>("Presets");
            presets.AvatarsDefinition = ScriptableObject.CreateInstance<Assets.Scripts.Playfab.Data.Avatars>();
            foreach (var card in new[] { CardID.Troll_0, CardID.Priest_0, CardID.MechGolem_3 })
            {
                presets.AvatarsDefinition.AvatarsForPlayers.Add(new AvatarsAndID { CardId = card, AvatarDefinition = new PlayerAvatarDefinition() });
            }
            presets.gameObject.SetActive(true);

            var game = Inactive<Assets.Scripts.Core.Game>("Game");
            Windows = Child<WindowManager>(game, "Windows");
            Windows.MainUI = Child<RectTransform>(Windows, "Main");
            Windows.TopUI = Child<RectTransform>(Windows, "Top");
            Windows.BottomUI = Child<RectTransform>(Windows, "Bottom");
            Screens = game.gameObject.AddComponent<ScreenManager>();
            Screens.WindowManager = Windows;
            Screens.UseTransitionManager = false;
            game.gameObject.SetActive(true);
            game.RegisterWindowManager(Windows);
            game.RegisterScreenManager(Screens);
            game.RegisterWindowExtensions(game.gameObject.AddComponent<WindowExtensions>());
            game.RegisterAchievementsManager(game.gameObject.AddComponent<PSZAchievementsManager>());
            SceneManager.Register(Assets.Scripts.Core.View.Screen.ScreenIDs.LEVEL_SCREEN, () => new GameObject("Level").AddComponent<MatchLevelScreenProbe>());

            Make<SoundModel>();
            var offers = Inactive<Assets.Scripts.Data.Offers.OfferManager>("Offers");
            offers.SpecialOfferTimer = offers.gameObject.AddComponent<Assets.Scripts.Timers.SpecialOfferTimer>();
            offers.gameObject.SetActive(true);
            Campaigns = Inactive<SoccerCampaignsManager>("Campaigns");
            Campaigns.gameObject.SetActive(true);

            Leagues = Inactive<MultiplayerLeaguesManager>("Leagues");
            Leagues.Seasons.Add(League(SeasonIDs.ID.Season1, 0));
            Leagues.Seasons.Add(League(SeasonIDs.ID.Season2, 200));
            Leagues.gameObject.SetActive(true);

            GlobalData.CampaignGlobalData.SetPlayerTeamCardID(0, CardID.Troll_0);
            PlayfabManager.Instance.gameObject.AddComponent<Assets.Scripts.Playfab.ClanPlayFab>();
            PlayfabManager.Instance.Login();
            Assert.True(StandIn.RunUntil(() => !PlayfabManager.Instance.IsLoading, 300));
            // What the player has earned before this session, then the game loads it again.
            var id = PlayfabManager.Instance.PlayfabId;
            PlayFabServer.SetStatistic(id, "XP", xp);
            if (seed != null) seed(id);
            StandIn.ApplicationPause(true);
            StandIn.ApplicationPause(false);
            StandIn.RunFrames(3);
        }

        private static Chest Chest(ChestID id)
        {
            var chest = ScriptableObject.CreateInstance<Chest>();
            chest.ChestID = id;
            return chest;
        }

        /// <summary>A league of one arena that pays 60 coins a win and opens at the given crowns.</summary>
        private MultiplayerLeague League(SeasonIDs.ID id, int crowns)
        {
            var league = Inactive<MultiplayerLeague>(id.ToString(), Leagues.transform);
            league.UniqueID.PresetID = id;
            league.MatchReward = ScriptableObject.CreateInstance<MultiReward>();
            league.MatchReward.ConditionalReward.RandomCurrencyAmount.CurrencyID = CurrencyID.Coins;
            league.MatchReward.ConditionalReward.RandomCurrencyAmount.Amount = 60;
            league.RandomChestDefinition.Chests = new[] { new ChestProbability { ChestID = ChestID.Silver, Weight = 1 } };
            var arena = new MultiplayerArena
            {
                UniqueID = new CampaignMatchPresetID { PresetID = CampaignMatchIDs.ID.CampMatch1 },
                NoLock = crowns == 0,
                MatchRequirement = new MatchUnlockRequirement(),
                SeasonRequirement = new SeasonStarRequirement(),
                TotalStarRequirement = new TotalStarRequirement(),
                CrownsRequirement = new CrownsRequirement { Enabled = crowns > 0, CrownsToUnlock = crowns }
            };
            Set(league, "Matches", new List<MultiplayerArena> { arena });
            league.gameObject.SetActive(true);
            return league;
        }

        /// <summary>Registers a window prefab under its ID, as the project's window definitions do.</summary>
        protected void RegisterWindow(string id, GameObject prefab)
        {
            var definition = ScriptableObject.CreateInstance<WindowDefinition>();
            definition.ID = id;
            definition.ResourcePath = "Windows/" + id;
            definition.PoolingBehaviour = WindowHidingBehaviour.Deactivate;
            Windows.WindowDefinitions.Add(definition);
            Resources.Register(definition.ResourcePath, prefab);
        }

        /// <summary>
        /// A finished match handed on as MatchManager's end of match hands it (without the
        /// animations): the result, the report to the server, the statistics, the after-match window.
        /// </summary>
        protected MatchManager FinishMatch(LevelSettings settings, bool won, int playerLostCards = 0)
        {
            var match = Make<MatchManager>();
            match.Settings = settings;
            match.player1 = Team(playerLostCards);
            match.player2 = Team(3);
            Call(match, "OnGameFinished", won ? MatchManager.Result.Victory : MatchManager.Result.Defeat);
            Call(match, "SendMatchResult", won);
            Call(match, "UpdateStatistics", won);
            Call(match, "ShowAfterlevelWindow");
            StandIn.RunFrames(2);
            return match;
        }

        private static Assets.Scripts.Screens.LevelScreen.LevelTeamController Team(int lostCards)
        {
            var team = Make<Assets.Scripts.Screens.LevelScreen.LevelTeamController>();
            team.numOfTeamCards = lostCards;
            return team;
        }

        private static void Call(object target, string method, params object[] args)
        {
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
        }

        protected void ProbeWindow(string id)
        {
            var window = new GameObject(id);
            window.SetActive(false);
            window.AddComponent<RectTransform>();
            window.AddComponent<MatchWindowProbe>();
            RegisterWindow(id, window);
        }

        protected object OpenedWith(string id)
        {
            var window = Windows.GetOpenedWindow(id);
            return window == null ? null : ((MatchWindowProbe)window.WindowController).Context;
        }

        /// <summary>The reward cards: a currency card prefab with its daily-limit parts, the chest card.</summary>
        protected static CardRewardsDisplay RewardCards(GameObject window)
        {
            var cards = Child<CardRewardsDisplay>(window.transform, "Rewards");
            var currencyCard = new GameObject("CurrencyCard");
            currencyCard.SetActive(false);
            currencyCard.AddComponent<CurrencyDisplay>().TextField = Child<TextMeshProUGUI>(currencyCard.transform, "Amount");
            var limit = currencyCard.AddComponent<CurrencyRewardCard>();
            limit.AmountObject = Child<RectTransform>(currencyCard.transform, "AmountObject").gameObject;
            limit.DailyLimitObject = Child<RectTransform>(currencyCard.transform, "DailyLimit").gameObject;
            cards.CurrencyRewardDisplayPrefab = currencyCard;
            cards.CardRewardDisplayPrefab = new GameObject("CardCard");
            cards.ChestRewardCard = Child<ChestRewardCard>(cards, "Chest");
            cards.ChestRewardCard.AvailableGO = Child<RectTransform>(cards.ChestRewardCard, "Available").gameObject;
            cards.ChestRewardCard.NotAvailableGO = Child<RectTransform>(cards.ChestRewardCard, "NotAvailable").gameObject;
            cards.ChestRewardCard.AChestImage = Child<Image>(cards.ChestRewardCard, "AImage");
            cards.ChestRewardCard.NAChestImage = Child<Image>(cards.ChestRewardCard, "NAImage");
            cards.ChestButton = Child<Button>(cards, "ChestButton");
            cards.ChestAnimator = cards.gameObject.AddComponent<Animator>();
            cards.RewardContainerTransform = Child<RectTransform>(cards, "Container");
            return cards;
        }
    }

    public class LeagueTests : MatchSceneTest
    {
        private readonly List<JsonObject> _chestsAsked = new List<JsonObject>();
        private readonly List<JsonObject> _resultsSent = new List<JsonObject>();

        /// <summary>The league's after-match window prefab, as its WindowDefinition loads it.</summary>
        private void AfterLevelWindow()
        {
            var window = new GameObject("AfterLevel");
            window.SetActive(false);
            window.AddComponent<RectTransform>();
            var ctl = window.AddComponent<AfterLevelController>();
            ctl.ContainerAnimator = window.AddComponent<Animator>();
            ctl.WinnerHighlightLeft = Child<RectTransform>(window.transform, "WinLeft").gameObject;
            ctl.WinnerHighlightRight = Child<RectTransform>(window.transform, "WinRight").gameObject;
            ctl.LeftPlayerFlag = Child<Image>(window.transform, "LeftFlag");
            ctl.RightPlayerFlag = Child<Image>(window.transform, "RightFlag");
            ctl.LeftPlayerFlagText = Child<TextMeshProUGUI>(window.transform, "LeftFlagText");
            ctl.RightPlayerFlagText = Child<TextMeshProUGUI>(window.transform, "RightFlagText");
            ctl.OpponentNameText = Child<TextMeshProUGUI>(window.transform, "OpponentName");
            ctl.ScoreResults = Child<MatchResultsDisplay>(window.transform, "Score");
            ctl.ScoreResults.CrownsLeft = Child<TextMeshProUGUI>(ctl.ScoreResults, "CrownsLeft");
            ctl.ScoreResults.CrownsRight = Child<TextMeshProUGUI>(ctl.ScoreResults, "CrownsRight");
            ctl.ScoreResults.CrownsDiffLeft = Child<TextMeshProUGUI>(ctl.ScoreResults, "DiffLeft");
            ctl.ScoreResults.CrownsDiffRight = Child<TextMeshProUGUI>(ctl.ScoreResults, "DiffRight");
            ctl.NextButton = Child<Button>(window.transform, "Next");
            ctl.RewardsDisplay = RewardCards(window);
            RegisterWindow(WindowID.AfterLevel, window);
        }

        private MultiplayerLevelSettings StartLeagueMatch()
        {
            StandIn.RunFrames(2);
            Assert.True(Leagues.StartMatch());
            Assert.True(StandIn.RunUntil(() => Screens.CurrentScreenID == "Level", 100));
            return (MultiplayerLevelSettings)((MatchLevelScreenProbe)Screens.ActiveSceneController).Settings;
        }

        /// <summary>The server's answers to the match result (it saves the crowns) and to the chest.</summary>
        private void AnswerMatchResult(int mpPoints)
        {
            PlayFabServer.RegisterCloudScript("AddChestToPlayer", a => { _chestsAsked.Add(a); return new { }; });
            PlayFabServer.RegisterCloudScript("TmpMatchResult", a =>
            {
                _resultsSent.Add(a);
                PlayFabServer.SetStatistic(PlayFabServer.CurrentPlayFabId, "MPPoints", mpPoints);
                return new { Won = a["Won"], MPPoints = mpPoints, OrigOwnPts = 100, OrigOppPts = 120, DiffPts = 20, WinnerP = mpPoints - 100, LoserP = -12 };
            });
        }

        [Fact]
        public void LeagueMatchFromStartToSavedResult()
        {
            Boot();
            AfterLevelWindow();
            AnswerMatchResult(230);
            var settings = StartLeagueMatch();
            Assert.Equal(CardID.Troll_0, settings.PlayerTeam.Single().CardID);
            Assert.Equal(CardID.Priest_0, settings.OpponentTeam.Single().CardID);
            Assert.Equal("_season1", GlobalData.CampaignGlobalData.LastCampID);

            var coins = Wallet.Coins;
            Assert.Equal(1, PlayfabManager.Instance.Player.ActualLeague);
            FinishMatch(settings, true, 1);
            Assert.True(StandIn.RunUntil(() => PlayfabManager.Instance.LastMatchResults != null, 50));
            Assert.Equal(new object[] { "opp1", 3UL, 1UL, true, false, false },
                new[] { "OpponentID", "OpponentLostCards", "PlayerLostCards", "Won", "Surrender", "Tournament" }.Select(k => _resultsSent.Single()[k]));
            var window = Windows.GetOpenedWindow(WindowID.AfterLevel);
            Assert.NotNull(window);
            var ctl = (AfterLevelController)window.WindowController;
            Assert.Equal("+130", ctl.ScoreResults.CrownsDiffLeft.text);
            Assert.Equal("Rival", ctl.OpponentNameText.text);
            Assert.Single(_chestsAsked);
            Assert.Equal("Slot1", _chestsAsked[0]["Slot"]);
            Assert.Equal("Tutorial", _chestsAsked[0]["Chest"]);

            ctl.RewardsDisplay.ChestButton.onClick.Invoke();
            StandIn.RunFor(5f);
            Assert.Equal(coins + 60, Wallet.Coins);
            // The crowns the server saved hold after the leaderboard reloads them; the league follows.
            Assert.Equal(230, PlayfabManager.Instance.Crowns);
            Assert.Equal(2, PlayfabManager.Instance.Player.ActualLeague);
            Assert.Empty(StandIn.Exceptions);
        }

        private AfterLevelController WinAndOpenChest(MultiplayerLevelSettings settings)
        {
            FinishMatch(settings, true);
            var ctl = (AfterLevelController)Windows.GetOpenedWindow(WindowID.AfterLevel).WindowController;
            ctl.RewardsDisplay.ChestButton.onClick.Invoke();
            StandIn.RunFor(5f);
            return ctl;
        }

        [Fact]
        public void DailyCoinCapStopsMatchCoinsOnceItIsPassed()
        {
            Boot(seed: id => PlayFabServer.SetUserData(id, "Daily", "{\"DailyIncome\":9990}", true));
            AfterLevelWindow();
            AnswerMatchResult(130);
            var settings = StartLeagueMatch();
            var coins = Wallet.Coins;

            // 10 coins are left today: the whole reward is still paid, and it passes the cap.
            var first = WinAndOpenChest(settings);
            Assert.Equal(coins + 60, Wallet.Coins);
            Assert.Equal(-50, PlayfabManager.Instance.GetRemainingDailyIncome());
            Windows.CloseWindowImmediately(WindowID.AfterLevel);

            var second = WinAndOpenChest(settings);
            Assert.Equal(coins + 60, Wallet.Coins);
            var card = second.RewardsDisplay.RewardContainerTransform.GetComponentInChildren<CurrencyRewardCard>(true);
            Assert.True(card.DailyLimitObject.activeSelf);
            Assert.False(card.AmountObject.activeSelf);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void LevelUpOpensItsRewardWindow()
        {
            Boot(xp: 1450);
            ProbeWindow(WindowID.PlayerLevelUp);
            var player = PlayfabManager.Instance.Player;
            Assert.Equal(5, player.Level);
            var profile = Inactive<ProfileDisplay>("Profile");
            profile.LevelNumber = Child<RectTransform>(profile, "Level").gameObject.AddComponent<TextMeshProUGUI>();
            profile.ProgressFill = Child<Image>(profile, "Fill");
            profile.XPFly = new GameObject("XPFly");
            profile.XPFly.AddComponent<Assets.Scripts.Core.Dough.View.XPFlyAnimation>();
            profile.gameObject.SetActive(true);
            var levels = new List<int>();
            player.SignalOnLevelChanged.AddListener(levels.Add);

            profile.AddXP(100, Vector3.zero);
            Assert.Equal(new[] { 6 }, levels);
            StandIn.RunFor(2f);
            Assert.Equal(6, OpenedWith(WindowID.PlayerLevelUp));
            // The reward of level 6 from the title data: 100 + 4 × 50 coins and 5 + 4 diamonds.
            var reward = player.GetLevelReward(6);
            Assert.Equal(new long[] { 300, 9 }, reward.Select(r => r.Value));
            Assert.Equal(new[] { CurrencyID.Coins, CurrencyID.Diamonds }, reward.Select(r => r.ID));
            Assert.Empty(StandIn.Exceptions);
        }
    }
}
