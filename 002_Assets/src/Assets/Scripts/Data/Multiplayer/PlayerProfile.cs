/*
 * Tracks a player's experience and derives the level from the shared static threshold table
 * XPOnLevel. It dispatches signals when XP changes or the level rises. Setting XP recalculates the
 * level and queues every level gained in a pending list, which callers read and clear one level at
 * a time. LoadXP restores XP and level without signals or queuing. The class also holds streak
 * counters, a league index computed on first read, and per-level currency rewards.
 */
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Playfab.Data;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Data.Multiplayer {
    public class PlayerProfile {
        /// <summary>
        /// Player kinds by their older names; the values are those of OpponentType.
        /// </summary>
        public static class Types {
            public const OpponentType BOSS = OpponentType.Boss;
        }

        #region XPPerLevel
        /// <summary>
        /// XPOnLevel[i] is the minimum XP for level i + 1, so it must be ascending. It must be
        /// assigned before any level method runs, because CalcLevel and the min/max/progress
        /// helpers index it directly.
        /// </summary>
        public static int[] XPOnLevel { get; set; }

        #endregion

        #region XPSignals

        private readonly Signal<int> _signalOnXPChanged = new Signal<int>();
        private readonly Signal<int> _signalOnLevelChanged = new Signal<int>();

        #endregion
        public ProfileLvlUpRew[] LevelUpReward;
        public int XP {
            get { return _xp; }
            set {
                // The level is recalculated before the XP signal, so a level-up signal fires first
                // and XP listeners already see the new Level.
                _xp = value;
                ReCalcLevel();
                if (SignalOnXPChanged != null)
                    SignalOnXPChanged.Dispatch(value);
            }
        }

        public int Level { get {return _level;} }

        public int WinningStreak;
        public int LosingStreak;
        public int LastKilledBoss = -1;
        private int _xp;
        private int _level = 1;
        /// <summary>
        /// Levels reached through the XP setter and not yet acknowledged through SubscribeLevel.
        /// The list is created on first level-up, so null means none are pending.
        /// </summary>
        private List<int> _unsubscribeLevelsUp;

        internal bool IsUnlockedSwitch() {
            return Level >= GlobalData.ApplicationDataLoaded.SwitchUnlockLevel;
        }

        public Signal<int> SignalOnXPChanged {
            get { return _signalOnXPChanged; }
        }

        public Signal<int> SignalOnLevelChanged {
            get { return _signalOnLevelChanged; }
        }

        #region PURCHASE

        public uint ValueToDateInUSD { get; set; }

        #endregion

        #region M_LEAGUES

        private int _actualLeague = -1;

        public int ActualLeague {
            get {
                // -1 means not computed yet, so the first read derives the league from the crown
                // count held by PlayfabManager.
                if (_actualLeague == -1)
                    SetLeague(global::DorlaVia.Utils.Singleton<global::DorlaVia.Server.Playfab.PlayfabManager>.Instance.Crowns);
                return _actualLeague;
            }
            set { _actualLeague = value; }
        }

        #endregion

        public static int GetLevelByXP(int xp) {
            return CalcLevel(xp);
        }

        public int GetMinXPAtLevel(int lvl) {
            // Level 0 has a floor of 0. Otherwise level n starts at XPOnLevel[n - 1], so level 1
            // starts at XPOnLevel[0].
            return lvl > 0 ? XPOnLevel[lvl - 1] : 0;
        }

        public int GetMaxXPAtLevel(int lvl) {
            // Levels at or past the end of the table have no ceiling and report int.MaxValue.
            return (lvl < XPOnLevel.Length) ? (XPOnLevel[lvl]) : int.MaxValue;
        }

        public float GetProgressInLevel() {
            if (_level >= XPOnLevel.Length)
                return 1;
            // Example: with thresholds {0, 100, 250}, level 2 and XP 175, the progress is (175 -
            // 100) / (250 - 100) = 0.5. At the last level the method returns 1.
            return ((float)XP - XPOnLevel[_level-1]) / (XPOnLevel[_level] - XPOnLevel[_level-1]);
        }

        public CurrencyAmount[] GetLevelReward(int lvl) {
            // Scaling starts at level 3, because levels 1 and 2 both clamp to 0 and pay Base
            // alone. Example: level 5 with Base 10 and Increment 4 gives 10 + 3 * 4 = 22.
            lvl = Mathf.Max(lvl - 2, 0);
            var amounts = new CurrencyAmount[LevelUpReward.Length];
            for (var i = 0; i < LevelUpReward.Length; i++) {
                var currencyAmount = LevelUpReward[i];

                // VC is used as a currency abbreviation key into Currency's lookup table, so an
                // unknown abbreviation fails the lookup.
                amounts[i] = new CurrencyAmount(Currency.Instance.AbbreviationToCurrencyID[currencyAmount.VC], (long)(currencyAmount.Base + lvl*currencyAmount.Increment));
            }

            return amounts;
        }

        /// <summary>
        /// Unlike the XP setter, this fires no signals, queues no pending levels and can lower the
        /// level.
        /// </summary>
        public void LoadXP(int XP) {
            _xp = XP;
            _level = CalcLevel();
        }

        private void ReCalcLevel() {
            var level = CalcLevel();
            // Levels only rise here; lowering XP through the setter leaves _level unchanged.
            if (level > _level) {
                if (_unsubscribeLevelsUp == null) {
                    _unsubscribeLevelsUp = new List<int>();
                }
                // Example: going from level 2 to level 5 queues 3, 4 and 5, but only one level
                // signal is sent, carrying 5.
                for (var i = 1; i <= level - _level; i++) {
                    _unsubscribeLevelsUp.Add(_level + i);
                }
                _level = level;
                SignalOnLevelChanged.Dispatch(_level);
            }
        }

        internal void SetLeague(int crowns) {
            _actualLeague = MultiplayerLeaguesManager.Instance.GetLeagueIndexByCrowns(crowns) + 1;
        }

        private int CalcLevel() {
            return CalcLevel(_xp);
        }

        /// <summary>
        /// Counts how many leading thresholds are met and stops at the first unmet one. With {0,
        /// 100, 250}, XP 120 gives 2, and XP below XPOnLevel[0] gives 0.
        /// </summary>
        private static int CalcLevel(int xp) {
            var level = 0;
            for (var i = 0; i < XPOnLevel.Length; i++) {
                if (xp >= XPOnLevel[i]) {
                    level = i + 1;
                }
                else
                    break;
            }
            return level;
        }

        /// <summary>
        /// Returns the oldest pending level, or -1 when none is pending.
        /// </summary>
        public int FirstUnsubscribeLevel() {
            if (_unsubscribeLevelsUp != null && _unsubscribeLevelsUp.Count > 0) {
                return _unsubscribeLevelsUp[0];
            }
            return -1;
        }

        public int NumUnsubscribeLevels() {
            if (_unsubscribeLevelsUp != null)
                return _unsubscribeLevelsUp.Count;
            return 0;
        }

        /// <summary>
        /// Acknowledges a pending level by removing one occurrence of it. Returns false if it was
        /// not pending.
        /// </summary>
        public bool SubscribeLevel(int level) {
            if (_unsubscribeLevelsUp != null)
                return _unsubscribeLevelsUp.Remove(level);
            return false;
        }
    }

    /// <summary>
    /// One reward row per currency. Base is paid at levels 1 and 2, and Increment is added for each
    /// level above 2.
    /// </summary>
    public class ProfileLvlUpRew {
        public string VC;
        public int Base;
        public int Increment;
    }
}
