using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.DailyQuests;
using DorlaVia.Server.Playfab;
using DorlaVia.View.Window;
using Host;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The game's start (J1) as the host plays it: GameLoader with the host's scenes, a player on
    /// the server stand-in, the local saves in the test's data folder; then the first league
    /// match (J15) on the host's level scene.
    /// </summary>
    public class StartTests : EngineTest
    {
        /// <summary>
        /// Starts the game as a new process would over the current data folder: the last run's
        /// objects end, the game's statics start afresh, and the start runs to its first screen.
        /// </summary>
        private static void StartGame()
        {
            // Restart comes before the scenes are registered and the boot scene loaded, so a
            // second call in one test starts over the same data folder rather than continuing the
            // running game.
            Restart();
            Scenes.Register();
            SceneManager.LoadScene(Scenes.Boot);
            // RunUntil returns false if the start has not ended within the limit of 3000, which
            // fails the test instead of letting it hang.
            Assert.True(StandIn.RunUntil(Scenes.StartEnded, 3000));
            Assert.Empty(StandIn.Exceptions);
            // The loading text must read 100%, so a start that stops partway fails even if it
            // raised no exception.
            Assert.Equal("100%", Scenes.Display.LoadPercentageText.text);
            Assert.True(PlayfabManager.Instance.IsLoggedIn);
            Assert.True(Scenes.Screens.Preloaded);
        }

        /// <summary>
        /// Reads the card's data as the device saves it, keyed by its string ID, not through the
        /// server inventory.
        /// </summary>
        private static CardDataSO SavedCard(CardID cardID)
        {
            return GlobalData.LeveledCardsData.GetSO(CardIDUtils.ToStringID(cardID));
        }

        [Fact]
        public void ANewPlayerGetsTheStarterCardAndHisFirstLeagueMatchAndASecondStartLogsIntoHisAccountWithWhatTheServerKept()
        {
            // The data folder is empty, so this start creates a new player.
            StartGame();

            // An open count of 1 marks a first start; the starter card Troll_0 must be owned once
            // and be both the current card and team slot 0.
            Assert.Equal(1, GlobalData.ApplicationData.AppOpenCount);
            Assert.True(SavedCard(CardID.Troll_0).Own);
            Assert.Equal(1, SavedCard(CardID.Troll_0).NumOfCards);
            Assert.Equal(CardID.Troll_0, GlobalData.CampaignGlobalData.CurrentLeveledCardID);
            Assert.Equal(CardID.Troll_0, GlobalData.CampaignGlobalData.GetPlayerTeamCardID(0));
            Assert.Equal(ScreenIDs.LEVEL_SCREEN, Scenes.Screens.CurrentScreenID);
            // The level screen must hold multiplayer settings with a single team card, which is
            // the first league match.
            var match = Assert.IsType<MultiplayerLevelSettings>(((LevelScreenController)Scenes.Screens.ActiveSceneController).Settings);
            Assert.Equal(CardID.Troll_0, Assert.Single(match.PlayerTeam).CardID);
            Assert.Equal("Rival", MultiplayerData.CurrentOpponent.Name);

            // Cards, coins and a deck that go to the server; the device does not save the deck.
            var player = PlayfabManager.Instance.PlayfabId;
            // Both mirror calls come before the changes below, so those changes are what the
            // second start can read back from the server.
            ServerScene.MirrorWalletScripts();
            ServerScene.MirrorCardScripts();
            CardUtils.UnlockAndAddCards(new List<CardAmount> { new CardAmount(CardID.MechGolem_3, 2), new CardAmount(CardID.Troll_0, 3) });
            Currency.Instance.AddCurrency(CurrencyID.Coins, 500);
            GlobalData.CampaignGlobalData.SetPlayerTeamCardID(1, CardID.MechGolem_3);
            InventoryServer.Instance.SavePositions();
            // The three frames let the queued server calls finish before the restart ends this
            // run's objects.
            StandIn.RunFrames(3);

            StartGame();

            // The same PlayFab ID with NewlyCreated false shows that the second start logged into
            // the existing account instead of creating one.
            Assert.Equal(player, PlayfabManager.Instance.PlayfabId);
            Assert.False(PlayfabManager.Instance.NewlyCreated);
            Assert.Equal(2, GlobalData.ApplicationData.AppOpenCount);
            Assert.Equal(2, InventoryServer.Instance.GetLoadedCards("MechGolem_3").NumOfCards);
            Assert.Equal(3, InventoryServer.Instance.GetLoadedCards("Troll_0").NumOfCards);
            Assert.Equal(1500, PlayfabManager.Currencies["CN"]);
            // Team slot 1 comes back as MechGolem_3 even though the device does not keep the deck.
            Assert.Equal(CardID.MechGolem_3, GlobalData.CampaignGlobalData.GetPlayerTeamCardID(1));
            Assert.Equal(CardID.Troll_0, GlobalData.CampaignGlobalData.CurrentLeveledCardID);
            Assert.Equal(ScreenIDs.LEVEL_SCREEN, Scenes.Screens.CurrentScreenID);
        }

        [Fact]
        public void APlayerWithALeagueWinOpensTheMainScreenAndOneWithoutACurrentCardGetsTheFallbackCard()
        {
            // A saved league win makes the start open the main screen instead of the first match.
            GlobalData.StatsData.MatchesWonMultiplayer = 1;
            GlobalData.StatsDS.Save();
            // A collection and a team saved by a version that kept no current card.
            CardUtils.AddCards(CardID.Troll_0, 3);
            GlobalData.CampaignGlobalData.SetPlayerTeamCardID(0, CardID.Troll_0);
            GlobalData.CampaignGlobalDS.Save();
            // With album tutorial 3 marked as played, the start is expected to mark tutorial 4 as
            // played too, as the last assertion checks.
            GlobalData.HintsData.AlbumTutorial3Played = true;
            GlobalData.HintsDS.Save();

            StartGame();

            Assert.Equal(ScreenIDs.MAIN_SCREEN, Scenes.Screens.CurrentScreenID);
            Assert.Equal(1, GlobalData.ApplicationData.AppOpenCount);
            Assert.Equal(3, SavedCard(CardID.Troll_0).NumOfCards);
            // The current card becomes MechGolem_3, although only Troll_0 was in the saved
            // collection.
            Assert.Equal(CardID.MechGolem_3, GlobalData.CampaignGlobalData.CurrentLeveledCardID);
            Assert.True(GlobalData.HintsData.AlbumTutorial4Played);
        }

        /// <summary>
        /// Plays the first league match that the start prepared to its end: the deal clip ends on
        /// both teams, the player then ends each turn until a team is out. Returns the after-match
        /// window.
        /// </summary>
        private static AfterLevelController PlayFirstMatch()
        {
            LeagueTests.AfterLevelWindow();
            var match = ((LevelScreenController)Scenes.Screens.ActiveSceneController).MatchManager;
            // The deal is ended on both players before the loop, because the loop itself only taps
            // NextTurn.
            match.player1.DealedAllCards();
            match.player2.DealedAllCards();
            Assert.True(BattleScene.RunUntil(() =>
            {
                // NextTurn is tapped only while player1 is not already waiting for the next turn,
                // so a turn is never ended twice.
                if (!match.player1.ReadyForNextTurn) ChestShopScene.Tap(match.NextTurn);
                return Opened<AfterLevelController>(WindowID.AfterLevel) != null;
            }));
            // With the player only ending turns, the match must still end in Victory.
            Assert.Equal(MatchManager.Result.Victory, match.BattleResult);
            return Opened<AfterLevelController>(WindowID.AfterLevel);
        }

        [Fact]
        public void TheFirstLeagueMatchIsPlayedToItsEndOnTheLevelScreenAndItsResultHandedOn()
        {
            StartGame();
            var transitions = 0;
            // Counts completed default transitions, so the test can require exactly one change of
            // screen.
            Scenes.Screens.TransitionManager.DefaultTransition.OnTransitionComplete.AddListener(() => transitions++);
            var won = false;
            PlayFabServer.RegisterCloudScript("TmpMatchResult", a =>
            {
                won = (bool)a["Won"];
                return new { Won = a["Won"], MPPoints = 30, OrigOwnPts = 0, OrigOppPts = 0, DiffPts = 30, WinnerP = 30, LoserP = 0 };
            });

            var window = PlayFirstMatch();
            Assert.True(won);
            // The league win count goes from 0 to 1 on the device.
            Assert.Equal(1, GlobalData.StatsData.MatchesWonMultiplayer);
            Assert.Equal("Rival", window.OpponentNameText.text);

            // The chest shows the rewards, then Next changes to the main screen through the
            // managers' transition, which ends hidden.
            Assert.True(ChestShopScene.Tap(window.RewardsDisplay.ChestButton));
            // RunUntil repeats the tap until a tap reports true or the limit of 300 runs out.
            Assert.True(StandIn.RunUntil(() => ChestShopScene.Tap(window.NextButton), 300));
            Assert.True(StandIn.RunUntil(() => Scenes.Screens.CurrentScreenID == ScreenIDs.MAIN_SCREEN && !Scenes.Screens.TransitionManager.Active, 300));
            // Exactly one completed transition means the change to the main screen ran the
            // transition only once.
            Assert.Equal(1, transitions);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void AWonMatchsQuestProgressReachesTheQuestsBadgeAndTheOpenQuestsWindow()
        {
            StartGame();
            var player = PlayfabManager.Instance.PlayfabId;
            // Doubled braces are literal braces for string.Format; {0} is Win3's value and {1} is
            // Play5's, so format(2, 1) puts Win3 at 2 of its threshold 3.
            const string board = "{{\"QuestsData\":[{{\"id\":\"Win3\",\"value\":{0},\"threshold_value\":3,\"reward\":40,\"claimed\":false}}," +
                "{{\"id\":\"Play5\",\"value\":{1},\"threshold_value\":5,\"reward\":20,\"claimed\":false}}]}}";
            PlayFabServer.SetUserData(player, "DQuests", string.Format(board, 2, 1), true);
            // The server counts a won match on its board.
            PlayFabServer.RegisterCloudScript("AfterMatchDailyQuestUpdate", a =>
            {
                // The rewritten board puts Win3 at 3, which meets its threshold of 3, and Play5 at
                // 2 of 5.
                PlayFabServer.SetUserData(player, "DQuests", string.Format(board, 3, 2), true);
                return null;
            });
            var button = SocialScene.QuestsButton();
            // The badge is checked after loading a board where no quest has met its threshold, so
            // it must be off.
            PlayfabManager.Instance.GetQuestboard();
            StandIn.RunFrames(2);
            Assert.False(button.alert.activeSelf);

            // Next sends the win to the server; the quests window is opened before its answer.
            var window = PlayFirstMatch();
            Assert.True(ChestShopScene.Tap(window.RewardsDisplay.ChestButton));
            Assert.True(StandIn.RunUntil(() => ChestShopScene.Tap(window.NextButton), 300));
            button.Button.onClick.Invoke();
            var quests = Opened<DailyQuestsWindowController>(WindowID.DailyQuests);
            // The first entry shows no claim button yet, because the server's answer has not
            // arrived.
            Assert.False(quests.ListParent.GetComponentInChildren<DailyQuestEntryDisplay>().ClaimButton.gameObject.activeSelf);
            // After 30 frames the answer must have reached both the badge and the window that is
            // already open.
            StandIn.RunFrames(30);

            Assert.True(button.alert.activeSelf);
            // Entry 0 is taken as Win3, which the board lists first.
            var win3 = quests.ListParent.GetComponentsInChildren<DailyQuestEntryDisplay>()[0];
            Assert.True(win3.ClaimButton.gameObject.activeSelf);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void TheShopOpenedFromTheMainScreenShowsThePigWithTheBanksBalanceAndItsTapOpensThePiggyBank()
        {
            GlobalData.StatsData.MatchesWonMultiplayer = 1;
            GlobalData.StatsDS.Save();
            StartGame();
            ShopTests.ShopWindow().ShowPiggy = true;
            ShopTests.PiggyBankWindow();
            // A balance of 1199 must show as plain digits and leave the full indicator off.
            PiggyBankManager.Instance.Balance = 1199;

            var extensions = Assets.Scripts.Core.Game.WindowExt;
            extensions.ShowShop();
            StandIn.RunFrames(2);
            var pig = extensions.PiggyBankButton;
            Assert.True(pig.isActiveAndEnabled);
            Assert.Equal("1199", pig.BalanceDisplay.TextField.text);
            Assert.False(pig.IndicatorFull.activeSelf);

            // Tapping the pig in the shop must open the piggy bank window within two frames.
            Assert.True(ChestShopScene.Tap(pig.PigButton));
            StandIn.RunFrames(2);
            Assert.NotNull(Opened<PiggyBankWindowController>(WindowID.PiggyBank));
            Assert.Empty(StandIn.Exceptions);
        }
    }
}
