/*
 * Keeps a piggy bank balance that grows as the player spends coins and is capped by the current
 * tier's capacity. The balance lives in the campaign global data and is saved on each change. Tier
 * limits come from TierIDs and TierDefinitions, with fixed fallbacks when no definition is found.
 * Enabling the component trims the stored balance and starts listening to coin changes. Each spend
 * is scaled by a balance-dependent multiplier, capped by MaxAdd and Capacity, and announced
 * through signals, while Claim resets the balance to the tier's initial deposit.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using Assets.Scripts.Utils.Firebase;
using DorlaVia.Saving;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Objects
{
    public class PiggyBankManager : Singleton<PiggyBankManager>
    {
        /// <summary>
        /// The max multiplier applies at an empty bank. The min multiplier applies once the balance
        /// reaches _ratioLowestBalanceWithMinIncome of Capacity, and IncomeMultiplier blends
        /// between the two.
        /// </summary>
        [Tooltip("Initial rate at which the piggy bank gets coins (percentage of coins received from matches, shop, ...)")]
        [SerializeField]
        private float _maxIncomeMultiplier = 2;
        [Tooltip("Eventual rate at which the piggy bank gets coins (percentage of coins received from matches, shop, ...)")]
        [SerializeField]
        private float _minIncomeMultiplier = 1;
        [SerializeField, Range(0, 1)]
        private float _ratioLowestBalanceWithMinIncome = 0.8f;

        // Config
        public List<string> TierIDs;
        public Dictionary<string, PiggyBankTierDefinition> TierDefinitions;

        // Data
        public uint DataVersion;
        public System.DateTime? CreationTime;
        private int _purchasedBalance;
        private int _currentTier;

        /// <summary>
        /// Setting a different tier fires SignalOnPiggyBankTierChanged and then trims Balance to
        /// the new tier's capacity, so moving to a smaller tier can drop coins.
        /// </summary>
        public int CurrentTier
        {
            get { return _currentTier; }

            set
            {
                bool changed = value != _currentTier;

                _currentTier = value;

                if (changed)
                {
                    SignalOnPiggyBankTierChanged.Dispatch(value);
                    PiggyBankTierDefinition currentTierDef = CurrentTierDefinition;
                    int capacity = currentTierDef != null ? currentTierDef.Capacity : Capacity;
                    if (Balance > capacity)
                        Balance = capacity;
                }
            }
        }
        /// <summary>
        /// Returns null when either config collection is missing or the current ID has no entry,
        /// and the properties below then fall back to their hard-coded values.
        /// </summary>
        public PiggyBankTierDefinition CurrentTierDefinition
        {
            get
            {
                if (TierDefinitions == null || TierIDs == null)
                    return null;

                string curTierID = CurrentTierID;
                if (!TierDefinitions.ContainsKey(curTierID))
                    return null;

                return TierDefinitions[curTierID];
            }
        }

        /// <summary>
        /// CurrentTier is used as a direct index, so a tier outside the range of TierIDs throws
        /// instead of returning null.
        /// </summary>
        public string CurrentTierID
        {
            get
            {
                if (TierIDs == null)
                    return null;

                return TierIDs[CurrentTier];
            }
        }

        public int InitialDeposit
        {
            get
            {
                var curTierDef = CurrentTierDefinition;
                return curTierDef != null ? curTierDef.InitialDeposit : 1000;
            }
        }

        public int Capacity
        {
            get
            {
                var curTierDef = CurrentTierDefinition;
                return curTierDef != null ? curTierDef.Capacity : 20000;
            }
        }

        public int MaxAdd
        {
            get
            {
                var curTierDef = CurrentTierDefinition;
                return curTierDef != null ? curTierDef.MaxAdd : 2000;
            }
        }

        public bool IsFull
        {
            get { return Balance >= Capacity; }
        }

        public int FreeUsesRemaining
        {
            get { return CurrentTier == 0 ? 1 : 0; }
        }

        /// <summary>
        /// Writing the same value neither stores nor saves. No signal is raised here, so callers
        /// dispatch SignalOnPiggyBankBalanceChanged themselves.
        /// </summary>
        public int Balance
        {
            get { return GlobalData.CampaignGlobalData.PiggyBankBalance; }

            set
            {
                if (value != GlobalData.CampaignGlobalData.PiggyBankBalance)
                {
                    GlobalData.CampaignGlobalData.PiggyBankBalance = value;
                    GlobalData.CampaignGlobalDS.Save();
                }
            }
        }

        public int FeedAmount = 100;

        private int _suppressed = 0;
        [SerializeField]
        private int[] _ignoreWindows = null;
        [SerializeField]
        private int[] _doNotShowPiggyBankInWindows = null;

        /// <summary>
        /// Counts nested suppressions: each true adds one and each false removes one, so spending
        /// feeds the bank again only after every suppressor has released. A false without a
        /// matching true logs an error.
        /// </summary>
        public bool IsSupressedSemaphor
        {
            get { return _suppressed > 0; }
            set
            {
                if (value)
                    _suppressed++;
                else
                {
                    if (_suppressed <= 0)
                        Debug.LogError("PiggyBank: Setting PiggyBank to not suppressed without first setting it to suppressed.", null);

                    _suppressed--;
                }
            }
        }

        // ~~~~~~~~~~~~ HUD stuff ~~~~~~~~~~~~~~~~~~
        public GameObject PiggyBankButtonPrefab;

        // ~~~~~ Internals ~~~~~~~~~~
        private readonly Signal<bool> _signalOnPiggyBankFull = new Signal<bool>();
        private readonly Signal<int, int> _signalOnPiggyBankBalanceChanged = new Signal<int, int>();
        private readonly Signal<int> _signalOnPiggyBankTierChanged = new Signal<int>();

        /// <summary>
        /// Lerp clamps t to 0..1, so the multiplier falls linearly as the balance rises and stays
        /// at the minimum beyond the ratio. With 2 and 1, ratio 0.8 and capacity 20000, a balance
        /// of 8000 gives t = 8000 / 16000 = 0.5 and a multiplier of 1.5.
        /// </summary>
        float IncomeMultiplier
        {
            get
            {
                float t = Balance / (_ratioLowestBalanceWithMinIncome * Capacity);
                return Mathf.Lerp(_maxIncomeMultiplier, _minIncomeMultiplier, t);
            }
        }

        public Signal<bool> SignalOnPiggyBankFull
        {
            get { return _signalOnPiggyBankFull; }
        }
        public Signal<int, int> SignalOnPiggyBankBalanceChanged
        {
            get { return _signalOnPiggyBankBalanceChanged; }
        }
        public Signal<int> SignalOnPiggyBankTierChanged
        {
            get { return _signalOnPiggyBankTierChanged; }
        }

        // ~~~~~~~~~~~ Methods ~~~~~~~~~~~~

        void OnEnable()
        {
            // The saved balance may exceed the capacity of the tier now in effect, so it is
            // trimmed before coins flow in.
            if (Balance > Capacity)
                Balance = Capacity;

            Currency.Instance.SignalOnCoinsChange.AddListener(OnCoinsChanged);
        }

        void OnDisable()
        {
            if (Currency.Instance != null)
                Currency.Instance.SignalOnCoinsChange.RemoveListener(OnCoinsChanged);
        }

        /// <summary>
        /// Scales a spend by IncomeMultiplier before the exact add, so at 1.5 a spend of 300
        /// becomes 450, which AddCoinsExact may still cap.
        /// </summary>
        public void AddCoinsLimited(int amount, bool shouldCommitImmediately = true)
        {
            AddCoinsExact(Mathf.RoundToInt(IncomeMultiplier * amount));
        }

        public void AddCoinsExact(int amount, bool shouldCommitImmediately = true)
        {
            if (amount < 0)
                return;

            amount = Mathf.Min(amount, MaxAdd);

            bool filled = false;

            int oldBalance = Balance;
            int newBalance = Balance + amount;
            // filled is set only when the sum overshoots Capacity. Landing exactly on Capacity
            // fires no full signal, while adding to a bank that is already full fires it again.
            if (newBalance > Capacity)
            {
                newBalance = Capacity;
                filled = true;
            }

            Balance = newBalance;
            _signalOnPiggyBankBalanceChanged.Dispatch(newBalance, oldBalance);

            if (filled)
            {
                _signalOnPiggyBankFull.Dispatch(IsFull);

                if (CreationTime.HasValue)
                {
                    // For example, 26.4567 hours becomes 2645.67, which rounds to 2646 and divides
                    // back to 26.46.
                    double hoursToFill = (System.DateTime.UtcNow - CreationTime.Value).TotalHours;

                    // round to two decimals and make it a float for better readability
                    float hoursToFillFloat = Mathf.Round(System.Convert.ToSingle(hoursToFill * 100)) / 100;

                    FirebaseManager.LogPiggyBankFilled(CurrentTierID, hoursToFillFloat);
                }
            }
        }

        public void FeedWithVideo()
        {
            FirebaseManager.LogVideoAdWatch(FirebaseManager.VideoAdWatchContext.PiggyFeed);
            AddCoinsExact(FeedAmount);
            PlayfabManager.Instance.PigVideoCompleted();
        }

        /// <summary>
        /// Reports the current balance to analytics and the server claim, leaving the local balance
        /// as it is until Claim resets it.
        /// </summary>
        public void GetFreePiggy()
        {
            FirebaseManager.LogPiggyBankOpen(Balance, false, CurrentTierID);
            PlayfabManager.Instance.ClaimPiggyBank(Balance);
        }

        public void Claim()
        {
            ResetToInitialValue();
        }

        void ResetToInitialValue()
        {
            // Setting Balance fires no balance signal, so only the full signal with false tells
            // listeners the bank was reset.
            Balance = InitialDeposit;
            SignalOnPiggyBankFull.Dispatch(false);
        }

        void OnCoinsChanged(long balance, long difference, Vector3 pos)
        {
            // Only spending, a negative difference, feeds the bank, so a change of -300 calls
            // AddCoinsLimited(300). Convert.ToInt32 throws if the difference falls outside the int
            // range.
            if (difference < 0 && !IsSupressedSemaphor)
                AddCoinsLimited(Mathf.Abs(System.Convert.ToInt32(difference)));
        }
    }
}
