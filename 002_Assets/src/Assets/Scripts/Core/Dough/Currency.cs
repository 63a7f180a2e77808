/*
 * Keeps the player's currency balances in memory as CurrencySafeItem objects keyed by CurrencyID,
 * alongside a separate set of display values that UI code can move on its own and later resync.
 * Awake runs Initialize, which can register the object as the static Instance and then builds the
 * balances from PlayfabManager.Currencies, either at once or after PlayfabManager signals that
 * everything has loaded; definitions the server does not supply fall back to their default values.
 * AddCurrency, SpendCurrency and AddCoins change a balance, raise the generic change signal and,
 * for coins or diamonds, the matching specific signal, and send the amount to PlayfabManager. The
 * Set methods, AddDiamonds and the Local variants only change the local value and raise signals.
 * Title data and catalog items fill a price table and a bundle table, which the static helpers
 * read through Instance.
 */
using Assets.Scripts.Core.Dough.Rewarding;
using Assets.Scripts.Core.Protection;
using Assets.Scripts.Objects;
using DorlaVia.Saving;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using strange.extensions.signal.impl;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Core.Dough
{
    /// <summary>
    /// Abstract because each subclass has to supply the save name that GetCurrencyDS passes to its
    /// data storage; all balance logic lives here.
    /// </summary>
    public abstract class Currency : MonoBehaviour
    {
        /// <summary>
        /// When true, Initialize makes this object the static Instance; if several objects have it
        /// set, the one whose Awake runs last ends up as Instance.
        /// </summary>
        public bool SetAsMainInstance = false;

        /// <summary>
        /// Read by the static helpers ParseCurrencyAmount, GetPrice and GetPriceNameAbbreviations
        /// without a null check, so a main instance must be registered before any of them is
        /// called.
        /// </summary>
        private static Currency _instance;
        /// <summary>
        /// Created once by GetCurrencyDS; creating it is also the point where loading the balances
        /// starts.
        /// </summary>
        private JSDataStorage<CurrencySO> _currencyDS;

        public Color FreeTextColor;
        public CurrencyDefinitions Definitions;
        /// <summary>
        /// Maps the two-letter server currency codes directly to CurrencyID values.
        /// </summary>
        public Dictionary<string, CurrencyID> AbbreviationToCurrencyID = new Dictionary<string, CurrencyID>()
        {
            {"CN", CurrencyID.Coins},
            {"DM", CurrencyID.Diamonds},
            {"BC", CurrencyID.Brick},
            {"SH", CurrencyID.Shields},
            {"EP", CurrencyID.Energy}
        };
        /// <summary>
        /// Server currency code to the name form handed to CurrencyUtils.SaveIDtoID. InitCurrency
        /// skips a server code missing from this table, but ParseCurrencyAmount and LoadBundles
        /// index it directly and throw KeyNotFoundException for such a code.
        /// </summary>
        public Dictionary<string, string> Abbreviations = new Dictionary<string, string>()
        {
            {"CN", "Coin"},
            {"DM", "Diamond"},
            {"BC", "Brick"},
            {"SH", "Shield"},
            {"RM", "$$$"},
            {"EP", "Energy"}
        };

        /// <summary>
        /// Reverse of Abbreviations, used only by GetServerValue to turn a name such as "Coin" back
        /// into the server code "CN"; "RM" has no reverse entry.
        /// </summary>
        public Dictionary<string, string> AbbreviationsRev = new Dictionary<string, string>()
        {
            {"Coin", "CN"},
            {"Diamond", "DM"},
            {"Brick", "BC"},
            {"Shield", "SH"},
            {"Energy", "EP" },
        };

        /// <summary>
        /// Title data keys to PriceNames. SetPriceTitleData keeps only entries whose key appears
        /// here, and GetPriceNameAbbreviations searches it by value.
        /// </summary>
        private Dictionary<string, PriceNames> PriceNamesAbbreviations = new Dictionary<string, PriceNames>
        {
            { "BBCP", PriceNames.BaseBoostCoinsPrice},
            { "BBDP", PriceNames.BaseBoostDiamondsPrice},
            { "GB", PriceNames.GoalBonus },
            { "PUB", PriceNames.PowerUpBonus },
            { "SB", PriceNames.SavesBonus },
            { "AB", PriceNames.AbilityBonus },
            { "GHB", PriceNames.GoalHitsBonus },
            { "SRP", PriceNames.ShieldReffilPrice },
            { "OGS", PriceNames.OneGoalSave },
            { "CCP", PriceNames.CommonCardPrice },
            { "RCP", PriceNames.RareCardPrice },
            { "ECP", PriceNames.EpicCardPrice },
            { "LCP", PriceNames.LegendaryCardPrice },
            { "SwitchesPrice", PriceNames.SwitchCardPrice },
            { "FoodBasePrice", PriceNames.FoodBasePrice },
            { "RevivePrice", PriceNames.RevivePrice },
            { "SmallPotion", PriceNames.SmallPotion },
            { "BigPotion", PriceNames.BigPotion },
            { "LargePotion", PriceNames.LargePotion },
            { "CreateClanFee", PriceNames.CreateClanFee }
        };

        /// <summary>
        /// Set only at the end of LoadBundles, so IsLoadedFromServer reports that the bundle
        /// catalog was loaded, not that the balances were.
        /// </summary>
        private bool _isLoaded = false;
        public bool IsLoadedFromServer { get { return _isLoaded; } }
        /// <summary>
        /// Holds every item InitCurrency creates, including items whose ID resolved to
        /// CurrencyID.None, which the dictionary below leaves out.
        /// </summary>
        public List<CurrencySafeItem> SafeItems { get; private set; }
        /// <summary>
        /// Null until InitCurrency runs; while it is null most balance methods return without doing
        /// anything and GetCurrency reports 0.
        /// </summary>
        private Dictionary<CurrencyID, CurrencySafeItem> _safeItemsDictionary;
        /// <summary>
        /// Values the UI shows, kept apart from the real balances so a counter can trail behind;
        /// InitCurrency gives it the same IDs and starting values as _safeItemsDictionary.
        /// </summary>
        private Dictionary<CurrencyID, long> _displayValues;
        /// <summary>
        /// Cached shortcuts set at the end of InitCurrency. Each stays null if its currency was not
        /// created, which makes Coins and Diamonds read -1 and their Set and Add methods throw.
        /// </summary>
        private CurrencySafeItem _bricks;
        private CurrencySafeItem _coins;
        private CurrencySafeItem _diamonds;
        private Dictionary<string, CurrencyAmount> BundlesPrice;

        /// <summary>
        /// Dispatched with the currency, the new balance, the signed change and a world position,
        /// which is Vector3.zero when the caller gives none.
        /// </summary>
        private readonly Signal<CurrencyID, long, long, Vector3> _signalOnCurrencyChange = new Signal<CurrencyID, long, long, Vector3>();
        /// <summary>
        /// Carries the same values for coins only, and is always raised right after the generic
        /// signal, never in its place.
        /// </summary>
        private readonly Signal<long, long, Vector3> _signalOnCoinsChange = new Signal<long, long, Vector3>();
        private readonly Signal<long, long, Vector3> _signalOnDiamondsChange = new Signal<long, long, Vector3>();

        /// <summary>
        /// Dispatched with the currency, the new display value and the signed change. The refresh
        /// methods raise only this one, never the coin or diamond display signals.
        /// </summary>
        private readonly Signal<CurrencyID, long, long> _signalOnCurrencyDisplayValueChange = new Signal<CurrencyID, long, long>();
        private readonly Signal<long, long> _signalOnCoinsDisplayValueChange = new Signal<long, long>();
        private readonly Signal<long, long> _signalOnDiamondsDisplayValueChange = new Signal<long, long>();

        /// <summary>
        /// Filled by LoadBundles and keyed by catalog ItemId; null until that runs.
        /// </summary>
        private Dictionary<string, BundleInfo> bundles;
        /// <summary>
        /// Filled by SetPriceTitleData, which replaces the whole table on each call; null until
        /// then.
        /// </summary>
        private Dictionary<PriceNames, CurrencyAmount> prices;

        public static Currency Instance
        {
            // Null until some instance calls SetMainInstance.
            get { return _instance; }
        }

        public Signal<CurrencyID, long, long, Vector3> SignalOnCurrencyChange
        {
            get { return _signalOnCurrencyChange; }
        }

        public Signal<long, long, Vector3> SignalOnCoinsChange
        {
            get { return _signalOnCoinsChange; }
        }

        public Signal<long, long, Vector3> SignalOnDiamondsChange
        {
            get { return _signalOnDiamondsChange; }
        }

        public Signal<CurrencyID, long, long> SignalOnCurrencyDisplayValueChange
        {
            get { return _signalOnCurrencyDisplayValueChange; }
        }

        public Signal<long, long> SignalOnCoinsDisplayValueChange
        {
            get { return _signalOnCoinsDisplayValueChange; }
        }

        public Signal<long, long> SignalOnDiamondsDisplayValueChange
        {
            get { return _signalOnDiamondsDisplayValueChange; }
        }

        /// <summary>
        /// Searched linearly by the two lookup methods below, so when entries share IDs the first
        /// one in array order wins.
        /// </summary>
        [SerializeField]
        private CurrencyMultiReward[] _currencyMultiRewards;

        /// <summary>
        /// Builds the balance tables in two passes: first from the server currencies that
        /// Abbreviations knows, then from any Definitions entries the first pass did not create.
        /// The dictionaries are reallocated on each call, so a second run starts from scratch
        /// instead of adding duplicates.
        /// </summary>
        private void InitCurrency()
        {
            // Lets the handler run only once when it was reached through SignalOnEverythingLoaded;
            // on a direct call there is simply nothing to remove.
            PlayfabManager.Instance.SignalOnEverythingLoaded.RemoveListener(InitCurrency);

            // Held for the whole rebuild and released at the end, so the piggy bank sees the new
            // balances only once they are all in place.
            PiggyBankManager.Instance.IsSupressedSemaphor = true;

            var serverCurrencies = PlayfabManager.Currencies;
            // Capacities come from the server count; the definitions pass may still add more
            // entries.
            SafeItems = new List<CurrencySafeItem>(serverCurrencies.Count);
            _safeItemsDictionary = new Dictionary<CurrencyID, CurrencySafeItem>(serverCurrencies.Count);
            _displayValues = new Dictionary<CurrencyID, long>(serverCurrencies.Count);

            foreach (KeyValuePair<string, int> pair in serverCurrencies)
            {
                string saveID = pair.Key;
                int serverValue = pair.Value;

                // A server currency whose code is not in Abbreviations gets no item at all.
                if (!Abbreviations.ContainsKey(saveID))
                {
                    continue;
                }

                // For example, server entry "CN" with 250 becomes an item with save ID "Coin", the
                // ID SaveIDtoID gives for "Coin", and value 250.
                string abbreviation = Abbreviations[saveID];

                CurrencySafeItem safeItem = new CurrencySafeItem(CurrencyUtils.SaveIDtoID(abbreviation), abbreviation, (long)serverValue);
                SafeItems.Add(safeItem);
                // An item resolving to CurrencyID.None stays in SafeItems but cannot be reached by
                // ID; a second server code resolving to an ID that was already added would make
                // Add throw ArgumentException.
                if (safeItem.ID != CurrencyID.None)
                {
                    _safeItemsDictionary.Add(safeItem.ID, safeItem);
                    _displayValues.Add(safeItem.ID, serverValue);
                }
            }

            if (Definitions != null)
            {
                for (int i = 0; i < Definitions.List.Count; i++)
                {
                    CurrencyDefinition definition = Definitions.List[i];

                    CurrencySafeItem value;
                    // Only definitions the server loop did not already supply get an item here.
                    if (!_safeItemsDictionary.TryGetValue(definition.ID, out value))
                    {
                        string saveID = CurrencyUtils.IDToSaveID(definition.ID);

                        // Goes from ID to save name, through AbbreviationsRev to the server code,
                        // then into PlayfabManager.Currencies. Because -1 means "no server value",
                        // a real server balance of -1 is also replaced by DefaultValue.
                        long serverValue = GetServerValue(definition.ID);

                        if (serverValue == -1)
                        {
                            serverValue = definition.DefaultValue;
                        }

                        value = new CurrencySafeItem(definition.ID, saveID, serverValue);

                        SafeItems.Add(value);
                        _safeItemsDictionary.Add(value.ID, value);
                        _displayValues.Add(value.ID, serverValue);
                    }
                }
            }

            // TryGetValue leaves each cache null when that currency is missing.
            _safeItemsDictionary.TryGetValue(CurrencyID.Coins, out _coins);
            _safeItemsDictionary.TryGetValue(CurrencyID.Diamonds, out _diamonds);
            _safeItemsDictionary.TryGetValue(CurrencyID.Brick, out _bricks);

            PiggyBankManager.Instance.IsSupressedSemaphor = false;
        }

        /// <summary>
        /// Matches on RewardID alone; returns null when the array is unset or nothing matches.
        /// </summary>
        public CurrencyMultiReward GetFirstCurrencyMultiReward(string rewardID)
        {
            if (_currencyMultiRewards != null)
            {
                for (int i = 0; i < _currencyMultiRewards.Length; i++)
                {
                    CurrencyMultiReward multiReward = _currencyMultiRewards[i];
                    if (multiReward.RewardID == rewardID)
                    {
                        return multiReward;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Both IDs must match exactly under ordinary string equality, so a null SpecialID matches
        /// only a null argument.
        /// </summary>
        public CurrencyMultiReward GetCurrencyMultiReward(string rewardID, string specialID)
        {
            if (_currencyMultiRewards != null)
            {
                for (int i = 0; i < _currencyMultiRewards.Length; i++)
                {
                    CurrencyMultiReward multiReward = _currencyMultiRewards[i];
                    if (multiReward.RewardID == rewardID && multiReward.SpecialID == specialID)
                    {
                        return multiReward;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// A null list is ignored. Amounts are applied in list order, through AddCurrencyLocal (no
        /// server call) when local is true, otherwise through AddCurrency. An unknown ID throws
        /// partway, leaving earlier amounts applied.
        /// </summary>
        public void AddCurrencies(List<CurrencyAmount> currencyAmounts, bool save, bool local = false)
        {
            if (currencyAmounts == null)
            {
                return;
            }

            for (int i = 0; i < currencyAmounts.Count; i++)
            {
                CurrencyAmount currencyAmount = currencyAmounts[i];
                if (local)
                {
                    AddCurrencyLocal(currencyAmount);
                }
                else
                {
                    AddCurrency(currencyAmount);
                }
            }
        }

        /// <summary>
        /// Relies on GetCurrency, so before initialization the balance reads 0 and only minAmount
        /// &lt;= 0 passes, and an ID that was never built throws. With 100 coins and minAmount 100
        /// the result is true.
        /// </summary>
        public bool HasEnoughCurrency(CurrencyID currencyID, long minAmount)
        {
            return GetCurrency(currencyID) >= minAmount;
        }

        public bool HasEnoughCurrency(CurrencyAmount currencyAmount)
        {
            return HasEnoughCurrency(currencyAmount.ID, currencyAmount.Value);
        }

        /// <summary>
        /// Overwrites the balance and reports the difference: a balance of 80 set to 50 dispatches
        /// (id, 50, -30, position). PlayfabManager is not called. Returns silently before
        /// initialization and throws for an ID that was never built.
        /// </summary>
        public void SetCurrency(CurrencyID currencyID, long amount, Vector3 position, bool save)
        {
            if (_safeItemsDictionary == null)
            {
                return;
            }

            CurrencySafeItem safeItem;
            if (_safeItemsDictionary.TryGetValue(currencyID, out safeItem))
            {
                long diffFromCurrent = amount - safeItem.Value;
                safeItem.Value = amount;
                _signalOnCurrencyChange.Dispatch(currencyID, amount, diffFromCurrent, position);

                if (currencyID == CurrencyID.Coins)
                {
                    _signalOnCoinsChange.Dispatch(amount, diffFromCurrent, position);
                }
                else if (currencyID == CurrencyID.Diamonds)
                {
                    _signalOnDiamondsChange.Dispatch(amount, diffFromCurrent, position);
                }
            }
            else
            {
                throw new Exception("Currency with ID " + currencyID + " not available");
            }
        }

        public void SetCurrency(CurrencyID currencyID, long amount, Vector3 position)
        {
            SetCurrency(currencyID, amount, position, false);
        }

        public void SetCurrency(CurrencyID currencyID, long amount, bool save)
        {
            SetCurrency(currencyID, amount, default(Vector3), save);
        }

        public void SetCurrency(CurrencyID currencyID, long amount)
        {
            SetCurrency(currencyID, amount, default(Vector3), false);
        }

        /// <summary>
        /// Moves only the display value; the real balance is untouched. An unchanged value returns
        /// without any signal. Before initialization _displayValues is null and TryGetValue throws
        /// NullReferenceException.
        /// </summary>
        public void SetCurrencyDisplayValue(CurrencyID currencyID, long amount)
        {
            long currentValue;
            if (_displayValues.TryGetValue(currencyID, out currentValue))
            {
                if (amount == currentValue)
                {
                    return;
                }

                long diff = amount - currentValue;
                _displayValues[currencyID] = amount;

                _signalOnCurrencyDisplayValueChange.Dispatch(currencyID, amount, diff);

                if (currencyID == CurrencyID.Coins)
                {
                    _signalOnCoinsDisplayValueChange.Dispatch(amount, diff);
                }
                else if (currencyID == CurrencyID.Diamonds)
                {
                    _signalOnDiamondsDisplayValueChange.Dispatch(amount, diff);
                }
            }
            else
            {
                throw new Exception("Currency with ID " + currencyID + " not available");
            }
        }

        public void AddCurrencyLocal(CurrencyAmount currencyAmount)
        {
            AddCurrencyLocal(currencyAmount, default(Vector3));
        }

        public void AddCurrencyLocal(CurrencyAmount currencyAmount, Vector3 position)
        {
            AddCurrencyLocal(currencyAmount.ID, currencyAmount.Value, position);
        }

        public void AddCurrencyLocal(CurrencyID currencyID, long amount)
        {
            AddCurrencyLocal(currencyID, amount, default(Vector3));
        }

        /// <summary>
        /// Same bookkeeping as AddCurrency without the PlayfabManager call. A negative amount
        /// subtracts, and no lower bound is applied.
        /// </summary>
        public void AddCurrencyLocal(CurrencyID currencyID, long amount, Vector3 position)
        {
            if (_safeItemsDictionary == null)
            {
                return;
            }

            CurrencySafeItem safeItem;
            if (_safeItemsDictionary.TryGetValue(currencyID, out safeItem))
            {
                long newAmount = safeItem.Value + amount;
                safeItem.Value = newAmount;
                _signalOnCurrencyChange.Dispatch(currencyID, newAmount, amount, position);

                if (currencyID == CurrencyID.Coins)
                {
                    _signalOnCoinsChange.Dispatch(newAmount, amount, position);
                }
                else if (currencyID == CurrencyID.Diamonds)
                {
                    _signalOnDiamondsChange.Dispatch(newAmount, amount, position);
                }
            }
            else
            {
                throw new Exception("Currency with ID " + currencyID + " not available");
            }
        }

        /// <summary>
        /// Updates the local balance and raises the signals before the server call below, so
        /// listeners already see the new value. The amount is cast to int for PlayfabManager, so
        /// beyond the int range the server receives a truncated value while the local balance keeps
        /// the full long. Brick, Shields and Energy raise only the generic signal.
        /// </summary>
        public void AddCurrency(CurrencyID currencyID, long amount, Vector3 position, bool save)
        {
            if (_safeItemsDictionary == null)
            {
                return;
            }

            CurrencySafeItem safeItem;
            if (_safeItemsDictionary.TryGetValue(currencyID, out safeItem))
            {
                long newAmount = safeItem.Value + amount;
                safeItem.Value = newAmount;
                _signalOnCurrencyChange.Dispatch(currencyID, newAmount, amount, position);

                if (currencyID == CurrencyID.Coins)
                {
                    PlayfabManager.Instance.AddCurrency("CN", (int)amount); 
                    _signalOnCoinsChange.Dispatch(newAmount, amount, position);
                }
                else if (currencyID == CurrencyID.Diamonds)
                {
                    PlayfabManager.Instance.AddCurrency("DM", (int)amount); 
                    _signalOnDiamondsChange.Dispatch(newAmount, amount, position);
                }
                else if (currencyID == CurrencyID.Brick)
                {
                    PlayfabManager.Instance.AddCurrency("BC", (int)amount); 
                }
                else if (currencyID == CurrencyID.Shields)
                {
                    PlayfabManager.Instance.SubtractCurrency("SH", (int)amount); 
                }
                else if (currencyID == CurrencyID.Energy)
                {
                    PlayfabManager.Instance.AddCurrency("EP", (int)amount);
                }
            }
            else
            {
                throw new Exception("Currency with ID " + currencyID + " not available");
            }
        }

        public void AddCurrency(CurrencyID currencyID, long amount, Vector3 position)
        {
            AddCurrency(currencyID, amount, position, false);
        }

        public void AddCurrency(CurrencyID currencyID, long amount, bool save)
        {
            AddCurrency(currencyID, amount, default(Vector3), save);
        }

        public void AddCurrency(CurrencyID currencyID, long amount)
        {
            AddCurrency(currencyID, amount, default(Vector3), false);
        }

        public void AddCurrency(CurrencyAmount currencyAmount)
        {
            AddCurrency(currencyAmount.ID, currencyAmount.Value, default(Vector3), false);
        }

        public void AddCurrency(CurrencyAmount currencyAmount, Vector3 position)
        {
            AddCurrency(currencyAmount, position, false);
        }

        public void AddCurrency(CurrencyAmount currencyAmount, bool save)
        {
            AddCurrency(currencyAmount, default(Vector3), save);
        }

        public void AddCurrency(CurrencyAmount currencyAmount, Vector3 position, bool save)
        {
            AddCurrency(currencyAmount.ID, currencyAmount.Value, position, save);
        }

        /// <summary>
        /// A zero change returns without any signal. For example, display 100 with amount -20
        /// stores 80 and dispatches (id, 80, -20).
        /// </summary>
        public void AddCurrencyDisplayValue(CurrencyID currencyID, long amount)
        {
            if (amount == 0)
            {
                return;
            }

            if (_displayValues.ContainsKey(currencyID))
            {
                _displayValues[currencyID] += amount;
                SignalOnCurrencyDisplayValueChange.Dispatch(currencyID, _displayValues[currencyID], amount);

                if (currencyID == CurrencyID.Coins)
                {
                    _signalOnCoinsDisplayValueChange.Dispatch(_displayValues[currencyID], amount);
                }
                else if (currencyID == CurrencyID.Diamonds)
                {
                    _signalOnDiamondsDisplayValueChange.Dispatch(_displayValues[currencyID], amount);
                }
            }
            else
            {
                throw new Exception("Currency with ID " + currencyID + " not available");
            }
        }

        public void SpendCurrencyLocal(CurrencyAmount cost)
        {
            SpendCurrencyLocal(cost.ID, cost.Value);
        }

        /// <summary>
        /// Subtracts without checking that enough is held, so the balance can go negative: 30 minus
        /// 50 stores -20. Use HasEnoughCurrency first when a floor matters.
        /// </summary>
        public void SpendCurrencyLocal(CurrencyID currencyID, long amount)
        {
            if (_safeItemsDictionary == null)
            {
                return;
            }

            CurrencySafeItem safeItem;
            if (_safeItemsDictionary.TryGetValue(currencyID, out safeItem))
            {
                long newAmount = safeItem.Value - amount;
                safeItem.Value = newAmount;
                // From here on amount holds the negative change: spending 40 from 100 dispatches
                // (id, 60, -40).
                amount = -amount;
                _signalOnCurrencyChange.Dispatch(currencyID, newAmount, amount, default(Vector3));

                if (currencyID == CurrencyID.Coins)
                {
                    _signalOnCoinsChange.Dispatch(newAmount, amount, default(Vector3));
                }
                else if (currencyID == CurrencyID.Diamonds)
                {
                    _signalOnDiamondsChange.Dispatch(newAmount, amount, default(Vector3));
                }
            }
            else
            {
                throw new Exception("Currency with ID " + currencyID + " not available");
            }
        }

        /// <summary>
        /// Same local update and signals as SpendCurrencyLocal, followed by a PlayfabManager call
        /// for the listed currencies. There is no sufficiency check here either.
        /// </summary>
        public void SpendCurrency(CurrencyID currencyID, long amount, Vector3 position, bool save)
        {
            if (_safeItemsDictionary == null)
            {
                return;
            }

            CurrencySafeItem safeItem;
            if (_safeItemsDictionary.TryGetValue(currencyID, out safeItem))
            {
                long newAmount = safeItem.Value - amount;
                safeItem.Value = newAmount;
                // As in SpendCurrencyLocal, amount now holds the negated value for every call
                // below.
                amount = -amount;
                _signalOnCurrencyChange.Dispatch(currencyID, newAmount, amount, position);

                if (currencyID == CurrencyID.Coins)
                {
                    PlayfabManager.Instance.SubtractCurrency("CN", (int)amount); 
                    _signalOnCoinsChange.Dispatch(newAmount, amount, position);
                }
                else if (currencyID == CurrencyID.Diamonds)
                {
                    PlayfabManager.Instance.SubtractCurrency("DM", (int)amount); 
                    _signalOnDiamondsChange.Dispatch(newAmount, amount, position);
                }
                else if (currencyID == CurrencyID.Brick)
                {
                    PlayfabManager.Instance.SubtractCurrency("BC", (int)amount);
                }
                else if (currencyID == CurrencyID.Shields)
                {
                    PlayfabManager.Instance.SubtractCurrency("SH", (int)amount);
                }
                else if (currencyID == CurrencyID.Energy)
                {
                    PlayfabManager.Instance.SubtractCurrency("EP", (int)amount);
                }
            }
            else
            {
                throw new Exception("Currency with ID " + currencyID + " not available");
            }
        }

        public void SpendCurrency(CurrencyID currencyID, long amount, Vector3 position)
        {
            SpendCurrency(currencyID, amount, position, false);
        }

        public void SpendCurrency(CurrencyID currencyID, long amount, bool save)
        {
            SpendCurrency(currencyID, amount, default(Vector3), save);
        }

        public void SpendCurrency(CurrencyID currencyID, long amount)
        {
            SpendCurrency(currencyID, amount, default(Vector3), false);
        }

        public void SpendCurrency(CurrencyAmount currencyAmount)
        {
            SpendCurrency(currencyAmount.ID, currencyAmount.Value, default(Vector3), false);
        }

        public void SpendCurrency(CurrencyAmount currencyAmount, Vector3 position)
        {
            SpendCurrency(currencyAmount, position, false);
        }

        public void SpendCurrency(CurrencyAmount currencyAmount, bool save)
        {
            SpendCurrency(currencyAmount, default(Vector3), save);
        }

        public void SpendCurrency(CurrencyAmount currencyAmount, Vector3 position, bool save)
        {
            SpendCurrency(currencyAmount.ID, currencyAmount.Value, position, save);
        }

        /// <summary>
        /// Before initialization this logs a warning and returns 0 rather than throwing; an ID that
        /// was never built throws.
        /// </summary>
        public long GetCurrency(CurrencyID currencyID)
        {
            if (_safeItemsDictionary == null)
            {
                Debug.LogWarning("[Currency.GetCurrency()] _safeItemsDictionary is Null");
                return 0;
            }

            CurrencySafeItem safeItem;
            if (_safeItemsDictionary.TryGetValue(currencyID, out safeItem))
            {
                return safeItem.Value;
            }
            throw new Exception("Currency with ID " + currencyID + " not available");
        }

        /// <summary>
        /// Linear search through Definitions.List; returns null when no definition has the ID.
        /// </summary>
        public CurrencyDefinition GetCurrencyDefinition(CurrencyID currencyID)
        {
            if (Definitions == null)
            {
                Debug.LogWarning("[Currency.GetCurrencyDefinition()] Definitions is Null");
                return null;
            }

            return Definitions.List.Find(item => item.ID == currencyID);
        }

        /// <summary>
        /// Unlike GetCurrency, an unknown ID logs a warning and returns 0 instead of throwing.
        /// </summary>
        public long GetDisplayValue(CurrencyID currencyID)
        {
            if (_displayValues == null)
            {
                Debug.LogWarning("[Currency.GetDisplayValue()] _displayValues is Null");
                return 0;
            }

            if (!_displayValues.ContainsKey(currencyID))
            {
                Debug.LogWarningFormat("[Currency.GetDisplayValue()] _displayValues does not contain CurrencyID \"{0}\"", currencyID);
                return 0;
            }

            return _displayValues[currencyID];
        }

        /// <summary>
        /// Shortcut through the cached _coins item with the same effect as SetCurrency for coins,
        /// including no PlayfabManager call.
        /// </summary>
        public void SetCoins(long amount, Vector3 position, bool save)
        {
            if (_coins != null)
            {
                long diffFromCurrent = amount - _coins.Value;
                _coins.Value = amount;
                _signalOnCurrencyChange.Dispatch(CurrencyID.Coins, amount, diffFromCurrent, position);
                _signalOnCoinsChange.Dispatch(amount, diffFromCurrent, position);
            }
            else
            {
                throw new Exception("Currency with ID Coins not available");
            }
        }

        public void SetCoins(long amount, Vector3 position)
        {
            SetCoins(amount, position, false);
        }

        public void SetCoins(long amount, bool save)
        {
            SetCoins(amount, default(Vector3), save);
        }

        public void SetCoins(long amount)
        {
            SetCoins(amount, default(Vector3), false);
        }

        /// <summary>
        /// Unlike AddCurrency, this calls PlayfabManager before the local value and the signals
        /// change.
        /// </summary>
        public void AddCoins(long amount, Vector3 position, bool save)
        {
            if (_coins != null)
            {
                PlayfabManager.Instance.AddCurrency("CN", (int)amount);
                long newAmount = _coins.Value + amount;
                _coins.Value = newAmount;
                _signalOnCurrencyChange.Dispatch(CurrencyID.Coins, newAmount, amount, position);
                _signalOnCoinsChange.Dispatch(newAmount, amount, position);
            }
            else
            {
                throw new Exception("Currency with ID Coins not available");
            }
        }

        public void AddCoins(long amount, Vector3 position)
        {
            AddCoins(amount, position, false);
        }

        public void AddCoins(long amount, bool save)
        {
            AddCoins(amount, default(Vector3), save);
        }

        public void AddCoins(long amount)
        {
            AddCoins(amount, default(Vector3), false);
        }

        /// <summary>
        /// Atentie NU SALVEAZA
        /// </summary>
        public long Coins
        {
            // -1 marks coins as not yet initialized, which a real balance of zero cannot be
            // mistaken for. The setter goes through SetCoins, which throws in that same state.
            get
            {
                if (_coins != null)
                {
                    return _coins.Value;
                }

                return -1;
            }

            set
            {
                SetCoins(value);
            }
        }

        /// <summary>
        /// Diamond counterpart of SetCoins; the balance and signals change, and PlayfabManager is
        /// not called.
        /// </summary>
        public void SetDiamonds(long amount, Vector3 position, bool save)
        {
            if (_diamonds != null)
            {
                long diffFromCurrent = amount - _diamonds.Value;
                _diamonds.Value = amount;
                _signalOnCurrencyChange.Dispatch(CurrencyID.Diamonds, amount, diffFromCurrent, position);
                _signalOnDiamondsChange.Dispatch(amount, diffFromCurrent, position);
            }
            else
            {
                throw new Exception("Currency with ID Diamonds not available");
            }
        }

        public void SetDiamonds(long amount, Vector3 position)
        {
            SetDiamonds(amount, position, false);
        }

        public void SetDiamonds(long amount, bool save)
        {
            SetDiamonds(amount, default(Vector3), save);
        }

        public void SetDiamonds(long amount)
        {
            SetDiamonds(amount, default(Vector3), false);
        }

        /// <summary>
        /// Clamps the stored balance at zero while the signals still report the requested change:
        /// 30 diamonds plus -50 stores 0 and dispatches (0, -50). Unlike AddCurrency for diamonds,
        /// nothing is sent to PlayfabManager.
        /// </summary>
        public void AddDiamonds(long amount, Vector3 position, bool save)
        {
            if (_diamonds != null)
            {
                long newAmount = _diamonds.Value + amount;
                newAmount = newAmount >= 0 ? newAmount : 0;
                _diamonds.Value = newAmount;

                _signalOnCurrencyChange.Dispatch(CurrencyID.Diamonds, newAmount, amount, position);
                _signalOnDiamondsChange.Dispatch(newAmount, amount, position);
            }
            else
            {
                throw new Exception("Currency with ID Diamonds not available");
            }
        }

        public void AddDiamonds(long amount, Vector3 position)
        {
            AddDiamonds(amount, position, false);
        }

        public void AddDiamonds(long amount, bool save)
        {
            AddDiamonds(amount, default(Vector3), save);
        }

        public void AddDiamonds(long amount)
        {
            AddDiamonds(amount, default(Vector3), false);
        }

        public long Diamonds
        {
            // Uses the same -1 convention as Coins when the diamonds item was never created.
            get
            {
                if (_diamonds != null)
                {
                    return _diamonds.Value;
                }

                return -1;
            }

            set
            {
                SetDiamonds(value);
            }
        }

        /// <summary>
        /// The keys are copied into a list first because the loop writes to _displayValues, which
        /// would break enumeration of the dictionary itself. Before initialization _displayValues
        /// is null and this throws.
        /// </summary>
        public void RefreshAllDisplayValues()
        {
            List<CurrencyID> keys = new List<CurrencyID>(_displayValues.Keys);
            foreach (CurrencyID key in keys)
            {
                long currentValue = GetCurrency(key);
                long oldValue = _displayValues[key];
                if (currentValue != oldValue)
                {
                    _displayValues[key] = currentValue;
                    SignalOnCurrencyDisplayValueChange.Dispatch(key, currentValue, currentValue - oldValue);
                }
            }
        }

        /// <summary>
        /// Single-currency form of the refresh; the dictionary indexer throws KeyNotFoundException
        /// for an ID that has no display value.
        /// </summary>
        public void RefreshDisplayValue(CurrencyID currencyID)
        {
            long currentValue = GetCurrency(currencyID);
            long oldValue = _displayValues[currencyID];
            if (currentValue != oldValue)
            {
                _displayValues[currencyID] = currentValue;
                SignalOnCurrencyDisplayValueChange.Dispatch(currencyID, currentValue, currentValue - oldValue);
            }
        }

        /// <summary>
        /// Before LoadBundles, bundles is null and this throws NullReferenceException; after it, an
        /// unknown ID returns null.
        /// </summary>
        public BundleInfo GetBundleInfo(string ID)
        {
            if (bundles.ContainsKey(ID))
            {
                return bundles[ID];
            }
            return null;
        }

        /// <summary>
        /// Expects a JSON object whose values are themselves objects with "VC" and "Value", for
        /// example {"RevivePrice": {"VC": "DM", "Value": 50}}. Unknown keys, non-object values and
        /// entries without both fields are dropped.
        /// </summary>
        public void SetPriceTitleData(string rawData)
        {
            var read = PlayFab.Json.JsonWrapper.DeserializeObject<PlayFab.Json.JsonObject>(rawData);
            prices = new Dictionary<PriceNames, CurrencyAmount>();
            foreach (var record in read)
            {
                var obj = record.Value as PlayFab.Json.JsonObject;
                if (PriceNamesAbbreviations.ContainsKey(record.Key) && obj != null)
                {
                    var currencyAmount = ParseCurrencyAmount(obj);
                    if (currencyAmount != null)
                    {
                        if (!PriceNamesAbbreviations.ContainsKey(record.Key))
                        {
                            Debug.LogError("Price not added, not define in PriceNames or PriceNamesAbbreviations : " + record.Key);
                            continue;
                        }
                        var name = PriceNamesAbbreviations[record.Key];

                        prices.Add(name, currencyAmount);
                    }
                }
            }
        }

        /// <summary>
        /// For {"VC": "DM", "Value": 50}, "DM" becomes "Diamond" through Instance.Abbreviations,
        /// then SaveIDtoID gives the ID, and the amount is 50. A missing field returns null, an
        /// unknown code throws KeyNotFoundException, and a non-string VC throws
        /// InvalidCastException.
        /// </summary>
        public static CurrencyAmount ParseCurrencyAmount(PlayFab.Json.JsonObject obj)
        {
            object VC, valueParse;
            if (obj.TryGetValue("VC", out VC) && obj.TryGetValue("Value", out valueParse))
            {
                string currencyCode = (string)VC;
                // Convert.ToInt32 accepts any numeric JSON type; fractional values round to the
                // nearest integer with ties to even, so 2.5 becomes 2.
                int value = Convert.ToInt32(valueParse);

                var currencyId = CurrencyUtils.SaveIDtoID(Instance.Abbreviations[currencyCode]);
                return CurrencyAmount.GetNew(currencyId, value);
            }
            return null;
        }

        /// <summary>
        /// Throws KeyNotFoundException when the title data did not contain this price, and
        /// NullReferenceException when SetPriceTitleData has never run.
        /// </summary>
        public static CurrencyAmount GetPrice(PriceNames priceName)
        {
            return Instance.prices[priceName];
        }

        /// <summary>
        /// Reverse lookup that scans the table twice; returns null when no key maps to priceName.
        /// </summary>
        public static string GetPriceNameAbbreviations(PriceNames priceName)
        {
            string s = null;
            if (Instance.PriceNamesAbbreviations.ContainsValue(priceName))
            {
                s = Instance.PriceNamesAbbreviations.FirstOrDefault(x => x.Value == priceName).Key;
            }
            return s;
        }

        /// <summary>
        /// Takes the name form, such as "Coin", and returns the server balance, or -1 when the name
        /// or the server value is missing.
        /// </summary>
        private long GetServerValue(string saveId)
        {
            if (!AbbreviationsRev.ContainsKey(saveId))
            {
                return -1;
            }

            string playfabName = AbbreviationsRev[saveId];
            var serverCurrencies = PlayfabManager.Currencies;
            if (serverCurrencies != null && serverCurrencies.ContainsKey(playfabName))
            {
                return serverCurrencies[playfabName];
            }
            return -1;
        }

        private long GetServerValue(CurrencyID currencyId)
        {
            string saveId = CurrencyUtils.IDToSaveID(currencyId);
            return GetServerValue(saveId);
        }

        /// <summary>
        /// Passed as the first argument when GetCurrencyDS creates the storage.
        /// </summary>
        protected abstract string GetDataStorageSaveName { get; }

        /// <summary>
        /// A subclass that overrides Awake has to call this or Initialize, or the object never
        /// registers or loads balances.
        /// </summary>
        protected virtual void Awake()
        {
            Initialize();
        }

        /// <summary>
        /// Registers the main instance before GetCurrencyDS, which may run InitCurrency right away.
        /// </summary>
        protected void Initialize()
        {
            if (SetAsMainInstance)
            {
                SetMainInstance();
            }
            GetCurrencyDS();
        }

        /// <summary>
        /// Rebuilds the bundle table from catalog items. Each item's Bundle is dereferenced without
        /// a check, so every item passed in needs one, and an exception partway leaves the table
        /// partly filled and _isLoaded unchanged.
        /// </summary>
        public void LoadBundles(List<PlayFab.ClientModels.CatalogItem> bundlItems)
        {
            if (bundles != null)
                bundles.Clear();
            else
                bundles = new Dictionary<string, BundleInfo>();

            foreach (var item in bundlItems)
            {
                var bundleInfo = new BundleInfo();
           
                //price
                bundleInfo.Init();
                // Price keys are server currency codes translated through Abbreviations; an
                // unknown code throws KeyNotFoundException.
                foreach (var record in item.VirtualCurrencyPrices)
                {
                    CurrencyAmount currencyAmount = null;
                   
                    var id = CurrencyUtils.SaveIDtoID(Abbreviations[record.Key]);
                    currencyAmount = CurrencyAmount.GetNew(id, record.Value);
                    bundleInfo.VirtualPrices.Add(currencyAmount);
                }

                //content
                if (item.Bundle.BundledVirtualCurrencies != null)
                    foreach (var record in item.Bundle.BundledVirtualCurrencies)
                    {
                        // Bundled currency codes go through the same Abbreviations and SaveIDtoID
                        // translation as the prices.
                        var nameVC = Abbreviations[record.Key];
                        var id = CurrencyUtils.SaveIDtoID(Abbreviations[record.Key]);
                        CurrencyAmount currencyAmount = CurrencyAmount.GetNew(id, record.Value);

                        bundleInfo.ContentCurrencies.Add(currencyAmount);
                    }

                if (item.Bundle.BundledItems != null)
                {
                    // Groups repeated item IDs into counts, for example [sword, sword, shield]
                    // gives sword 2 and shield 1.
                    var grouped = from p in item.Bundle.BundledItems
                                  group p by p into g
                                  select new { name = g.Key, count = g.Count() };

                    foreach (var record in grouped)
                    {
                        bundleInfo.ContentItems.Add(record.name, record.count);
                    }
                }

                if (item.CustomData != null)
                {
                    // CustomData must be a flat JSON object of string values to deserialize into
                    // this dictionary.
                    bundleInfo.CustomData = PlayFab.Json.JsonWrapper.DeserializeObject<Dictionary<string, string>>(item.CustomData);
                }

                // A duplicate ItemId makes Dictionary.Add throw ArgumentException after the
                // earlier items have been added.
                bundles.Add(item.ItemId, bundleInfo);
            }
            // Reached only when every catalog item loads without an exception.
            _isLoaded = true;
        }

        public void SetMainInstance()
        {
            _instance = this;
        }

        /// <summary>
        /// Only the first call creates the storage and starts loading the balances; later calls
        /// just return it. If the server currencies are already present InitCurrency runs now,
        /// otherwise it waits for SignalOnEverythingLoaded, and if no PlayfabManager exists yet
        /// this path never initializes them.
        /// </summary>
        private JSDataStorage<CurrencySO> GetCurrencyDS()
        {
            if (_currencyDS == null)
            {
                _currencyDS = new JSDataStorage<CurrencySO>(GetDataStorageSaveName, "mena", false);

                if (PlayfabManager.Currencies != null)
                {
                    InitCurrency();
                }
                else if (Singleton<PlayfabManager>.Instance != null)
                {
                    Singleton<PlayfabManager>.Instance.SignalOnEverythingLoaded.AddListener(InitCurrency);
                }
            }

            return _currencyDS;
        }
    }
}
