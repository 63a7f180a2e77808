/*
 * Logs the player in to PlayFab, loads their data and sends game actions to cloud script
 * functions. Login finds or adds a login component, clears the five loading flags and lets
 * listeners add keys to the shared combined-info request before sending it. OnLoginResult then
 * parses the returned payload, or fetches it through ResyncData, and starts the catalog,
 * leaderboard and opponent loads. Each finished step calls UpdateLoadingProgress, which ends the
 * loading once all five flags are set. The parsers write into shared singletons and GlobalData,
 * then dispatch signals so other parts can read the same data. Action methods wrap their arguments
 * in anonymous objects for ExecuteCloudScript, and resuming the app triggers a resync unless
 * PreventNextResyncOnUnpause was called first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Data.Subscriptions;
using Assets.Scripts.Mobile.PlayfabUtils;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Windows;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using strange.extensions.signal.impl;
using UnityEngine;
using EntityKey = PlayFab.EntityModels.EntityKey;

namespace DorlaVia.Server.Playfab
{
    /// <summary>
    /// The game's link to its PlayFab server. Login logs in through the login method on this object,
    /// loads the player's combined data (account, wallet, inventory, player data, statistics, title
    /// data) and hands each part to its parser; the catalog, the player's leaderboard position and
    /// the next opponent load beside it, and SignalOnEverythingLoaded ends the loading. Game actions
    /// go to cloud script functions whose results PlayFabResultChecker, on this object, handles by
    /// function name.
    /// </summary>
    public class PlayfabManager : Singleton<PlayfabManager>, IServerLoginInterface
    {
        /// <summary>
        /// Why the server sync window was opened.
        /// </summary>
        public enum DataResyncContext
        {
            FreeCardsCountMismatch
        }

        /// <summary>
        /// The player's past multiplayer matches, as the server keeps them.
        /// </summary>
        [Serializable]
        public class Historyboard
        {
            /// <summary>
            /// Never null after Initialize or GetHistoryboard, because both put an empty array in
            /// place of a missing one.
            /// </summary>
            public Match[] Matches;
        }

        /// <summary>
        /// One past match: the opponent, both scores, the crowns won or lost, who started it and
        /// whether a revenge was already played.
        /// </summary>
        [Serializable]
        public class Match
        {
            /// <summary>
            /// These fields are filled by name from the JSON of the History read-only record in
            /// GetHistoryboard, so renaming one leaves it at its default value.
            /// </summary>
            public int ID;
            public string OID;
            public string Oname;
            public string Country;
            public int Yscore;
            public int Oscore;
            public int Crowns;
            public bool Initiator;
            public bool Revenge;
        }

        /// <summary>
        /// The player's final rank in one finished tournament and its diamond reward.
        /// </summary>
        [Serializable]
        public class TournamentHistory
        {
            /// <summary>
            /// ShowNextTournamentResult sends these names as text in DeleteTournamentReward's Type,
            /// so renaming a member changes what the server receives.
            /// </summary>
            public enum TournamentType
            {
                daily,
                weekly,
                monthly
            }

            public TournamentType type;
            public int rank;
            public int reward;
        }

        /// <summary>
        /// The tournament results not yet shown to the player.
        /// </summary>
        [Serializable]
        public class TournamentsHistory
        {
            /// <summary>
            /// ShowNextTournamentResult shows element 0 and then replaces the array with the
            /// remaining elements. A null or empty array means there is nothing to show.
            /// </summary>
            public TournamentHistory[] Histories;
        }

        /// <summary>
        /// Must equal the number of flags that UpdateLoadingProgress adds up. With any other value
        /// its completion check fires at the wrong step or never, and LoadingProgress leaves the
        /// 0–1 range.
        /// </summary>
        private const int LoadingStepsCount = 5;

        /// <summary>
        /// Server balances by currency code ("CN", "DM"…), as the last load gave them; null until
        /// the first load.
        /// </summary>
        public static Dictionary<string, int> Currencies;
        /// <summary>
        /// These are two of the five loading steps. Login clears them and UpdateLoadingProgress
        /// counts them, but nothing in this class sets them to true. Whatever finishes those loads
        /// has to set them and then call UpdateLoadingProgress.
        /// </summary>
        public static bool bPlayerLeaderboardLoaded;
        public static bool bOpponentLoaded;

        /// <summary>
        /// Sent as RevisionSelection with every cloud script call, so it decides which revision of
        /// the server functions runs.
        /// </summary>
        [SerializeField]
        private CloudScriptRevisionOption _cloudScriptRevision = CloudScriptRevisionOption.Live;
        /// <summary>
        /// IsBigPayer compares this with Player.ValueToDateInUSD. With 5000, a player at 4999
        /// counts as premium but not as a big payer, and one at 5000 counts as both.
        /// </summary>
        [SerializeField, Tooltip("Purchases to date, in US cents, from which a player counts as a big payer")]
        private uint _bigPayerValueToDate = 5000;

        /// <summary>
        /// Backing fields for the Signal* properties. Each property returns the same instance, so
        /// listeners added through it stay in place across logins and resyncs.
        /// </summary>
        private readonly Signal _signalOnLoginSuccess = new Signal();
        private readonly Signal _signalGetCombinedData = new Signal();
        private readonly Signal _signalOnEntityTokenSet = new Signal();
        private readonly Signal<Dictionary<string, string>> _signalParseTitleData = new Signal<Dictionary<string, string>>();
        private readonly Signal<GetPlayerCombinedInfoResultPayload> _signalTitleDataParseFinished = new Signal<GetPlayerCombinedInfoResultPayload>();
        private readonly Signal<Dictionary<string, UserDataRecord>> _signalParseData = new Signal<Dictionary<string, UserDataRecord>>();
        private readonly Signal<JsonObject> _signalParsePeriodData = new Signal<JsonObject>();
        private readonly Signal<JsonObject> _signalOnMatchResultReturn = new Signal<JsonObject>();
        private readonly Signal _signalOnEverythingLoaded = new Signal();
        private readonly Signal _signalOnInventoryLoaded = new Signal();
        private readonly Signal _signalOnPlayerInfoLoaded = new Signal();
        private readonly Signal _signalOnPlayerNameChangeFailed = new Signal();
        private readonly Signal<int> _signalOnCrownsChanged = new Signal<int>();
        private readonly Signal _signalOnMatchResultsReceived = new Signal();
        private readonly Signal _signalGetQuestboard = new Signal();
        private readonly Signal _signalOnHistoryboardLoaded = new Signal();

        /// <summary>
        /// Found or added on the first Login and kept afterwards. Its LoginState stops a second
        /// Login from starting while one is running.
        /// </summary>
        private IPlayfabLoginMethod _loginMethod;
        private PlayFabResultChecker _resultChecker;
        /// <summary>
        /// Created in Initialize with null key lists, which ask for every key. The InfoRequestParam
        /// setter merges keys into this object and never replaces it.
        /// </summary>
        private GetPlayerCombinedInfoRequestParams _infoRequestParam;
        /// <summary>
        /// Two of the five loading steps counted by UpdateLoadingProgress. Login clears them, and
        /// ParseCombinedData and OnCatalogLoaded set them.
        /// </summary>
        private bool _combinedDataLoaded;
        private bool _catalogLoaded;
        /// <summary>
        /// A one-shot flag. OnApplicationPause clears it the first time the app resumes and skips
        /// that single resync.
        /// </summary>
        private bool _preventNextResync;
        /// <summary>
        /// Mirrors the MPPoints statistic; write it through Crowns so the league reset and the
        /// signal happen.
        /// </summary>
        private int _crowns;
        private MatchResults _lastMatchResults;
        /// <summary>
        /// Coins counted today. ParseDailyData sets it from the server, and AddDailyIncome raises
        /// it locally until the next parse.
        /// </summary>
        private int _dailyIncome;
        /// <summary>
        /// int.MaxValue means no cap until ApplicationData or Daily sends MaxDailyIncome.
        /// </summary>
        private int _maxDailyIncome = int.MaxValue;
        /// <summary>
        /// The version of the last Period data applied. It starts at 0, so the first data that
        /// arrives is always applied.
        /// </summary>
        private uint _periodDataVersion;

        /// <summary>
        /// Of these, this class raises only OnChestUpdated, in ParseChestData and ResetChestTimers;
        /// nothing here raises the others.
        /// </summary>
        public readonly Signal OnFreeChestLoaded = new Signal();
        public readonly Signal OnSkullChestLoaded = new Signal();
        public readonly Signal OnChestOpened = new Signal();
        public readonly Signal OnChestUpdated = new Signal();
        public readonly Signal<ChestID, int> OnChestSkipped = new Signal<ChestID, int>();
        public readonly Signal<ChestID, int> OnShopChestBought = new Signal<ChestID, int>();
        public readonly Signal<CardID, int> OnShopCardBought = new Signal<CardID, int>();
        public readonly Signal<CardID, long> OnCardEvolved = new Signal<CardID, long>();
        public readonly Signal<string, CurrencyID, long> OnPotionBought = new Signal<string, CurrencyID, long>();
        public readonly Signal OnSwapBought = new Signal();
        public readonly Signal<string, int> OnServerOfferBought = new Signal<string, int>();
        public readonly Signal<CurrencyAmount, CurrencyAmount> OnCurrencyExchanged = new Signal<CurrencyAmount, CurrencyAmount>();
        public readonly Signal<string> OnPurchaseMade = new Signal<string>();

        /// <summary>
        /// Rewards granted while the game was left (e.g. for a cross-promoted install), shown when
        /// it has focus again.
        /// </summary>
        public readonly Queue<List<CurrencyAmount>> PendingRewardsToDisplay = new Queue<List<CurrencyAmount>>();

        /// <summary>
        /// Created in Initialize before any login. The Crowns setter writes Player.ActualLeague, so
        /// Player must exist before the statistics are parsed.
        /// </summary>
        public PlayerProfile Player { get; private set; }
        public Leaderboards Leaderboards { get; private set; }
        public CrossPromoManager CrossPromo { get; private set; }
        /// <summary>
        /// Replaced as a whole by GetHistoryboard, and never left null there or by Initialize.
        /// </summary>
        public Historyboard board { get; private set; }

        /// <summary>
        /// Set from the LoginResult. ResyncData sends it as the PlayFabId of its combined-info
        /// request.
        /// </summary>
        public string PlayfabId { get; private set; }
        public string PlayerName { get; private set; }
        public string PlayerCountry { get; private set; }
        /// <summary>
        /// Set only when the login result carries an entity token with an entity; otherwise it
        /// keeps its earlier value.
        /// </summary>
        public EntityKey EntityKey { get; private set; }
        public bool NewlyCreated { get; private set; }
        public bool IsLoggedIn { get; private set; }
        public bool IsLoading { get; private set; }
        /// <summary>
        /// Moves in fifths from 0 to 1. For example, with login, combined data and catalog done it
        /// is 3 / 5 = 0.6.
        /// </summary>
        public float LoadingProgress { get; private set; }

        /// <summary>
        /// When the last login was asked for, in UTC.
        /// </summary>
        public DateTime timeRequest;

        /// <summary>
        /// Leaderboard rank from 1; -1 while unknown. LastPlayerPosition is the rank before the last
        /// multiplayer match.
        /// </summary>
        public int PlayerPosition = -1;
        public int LastPlayerPosition = -1;
        public int LastTimeAddedCrowns;

        /// <summary>
        /// Read-only at run time; the value is chosen in the inspector.
        /// </summary>
        public CloudScriptRevisionOption CloudScriptRevision
        {
            get { return _cloudScriptRevision; }
        }

        /// <summary>
        /// What the login and every resync ask the server for. Setting it adds the keys of the
        /// given request to it, so each part that listens to SignalGetCombinedData adds its own; a
        /// list that asks for every key stays so.
        /// </summary>
        public GetPlayerCombinedInfoRequestParams InfoRequestParam
        {
            get { return _infoRequestParam; }
            set
            {
                // Assigning null is ignored, so the request built in Initialize stays in place.
                if (value == null)
                {
                    return;
                }
                // Only the four key lists are merged; the Get* flags of the given request are
                // ignored. AddKeys does nothing when the target list is null, which is how
                // Initialize leaves these lists, so such a list keeps asking for every key.
                AddKeys(_infoRequestParam.UserDataKeys, value.UserDataKeys);
                AddKeys(_infoRequestParam.TitleDataKeys, value.TitleDataKeys);
                AddKeys(_infoRequestParam.UserReadOnlyDataKeys, value.UserReadOnlyDataKeys);
                AddKeys(_infoRequestParam.PlayerStatisticNames, value.PlayerStatisticNames);
            }
        }

        public int Crowns
        {
            get { return _crowns; }
            set
            {
                // Setting the same value does nothing: the league is not reset and no
                // SignalOnCrownsChanged is sent.
                if (_crowns != value)
                {
                    _crowns = value;
                    // The league follows the crowns; it is worked out again when next read.
                    Player.ActualLeague = -1;
                    // Listeners get the new total, e.g. 120 after the MPPoints statistic arrives
                    // as 120.
                    _signalOnCrownsChanged.Dispatch(value);
                }
            }
        }

        /// <summary>
        /// Points of the last multiplayer or tournament match; setting a result raises
        /// SignalOnMatchResultsReceived.
        /// </summary>
        public MatchResults LastMatchResults
        {
            get { return _lastMatchResults; }
            set
            {
                _lastMatchResults = value;
                // Setting null clears the stored result without dispatching a signal.
                if (value != null)
                {
                    _signalOnMatchResultsReceived.Dispatch();
                }
            }
        }

        public string OpponentName
        {
            // An empty string while no opponent is set, so callers can show it directly.
            get { return MultiplayerData.CurrentOpponent != null ? MultiplayerData.CurrentOpponent.Name : string.Empty; }
        }

        public bool IsPremiumUser
        {
            // True after any purchase value above 0. ParseProfile sets ValueToDateInUSD to 0 when
            // the profile has none.
            get { return Player.ValueToDateInUSD > 0; }
        }

        public bool IsBigPayer
        {
            get { return Player.ValueToDateInUSD >= _bigPayerValueToDate; }
        }

        public QuestboardPlayfab.Questboard Qboard
        {
            // Comes from a static on QuestboardPlayfab, so every caller sees the same board.
            get { return QuestboardPlayfab.Qboard; }
        }

        public Signal SignalOnLoginSuccess { get { return _signalOnLoginSuccess; } }
        public Signal SignalGetCombinedData { get { return _signalGetCombinedData; } }
        public Signal SignalOnEntityTokenSet { get { return _signalOnEntityTokenSet; } }
        public Signal<Dictionary<string, string>> SignalParseTitleData { get { return _signalParseTitleData; } }
        public Signal<GetPlayerCombinedInfoResultPayload> SignalTitleDataParseFinished { get { return _signalTitleDataParseFinished; } }
        public Signal<Dictionary<string, UserDataRecord>> SignalParseData { get { return _signalParseData; } }
        public Signal<JsonObject> SignalParsePeriodData { get { return _signalParsePeriodData; } }
        public Signal<JsonObject> SignalOnMatchResultReturn { get { return _signalOnMatchResultReturn; } }
        public Signal SignalOnEverythingLoaded { get { return _signalOnEverythingLoaded; } }
        public Signal SignalOnInventoryLoaded { get { return _signalOnInventoryLoaded; } }
        public Signal SignalOnPlayerInfoLoaded { get { return _signalOnPlayerInfoLoaded; } }
        public Signal SignalOnPlayerNameChangeFailed { get { return _signalOnPlayerNameChangeFailed; } }
        public Signal<int> SignalOnCrownsChanged { get { return _signalOnCrownsChanged; } }
        public Signal SignalOnMatchResultsReceived { get { return _signalOnMatchResultsReceived; } }
        public Signal SignalGetQuestboard { get { return _signalGetQuestboard; } }
        public Signal SignalOnHistoryboardLoaded { get { return _signalOnHistoryboardLoaded; } }
        /// <summary>
        /// These two forward static signals of QuestboardPlayfab, so they have no backing fields
        /// here.
        /// </summary>
        public Signal SignalOnQuestboardLoaded { get { return QuestboardPlayfab.SignalOnQuestboardLoaded; } }
        public Signal<bool, string> SignalOnQuestboardChanged { get { return QuestboardPlayfab.SignalOnQuestboardChanged; } }

        protected override void Initialize()
        {
            // The base Singleton setup runs before the members below are built.
            base.Initialize();
            // Created here so the properties are usable, and not null, before the first login
            // finishes.
            Player = new PlayerProfile();
            Leaderboards = new Leaderboards();
            // ShowedGames starts as an empty list. ParseTitleData carries it over whenever the
            // CrossPromo title data replaces this object.
            CrossPromo = new CrossPromoManager { Games = new List<CrossPromoRecord>(), ShowedGames = new List<string>() };
            board = new Historyboard { Matches = new Match[0] };
            // Asks for every part of the player at once. The profile constraints are what give
            // ParseProfile the display name, locations and purchase total.
            _infoRequestParam = new GetPlayerCombinedInfoRequestParams
            {
                GetUserAccountInfo = true,
                GetUserInventory = true,
                GetUserVirtualCurrency = true,
                // The key lists stay null, which asks for every key.
                GetUserData = true,
                GetUserReadOnlyData = true,
                GetTitleData = true,
                GetPlayerStatistics = true,
                GetPlayerProfile = true,
                ProfileConstraints = new PlayerProfileViewConstraints
                {
                    ShowDisplayName = true,
                    ShowLocations = true,
                    ShowTotalValueToDateInUsd = true
                }
            };
        }

        #region Login and loading

        /// <summary>
        /// Logs in through the login method on this object (the device id one when there is none)
        /// and starts the loading. IsLoading stays true until everything is loaded.
        /// </summary>
        public void Login()
        {
            if (_loginMethod == null)
            {
                // Uses an IPlayfabLoginMethod component that is already on this object.
                // AndroidPlayfabLogin is added only when there is none, and the one found is kept
                // for later calls.
                _loginMethod = GetComponent<IPlayfabLoginMethod>() ?? gameObject.AddComponent<AndroidPlayfabLogin>();
            }
            // A Login that comes while another is running returns at once, without touching the
            // flags or the progress.
            if (_loginMethod.LoginState == PlayfabLoginState.LoggingIn)
            {
                return;
            }

            // All five steps are cleared, so a reconnect repeats the whole loading. IsLoggedIn
            // being false also makes ResyncData return and AddCard wait.
            IsLoading = true;
            IsLoggedIn = false;
            _combinedDataLoaded = false;
            _catalogLoaded = false;
            bPlayerLeaderboardLoaded = false;
            bOpponentLoaded = false;
            // Resets LoadingProgress to 0 for listeners.
            UpdateLoadingProgress();

            // Every part that loads with the login adds its keys to InfoRequestParam now.
            SignalGetCombinedData.Dispatch();
            // Records the moment the login request is sent; the result arrives later in
            // OnLoginResult.
            timeRequest = DateTime.UtcNow;
            // Sends the merged request with the login, so the login result can carry the combined
            // data that OnLoginResult parses.
            _loginMethod.Login(true, InfoRequestParam, OnLoginResult);
        }

        /// <summary>
        /// Logs in again and reloads everything, after the connection was lost.
        /// </summary>
        public void Reconnect()
        {
            Debug.Log("[PlayfabManager] Reconnecting");
            Login();
        }

        private void OnLoginResult(bool success, LoginResult result, PlayFabError error)
        {
            // A failed login sets no step, so IsLoading stays true. A connection error opens the
            // network window, whose retry runs Reconnect.
            if (!success)
            {
                OnApiError(error);
                return;
            }

            PlayfabId = result.PlayFabId;
            NewlyCreated = result.NewlyCreated;
            IsLoggedIn = true;
            Debug.Log("[PlayfabManager] Logged in as " + PlayfabId + (NewlyCreated ? " (new account)" : string.Empty));
            // Dispatched before any data is parsed. Work queued by AddCard runs here with
            // IsLoggedIn already true, but before inventory and currencies are loaded.
            SignalOnLoginSuccess.Dispatch();

            if (result.EntityToken != null && result.EntityToken.Entity != null)
            {
                var entity = result.EntityToken.Entity;
                // Rebuilds the key from the ClientModels token as an EntityModels key. The type is
                // cast across the two enums by numeric value, and a missing type stays null.
                EntityKey = new EntityKey
                {
                    Id = entity.Id,
                    Type = entity.Type.HasValue ? (PlayFab.EntityModels.EntityTypes)entity.Type.Value : (PlayFab.EntityModels.EntityTypes?)null
                };
                // Listeners hear of the key only when a token with an entity came with the login.
                SignalOnEntityTokenSet.Dispatch();
            }

            if (result.InfoResultPayload != null)
            {
                // The login returned the combined data itself, so no second request is needed.
                ParseCombinedData(result.InfoResultPayload);
            }
            else
            {
                // ResyncData fetches the same data and also writes the server balances into the
                // wallet.
                ResyncData();
            }

            // These three loads run side by side and may finish in any order. Each finished step
            // ends in UpdateLoadingProgress.
            PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest(), OnCatalogLoaded, OnApiError);
            Leaderboards.Player.UpdateFromServer();
            GetOpponentTeam();
        }

        private void OnCatalogLoaded(GetCatalogItemsResult result)
        {
            // Only catalog items that are bundles go to Currency; all other items are dropped
            // here.
            Currency.Instance.LoadBundles(result.Catalog.Where(item => item.Bundle != null).ToList());
            _catalogLoaded = true;
            UpdateLoadingProgress();
        }

        /// <summary>
        /// Counts the loading steps done: login, combined data, catalog, the player's leaderboard
        /// position and the next opponent. The last one ends the loading.
        /// </summary>
        public void UpdateLoadingProgress()
        {
            // Each flag adds one. For example, logged in with combined data and catalog loaded but
            // leaderboard and opponent still pending gives done = 3.
            int done = (IsLoggedIn ? 1 : 0) + (_combinedDataLoaded ? 1 : 0) + (_catalogLoaded ? 1 : 0) +
                       (bPlayerLeaderboardLoaded ? 1 : 0) + (bOpponentLoaded ? 1 : 0);
            LoadingProgress = (float)done / LoadingStepsCount;

            // IsLoading makes this block run once per Login. Later calls, such as the one from a
            // resync's ParseCombinedData, find it false and only update the progress.
            if (IsLoading && done == LoadingStepsCount)
            {
                IsLoading = false;
                Debug.Log("[PlayfabManager] Everything loaded");
                SignalOnEverythingLoaded.Dispatch();

                // These scripts and the tournament results wait until every load is done; their
                // answers go to PlayFabResultChecker.
                ExecuteCloudScript("GetTitleDataAB");
                ExecuteCloudScript("CheckAvailableOffers");
                ShowNextTournamentResult();
            }
        }

        /// <summary>
        /// Loads the player's combined data again and parses it, then sets the wallet to the
        /// server's balances.
        /// </summary>
        public void ResyncData()
        {
            // Before login there is no PlayfabId to ask for, so nothing is requested.
            if (!IsLoggedIn)
            {
                return;
            }

            // Asks for exactly what the login asked for, including every key the listeners added.
            PlayFabClientAPI.GetPlayerCombinedInfo(new GetPlayerCombinedInfoRequest { PlayFabId = PlayfabId, InfoRequestParameters = InfoRequestParam },
                result =>
                {
                    // ParseCombinedData sets Currencies, and only then does ApplyServerCurrencies
                    // copy them into the wallet.
                    ParseCombinedData(result.InfoResultPayload);
                    ApplyServerCurrencies();
                }, OnApiError);
        }

        /// <summary>
        /// Sets the wallet to the server's balances.
        /// </summary>
        public void ResyncCurrency()
        {
            PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(),
                result =>
                {
                    // A missing currency list becomes empty, which leaves every wallet balance as
                    // it was.
                    Currencies = result.VirtualCurrency ?? new Dictionary<string, int>();
                    ApplyServerCurrencies();
                }, OnApiError);
        }

        /// <summary>
        /// The next return from a pause does not resync; used before leaving the game for a
        /// purchase, a video or a link.
        /// </summary>
        public void PreventNextResyncOnUnpause()
        {
            _preventNextResync = true;
        }

        /// <summary>
        /// A Unity message. Pausing (pause true) does nothing here; only a resume after a finished
        /// login can resync.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (pause || !IsLoggedIn || IsLoading)
            {
                return;
            }

            // The flag is consumed even though nothing else happens, so only this one resume is
            // skipped.
            if (_preventNextResync)
            {
                _preventNextResync = false;
                return;
            }
            ResyncData();
        }

        /// <summary>
        /// Logs a failed API call. A lost connection opens the network error window, whose retry
        /// reconnects; while loading it closes by itself once everything is loaded.
        /// </summary>
        public void OnApiError(PlayFabError error)
        {
            // Every error is logged, whatever its code.
            Debug.LogError("[PlayfabManager] API error: " + error.Error + " " + error.GenerateErrorReport());

            // Only these four codes open a window; any other error is only logged.
            switch (error.Error)
            {
                case PlayFabErrorCode.ConnectionError:
                case PlayFabErrorCode.ServiceUnavailable:
                case PlayFabErrorCode.UnableToConnectToDatabase:
                case PlayFabErrorCode.NotAuthenticated:
                    Singleton<WindowManager>.Instance.OpenWindowOnRoot(WindowID.NetworkError, new NetworkErrorPopUpController.NetworkErrorPopUpContext
                    {
                        Message = "ConnectionFailed",
                        RetryAction = Reconnect,
                        CloseOnSignal = IsLoading ? SignalOnEverythingLoaded : null
                    });
                    break;
            }
        }

        #endregion

        #region Parsing the server's data

        private void ParseCombinedData(GetPlayerCombinedInfoResultPayload payload)
        {
            // Missing parts become empty dictionaries, so every parser below can run without null
            // checks on them.
            var titleData = payload.TitleData ?? new Dictionary<string, string>();
            var userData = payload.UserData ?? new Dictionary<string, UserDataRecord>();
            var readOnlyData = payload.UserReadOnlyData ?? new Dictionary<string, UserDataRecord>();

            ParseProfile(payload);
            // Set before the parsing below, so a resync can then copy the fresh balances into the
            // wallet.
            Currencies = payload.UserVirtualCurrency ?? new Dictionary<string, int>();

            // This class parses its own title keys first, then listeners get the same dictionary
            // and can read values already set.
            ParseTitleData(titleData);
            SignalParseTitleData.Dispatch(titleData);

            // Only XP and MPPoints are read; all other statistics are ignored.
            if (payload.PlayerStatistics != null)
            {
                foreach (var statistic in payload.PlayerStatistics)
                {
                    if (statistic.StatisticName == "XP")
                    {
                        Player.LoadXP(statistic.Value);
                    }
                    else if (statistic.StatisticName == "MPPoints")
                    {
                        Crowns = statistic.Value;
                    }
                }
            }

            InventoryServer.Instance.SetItems(payload.UserInventory ?? new List<ItemInstance>());
            // The user data is flattened to key → text before InventoryServer reads the team from
            // it, and the read-only records go along unchanged.
            InventoryServer.Instance.SetCardsInTeam(userData.ToDictionary(pair => pair.Key, pair => pair.Value.Value), readOnlyData);

            // The title data is parsed before the read-only data. So when ApplicationData and
            // Daily both send MaxDailyIncome, the value from Daily wins.
            ParseReadOnlyData(readOnlyData, payload.UserReadOnlyDataVersion);
            SignalParseData.Dispatch(readOnlyData);
            // Sent after every other parse, carrying the whole payload.
            SignalTitleDataParseFinished.Dispatch(payload);

            SignalOnInventoryLoaded.Dispatch();
            SignalOnPlayerInfoLoaded.Dispatch();

            // Every resync reaches this line too, but after the first loading it changes nothing
            // in the progress.
            _combinedDataLoaded = true;
            UpdateLoadingProgress();
        }

        private void ParseProfile(GetPlayerCombinedInfoResultPayload payload)
        {
            // The account's title display name is taken first, and a profile display name found
            // below replaces it.
            if (payload.AccountInfo != null && payload.AccountInfo.TitleInfo != null && payload.AccountInfo.TitleInfo.DisplayName != null)
            {
                PlayerName = payload.AccountInfo.TitleInfo.DisplayName;
            }

            var profile = payload.PlayerProfile;
            if (profile != null)
            {
                if (profile.DisplayName != null)
                {
                    PlayerName = profile.DisplayName;
                }
                // Only the first location counts, and only when it has a country code.
                if (profile.Locations != null && profile.Locations.Count > 0 && profile.Locations[0].CountryCode.HasValue)
                {
                    PlayerCountry = profile.Locations[0].CountryCode.Value.ToString();
                }
                Player.ValueToDateInUSD = profile.TotalValueToDateInUSD ?? 0;
            }

            // A player without a display name yet goes by the game's default name.
            PlayerName = PlayerName ?? MultiplayerData.PlayerName;
            // The chosen name is copied to MultiplayerData, which the matches read.
            MultiplayerData.PlayerName = PlayerName;
            // A missing country keeps the one MultiplayerData already had.
            if (PlayerCountry != null)
            {
                MultiplayerData.PlayerCountry = PlayerCountry;
            }
        }

        /// <summary>
        /// Each key is optional. A key that is missing leaves what it sets at its earlier value.
        /// </summary>
        private void ParseTitleData(Dictionary<string, string> titleData)
        {
            string value;
            if (titleData.TryGetValue("XPOnLevel", out value))
            {
                // Stored in a static on PlayerProfile, so every profile reads the same level
                // table.
                PlayerProfile.XPOnLevel = JsonWrapper.DeserializeObject<int[]>(value);
            }
            if (titleData.TryGetValue("ProfileLvlUpRew", out value))
            {
                Player.LevelUpReward = JsonWrapper.DeserializeObject<ProfileLvlUpRew[]>(value);
            }
            if (titleData.TryGetValue("Prices", out value))
            {
                Currency.Instance.SetPriceTitleData(value);
            }
            if (titleData.TryGetValue("CardsStats", out value))
            {
                // The deserialized stats and definitions apply themselves (SetConstant, SetDef);
                // nothing keeps these objects here.
                JsonWrapper.DeserializeObject<CardsStats>(value).SetConstant();
            }
            if (titleData.TryGetValue("CardsDefinition", out value))
            {
                JsonWrapper.DeserializeObject<CardsDefinition>(value).SetDef();
            }
            if (titleData.TryGetValue("ApplicationData", out value))
            {
                ParseApplicationData(JsonWrapper.DeserializeObject<JsonObject>(value));
            }
            if (titleData.TryGetValue("Potions", out value))
            {
                GlobalData.ApplicationDataLoaded.Potions = JsonWrapper.DeserializeObject<PotionDefinition[]>(value);
            }
            if (titleData.TryGetValue("AISettings", out value))
            {
                // BaseDiff, MinMaxDiff and MaxAI are read as floats and CrownThreshold as an int.
                var settings = JsonWrapper.DeserializeObject<JsonObject>(value);
                MultiplayerData.OnAISettingsReceived(Convert.ToSingle(settings["BaseDiff"]), Convert.ToSingle(settings["MinMaxDiff"]),
                    Convert.ToInt32(settings["CrownThreshold"]), Convert.ToSingle(settings["MaxAI"]));
            }
            if (titleData.TryGetValue("CrossPromo", out value))
            {
                // The list of games already shown lives on the client, so it is carried into the
                // new CrossPromo that replaces the old one.
                var showedGames = CrossPromo.ShowedGames;
                CrossPromo = JsonWrapper.DeserializeObject<CrossPromoManager>(value);
                CrossPromo.ShowedGames = showedGames;
            }
            if (titleData.TryGetValue("Subscriptions", out value))
            {
                SubscriptionsManager.Instance.SubscriptionDefs = JsonWrapper.DeserializeObject<Dictionary<string, SubscriptionDefinition>>(value);
            }
            if (titleData.TryGetValue("PiggyBankTiers", out value))
            {
                PiggyBankManager.Instance.TierDefinitions = JsonWrapper.DeserializeObject<Dictionary<string, PiggyBankTierDefinition>>(value);
            }
            // The seasons read the star presets, so those come first.
            if (titleData.TryGetValue("MatchStars", out value))
            {
                ServerSeasonLoader.OverwriteMatchStarsPresets(value);
            }
            if (titleData.TryGetValue("Campaign", out value))
            {
                ServerSeasonLoader.OverwriteSeasonDefinitionsFromTitleData(value);
            }
            if (titleData.TryGetValue("CampaignRewards", out value))
            {
                ServerSeasonLoader.ParseCampaignRewards(value);
            }
        }

        /// <summary>
        /// The tunables of ApplicationDataLoaded, each under its own name; a missing one keeps its
        /// value.
        /// </summary>
        private void ParseApplicationData(JsonObject data)
        {
            // A reference to the shared object, so each assignment below changes it in place.
            var appData = GlobalData.ApplicationDataLoaded;
            appData.MaxSkippedAds = ReadInt(data, "MaxSkippedAds", appData.MaxSkippedAds);
            appData.AddSkipAdOnWatch = ReadInt(data, "AddSkipAdOnWatch", appData.AddSkipAdOnWatch);
            appData.MaxWinningStreak = ReadInt(data, "MaxWinningStreak", appData.MaxWinningStreak);
            appData.MaxLosingStreak = ReadInt(data, "MaxLosingStreak", appData.MaxLosingStreak);
            appData.BaseSwitchesCount = ReadInt(data, "BaseSwitchesCount", appData.BaseSwitchesCount);
            appData.BuyNumSwitch = ReadInt(data, "BuyNumSwitch", appData.BuyNumSwitch);
            appData.SwitchUnlockLevel = ReadInt(data, "SwitchUnlockLevel", appData.SwitchUnlockLevel);
            appData.VideoBuyNumSwitch = ReadInt(data, "VideoBuyNumSwitch", appData.VideoBuyNumSwitch);
            appData.MaxUsedVideoSwitch = ReadInt(data, "MaxUsedVideoSwitch", appData.MaxUsedVideoSwitch);
            appData.MaxEnergyPoints = ReadInt(data, "MaxEnergyPoints", appData.MaxEnergyPoints);
            appData.MatchEnergyPriceCmp = ReadInt(data, "MatchEnergyPriceCmp", appData.MatchEnergyPriceCmp);
            appData.NumMatchesBeforeShowDouble = ReadInt(data, "NumMatchesBeforeShowDouble", appData.NumMatchesBeforeShowDouble);
            appData.RewardUpdate = ReadInt(data, "RewardUpdate", appData.RewardUpdate);
            appData.ShowAutoplayAfterMatches = ReadInt(data, "ShowAutoplayAfterMatches", appData.ShowAutoplayAfterMatches);
            appData.FreeOfferTime = ReadInt(data, "FreeOfferTime", appData.FreeOfferTime);
            // The value passes through ReadInt as an int and is cast back to uint.
            appData.FreeOfferMultiplicator = (uint)ReadInt(data, "FreeOfferMultiplicator", (int)appData.FreeOfferMultiplicator);
            // FreeOffer is read only when it is a JSON object; anything else keeps the current
            // offer.
            if (data.ContainsKey("FreeOffer") && data["FreeOffer"] is JsonObject)
            {
                appData.FreeOffer = Currency.ParseCurrencyAmount((JsonObject)data["FreeOffer"]);
            }
            // Read from ApplicationData as well, but a Daily record parsed later can overwrite it.
            _maxDailyIncome = ReadInt(data, "MaxDailyIncome", _maxDailyIncome);
            // This one value goes to ApplicationData, not to ApplicationDataLoaded like the
            // others.
            GlobalData.ApplicationData.VideoAdRemoveTime = ReadInt(data, "VideoAdRemoveTime", GlobalData.ApplicationData.VideoAdRemoveTime);
        }

        /// <summary>
        /// dataVersion is the payload's UserReadOnlyDataVersion, and Period, PiggyBank and
        /// Subscriptions all compare against it.
        /// </summary>
        private void ParseReadOnlyData(Dictionary<string, UserDataRecord> data, uint dataVersion)
        {
            UserDataRecord record;
            if (data.TryGetValue("Chests", out record))
            {
                ParseChestData(JsonWrapper.DeserializeObject<JsonObject>(record.Value));
            }
            if (data.TryGetValue("Daily", out record))
            {
                ParseDailyData(JsonWrapper.DeserializeObject<JsonObject>(record.Value));
            }
            if (data.TryGetValue("DailyReward", out record))
            {
                ParseDailyRewardData(JsonWrapper.DeserializeObject<JsonObject>(record.Value));
            }
            if (data.TryGetValue("Period", out record))
            {
                ParsePeriodData(JsonWrapper.DeserializeObject<JsonObject>(record.Value), dataVersion);
            }
            if (data.TryGetValue("PiggyBank", out record))
            {
                ParsePiggyBankData(JsonWrapper.DeserializeObject<JsonObject>(record.Value), dataVersion);
            }
            if (data.TryGetValue("NoChestTimers", out record))
            {
                ParseNoChestTimers(record.Value);
            }
            if (data.TryGetValue("IncomeMultiplier", out record))
            {
                ParseIncomeMultiplier(record.Value);
            }
            if (data.TryGetValue("Subscriptions", out record))
            {
                ParseSubscribedSubscriptions(JsonWrapper.DeserializeObject<JsonObject>(record.Value), dataVersion);
            }
            if (data.TryGetValue("CampaignProgress", out record))
            {
                ServerSeasonLoader.OverwriteUserProgress(record.Value);
            }
            if (data.TryGetValue("TournamentHistory", out record))
            {
                var histories = JsonWrapper.DeserializeObject<TournamentsHistory>(record.Value);
                // A null or empty list is not saved, so results stored earlier stay and are shown
                // later by ShowNextTournamentResult.
                if (histories != null && histories.Histories != null && histories.Histories.Length > 0)
                {
                    GlobalData.StatsData.TournamentHistories = histories;
                    // Saved at once, so the results survive a restart until
                    // ShowNextTournamentResult removes them.
                    GlobalData.StatsDS.Save();
                }
            }
        }

        /// <summary>
        /// The chest slots as the server holds them: {"SlotRewards": [...]}.
        /// </summary>
        public void ParseChestData(JsonObject data)
        {
            if (data == null || !data.ContainsKey("SlotRewards"))
            {
                return;
            }

            // The JSON object is turned back into text so that JsonUtility can fill the typed
            // ChestsData.
            var chestsData = JsonUtility.FromJson<ChestsData>(data.ToString());
            Singleton<ChestManager>.Instance.SlotRewards = chestsData.SlotRewards;
            Singleton<ChestManager>.Instance.AddChestsToSlots(false);
            // Listeners redraw the slots after ChestManager holds the new rewards.
            OnChestUpdated.Dispatch();
        }

        /// <summary>
        /// Today's counters: the coins earned so far against the daily cap.
        /// </summary>
        public void ParseDailyData(JsonObject data)
        {
            // A missing DailyIncome counts as 0. With null data, the income becomes 0 and the cap
            // is kept.
            _dailyIncome = ReadInt(data, "DailyIncome", 0);
            _maxDailyIncome = ReadInt(data, "MaxDailyIncome", _maxDailyIncome);
        }

        /// <summary>
        /// The daily reward the player is at.
        /// </summary>
        public void ParseDailyRewardData(JsonObject data)
        {
            if (data == null)
            {
                return;
            }

            // A missing key keeps the current index, and both indexes are saved at once.
            GlobalData.ApplicationData.DailyRewardIndex = ReadInt(data, "Index", GlobalData.ApplicationData.DailyRewardIndex);
            GlobalData.ApplicationData.DailyRewardAllTimeIndex = ReadInt(data, "AllTimeIndex", GlobalData.ApplicationData.DailyRewardAllTimeIndex);
            GlobalData.ApplicationDS.Save();
        }

        /// <summary>
        /// The offer period's data: the card offers, the free chest, the seconds left in the period
        /// and whatever the other parts read from it (SignalParsePeriodData). Data older than the
        /// last applied version is ignored; version 0 is always applied.
        /// </summary>
        public void ParsePeriodData(JsonObject data, uint version)
        {
            // For example, after version 12 is applied, version 10 is dropped, while version 0 is
            // applied and sets the stored version to 0, so any version is accepted after it.
            if (version != 0 && version < _periodDataVersion)
            {
                return;
            }
            _periodDataVersion = version;

            // Each key is optional. The card offers and the timer go to OfferManager, and the free
            // chest flag goes to ApplicationDataLoaded.
            if (data.ContainsKey("Cards"))
            {
                SetCardOffer(data["Cards"]);
            }
            if (data.ContainsKey("FreeChest"))
            {
                GlobalData.ApplicationDataLoaded.FreeChestReady = Convert.ToBoolean(data["FreeChest"]);
            }
            if (data.ContainsKey("TimeRemaining"))
            {
                RechargTimeSet(data["TimeRemaining"]);
            }
            // Listeners get the same object only after this class has applied its own keys.
            SignalParsePeriodData.Dispatch(data);
        }

        /// <summary>
        /// Seconds left until the offer period can be reset.
        /// </summary>
        public void RechargTimeSet(object secondsRemaining)
        {
            OfferManager.Instance.SetPeriodTimer(Convert.ToDouble(secondsRemaining));
        }

        /// <summary>
        /// The period's card offers: [{"id": "Troll_0", "amount": 2}, ...], as a list or as its JSON
        /// text. False when they can't be read.
        /// </summary>
        public bool SetCardOffer(object cards)
        {
            // A JsonArray is used as it is. A string is parsed first, and anything else fails.
            var cardsArray = cards as JsonArray;
            if (cardsArray == null && cards is string)
            {
                cardsArray = JsonWrapper.DeserializeObject<JsonArray>((string)cards);
            }
            if (cardsArray == null)
            {
                return false;
            }

            var offers = new List<CardOffer>();
            foreach (var entry in cardsArray)
            {
                var card = entry as JsonObject;
                if (card == null || !card.ContainsKey("id"))
                {
                    // An entry without "id" stops the loop and returns false, and the offers
                    // gathered so far are not applied.
                    return false;
                }
                offers.Add(new CardOffer
                {
                    cardID = CardIDUtils.ToEnum((string)card["id"]),
                    numBought = ReadInt(card, "amount", 0)
                });
            }
            // The whole list goes to OfferManager in one call, only after every entry was read.
            OfferManager.Instance.SetCardOffer(offers);
            return true;
        }

        public void SetQuestboard(string rawData)
        {
            // With no QuestboardPlayfab instance the data is dropped and no signal is sent.
            if (QuestboardPlayfab.instance != null)
            {
                QuestboardPlayfab.instance.ParseQuestData(rawData);
                SignalOnQuestboardLoaded.Dispatch();
            }
        }

        /// <summary>
        /// The piggy bank's tier, balance and creation time; data older than the piggy bank's
        /// version is ignored.
        /// </summary>
        public void ParsePiggyBankData(JsonObject data, uint version)
        {
            var piggyBank = PiggyBankManager.Instance;
            // An equal version is applied again; only a smaller one is dropped.
            if (version < piggyBank.DataVersion)
            {
                return;
            }
            piggyBank.DataVersion = version;

            // The tier is set only once TierIDs exist on the piggy bank.
            if (data.ContainsKey("Tier") && piggyBank.TierIDs != null)
            {
                piggyBank.CurrentTier = Convert.ToInt32(data["Tier"]);
            }
            if (data.ContainsKey("Balance"))
            {
                piggyBank.Balance = Convert.ToInt32(data["Balance"]);
            }
            if (data.ContainsKey("Created"))
            {
                // Created is read as Unix seconds and stored as UTC.
                piggyBank.CreationTime = DateTimeOffset.FromUnixTimeSeconds(Convert.ToInt64(data["Created"])).UtcDateTime;
            }
        }

        public void ParseNoChestTimers(string rawData)
        {
            // Parses the text and hands it to the JsonObject overload, which returns early on
            // null.
            ParseNoChestTimers(JsonWrapper.DeserializeObject<JsonObject>(rawData));
        }

        /// <summary>
        /// The bought time without chest timers: {"Version": n, "TimeRemaining": seconds}.
        /// </summary>
        public void ParseNoChestTimers(JsonObject data)
        {
            if (data == null)
            {
                return;
            }

            var chestManager = Singleton<ChestManager>.Instance;
            // The version is read from the record itself. A missing Version counts as 0, which is
            // applied only while the stored version is also 0.
            uint version = (uint)ReadInt(data, "Version", 0);
            if (version < chestManager.InstantChestsTimerVersion)
            {
                return;
            }
            chestManager.InstantChestsTimerVersion = version;

            // The timer restarts with the server's remaining seconds, and only when ChestManager
            // has a timer.
            if (chestManager.InstantChestsTimer != null && data.ContainsKey("TimeRemaining"))
            {
                chestManager.InstantChestsTimer.StartTimer(Convert.ToSingle(data["TimeRemaining"]));
            }
        }

        public void ParseIncomeMultiplier(string rawData)
        {
            // Parses the text and hands it to the JsonObject overload.
            ParseIncomeMultiplier(JsonWrapper.DeserializeObject<JsonObject>(rawData));
        }

        /// <summary>
        /// The bought coin multiplier: {"Multiplier": n}.
        /// </summary>
        public void ParseIncomeMultiplier(JsonObject data)
        {
            if (data == null || !data.ContainsKey("Multiplier"))
            {
                return;
            }

            // Saved at once, so the multiplier survives a restart.
            GlobalData.ApplicationData.CoinsMultiplier = Convert.ToInt32(data["Multiplier"]);
            GlobalData.ApplicationDS.Save();
        }

        /// <summary>
        /// The player's subscriptions by product id; data older than the last applied version is
        /// ignored.
        /// </summary>
        public void ParseSubscribedSubscriptions(JsonObject subscriptions, uint version)
        {
            var manager = SubscriptionsManager.Instance;
            if ((int)version < manager.ActiveSubscriptionsVersion)
            {
                return;
            }

            // The object is turned back into text to fill the typed dictionary, which replaces the
            // active subscriptions as a whole.
            manager.ActiveSubscriptionsVersion = (int)version;
            manager.ActiveSubscriptions = JsonWrapper.DeserializeObject<Dictionary<string, SubscriptionUserData>>(subscriptions.ToString());
        }

        private void ApplyServerCurrencies()
        {
            // Before Currency is ready the server balances stay only in Currencies.
            if (Currency.Instance == null || Currency.Instance.SafeItems == null)
            {
                return;
            }

            foreach (var pair in Currencies)
            {
                CurrencyID currencyID;
                // Codes that Currency does not know are skipped. For example, "DM" is written only
                // when AbbreviationToCurrencyID has it.
                if (Currency.Instance.AbbreviationToCurrencyID.TryGetValue(pair.Key, out currencyID))
                {
                    Currency.Instance.SetCurrency(currencyID, pair.Value);
                }
            }
        }

        private static int ReadInt(JsonObject data, string key, int defaultValue)
        {
            object value;
            // Null data, a missing key or a null value gives defaultValue. Anything else goes
            // through Convert.ToInt32, so {"amount": "3"} and {"amount": 3} both give 3.
            return data != null && data.TryGetValue(key, out value) && value != null ? Convert.ToInt32(value) : defaultValue;
        }

        /// <summary>
        /// A null keys list stands for every key, so it is left as it is. Keys are added once, e.g.
        /// ["A"] plus ["A","B"] gives ["A","B"].
        /// </summary>
        private static void AddKeys(List<string> keys, List<string> keysToAdd)
        {
            if (keys == null || keysToAdd == null)
            {
                return;
            }

            foreach (var key in keysToAdd)
            {
                if (!keys.Contains(key))
                {
                    keys.Add(key);
                }
            }
        }

        #endregion

        #region Player

        public void SetUserName(string playerName)
        {
            PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest { DisplayName = playerName },
                result =>
                {
                    // Takes the name as the server stored it, then passes it on to MultiplayerData
                    // and the listeners.
                    PlayerName = result.DisplayName;
                    MultiplayerData.PlayerName = PlayerName;
                    SignalOnPlayerInfoLoaded.Dispatch();
                },
                error =>
                {
                    Debug.LogError("[PlayfabManager] Name change failed: " + error.GenerateErrorReport());
                    // Listeners hear of the failure, and PlayerName keeps its earlier value.
                    SignalOnPlayerNameChangeFailed.Dispatch();
                });
        }

        public void TutorialCompleted(List<string> tutorialNames)
        {
            ExecuteCloudScript("TutorialFinished", new { Tutorials = tutorialNames });
        }

        public void TutorialSkipped()
        {
            ExecuteCloudScript("TutorialSkip");
        }

        /// <summary>
        /// Coins that may still be earned today; negative once the daily cap is passed.
        /// </summary>
        public int GetRemainingDailyIncome()
        {
            // For example, a cap of 1000 with 1200 earned gives -200. With no cap received, the
            // result stays close to int.MaxValue.
            return _maxDailyIncome - _dailyIncome;
        }

        public void AddDailyIncome(int amount)
        {
            // Counted only on the client; the next ParseDailyData replaces it with the server's
            // count.
            _dailyIncome += amount;
        }

        #endregion

        #region Currency, cards and purchases

        public void AddCurrency(string virtualCurrency, int amount)
        {
            ExecuteCloudScript("addUserCurrency", new { VirtualCurrency = virtualCurrency, Amount = amount });
        }

        public void SubtractCurrency(string virtualCurrency, int amount)
        {
            ExecuteCloudScript("subtractUserCurrency", new { VirtualCurrency = virtualCurrency, Amount = amount });
        }

        /// <summary>
        /// Buys a catalog item for virtual currency.
        /// </summary>
        public void PurchaseItem(string itemID, int price, string virtualCurrency)
        {
            // The success result is ignored, so the wallet shown changes only when the balances
            // are next applied.
            PlayFabClientAPI.PurchaseItem(new PurchaseItemRequest { ItemId = itemID, Price = price, VirtualCurrency = virtualCurrency },
                result => { }, OnApiError);
        }

        /// <summary>
        /// Pays each of the given prices from the title data's price table.
        /// </summary>
        public void PayFromPriceTable(PriceNames[] priceTables)
        {
            // Each PriceNames is turned into its abbreviation text by
            // Currency.GetPriceNameAbbreviations before it is sent.
            ExecuteCloudScript("PayFromPriceTable", new { Prices = priceTables.Select(Currency.GetPriceNameAbbreviations).ToArray() });
        }

        /// <summary>
        /// Adds copies of cards to the player's inventory; before the login they wait for it.
        /// </summary>
        public void AddCard(List<CardAmount> cards)
        {
            if (!IsLoggedIn)
            {
                // Each call waits on its own AddOnce. SignalOnLoginSuccess fires after IsLoggedIn
                // is set, so the repeated call goes through to the server.
                SignalOnLoginSuccess.AddOnce(() => AddCard(cards));
                return;
            }

            // Each card is sent as its enum name with its amount.
            ExecuteCloudScript("AddUserItemsUses", new { Cards = cards.Select(card => new { ID = card.CardID.ToString(), Amount = card.Value }).ToArray() });
        }

        public void UpgradeCardOnServer(Card card, long coinPrice)
        {
            ExecuteCloudScript("UpgradeCard", new { ItemId = card.ID.ToString(), Price = coinPrice });
        }

        public void EvolveCard(CardID cardID, int usedLevels)
        {
            ExecuteCloudScript("EvolveCard", new { ItemId = cardID.ToString(), UsedLevels = usedLevels });
        }

        /// <summary>
        /// Asks the server to drop the repeated inventory entries of these cards.
        /// </summary>
        public void FixDuplicityInInventory(List<string> itemIDs)
        {
            // Only a script error is logged; nothing reads the answer.
            ExecuteCloudScript("FixDuplicityInInventory", new { ItemIds = itemIDs }, OnCloudScriptDone);
        }

        /// <summary>
        /// Saves the team; the deck lives in the player's read-only data, so the server writes it.
        /// </summary>
        public void UpdatePlayerTeamOnServer(Dictionary<string, string> data)
        {
            ExecuteCloudScript("UpdatePlayerTeam", new { Data = data });
        }

        public void BuyCardSpecialOfferServer(int offerIndex, int boughtCount, int[] videoBought)
        {
            ExecuteCloudScript("BuyCardSpecialOffer", new { Index = offerIndex, Bought = boughtCount, VideoBought = videoBought });
        }

        public void BuySpecialOffer(string offerID)
        {
            ExecuteCloudScript("BuySpecialOffer", new { offerID });
        }

        public void BuyInstantChests(string bundleID)
        {
            ExecuteCloudScript("BuyInstantChests", new { bundleID });
        }

        /// <summary>
        /// Asks for a new offer period once the current one ended.
        /// </summary>
        public void ResetPlayerPeriodData()
        {
            ExecuteCloudScript("ResetPeriodData");
        }

        public void ClaimDailyReward(int index, CurrencyID currencyID, int value, bool doubled)
        {
            // Looks up the server code of the currency. When none maps to it, the enum name is
            // sent instead.
            var code = Currency.Instance.AbbreviationToCurrencyID.FirstOrDefault(pair => pair.Value == currencyID).Key ?? currencyID.ToString();
            ExecuteCloudScript("ClaimDailyReward", new { Index = index, Currency = code, Value = value, Doubled = doubled });
        }

        public void ClaimPiggyBank(int balance)
        {
            ExecuteCloudScript("ClaimPiggyBank", new { Balance = balance });
        }

        public void PigVideoCompleted()
        {
            ExecuteCloudScript("PigVideoCompleted");
        }

        public void LogUseVideoReward()
        {
            ExecuteCloudScript("LogUseVideoReward");
        }

        public void UseVideoAdDouble()
        {
            ExecuteCloudScript("UseVideoAdDouble");
        }

        public void ClaimCrossPromo(string gameName, int amount)
        {
            ExecuteCloudScript("ClaimCrossPromo", new { Name = gameName, Amount = amount });
        }

        public void RequestAppUpdateReward()
        {
            // The app's own version goes with the request.
            ExecuteCloudScript("RequestAppUpdateReward", new { Version = Application.version });
        }

        public void RequestFBPromoReward()
        {
            ExecuteCloudScript("RequestFBromoReward");
        }

        public void RequestInstagramPromoReward()
        {
            // Only a script error is logged; the answer is not read here.
            ExecuteCloudScript("RequestInstagramPromoReward", null, OnCloudScriptDone);
        }

        /// <summary>
        /// The callback gets the server's answer: {"result": 0 | -1 | other, "reward": {...}}.
        /// </summary>
        public void RequestPromoCodeReward(string code, Action<ExecuteCloudScriptResult> resultCallback)
        {
            // The given callback takes the place of PlayFabResultChecker, so the caller handles
            // the answer itself.
            ExecuteCloudScript("RequestPromoCodeReward", new { Code = code }, resultCallback);
        }

        #endregion

        #region Chests

        /// <summary>
        /// Asks the server for a chest. A slot chest comes back as the slots' new data, any other as
        /// its rewards, shown in the claim window (PlayFabResultChecker.AddChestToPlayer).
        /// </summary>
        public void AddChestToPlayer(ChestSlotID slotID, ChestID chestID, bool isNewChest = true, bool isGift = false, bool isVideo = false, int index = -1)
        {
            // Slot goes as the enum's name here, while OpenChest sends its number.
            ExecuteCloudScript("AddChestToPlayer", new
            {
                Slot = slotID.ToString(),
                Chest = ChestIDUtils.ChestIDToString(chestID),
                IsNew = isNewChest,
                IsGift = isGift,
                IsVideo = isVideo,
                Index = index
            });
        }

        /// <summary>
        /// Opens a slot's chest on the server, after its timer expired or when it was skipped.
        /// </summary>
        public void OpenChest(ChestSlotID slotID, bool timerExpired)
        {
            ExecuteCloudScript("OpenChest", new { Slot = (int)slotID, TimerExpired = timerExpired });
        }

        /// <summary>
        /// Skips a slot's timer for diamonds; the server then opens the chest.
        /// </summary>
        public void SkipChest(int slotIndex, int price)
        {
            ExecuteCloudScript("SkipSlotChest", new { Slot = slotIndex, Price = price });
        }

        /// <summary>
        /// Starts unlocking the chest in a slot (index from 0).
        /// </summary>
        public void StartTimer(int slotIndex)
        {
            // The slot's timer starts on the client at once, without waiting for the server. The
            // index is cast to ChestSlotID, so 0 is the first slot.
            var reward = Singleton<ChestManager>.Instance.GetSlotReward((ChestSlotID)slotIndex);
            if (reward != null)
            {
                reward.StartTimer();
            }
            // The server is told of the start after the local timer is running.
            ExecuteCloudScript("AddChestTimestamp", new { Slot = slotIndex });
        }

        /// <summary>
        /// A rewarded video shortened a slot's timer; the server answers with the chests' new data.
        /// </summary>
        public void VideoCompletedTimestamp(int slotIndex)
        {
            ExecuteCloudScript("UpdateVideoTimestamp", new { Slot = slotIndex });
        }

        /// <summary>
        /// Clears the timers that ran out, after a chest was opened.
        /// </summary>
        public void ResetChestTimers()
        {
            // Only rewards that IsClaimable reports as ready lose their timers; all others keep
            // counting.
            foreach (var reward in Singleton<ChestManager>.Instance.SlotRewards)
            {
                if (reward.IsClaimable())
                {
                    reward.RemoveTimer();
                }
            }
            OnChestUpdated.Dispatch();
        }

        public void GetChestData()
        {
            // Asks for the Chests record alone. Without it the slots are left as they are.
            PlayFabClientAPI.GetUserReadOnlyData(new GetUserDataRequest { Keys = new List<string> { "Chests" } },
                result =>
                {
                    UserDataRecord record;
                    if (result.Data != null && result.Data.TryGetValue("Chests", out record))
                    {
                        ParseChestData(JsonWrapper.DeserializeObject<JsonObject>(record.Value));
                    }
                }, OnApiError);
        }

        /// <summary>
        /// Shows a chest whose rewards the server already gave (a ChestSlotReward as JSON) in the
        /// claim window; the callback runs when the window closes.
        /// </summary>
        public void ClaimChestLocal(string chestRewardJson, Action<WindowReturnData> onClosed)
        {
            // JsonUtility fills the ChestSlotReward fields by name; Currs and Cards may be
            // missing.
            ChestSlotReward chestReward = JsonUtility.FromJson<ChestSlotReward>(chestRewardJson);

            List<CurrencyAmount> amounts = new List<CurrencyAmount>();
            List<CardAmount> cards = new List<CardAmount>();
            if (chestReward.Currs != null)
            {
                foreach (ChestSlotReward.ServerSlotReward currency in chestReward.Currs)
                {
                    // currency.ID indexes Currency.Abbreviations, then SaveIDtoID maps it to a
                    // CurrencyID. AddCurrencyAmount merges the amounts into the list.
                    CurrencyAmount.AddCurrencyAmount(ref amounts, CurrencyUtils.SaveIDtoID(Currency.Instance.Abbreviations[currency.ID]), currency.Amount);
                }
            }
            if (chestReward.Cards != null)
            {
                foreach (ChestSlotReward.ServerSlotReward card in chestReward.Cards)
                {
                    // The card's text id becomes a CardID through CardDef.StringToID, and its
                    // amount is merged into the list.
                    CardAmount.AddCardAmount(ref cards, CardDef.StringToID(card.ID), card.Amount);
                }
            }

            // The window gets no secondary chest id. onClosed runs when the player closes it.
            Singleton<WindowManager>.Instance.OpenWindowOnRoot(WindowID.ClaimChest,
                new ClaimChestParams(chestReward.ChestId, ChestSecondaryID.Undefined, amounts, cards, chestReward.Gift), onClosed);
        }

        public void ClaimCampaignChest(int seasonIndex, int rewardIndex, int difficulty)
        {
            ExecuteCloudScript("ClaimCampaignChest", new { SeasonIndex = seasonIndex, RewardIndex = rewardIndex, Difficulty = difficulty });
        }

        #endregion

        #region Matches, opponents and boards

        /// <summary>
        /// Asks for the next multiplayer opponent, or for the given player's team (a revenge).
        /// </summary>
        public void GetOpponentTeam(string opponentID = null)
        {
            // Set before the request is sent. The answer goes to MultiplayerData's callback, not
            // to PlayFabResultChecker.
            MultiplayerData.IsCurrentlyGettingOpponent = true;
            ExecuteCloudScript("GetOpponentTeam", new { OpponentID = opponentID }, MultiplayerData.OnOpponentTeamReceivedCallback);
        }

        public void GetTournamentOpponent()
        {
            MultiplayerData.IsCurrentlyGettingOpponent = true;
            ExecuteCloudScript("GetTournamentOpponent", null, MultiplayerData.OnTournamentOpponentReceivedCallback);
        }

        public void OnMatchStarting(CampaignLevelSettings levelSettings)
        {
            ExecuteCloudScript("onMatchStarting", new { SeasonID = levelSettings.SeasonID, MatchID = levelSettings.MatchID });
        }

        public void OnMatchFinished(string seasonID, int matchIndex, int levelNumber, int opponentLostCards, int playerLostCards, bool won, int difficulty)
        {
            ExecuteCloudScript("onMatchFinished", new
            {
                SeasonID = seasonID,
                MatchIndex = matchIndex,
                LevelNumber = levelNumber,
                OpponentLostCards = opponentLostCards,
                PlayerLostCards = playerLostCards,
                Won = won,
                Difficulty = difficulty
            });
        }

        public void OnMultiplayerMatchCompleted(int opponentLostCards, int playerLostCards, bool won, bool surrender, bool isTournament)
        {
            // Reads CurrentOpponent.PlayfabID, so an opponent must be set before the match result
            // is sent.
            ExecuteCloudScript("TmpMatchResult", new
            {
                OpponentID = MultiplayerData.CurrentOpponent.PlayfabID,
                OpponentLostCards = opponentLostCards,
                PlayerLostCards = playerLostCards,
                Won = won,
                Surrender = surrender,
                Tournament = isTournament
            });
        }

        public void OnMultiplayerBossMatchCompleted(int opponentLostCards, int playerLostCards, bool won, int bossID)
        {
            ExecuteCloudScript("BossMatchResult", new { BossID = bossID, OpponentLostCards = opponentLostCards, PlayerLostCards = playerLostCards, Won = won });
        }

        public void SavePlayerQuality(int seasonIndex, float quality, int difficulty)
        {
            ExecuteCloudScript("SavePlayerTeamQuality", new { SeasonIndex = seasonIndex, Quality = quality, Difficulty = difficulty });
        }

        public void AfterMatchDailyQuest()
        {
            ExecuteCloudScript("AfterMatchDailyQuestUpdate");
        }

        /// <summary>
        /// Loads the daily quests again (QuestboardPlayfab answers SignalGetQuestboard).
        /// </summary>
        public void GetQuestboard()
        {
            SignalGetQuestboard.Dispatch();
        }

        /// <summary>
        /// Loads the match history into board.
        /// </summary>
        public void GetHistoryboard()
        {
            PlayFabClientAPI.GetUserReadOnlyData(new GetUserDataRequest { Keys = new List<string> { "History" } },
                result =>
                {
                    UserDataRecord record;
                    // A missing History record leaves the earlier board in place.
                    if (result.Data != null && result.Data.TryGetValue("History", out record))
                    {
                        board = JsonWrapper.DeserializeObject<Historyboard>(record.Value);
                    }
                    // JSON that gives no board or no matches resets the board to empty, so Matches
                    // stays non-null.
                    if (board == null || board.Matches == null)
                    {
                        board = new Historyboard { Matches = new Match[0] };
                    }
                    // Sent whether or not a record was found, so the listeners can always redraw.
                    SignalOnHistoryboardLoaded.Dispatch();
                }, OnApiError);
        }

        public void updateRevenge(int matchID, string opponentID)
        {
            ExecuteCloudScript("updateRevenge", new { ID = matchID, OID = opponentID });
        }

        /// <summary>
        /// Shows the unseen tournament results one after another; each is dropped once its window
        /// closes.
        /// </summary>
        private void ShowNextTournamentResult()
        {
            var histories = GlobalData.StatsData.TournamentHistories;
            if (histories == null || histories.Histories == null || histories.Histories.Length == 0)
            {
                return;
            }

            // Opens the result at index 0. The next one is shown only after this window closes, by
            // the recursive call below.
            var shown = histories.Histories[0];
            Singleton<WindowManager>.Instance.OpenWindowOnRoot(WindowID.TournamentResult, shown, returnData =>
            {
                // The shown result is dropped and the list is saved before the server is told. A
                // restart after closing then does not show it again.
                histories.Histories = histories.Histories.Skip(1).ToArray();
                GlobalData.StatsDS.Save();
                // The server is told the type (daily, weekly, monthly) of the reward that was
                // shown.
                ExecuteCloudScript("DeleteTournamentReward", new { Type = shown.type.ToString() });
                ShowNextTournamentResult();
            });
        }

        #endregion

        #region Cloud script

        private PlayFabResultChecker ResultChecker
        {
            get
            {
                if (_resultChecker == null)
                {
                    // Uses a PlayFabResultChecker already on this object, or adds one, and keeps
                    // it for later calls.
                    _resultChecker = GetComponent<PlayFabResultChecker>() ?? gameObject.AddComponent<PlayFabResultChecker>();
                }
                return _resultChecker;
            }
        }

        /// <summary>
        /// Runs a cloud script function; its result goes to the PlayFabResultChecker method of the
        /// same name.
        /// </summary>
        private void ExecuteCloudScript(string functionName, object functionParameter = null)
        {
            // Answers go to CloudScriptOkResponseTest, which handles them by function name.
            ExecuteCloudScript(functionName, functionParameter, ResultChecker.CloudScriptOkResponseTest);
        }

        private void ExecuteCloudScript(string functionName, object functionParameter, Action<ExecuteCloudScriptResult> resultCallback)
        {
            // Every call uses the inspector's revision and logs a PlayStream event. A request
            // error goes to OnApiError, apart from the callback.
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest
            {
                FunctionName = functionName,
                FunctionParameter = functionParameter,
                RevisionSelection = CloudScriptRevision,
                GeneratePlayStreamEvent = true
            }, resultCallback, OnApiError);
        }

        /// <summary>
        /// For functions whose answer nobody reads: only a script error is logged.
        /// </summary>
        private void OnCloudScriptDone(ExecuteCloudScriptResult result)
        {
            // Reaches here only when the request itself succeeded; a script error comes back
            // inside the result.
            if (result.Error != null)
            {
                Debug.LogErrorFormat("[PlayfabManager] {0} failed: {1} {2}", result.FunctionName, result.Error.Error, result.Error.Message);
            }
        }

        #endregion
    }
}
