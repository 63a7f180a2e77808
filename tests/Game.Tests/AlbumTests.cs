/*
 * Drives the album screen through taps and checks the client against the server it talks to. Boot
 * seeds the server with a five-card definition table, a level-2 player with Troll_0 in the team
 * and copies of Priest_0 and Knight_0, and server functions for the team, upgrade and evolve
 * calls. It then builds the card pool, the upgrade windows and the album scene, switches to the
 * album and keeps its controller in _album. Each test that needs a player calls Boot first, taps
 * buttons by invoking their onClick events and runs frames so replies land, then compares coins,
 * levels, copies and the recorded server call.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Graphic.Team;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Screens.AlbumScreen;
using Assets.Scripts.UI;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.Tutorial;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using Host;
using I2.Loc;
using PathologicalGames;
using PlayFab;
using PlayFab.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class AlbumTests : EngineTest
    {
        /// <summary>
        /// The player's manager from SocialScene.LogIn; tests use its PlayfabId to query the server
        /// directly.
        /// </summary>
        private PlayfabManager _manager;
        /// <summary>
        /// The album controller that Boot reads back from the screen manager once the album is the
        /// current screen.
        /// </summary>
        private AlbumScreenController _album;
        /// <summary>
        /// Arguments of the last EvolveCard or UpgradeCard call. It stays null when neither runs,
        /// which is how the coin-short test proves no request was sent.
        /// </summary>
        private JsonObject _upgradeCall;

        /// <summary>
        /// A logged-in player at level 2 (one team slot open) who owns Troll_0 (in the team),
        /// Priest_0 (with the given copies) and Knight_0; the card pool, the album scene and the upgrade
        /// windows as the game holds them, and the server's deck and upgrade functions.
        /// </summary>
        private void Boot(int priestCopies = 2)
        {
            // Priest_0's Ev entry names Priest_1, the card it evolves into. The filter test treats
            // RT as rarity: Knight_0 and Priest_1 (RT 1) show under Rare, while Priest_0 (RT 0)
            // and MechGolem_3 (RT 3) do not. Priest_1 and MechGolem_3 are not owned, yet they
            // still have album cards.
            PlayFabServer.SetTitleData("CardsDefinition", "{\"Cards\":[" +
                "{\"ID\":\"Troll_0\",\"CT\":0,\"RT\":0,\"AfA\":0,\"Dmg\":20,\"HP\":120,\"In\":2,\"Actns\":[]}," +
                "{\"ID\":\"Priest_0\",\"CT\":4,\"RT\":0,\"AfA\":0,\"Dmg\":10,\"HP\":80,\"In\":4,\"Actns\":[],\"Ev\":\"Priest_1\"}," +
                "{\"ID\":\"Priest_1\",\"CT\":4,\"RT\":1,\"AfA\":0,\"Dmg\":15,\"HP\":100,\"In\":4,\"Actns\":[]}," +
                "{\"ID\":\"Knight_0\",\"CT\":1,\"RT\":1,\"AfA\":0,\"Dmg\":30,\"HP\":150,\"In\":3,\"Actns\":[]}," +
                "{\"ID\":\"MechGolem_3\",\"CT\":3,\"RT\":3,\"AfA\":0,\"Dmg\":40,\"HP\":300,\"In\":1,\"Actns\":[]}]}");
            _manager = SocialScene.LogIn();
            var me = _manager.PlayfabId;
            // With count 0 the Troll_0 stack gets one use.
            ClanServer.GiveCards(me, "Troll_0", 0);
            // Each copy is a separate grant, so priestCopies sets how many Priest_0 copies the
            // upgrade checks see: 2 allows the level-2 upgrade, 1 does not.
            for (var i = 0; i < priestCopies; i++)
            {
                PlayFabServer.GrantItem(me, "Priest_0");
            }
            ClanServer.GiveCards(me, "Knight_0", 0);
            // XP 100 puts the player at level 2, where one team slot is open; the second slot
            // stays empty.
            PlayFabServer.SetStatistic(me, "XP", 100);
            // Troll_0 is the only deck entry, so it lands in team slot 0.
            PlayFabServer.SetUserData(me, "MainDeck", "[\"Troll_0\"]", true);
            // Copies the deck the client sends into MainDeck, so the swap test can read the saved
            // team back from the server.
            PlayFabServer.RegisterCloudScript("UpdatePlayerTeam", args =>
            {
                PlayFabServer.SetUserData(me, "MainDeck", (string)((JsonObject)args["Data"])["MainDeck"], true);
                return null;
            });
            // Records the call and reports one evolve used; it changes no items itself.
            PlayFabServer.RegisterCloudScript("EvolveCard", args =>
            {
                _upgradeCall = args;
                return new { EvolveUsed = 1 };
            });
            // Records the call and charges whatever Price the client sent. The server balance
            // therefore matches the client balance only when the client sent the price it charged.
            PlayFabServer.RegisterCloudScript("UpgradeCard", args =>
            {
                _upgradeCall = args;
                PlayFabServer.AddCurrency(me, "CN", -System.Convert.ToInt32(args["Price"]));
                return new { ItemId = args["ItemId"] };
            });
            // The server is fully seeded before the resync, and the frames let its replies reach
            // the client.
            _manager.ResyncData();
            StandIn.RunFrames(2);
            Scenes.MakeTransitions();
            GameWindows();

            // One CardBase view, given a canvas and a button, is the prefab of the pool the card
            // presets use for card objects. A card is tapped through its view's Button.
            var config = ScriptableObject.CreateInstance<CardViewConfig>();
            var view = Scenes.Prefab<BaseCardView>("CardBase");
            view.canvas = view.gameObject.AddComponent<Canvas>();
            view.Button = Scenes.Child<Button>(view);
            var pool = new GameObject("CardsPool").AddComponent<SpawnPool>();
            pool._perPrefabPoolOptions.Add(new PrefabPool(view.transform));
            Singleton<LeveledCardPresets>.Instance.objectPool = pool;

            // Builds the upgrade window's parts; Upgradebutton is the one the tests check for
            // being active and then tap.
            Window<UpgradeCardController>(WindowID.UpgradeCard, w =>
            {
                w.CardDetail = Scenes.Child<CardDetailController>(w);
                w.Upgradebutton = Scenes.Child<Button>(w);
                w.Profile = Scenes.Child<ProfileDisplayInWindow>(w);
                w.Profile.ProgressFill = Scenes.Child<Image>(w);
                w.albumController = Scenes.Child<TutorialAlbumController>(w);
            });
            Window<PlayerUpgradeWindowController>(WindowID.PlayerUpgraded, w => w.ContinueButton = Scenes.Child<Button>(w));

            // Runs when the screen manager opens the album. It assembles the controller, its
            // two-slot team, the rarity filter bar and one card stack.
            SceneManager.Register(ScreenIDs.ALBUM_SCREEN, () =>
            {
                var album = new GameObject("AlbumScreen", typeof(RectTransform)).AddComponent<AlbumScreenController>();
                album.AlbumController = Scenes.Child<TutorialAlbumController>(album);
                var team = Scenes.Child<AlbumTeamController>(album);
                team.Config = config;
                team.Slots = new TeamSlot[2];
                for (var i = 0; i < team.Slots.Length; i++)
                {
                    var slot = Scenes.Child<AlbumTeamSlot>(team);
                    // Position and SlotIndex both follow the array index.
                    slot.Position = slot.SlotIndex = i;
                    slot.SlotButton = Scenes.Child<Button>(slot);
                    slot.Selector = Scenes.Child<Image>(slot);
                    team.Slots[i] = slot;
                }
                album.TeamController = team;
                album.Filter = RarityFilterManager(album);
                // The stack is built inactive and switched on at the end, once its layout groups,
                // popup, config and album are set.
                var stack = Scenes.Inactive<AlbumCardsStack>("Stack", album);
                stack.FoundCardsLayoutGroup = Scenes.Child<RectTransform>(stack);
                stack.LockedCardsLayoutGroup = Scenes.Child<RectTransform>(stack);
                stack.LoadingPopUp = Part(stack, "Loading");
                stack.Config = config;
                stack.album = album;
                album.CardStacks = new List<AlbumCardsStack> { stack };
                stack.gameObject.SetActive(true);
            });
            var screens = Assets.Scripts.Core.Game.ScreenMgr;
            // The change must be accepted, and the album must become current within the limit of
            // 200 given to RunUntil; five more frames pass before the controller is read.
            Assert.True(screens.ChangeScreen(ScreenIDs.ALBUM_SCREEN));
            Assert.True(StandIn.RunUntil(() => screens.CurrentScreenID == ScreenIDs.ALBUM_SCREEN, 200));
            StandIn.RunFrames(5);
            _album = (AlbumScreenController)screens.ActiveSceneController;
        }

        /// <summary>The album's filter bar with its rarity filter, as the album screen holds it.</summary>
        private static FilterManager RarityFilterManager(Component album)
        {
            // Built inactive and switched on last, like the card stack. The rarity filter is the
            // only entry in Filters, so the filter test reads it back as Filters[0].
            var manager = Scenes.Inactive<FilterManager>("Filters", album);
            var rarity = Scenes.Child<RarityFilter>(manager);
            manager.Filters = new List<FilterBase> { rarity };
            manager.Shadow = Part(manager, "Shadow");
            rarity.RollDown = Part(rarity, "RollDown");
            // Each item gets a button and a Localize whose Term is its name. The filter test reads
            // MainItem's term to see which filter is chosen.
            FilterItem Item(string term)
            {
                var item = Scenes.Child<FilterItem>(rarity, term);
                item.Button = Scenes.Child<Button>(item);
                item.Name = Scenes.Child<Localize>(item);
                item.Name.Term = term;
                return item;
            }
            rarity.MainItem = Item("Main");
            rarity.DefaultFilterItem = Item("All");
            rarity.Common = Item("Common");
            rarity.Rare = Item("Rare");
            rarity.Epic = Item("Epic");
            rarity.Legendary = Item("Legendary");
            // The heroic item's term is Hero, not Heroic.
            rarity.Heroic = Item("Hero");
            manager.gameObject.SetActive(true);
            return manager;
        }

        /// <summary>
        /// Null when no stack holds the card, as for a card moved into the team.
        /// </summary>
        private BaseCardController InAlbum(CardID cardID)
        {
            return _album.GetCardFromStacks(cardID);
        }

        /// <summary>
        /// Taps the album card, waits two frames and checks that the upgrade window opened for that
        /// very card.
        /// </summary>
        private UpgradeCardController OpenUpgrade(CardID cardID)
        {
            InAlbum(cardID).View.Button.onClick.Invoke();
            StandIn.RunFrames(2);
            var window = (UpgradeCardController)WindowManager.Instance.GetOpenedWindow(WindowID.UpgradeCard).WindowController;
            Assert.Equal(cardID, window.CardID);
            return window;
        }

        [Fact]
        public void TappedAlbumCardIsUpgradedForTheConstantsPrice()
        {
            Boot();
            var priest = Card.GetCachedCard(CardID.Priest_0);
            // Price and copies needed are taken for level 2 before the tap, so they are what the
            // upgrade to level 2 costs.
            var price = CardUpgradeConstants.GetUpgradeCoinPrice(priest, 2);
            var needed = CardUpgradeConstants.GetNeededCardsForLevelUpgrade(2);
            var coins = Currency.Instance.Coins;
            var window = OpenUpgrade(CardID.Priest_0);
            Assert.True(window.Upgradebutton.gameObject.activeSelf);

            window.Upgradebutton.onClick.Invoke();
            StandIn.RunFrames(3);

            // With two copies owned, the level-2 upgrade leaves 2 - needed. The server's CN
            // balance must equal the client's, since the registered function charged the sent
            // Price.
            Assert.Equal(coins - price, Currency.Instance.Coins);
            Assert.Equal(2, priest.Data.Level);
            Assert.Equal(2 - needed, priest.Data.NumOfCardsOwned);
            Assert.Equal("Priest_0", _upgradeCall["ItemId"]);
            Assert.Equal(price, System.Convert.ToInt32(_upgradeCall["Price"]));
            Assert.Equal(coins - price, PlayFabServer.GetCurrency(_manager.PlayfabId, "CN"));
            Assert.NotNull(WindowManager.Instance.GetOpenedWindow(WindowID.PlayerUpgraded));
            Assert.Equal(1, GlobalData.StatsData.CardUpgraded);
            // The next level needs more copies than are left.
            Assert.False(window.Upgradebutton.gameObject.activeSelf);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void UpgradeNeedsTheCopiesAndTheCoins()
        {
            Boot(priestCopies: 1);
            // One copy is not enough, so the button is hidden. All windows are closed so the next
            // tap opens the window again.
            Assert.False(OpenUpgrade(CardID.Priest_0).Upgradebutton.gameObject.activeSelf);
            WindowManager.Instance.CloseAllWindowsImmediately();

            PlayFabServer.GrantItem(_manager.PlayfabId, "Priest_0");
            _manager.ResyncData();
            StandIn.RunFrames(3);
            var price = CardUpgradeConstants.GetUpgradeCoinPrice(CardID.Priest_0, 2);
            // The player now has two copies but is one coin short of the level-2 price.
            Currency.Instance.SetCurrency(CurrencyID.Coins, price - 1);
            var window = OpenUpgrade(CardID.Priest_0);
            window.Upgradebutton.onClick.Invoke();
            StandIn.RunFrames(3);

            // Nothing changes and _upgradeCall stays null: the client refused before calling the
            // server.
            Assert.Equal(price - 1, Currency.Instance.Coins);
            Assert.Equal(1, Card.GetCachedCard(CardID.Priest_0).Data.Level);
            Assert.Null(_upgradeCall);
            Assert.Null(WindowManager.Instance.GetOpenedWindow(WindowID.PlayerUpgraded));
        }

        [Fact]
        public void CardSwappedIntoATeamSlotIsSavedAndSentToTheServer()
        {
            Boot();
            // Slot 0 holds the deck's Troll_0; slot 1 is empty.
            var slot = (AlbumTeamSlot)_album.TeamController.Slots[0];
            Assert.Equal(CardID.Troll_0, slot.AttachedCard.LinkedCardID);
            Assert.False(_album.TeamController.Slots[1].Occupied);

            // UseCard picks Priest_0, and tapping the slot's card puts it there. Troll_0 goes back
            // to the album and Priest_0 leaves it.
            InAlbum(CardID.Priest_0).UseCard();
            slot.AttachedCard.View.Button.onClick.Invoke();
            StandIn.RunFrames(3);

            Assert.Equal(CardID.Priest_0, slot.AttachedCard.LinkedCardID);
            Assert.Null(InAlbum(CardID.Priest_0));
            Assert.NotNull(InAlbum(CardID.Troll_0));
            // The saved deck is read back twice: from the server's MainDeck, then from the
            // reloaded saves.
            var deck = (JsonArray)PlayFabSimpleJson.DeserializeObject(PlayFabServer.GetUserData(_manager.PlayfabId, "MainDeck", true));
            Assert.Equal("Priest_0", deck[0]);
            SocialScene.ReloadSaves();
            Assert.Equal(CardID.Priest_0, GlobalData.CampaignGlobalData.GetPlayerTeamCardID(0));
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void TheAlbumListsOnlyTheCardsOfTheChosenRarity()
        {
            Boot();
            var rarity = (RarityFilter)_album.Filter.Filters[0];
            Assert.True(InAlbum(CardID.Priest_0).gameObject.activeSelf);

            // Choosing Rare shows only the RT 1 cards, owned or not, and the main item takes the
            // Rare term.
            rarity.Rare.Button.onClick.Invoke();
            StandIn.RunFrames(5);
            Assert.Equal("Rare", rarity.MainItem.Name.Term);
            Assert.True(InAlbum(CardID.Knight_0).gameObject.activeSelf);
            Assert.True(InAlbum(CardID.Priest_1).gameObject.activeSelf);
            Assert.False(InAlbum(CardID.Priest_0).gameObject.activeSelf);
            Assert.False(InAlbum(CardID.MechGolem_3).gameObject.activeSelf);

            // All shows every card again.
            rarity.DefaultFilterItem.Button.onClick.Invoke();
            StandIn.RunFrames(5);
            Assert.True(InAlbum(CardID.Priest_0).gameObject.activeSelf);
            Assert.True(InAlbum(CardID.MechGolem_3).gameObject.activeSelf);
            Assert.Equal("All", rarity.MainItem.Name.Term);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void ACardKeptUnderItsOldNameIsReadAsTheFirstLevelOfThatCardOrAsNone()
        {
            // A bare name maps to its level-0 card; an unknown name gives Undefined. No Boot is
            // needed.
            Assert.Equal(CardID.Priest_0, CardIDUtils.ToEnum("Priest"));
            Assert.Equal(CardID.Undefined, CardIDUtils.ToEnum("Monk"));
        }

        [Fact]
        public void CardAtItsEvolveLevelEvolvesForItsCopies()
        {
            Boot();
            // Evolving opens at level 5.
            PlayFabServer.SetStatistic(_manager.PlayfabId, "XP", 1000);
            // The Priest_1 count checked at the end comes from this grant, since EvolveCard grants
            // nothing.
            PlayFabServer.GrantItem(_manager.PlayfabId, "Priest_1");
            // The copies are granted at CommonBaseEvolveLevel through their lvl custom data, and
            // their number is the common evolve price.
            var copies = CardUpgradeConstants.CommonEvolvePriceCards;
            for (var i = 0; i < copies; i++)
            {
                PlayFabServer.GrantItem(_manager.PlayfabId, "Priest_0", new Dictionary<string, string> { { "lvl", CardUpgradeConstants.CommonBaseEvolveLevel.ToString() } });
            }
            _manager.ResyncData();
            StandIn.RunFrames(3);
            var priest = Card.GetCachedCard(CardID.Priest_0);
            // Read after the resync, so it counts the copies just granted.
            var owned = priest.Data.NumOfCardsOwned;
            // The evolve window is set up here rather than in Boot. The test expects Controls to
            // be active before the tap.
            Window<EvolvePlayerWindowController>(WindowID.Evolve, w =>
            {
                w.CardControllerOrigin = Scenes.Child<CardController>(w);
                w.CardControllerEvolution = Scenes.Child<CardController>(w);
                w.CardControllerEvolutionAnim = Scenes.Child<CardController>(w);
                w.EvolveButton = Scenes.Child<Button>(w);
                w.Controls = Part(w, "Controls");
            });
            var window = (EvolvePlayerWindowController)WindowManager.Instance.OpenWindowOnRoot(WindowID.Evolve, CardID.Priest_0).WindowController;
            StandIn.RunFrames(2);
            Assert.True(window.Controls.activeSelf);

            window.EvolveButton.onClick.Invoke();
            StandIn.RunFrames(3);

            // The evolve spends exactly the price in copies, and the recorded call names Priest_0
            // with one used level.
            Assert.Equal(owned - copies, priest.Data.NumOfCardsOwned);
            Assert.Equal(1, Card.GetCachedCard(CardID.Priest_1).Data.NumOfCardsOwned);
            Assert.Equal("Priest_0", _upgradeCall["ItemId"]);
            Assert.Equal(1, System.Convert.ToInt32(_upgradeCall["UsedLevels"]));
            Assert.Empty(StandIn.Exceptions);
        }
    }
}
