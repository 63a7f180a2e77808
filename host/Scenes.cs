using System.Collections.Generic;
using System.Reflection;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.UnlockRequirement;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Achievements;
using Assets.Scripts.Data.ConditionalReward;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Graphic.Buttons;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Graphic.Player;
using Assets.Scripts.HUD;
using Assets.Scripts.Mobile;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.Screens.MainScreen;
using Assets.Scripts.Screens.MatchUI;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Timers;
using Assets.Scripts.UI;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.Adverts.MockAds;
using DorlaVia.EditorUtils;
using DorlaVia.Loader;
using DorlaVia.Notifications;
using DorlaVia.Notifications.Push;
using DorlaVia.Purchasing;
using DorlaVia.Server;
using DorlaVia.Server.Playfab;
using DorlaVia.Timer;
using DorlaVia.View.Screen;
using DorlaVia.View.Screen.ScreenTransition;
using DorlaVia.View.Screen.ScreenTransition.transitions;
using DorlaVia.View.Window;
using PathologicalGames;
using PlayFab;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The game's scenes as Unity would load them: each one with the root objects whose code runs
    /// in the start and the serialized values those objects hold.
    /// </summary>
    public static class Scenes
    {
        public const string Boot = "Boot";
        public const string Loader = "Loader";
        public const string Managers = "Managers";
        public const string Game = "Game";
        public const string FirstScreen = "FirstScreen";

        /// <summary>The loader scene's display, as the last start left it.</summary>
        public static LoaderDisplay Display { get; private set; }

        /// <summary>The screen manager of the managers' scene, once it is loaded.</summary>
        public static ScreenManager Screens { get; private set; }

        /// <summary>Registers every scene of the start, and the game's language source, with the engine stand-in.</summary>
        public static void Register()
        {
            Display = null;
            Screens = null;
            SceneManager.Register(Boot, MakeBoot);
            SceneManager.Register(Loader, MakeLoader);
            SceneManager.Register(Managers, MakeManagers);
            SceneManager.Register(Game, () => new GameObject("GameInitialization").AddComponent<GameInitialization>());
            SceneManager.Register(FirstScreen, () => new GameObject("FirstScreenInitialization").AddComponent<FirstScreenInitialization>());
            SceneManager.Register(ScreenIDs.LEVEL_SCREEN, MakeLevelScreen);
            SceneManager.Register(ScreenIDs.MAIN_SCREEN, MakeMainScreen);
            RegisterServerAnswers();
            RegisterLanguages();
        }

        /// <summary>
        /// The start has ended once the loader has unloaded itself and the first screen is open,
        /// its transition over.
        /// </summary>
        public static bool StartEnded()
        {
            return Screens != null && !SceneManager.GetSceneByName(Boot).isLoaded && Screens.CurrentScreenID != null && !Screens.TransitionManager.Active;
        }

        /// <summary>
        /// The server's cloud scripts that the start itself calls and waits on: GetOpponentTeam (the
        /// next league opponent, the last loading step; a revenge names the player, who is answered
        /// with his name, deck and cards as the server holds them). Every other function answers as
        /// unknown.
        /// </summary>
        public static void RegisterServerAnswers()
        {
            PlayFabServer.RegisterCloudScript("GetOpponentTeam", args =>
            {
                var opponentID = args["OpponentID"] as string;
                var deck = opponentID == null ? null : PlayFabServer.GetUserData(opponentID, "MainDeck", true);
                var team = new List<object>();
                foreach (var card in deck == null ? new[] { "Troll_0" } : PlayFab.Json.JsonWrapper.DeserializeObject<string[]>(deck))
                {
                    if (card == "Undefined")
                    {
                        continue;
                    }
                    var item = opponentID == null ? null : PlayFabServer.GetInventory(opponentID).Find(i => i.ItemId == card);
                    var custom = (item == null ? null : item.CustomData) ?? new Dictionary<string, string>();
                    var lvl = custom.ContainsKey("lvl") ? int.Parse(custom["lvl"]) : 1;
                    var ability = custom.ContainsKey("ability") ? int.Parse(custom["ability"]) : 0;
                    team.Add(new { id = card, lvl, data = new { lvl, ability, name = custom.ContainsKey("name") ? custom["name"] : "" } });
                }
                return new
                {
                    opponentId = opponentID ?? "Opponent", opponentName = opponentID == null ? "Rival" : PlayFabServer.GetDisplayName(opponentID),
                    opponentMPPoints = 0, opponentCountry = "CZ", opponentXP = 0, team
                };
            });
        }

        /// <summary>
        /// The game's language source (I2Languages.json, shipped with the host) in Resources, where
        /// the localization loads it from when it starts.
        /// </summary>
        public static void RegisterLanguages()
        {
            var asset = ScriptableObject.CreateInstance<I2.Loc.LanguageSourceAsset>();
            using (var reader = new System.IO.StreamReader(typeof(Scenes).Assembly.GetManifestResourceStream("I2Languages.json")))
            {
                asset.mSource = JsonUtility.FromJson<I2.Loc.LanguageSourceData>(reader.ReadToEnd());
            }
            Resources.Register("I2Languages", asset);
        }

        private static void MakeBoot()
        {
            var loader = new GameObject("GameLoader").AddComponent<GameLoader>();
            loader.LoaderScreenName = Loader;
            loader.SceneLoadList = new List<SceneSetup>
            {
                new SceneSetup { SceneName = Managers, LoadPercentageWeight = 1f },
                new SceneSetup { SceneName = Game, LoadPercentageWeight = 3f, RunLoadingCoroutines = true, SetActiveOnLoad = true },
                new SceneSetup { SceneName = FirstScreen }
            };
        }

        private static void MakeLoader()
        {
            Display = new GameObject("LoaderDisplay").AddComponent<LoaderDisplay>();
            Display.LoadPercentageText = Child<TMPro.TextMeshProUGUI>(Display, "Percentage");
            Display.ImageLoading = Child<Image>(Display, "Bar");
        }

        /// <summary>
        /// The managers: the timers first (every timer links to them when it wakes), the server
        /// with the parts that wake with it (result checker, clans, quests, live ops, advertising
        /// id and push token registration), the wallet with its chests before the login answers,
        /// the piggy bank with the title data's tiers, the offers with their timers, the main
        /// campaigns manager that the title data's seasons fill, the card presets with the match
        /// cards' pool, the leagues, the sound model, ads, the store with the piggy bank's
        /// products, notifications, the screens' transitions, and Game with its managers.
        /// </summary>
        private static void MakeManagers()
        {
            MakeTimers();

            var server = new GameObject("PlayfabManager");
            server.AddComponent<PlayfabManager>();
            server.AddComponent<PlayFabResultChecker>();
            server.AddComponent<ClanPlayFab>();
            server.AddComponent<QuestboardPlayfab>();
            server.AddComponent<LiveOpsPlayfab>();
            server.AddComponent<PlayfabManagerExtensions>();
            server.AddComponent<AdvertiserIDRegistration>();
            server.AddComponent<RegisterPushNotifications>();

            MakeWallet();
            MakePiggyBank();
            MakeOffers();
            MakeCampaigns();

            // The presets hold the definitions of the cards that the start names, and the avatars
            // of every card of the server's title data.
            var cardIDs = new[] { CardID.Troll_0, CardID.MechGolem_3 };
            var definitions = new CardDefinition[cardIDs.Length];
            for (var i = 0; i < cardIDs.Length; i++)
            {
                definitions[i] = ScriptableObject.CreateInstance<CardDefinition>();
                definitions[i].ID = cardIDs[i];
            }
            MakeCardPresets(new[] { CardID.Troll_0, CardID.Priest_0, CardID.Priest_1, CardID.MechGolem_3 }, definitions);

            MakeLeague(new GameObject("MultiplayerLeaguesManager").AddComponent<MultiplayerLeaguesManager>(), SeasonIDs.ID.Season1, 0);
            new GameObject("SoundModel").AddComponent<SoundModel>();

            var mockAds = new GameObject("MockAds");
            mockAds.AddComponent<MockRewardedVideoAds>();
            mockAds.AddComponent<MockInterstitialAds>();
            var ads = new GameObject("AdsManager").AddComponent<AdsManager>();
            ads.Adverts = mockAds.AddComponent<MockAdverts>();

            MakeStore();
            new GameObject("NotificationsManager").AddComponent<NotificationsManager>();
            MakeTransitions();

            MakeGame();
        }

        /// <summary>The timer manager with the server special offers' two timers.</summary>
        public static PSLTimerManager MakeTimers()
        {
            var timers = new GameObject("TimerManager").AddComponent<PSLTimerManager>();
            var offerTimers = timers.ServerSpecialOfferTimers = Child<ServerSpecialOfferTimers>(timers, "ServerSpecialOfferTimers");
            offerTimers.Timer1 = MakeTimer<TimerController>(offerTimers, "ServerOffer1");
            offerTimers.Timer2 = MakeTimer<TimerController>(offerTimers, "ServerOffer2");
            return timers;
        }

        /// <summary>
        /// The main wallet with the chests that the after-match windows, the slots, the shop and
        /// the free chest name, and a definition (blank icon, default 0) of each of its
        /// currencies; it builds its currencies once the server's have loaded.
        /// </summary>
        public static SoccerCurrency MakeWallet()
        {
            var currency = Inactive<SoccerCurrency>("Currency");
            currency.SetAsMainInstance = true;
            currency.Chests = System.Array.ConvertAll(new[] { ChestID.Wooden, ChestID.Silver, ChestID.Gold, ChestID.Tutorial, ChestID.Free }, id =>
            {
                var chest = ScriptableObject.CreateInstance<Chest>();
                chest.ChestID = id;
                return chest;
            });
            currency.Definitions = ScriptableObject.CreateInstance<CurrencyDefinitions>();
            foreach (var id in new[] { CurrencyID.Coins, CurrencyID.Diamonds, CurrencyID.Brick, CurrencyID.Shields, CurrencyID.Energy })
            {
                currency.Definitions.List.Add(new CurrencyDefinition { ID = id, NormalSprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero) });
            }
            currency.gameObject.SetActive(true);
            return currency;
        }

        /// <summary>The store with the piggy bank's products.</summary>
        public static IAPManager MakeStore()
        {
            var store = Inactive<IAPManager>("IAPManager");
            foreach (var productID in new[] { "piggybank_tier1", "piggybank_tier2" })
            {
                store.Products.Add(new IAPManager.StoreProduct { ProductID = new ProductID { ID = productID }, Type = UnityEngine.Purchasing.ProductType.Consumable });
            }
            store.gameObject.SetActive(true);
            return store;
        }

        /// <summary>The offers with their special offer and period timers.</summary>
        public static OfferManager MakeOffers()
        {
            var offers = Inactive<OfferManager>("OfferManager");
            offers.SpecialOfferTimer = MakeTimer<SpecialOfferTimer>(offers, "SpecialOfferTimer");
            offers.PeriodTimer = MakeTimer<TimerController>(offers, "PeriodTimer");
            offers.gameObject.SetActive(true);
            return offers;
        }

        /// <summary>The main campaigns manager; the title data's seasons fill it at the login.</summary>
        public static SoccerCampaignsManager MakeCampaigns()
        {
            var campaigns = Inactive<SoccerCampaignsManager>("SoccerCampaignsManager");
            campaigns.SetAsMainCampaignManager = true;
            campaigns.gameObject.SetActive(true);
            return campaigns;
        }

        /// <summary>The piggy bank with the title data's tiers.</summary>
        public static PiggyBankManager MakePiggyBank()
        {
            var piggyBank = Inactive<PiggyBankManager>("PiggyBankManager");
            piggyBank.TierIDs = new List<string> { "Tier1", "Tier2" };
            piggyBank.gameObject.SetActive(true);
            return piggyBank;
        }

        /// <summary>
        /// The card presets with the avatars of the given cards (the server's title data drops a
        /// card without one), the given card definitions until the title data's replace them, and
        /// the pool of match cards: the card prefab with its drag element and its stats and
        /// effect popups.
        /// </summary>
        public static LeveledCardPresets MakeCardPresets(CardID[] avatarCards, CardDefinition[] definitions = null)
        {
            var presets = Inactive<LeveledCardPresets>("LeveledCardPresets");
            if (definitions != null)
            {
                Set(presets, "_cardDefinitions", definitions);
            }
            presets.AvatarsDefinition = ScriptableObject.CreateInstance<Avatars>();
            foreach (var cardID in avatarCards)
            {
                presets.AvatarsDefinition.AvatarsForPlayers.Add(new AvatarsAndID { CardId = cardID, AvatarDefinition = new PlayerAvatarDefinition { CardSprites = new Sprite[1] } });
            }

            var view = Inactive<BaseCardView>("CardBase");
            view.canvas = view.gameObject.AddComponent<Canvas>();
            view.DragPrefab = new GameObject("Drag", typeof(RectTransform));
            view.DragPrefab.AddComponent<CardDragElement>();
            view.CardStatsPrefab = new GameObject("Stats", typeof(RectTransform));
            var stats = view.CardStatsPrefab.AddComponent<CardStatsViewElement>();
            stats.Health = StatDisplay("Health", stats);
            stats.Attack = StatDisplay("Attack", stats);
            stats.Initiative = StatDisplay("Initiative", stats);
            view.EffectsPrefab = new GameObject("Effects", typeof(RectTransform));
            var effect = view.EffectsPrefab.AddComponent<CardEffectsElement>().display = view.EffectsPrefab.AddComponent<CardEffectDisplay>();
            effect.effects = view.EffectsPrefab.AddComponent<Animator>();
            effect.Health = Popup("Heal", effect);
            effect.Damage = Popup("Damage", effect);
            effect.Poison = Popup("Poison", effect);
            effect.PoisonCure = Popup("Cure", effect);
            effect.IncreaseStat = Child<ValueDisplayWithSprite>(effect, "Increase");
            effect.IncreaseStat.AmountText = Child<TextMeshProUGUI>(effect.IncreaseStat, "Text");
            effect.DecreaseStat = Child<ValueDisplayWithSprite>(effect, "Decrease");
            effect.DecreaseStat.AmountText = Child<TextMeshProUGUI>(effect.DecreaseStat, "Text");
            effect.Stun = StatDisplay("Stun", effect);
            presets.objectPool = new GameObject("CardsPool").AddComponent<SpawnPool>();
            presets.objectPool._perPrefabPoolOptions.Add(new PrefabPool(view.transform));
            presets.gameObject.SetActive(true);
            return presets;
        }

        private static CardDetailInfoDisplay StatDisplay(string name, Component parent)
        {
            var display = Child<CardDetailInfoDisplay>(parent, name);
            display.Text = display.gameObject.AddComponent<TextMeshProUGUI>();
            return display;
        }

        private static ValueAnimDisplay Popup(string name, Component parent)
        {
            var popup = Child<ValueAnimDisplay>(parent, name);
            popup.Damage = popup.gameObject.AddComponent<TextMeshProUGUI>();
            return popup;
        }

        /// <summary>
        /// A league of the leagues' manager with its first arena, open from the start or at the
        /// given crowns; a win pays 60 coins and a silver chest.
        /// </summary>
        public static MultiplayerLeague MakeLeague(MultiplayerLeaguesManager leagues, SeasonIDs.ID id, int crowns)
        {
            var league = Inactive<MultiplayerLeague>(id.ToString(), leagues);
            league.UniqueID.PresetID = id;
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
            league.MatchReward = ScriptableObject.CreateInstance<MultiReward>();
            league.MatchReward.ConditionalReward.RandomCurrencyAmount.CurrencyID = CurrencyID.Coins;
            league.MatchReward.ConditionalReward.RandomCurrencyAmount.Amount = 60;
            league.RandomChestDefinition.Chests = new[] { new ChestProbability { ChestID = ChestID.Silver, Weight = 1 } };
            league.gameObject.SetActive(true);
            leagues.Seasons.Add(league);
            return league;
        }

        /// <summary>
        /// The transition manager that the screen manager takes when it wakes, with its default
        /// transition: a slide that fades the old screen's snapshot out along a straight curve.
        /// </summary>
        public static void MakeTransitions()
        {
            var transitions = Child<TransitionManager>(null);
            var slide = Child<SlideTransition>(transitions);
            slide.AnimationCurveY = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
            transitions.DefaultTransition = slide;
        }

        /// <summary>
        /// Game with the managers the scene hands it: windows, screens (preloaded in the loading
        /// step), window extensions, daily rewards (with its timer) and achievements.
        /// </summary>
        private static void MakeGame()
        {
            var game = new GameObject("Game").AddComponent<Assets.Scripts.Core.Game>();

            Screens = MakeWindows(game);
            Screens.PreloadTime = ScreensPreloadTime.InLoadingCoroutine;
            Screens.ScreenPreloadSetting.Add(new ScreenPreloadSettings { ID = ScreenIDs.MAIN_SCREEN, PreloadType = ScreenPreloadType.Preload });
            Screens.ScreenPreloadSetting.Add(new ScreenPreloadSettings { ID = ScreenIDs.LEVEL_SCREEN, PreloadType = ScreenPreloadType.Preload });

            MakeDailyRewards(game);
            game.RegisterAchievementsManager(Child<PSZAchievementsManager>(game, "AchievementsManager"));
        }

        /// <summary>
        /// The daily rewards (coins, ten more each day of a month) with their timer, which wakes
        /// first so that the first reward waits for the first timer; registered with Game.
        /// </summary>
        public static DailyRewardsManager MakeDailyRewards(Assets.Scripts.Core.Game game)
        {
            var timer = MakeTimer<TimerController>(game, "DailyRewardTimer");
            var dailyRewards = Inactive<DailyRewardsManager>("DailyRewardsManager", game);
            dailyRewards.DailyTimer = timer;
            dailyRewards.DailyRewards = new CurrencyAmount[30];
            for (var day = 0; day < 30; day++)
            {
                dailyRewards.DailyRewards[day] = new CurrencyAmount(CurrencyID.Coins, 10 * (day + 1));
            }
            game.RegisterDailyRewardsManager(dailyRewards);
            dailyRewards.gameObject.SetActive(true);
            return dailyRewards;
        }

        /// <summary>
        /// The window manager with its three layers, the screen manager over it and the window
        /// extensions with the piggy bank button's prefab (its pig, full indicator and balance),
        /// under Game and registered with it; returns the screen manager.
        /// </summary>
        public static ScreenManager MakeWindows(Assets.Scripts.Core.Game game)
        {
            var windows = Child<WindowManager>(game, "WindowManager");
            windows.TopUI = Child<RectTransform>(windows, "TopUI");
            windows.MainUI = Child<RectTransform>(windows, "MainUI");
            windows.BottomUI = Child<RectTransform>(windows, "BottomUI");
            game.RegisterWindowManager(windows);

            var screens = Child<ScreenManager>(game, "ScreenManager");
            screens.WindowManager = windows;
            game.RegisterScreenManager(screens);

            var extensions = Child<WindowExtensions>(game, "WindowExtensions");
            var piggyButton = Prefab<PiggyBankButton>("PiggyBankButton");
            piggyButton.PigButton = Child<Button>(piggyButton, "Pig");
            piggyButton.IndicatorFull = Child<RectTransform>(piggyButton, "Full").gameObject;
            piggyButton.BalanceDisplay = Child<Assets.Scripts.Core.Dough.View.CurrencyDisplay>(piggyButton, "Balance");
            piggyButton.BalanceDisplay.TextField = Child<TextMeshProUGUI>(piggyButton.BalanceDisplay, "Text");
            extensions.PiggyBankButtonPrefab = piggyButton.gameObject;
            game.RegisterWindowExtensions(extensions);
            return screens;
        }

        /// <summary>A timer of the scene under its ID, which it holds when it wakes.</summary>
        public static T MakeTimer<T>(Component parent, string id) where T : TimerController
        {
            var timer = Inactive<T>(id, parent);
            Set(timer, "_timerID", id);
            timer.gameObject.SetActive(true);
            return timer;
        }

        /// <summary>
        /// The level screen: its controller with the match that its preparation sets up, the
        /// match's autoplay and pause buttons (pause opens the options), the potions button with
        /// its alarm, and the match tutorials' prefabs where the match loads them.
        /// </summary>
        public static void MakeLevelScreen()
        {
            var screen = new GameObject("LevelScreen").AddComponent<LevelScreenController>();
            screen.MatchManager = MakeMatch(screen);
            screen.AutoplayButton = screen.MatchManager.AIToggleButton.Button;
            screen.OptionsButton = screen.MatchManager.PauseButton;
            screen.Potions = Child<Button>(screen, "Potions");
            screen.PotionAlarm = Child<RectTransform>(screen.Potions, "Alarm").gameObject;
            screen.MatchManager.TutorialPrefabLocation = "Tutorials/Level";
            screen.MatchManager.Tutorial2PrefabLocation = "Tutorials/Level2";
            Resources.Register(screen.MatchManager.TutorialPrefabLocation, Prefab<TutorialLevelController>("TutorialLevel").gameObject);
            Resources.Register(screen.MatchManager.Tutorial2PrefabLocation, Prefab<TutorialLevel2Controller>("TutorialLevel2").gameObject);
        }

        /// <summary>
        /// The match of the level scene: MatchManager with its card view config, the two teams of
        /// four active slots and one stack slot, the HUD (the turn control with the next turn
        /// button, the switch control with its submit button, the swap buttons of the player's
        /// team, pause, the autoplay toggle, the crowns, the fireworks), the battle deck that the
        /// casts fly over, the cast effects, and the prototype flags that the match rules read.
        /// </summary>
        public static MatchManager MakeMatch(Component parent)
        {
            var prototypes = new GameObject("Prototypes").AddComponent<PrototypeManager>();
            prototypes.SwitchPremisionPrototype = true;
            prototypes.RacePrototype = true;

            var match = Inactive<MatchManager>("Match", parent);
            Child<RectTransform>(match, "BattleDeck");
            var effects = Child<EffectManager>(match, "Effects");
            var cast = Prefab<CastEffect>("CastEffect");
            cast.gameObject.AddComponent<Canvas>();
            cast.Image = cast.gameObject.AddComponent<Image>();
            cast.Particle = cast.gameObject.AddComponent<ParticleSystem>();
            effects.CastEffectPrefab = cast.gameObject;

            match.Config = ScriptableObject.CreateInstance<CardViewConfig>();
            match.Config.AllowDragging = true;
            match.Config.AllowStats = true;
            match.Config.AllowIngameEffects = true;
            match.player1 = Team(match, "Player", -200f);
            match.player2 = Team(match, "Opponent", 200f);
            match.TurnControl = Child<RectTransform>(match, "TurnControl").gameObject;
            match.NextTurn = Child<Button>(match.TurnControl.transform, "NextTurn");
            match.SwitchControl = Child<RectTransform>(match, "SwitchControl").gameObject;
            var swaps = Child<SwitchControlls>(match, "StrategyControl");
            swaps.playerController = match.player1;
            swaps.ControlSwitch = Child<Button>(match.SwitchControl.transform, "Submit");
            swaps.AskSwitch = Child<Button>(swaps, "AskSwitch");
            swaps.Switch12 = Child<Button>(swaps, "Switch12");
            swaps.Switch23 = Child<Button>(swaps, "Switch23");
            swaps.Switch34 = Child<Button>(swaps, "Switch34");
            match.PauseButton = Child<Button>(match, "Pause");
            match.AIToggleButton = Child<ToggleButton>(match, "Autoplay");
            match.AIToggleButton.Button = match.AIToggleButton.gameObject.AddComponent<Button>();
            match.CrownsPlayer = Inactive<CrownsDisplayPlayer>("CrownsPlayer", match).gameObject;
            match.CrownsPlayer.GetComponent<CrownsDisplayPlayer>().CrownsText = match.CrownsPlayer.AddComponent<TextMeshProUGUI>();
            match.CrownsOpponent = Inactive<CrownsDisplayOpponent>("CrownsOpponent", match).gameObject;
            match.CrownsOpponent.GetComponent<CrownsDisplayOpponent>().CrownsText = match.CrownsOpponent.AddComponent<TextMeshProUGUI>();
            match.Fireworks = Child<FireworksInstantiator>(match, "Fireworks");
            match.gameObject.SetActive(true);
            return match;
        }

        private static LevelTeamController Team(Component parent, string name, float y)
        {
            var team = Child<LevelTeamController>(parent, name);
            team.ActiveCardsSlots = new LevelTeamSlot[4];
            team.StackCardsSlots = new LevelTeamSlot[1];
            for (var i = 0; i < 5; i++)
            {
                var slot = Child<LevelTeamSlot>(team, name + "Slot" + i);
                slot.transform.localPosition = new Vector3(100f * i, y, 0f);
                slot.Slot = Child<RectTransform>(slot, "Card");
                slot.Slot.gameObject.AddComponent<Animator>();
                if (i < 4) team.ActiveCardsSlots[i] = slot;
                else (team.StackCardsSlots[0] = slot).InStack = true;
            }
            return team;
        }

        /// <summary>The main screen with its start-match button.</summary>
        private static void MakeMainScreen()
        {
            var screen = new GameObject("MainScreen").AddComponent<MainScreenController>();
            screen.StartMatchButton = Child<Button>(screen, "StartMatchButton");
        }

        /// <summary>An object with the component under the parent (a root object without one).</summary>
        public static T Child<T>(Component parent, string name = null) where T : Component
        {
            var child = new GameObject(name ?? typeof(T).Name, typeof(RectTransform));
            if (parent != null) child.transform.SetParent(parent.transform, false);
            return child.GetComponent<T>() ?? child.AddComponent<T>();
        }

        /// <summary>
        /// The component on an inactive object under the parent (a root object without one): a
        /// prefab asset, or a scene object whose serialized fields are filled before it wakes.
        /// </summary>
        public static T Inactive<T>(string name, Component parent = null) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.SetActive(false);
            if (parent != null) go.transform.SetParent(parent.transform, false);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        /// <summary>
        /// The component on an object under an inactive holder: a prefab asset that the code
        /// instantiates as a shown object.
        /// </summary>
        public static T Prefab<T>(string name) where T : Component
        {
            var holder = new GameObject("Prefabs");
            holder.SetActive(false);
            return Child<T>(holder.transform, name);
        }

        /// <summary>Sets a private serialized field, as the scene file does.</summary>
        public static void Set(object target, string field, object value)
        {
            var type = target.GetType();
            FieldInfo info = null;
            for (; info == null && type != null; type = type.BaseType)
            {
                info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            info.SetValue(target, value);
        }
    }
}
