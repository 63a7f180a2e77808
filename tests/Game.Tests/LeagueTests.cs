/*
 * Drives league matches end to end in a scene built by MatchSceneTest. Boot fakes the server's
 * opponent answer, builds the game objects, logs in, writes earlier progress to the server and
 * reloads it by pausing and resuming. A test then starts a match through the league manager and
 * finishes it with FinishMatch, which replays MatchManager's end-of-match steps in their order.
 * Cloud-script handlers record what the game sent into _resultsSent and _chestsAsked, which the
 * tests compare with the windows, wallet, crowns and league the game shows afterwards. Level-up
 * tests add XP on a ProfileDisplay and claim each queued level window in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Achievements;
using Assets.Scripts.Graphic;
using Assets.Scripts.Graphic.UI;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Windows;
using DorlaVia.Server.Playfab;
using DorlaVia.View.Screen;
using DorlaVia.View.Window;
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
    /// <summary>The level screen as a scene holds it: records the settings it was opened with.</summary>
    public class MatchLevelScreenProbe : BaseScreenController
    {
        /// <summary>
        /// Filled by PrepareScreen, so a test can read what the league handed the level screen when
        /// it opened it.
        /// </summary>
        public LevelSettings Settings;

        public override void PrepareScreen(params object[] list)
        {
            base.PrepareScreen(list);
            // Takes the first LevelSettings among the screen arguments, or null if none was
            // passed.
            Settings = list.OfType<LevelSettings>().FirstOrDefault();
        }
    }

    /// <summary>
    /// The game scene that league and campaign matches run in: wallet, card presets, Game with its
    /// screen and window managers, both campaign managers, a logged-in player.
    /// </summary>
    public abstract class MatchSceneTest : EngineTest
    {
        /// <summary>
        /// The shared scene objects are set by Boot and stay null until it has run.
        /// </summary>
        protected SoccerCurrency Wallet;
        protected MultiplayerLeaguesManager Leagues;
        protected SoccerCampaignsManager Campaigns;
        protected WindowManager Windows;
        protected ScreenManager Screens;

        /// <summary>
        /// Builds the scene and logs in (the server answers the opponent); seed then puts on the
        /// server what the player has earned before, and the game reloads it when resumed.
        /// </summary>
        protected void Boot(Action<string> seed = null, int xp = 1000)
        {
            // Registered before login so the opponent the game asks for gets this answer: one
            // Priest_0 card and the name "Rival", which the league test later asserts.
            PlayFabServer.RegisterCloudScript("GetOpponentTeam", a => new
            {
                opponentId = "opp1", opponentName = "Rival", opponentMPPoints = 120, opponentCountry = "CZ", opponentXP = 1000,
                team = new[] { new { id = "Priest_0", lvl = 2, data = new { lvl = 2, ability = 0, name = "" } } }
            });

            Wallet = Scenes.MakeWallet();
            Scenes.MakePiggyBank();
            Scenes.MakeCardPresets(ServerScene.AvatarCards);

            // Game stays inactive until its screen manager, windows and transitions are attached,
            // and is switched on only after that.
            var game = Scenes.Inactive<Assets.Scripts.Core.Game>("Game");
            Screens = Scenes.MakeWindows(game);
            Windows = Screens.WindowManager;
            Scenes.MakeTransitions();
            game.gameObject.SetActive(true);
            game.RegisterAchievementsManager(game.gameObject.AddComponent<PSZAchievementsManager>());
            // Opening the level screen creates the probe, so StartLeagueMatch can read the
            // settings from it.
            SceneManager.Register(Assets.Scripts.Core.View.Screen.ScreenIDs.LEVEL_SCREEN, () => new GameObject("Level").AddComponent<MatchLevelScreenProbe>());

            Make<SoundModel>();
            Scenes.MakeOffers();
            Campaigns = Scenes.MakeCampaigns();

            // The manager stays inactive while both leagues are added. The second league starts at
            // 200, so 230 saved crowns move ActualLeague from 1 to 2 in the first league test.
            Leagues = Scenes.Inactive<MultiplayerLeaguesManager>("Leagues");
            Scenes.MakeLeague(Leagues, SeasonIDs.ID.Season1, 0);
            Scenes.MakeLeague(Leagues, SeasonIDs.ID.Season2, 200);
            Leagues.gameObject.SetActive(true);

            // Troll_0 as the player's team card is what the league match settings must contain.
            GlobalData.CampaignGlobalData.SetPlayerTeamCardID(0, CardID.Troll_0);
            PlayfabManager.Instance.gameObject.AddComponent<Assets.Scripts.Playfab.ClanPlayFab>();
            PlayfabManager.Instance.Login();
            // Login must finish within 300 steps or the test fails there.
            Assert.True(StandIn.RunUntil(() => !PlayfabManager.Instance.IsLoading, 300));
            // What the player has earned before this session, then the game loads it again.
            var id = PlayfabManager.Instance.PlayfabId;
            // These values are written on the server after login, so the pause and resume that
            // follow make the game reload them. The three frames let those reload answers arrive.
            PlayFabServer.SetStatistic(id, "XP", xp);
            if (seed != null) seed(id);
            StandIn.ApplicationPause(true);
            StandIn.ApplicationPause(false);
            StandIn.RunFrames(3);
        }

        /// <summary>
        /// A finished match handed on as MatchManager's end of match hands it (without the
        /// animations): the result, the report to the server, the statistics, the after-match window.
        /// </summary>
        protected MatchManager FinishMatch(LevelSettings settings, bool won, int playerLostCards = 0)
        {
            // The four private steps run in MatchManager's own order. The opponent team always
            // counts 3 lost cards, which reappear as OpponentLostCards in the report.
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

        /// <summary>
        /// Only the team's card count is set; FinishMatch uses it as the number of lost cards.
        /// </summary>
        private static Assets.Scripts.Screens.LevelScreen.LevelTeamController Team(int lostCards)
        {
            var team = Make<Assets.Scripts.Screens.LevelScreen.LevelTeamController>();
            team.numOfTeamCards = lostCards;
            return team;
        }

        /// <summary>The reward cards: a currency card prefab with its daily-limit parts, the chest card.</summary>
        protected static CardRewardsDisplay RewardCards(Component window)
        {
            // The currency card is kept inactive as a prefab. Its AmountObject and DailyLimit
            // parts are the two states the daily coin cap switches between.
            var cards = Scenes.Child<CardRewardsDisplay>(window, "Rewards");
            var currencyCard = Scenes.Inactive<CurrencyDisplay>("CurrencyCard");
            currencyCard.TextField = Scenes.Child<TextMeshProUGUI>(currencyCard, "Amount");
            var limit = currencyCard.gameObject.AddComponent<CurrencyRewardCard>();
            limit.AmountObject = Part(currencyCard, "AmountObject");
            limit.DailyLimitObject = Part(currencyCard, "DailyLimit");
            cards.CurrencyRewardDisplayPrefab = currencyCard.gameObject;
            cards.CardRewardDisplayPrefab = new GameObject("CardCard");
            cards.ChestRewardCard = Scenes.Child<ChestRewardCard>(cards, "Chest");
            cards.ChestRewardCard.AvailableGO = Part(cards.ChestRewardCard, "Available");
            cards.ChestRewardCard.NotAvailableGO = Part(cards.ChestRewardCard, "NotAvailable");
            cards.ChestRewardCard.AChestImage = Scenes.Child<Image>(cards.ChestRewardCard, "AImage");
            cards.ChestRewardCard.NAChestImage = Scenes.Child<Image>(cards.ChestRewardCard, "NAImage");
            cards.ChestButton = Scenes.Child<Button>(cards, "ChestButton");
            cards.ChestAnimator = cards.gameObject.AddComponent<Animator>();
            cards.RewardContainerTransform = Scenes.Child<RectTransform>(cards, "Container");
            return cards;
        }
    }

    public class LeagueTests : MatchSceneTest
    {
        /// <summary>
        /// Arguments of every AddChestToPlayer call, in order.
        /// </summary>
        private readonly List<JsonObject> _chestsAsked = new List<JsonObject>();
        /// <summary>
        /// Arguments of every TmpMatchResult call, in order.
        /// </summary>
        private readonly List<JsonObject> _resultsSent = new List<JsonObject>();

        /// <summary>The league's after-match window prefab, as its WindowDefinition loads it.</summary>
        internal static void AfterLevelWindow()
        {
            // Registers the AfterLevel window definition with every part its controller reads,
            // including the reward cards.
            Window<AfterLevelController>(WindowID.AfterLevel, ctl =>
            {
                ctl.ContainerAnimator = ctl.gameObject.AddComponent<Animator>();
                ctl.WinnerHighlightLeft = Part(ctl, "WinLeft");
                ctl.WinnerHighlightRight = Part(ctl, "WinRight");
                ctl.LeftPlayerFlag = Scenes.Child<Image>(ctl, "LeftFlag");
                ctl.RightPlayerFlag = Scenes.Child<Image>(ctl, "RightFlag");
                ctl.LeftPlayerFlagText = Scenes.Child<TextMeshProUGUI>(ctl, "LeftFlagText");
                ctl.RightPlayerFlagText = Scenes.Child<TextMeshProUGUI>(ctl, "RightFlagText");
                ctl.OpponentNameText = Scenes.Child<TextMeshProUGUI>(ctl, "OpponentName");
                ctl.ScoreResults = Scenes.Child<MatchResultsDisplay>(ctl, "Score");
                ctl.ScoreResults.CrownsLeft = Scenes.Child<TextMeshProUGUI>(ctl.ScoreResults, "CrownsLeft");
                ctl.ScoreResults.CrownsRight = Scenes.Child<TextMeshProUGUI>(ctl.ScoreResults, "CrownsRight");
                ctl.ScoreResults.CrownsDiffLeft = Scenes.Child<TextMeshProUGUI>(ctl.ScoreResults, "DiffLeft");
                ctl.ScoreResults.CrownsDiffRight = Scenes.Child<TextMeshProUGUI>(ctl.ScoreResults, "DiffRight");
                ctl.NextButton = Scenes.Child<Button>(ctl, "Next");
                ctl.RewardsDisplay = RewardCards(ctl);
            });
        }

        /// <summary>
        /// Two frames come first so the leagues are ready. StartMatch must return true and reach
        /// the "Level" screen within 100 steps; the settings are then read back through the probe.
        /// </summary>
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
            // Only records the chest request and answers with an empty object.
            PlayFabServer.RegisterCloudScript("AddChestToPlayer", a => { _chestsAsked.Add(a); return new { }; });
            // Besides answering, the handler also stores MPPoints on the server, so a later
            // leaderboard reload returns the same crowns. WinnerP is mpPoints − 100: 230 gives
            // 130, shown as "+130".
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
            // Starting a league match records the season's campaign id.
            Assert.Equal("_season1", GlobalData.CampaignGlobalData.LastCampID);

            var coins = Wallet.Coins;
            Assert.Equal(1, PlayfabManager.Instance.Player.ActualLeague);
            // A win in which the player lost 1 card.
            FinishMatch(settings, true, 1);
            Assert.True(StandIn.RunUntil(() => PlayfabManager.Instance.LastMatchResults != null, 50));
            // The lost-card counts come back from the JSON as unsigned longs, so they are compared
            // as 3UL and 1UL.
            Assert.Equal(new object[] { "opp1", 3UL, 1UL, true, false, false },
                new[] { "OpponentID", "OpponentLostCards", "PlayerLostCards", "Won", "Surrender", "Tournament" }.Select(k => _resultsSent.Single()[k]));
            var window = Windows.GetOpenedWindow(WindowID.AfterLevel);
            Assert.NotNull(window);
            var ctl = (AfterLevelController)window.WindowController;
            Assert.Equal("+130", ctl.ScoreResults.CrownsDiffLeft.text);
            Assert.Equal("Rival", ctl.OpponentNameText.text);
            // One win asks for exactly one chest: the Tutorial chest in Slot1.
            Assert.Single(_chestsAsked);
            Assert.Equal("Slot1", _chestsAsked[0]["Slot"]);
            Assert.Equal("Tutorial", _chestsAsked[0]["Chest"]);

            // Opening the chest and letting 5 seconds of animation run is what pays the 60 coins.
            ctl.RewardsDisplay.ChestButton.onClick.Invoke();
            StandIn.RunFor(5f);
            Assert.Equal(coins + 60, Wallet.Coins);
            // The crowns the server saved hold after the leaderboard reloads them; the league follows.
            Assert.Equal(230, PlayfabManager.Instance.Crowns);
            // 230 is at least the 200 at which the second league begins.
            Assert.Equal(2, PlayfabManager.Instance.Player.ActualLeague);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void StartingALeagueMatchBeforeAnyOpponentHasArrivedFails()
        {
            Boot();
            StandIn.RunFrames(2);
            // With no opponent received, StartMatch must refuse and return false without throwing.
            MultiplayerData.NextOpponent = null;
            Assert.False(Leagues.StartMatch());
            Assert.Empty(StandIn.Exceptions);
        }

        /// <summary>
        /// Wins with no cards lost and opens the chest; it expects the AfterLevel window to be open
        /// after FinishMatch.
        /// </summary>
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
            // 9990 coins already earned today are seeded before the reload, leaving 10 under the
            // cap.
            Boot(seed: id => PlayFabServer.SetUserData(id, "Daily", "{\"DailyIncome\":9990}", true));
            AfterLevelWindow();
            AnswerMatchResult(130);
            var settings = StartLeagueMatch();
            var coins = Wallet.Coins;

            // 10 coins are left today: the whole reward is still paid, and it passes the cap.
            var first = WinAndOpenChest(settings);
            Assert.Equal(coins + 60, Wallet.Coins);
            // 10 left − 60 paid = −50 remaining.
            Assert.Equal(-50, PlayfabManager.Instance.GetRemainingDailyIncome());
            // Closing at once lets the next FinishMatch open a fresh AfterLevel window for
            // GetOpenedWindow to find.
            Windows.CloseWindowImmediately(WindowID.AfterLevel);

            // The second win pays no coins, and its currency card shows the daily-limit part
            // instead of the amount.
            var second = WinAndOpenChest(settings);
            Assert.Equal(coins + 60, Wallet.Coins);
            var card = second.RewardsDisplay.RewardContainerTransform.GetComponentInChildren<CurrencyRewardCard>(true);
            Assert.True(card.DailyLimitObject.activeSelf);
            Assert.False(card.AmountObject.activeSelf);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void EachLevelGainedOpensItsWindowInTurnAndPaysItsRewardOnce()
        {
            // 1450 XP puts the player at level 5, as asserted below.
            Boot(xp: 1450);
            ServerScene.MirrorWalletScripts();
            // The level-up window with a reward list built from a CurrencyDisplay prefab.
            Window<PlayerLevelUpWindowController>(WindowID.PlayerLevelUp, w =>
            {
                w.LevelText = Part(w, "Level").AddComponent<TextMeshProUGUI>();
                w.ClaimButton = Scenes.Child<Button>(w, "Claim");
                w.RewardsDisplay = Scenes.Child<RewardsDisplay>(w, "Rewards");
                var reward = Scenes.Prefab<CurrencyDisplay>("Reward");
                reward.TextField = Part(reward, "Amount").AddComponent<TextMeshProUGUI>();
                w.RewardsDisplay.RewardDisplayPrefab = reward.gameObject;
                w.RewardsDisplay.RewardContainerTransform = Scenes.Child<RectTransform>(w.RewardsDisplay, "List");
            });
            var player = PlayfabManager.Instance.Player;
            var id = PlayfabManager.Instance.PlayfabId;
            // Server balances and wallet coins are taken before any level is claimed.
            var coins = PlayFabServer.GetCurrency(id, "CN");
            var diamonds = PlayFabServer.GetCurrency(id, "DM");
            var walletCoins = Wallet.Coins;
            Assert.Equal(5, player.Level);
            // The profile is activated only after its parts and the XPFly animation are wired.
            var profile = Scenes.Inactive<ProfileDisplay>("Profile");
            profile.LevelNumber = Part(profile, "Level").AddComponent<TextMeshProUGUI>();
            profile.ProgressFill = Scenes.Child<Image>(profile, "Fill");
            profile.XPFly = new GameObject("XPFly");
            profile.XPFly.AddComponent<Assets.Scripts.Core.Dough.View.XPFlyAnimation>();
            profile.gameObject.SetActive(true);

            // 1450 + 700 XP passes the thresholds of levels 6 and 7.
            profile.AddXP(700, Vector3.zero);
            // The level rises at once, while the windows for each gained level open over the
            // following seconds.
            Assert.Equal(7, player.Level);
            StandIn.RunFor(3f);
            var window = Opened<PlayerLevelUpWindowController>(WindowID.PlayerLevelUp);
            // Windows come in level order, so the first one is for level 6, not 7.
            Assert.Equal("6", window.LevelText.text);
            // The reward of level 6 from the title data: 100 + 4 × 50 coins and 5 + 4 diamonds.
            Assert.Equal(new[] { "300", "9" }, window.RewardsDisplay._rewardsList.Select(r => r.TextField.text));
            // A second tap before the window has closed pays nothing more.
            window.ClaimButton.onClick.Invoke();
            window.ClaimButton.onClick.Invoke();
            StandIn.RunFor(3f);
            window = Opened<PlayerLevelUpWindowController>(WindowID.PlayerLevelUp);
            Assert.Equal("7", window.LevelText.text);
            // Only level 6's 300 coins arrive despite the double tap.
            Assert.Equal(coins + 300, PlayFabServer.GetCurrency(id, "CN"));

            window.ClaimButton.onClick.Invoke();
            StandIn.RunFor(3f);
            Assert.Null(Opened<PlayerLevelUpWindowController>(WindowID.PlayerLevelUp));
            // No gained level remains unclaimed, so -1 is returned.
            Assert.Equal(-1, player.FirstUnsubscribeLevel());
            // Level 7 pays 100 + 5 × 50 = 350 coins and 5 + 5 = 10 diamonds.
            Assert.Equal(coins + 300 + 350, PlayFabServer.GetCurrency(id, "CN"));
            Assert.Equal(diamonds + 9 + 10, PlayFabServer.GetCurrency(id, "DM"));
            // 300 + 350 = 650 coins reach the wallet as well.
            Assert.Equal(walletCoins + 650, Wallet.Coins);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void XPAddedOnAProfileWithoutAFlyAnimationRaisesTheLevelAndOpensTheLevelUp()
        {
            Boot(xp: 1450);
            // The probe window records what PlayerLevelUp was opened with, which is checked as 6
            // below.
            ProbeWindow(WindowID.PlayerLevelUp);
            var profile = Scenes.Inactive<ProfileDisplay>("Profile");
            profile.LevelNumber = Part(profile, "Level").AddComponent<TextMeshProUGUI>();
            profile.ProgressFill = Scenes.Child<Image>(profile, "Fill");
            // No XPFly is set here, yet AddXP must still raise the level and open the window.
            profile.gameObject.SetActive(true);

            profile.AddXP(700, Vector3.zero);
            Assert.Equal(7, PlayfabManager.Instance.Player.Level);
            StandIn.RunFor(3f);
            Assert.Equal(6, OpenedWith(WindowID.PlayerLevelUp));
            Assert.Empty(StandIn.Exceptions);
        }
    }
}
