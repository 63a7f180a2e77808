/*
 * Picks which special offer pack to show and tracks the active one by its index in SpecialOffers.
 * GetNewActualOffer walks the packs in order. It skips bought packs, gates each one on multiplayer
 * matches played and on its conditions, and records and returns the first pack that passes. Two
 * timers drive the rest. When the special-offer timer runs, the active index is resolved from the
 * timer's parameter by offer ID; when it stops, the index is cleared to -1. When a period started
 * through SetPeriodTimer ends, server period data is reset and the card offers are cleared.
 * Purchases are stored in ApplicationData and expire one at a time, HoursToRefreshOffer hours
 * after the last-purchase timestamp.
 */
using System.Collections.Generic;
using System.Globalization;
using Assets.Scripts.Core.Dough.Rewarding;
using Assets.Scripts.Timers;
using Assets.Scripts.Windows;
using DorlaVia.Server.Playfab;
using DorlaVia.Timer;
using DorlaVia.Utils;
using TimerController = DorlaVia.Timer.TimerController;
using UnityEngine;
using strange.extensions.signal.impl;

namespace Assets.Scripts.Data.Offers {
    [CreateAssetMenu(fileName = "OC_IsOnGivenLevels", menuName = "DorlaVia/OfferConditions/Is on the given levels")]
    public class OC_IsOnGivenLevels : OfferCondition {
        /// <summary>
        /// Passes only when the matches-played count equals one of these values exactly, not when
        /// it reaches or exceeds one.
        /// </summary>
        public int[] Levels;

        private void Start() {
        }

        private void Update() {
        }

        public override bool CheckCondition() {
            for (int i = 0, imax = Levels.Length; i < imax; i++) {
                if (Levels[i] == GlobalData.StatsData.MatchesPlayedMultiplayer)
                    return true;
            }
            return false;
        }
    }

    public class OfferManager : Singleton<OfferManager> {
        #region SIGNALS
        private readonly Signal _signalOnUpdateOffers = new Signal();
        public Signal SignalOnUpdateOffers{
            get { return _signalOnUpdateOffers; }
        }
        private readonly Signal _signalOnOfferRefresh = new Signal();
        public Signal SignalOnOfferRefresh {
            get { return _signalOnOfferRefresh; }
        }
        #endregion SIGNALS
        #region Inspector

        public List<RewardPack> SpecialOffers;
        public List<string> BoughtOffersList;
        public List<CardOffer> cardOffers;
        public NewShopWindowController Shop;
        public SpecialOfferTimer SpecialOfferTimer;
        public bool RewardActive;
        public int HoursToRefreshOffer = 36;
        private bool _isPeriodSet;
        public TimerController PeriodTimer;
        #endregion

        #region Cards

        public List<int> BuyCardLimitsByRarity = new List<int>(new int[] { 100, 50, 10, 3 });

        #endregion Cards

        #region Properties

        public static SpecialOfferTimer SpecialOfferTimerRef {
            get { return Instance != null ? Instance.SpecialOfferTimer : null; }
        }

        public bool RewardTimerRunning {
            // True only while the special-offer timer is in the Running state.
            get { return SpecialOfferTimerRef.State == TimerController.TimerState.Running; }
        }

        public int ActiveOfferIndex { get; private set; }

        public static TimerController PeriodTimerRef {
            get { return Instance != null ? Instance.PeriodTimer : null; }
        }

        public void SetPeriodTimer(double seconds) {
            if (PeriodTimerRef != null) {
                // The flag makes a later Stopped state count as the end of a period. A Stopped
                // state before any SetPeriodTimer call is ignored.
                _isPeriodSet = true;
                PeriodTimerRef.StartTimer(seconds);
            }
        }

        private void OnPeriodStateChange(global::DorlaVia.Timer.TimerController.TimerState state) {
            if (state == global::DorlaVia.Timer.TimerController.TimerState.Stopped && _isPeriodSet) {
                PlayfabManager.Instance.ResetPlayerPeriodData();
                // At period end, server-side period data is reset before the card offers are
                // cleared and the refresh signal is sent.
                OfferRefresh();
            }
            if (state == global::DorlaVia.Timer.TimerController.TimerState.Running) {
                SetActualOfferID();
            }
        }
        #endregion


        #region MonoBehaviour
        private void OnEnable() {
            // Listeners are added on enable and removed in OnDisable, so re-enabling the component
            // does not register duplicates.
            SpecialOfferTimerRef.SignalOnTimerStateChange.AddListener(OnTimerStateChange);
            if (PeriodTimerRef)
                PeriodTimerRef.SignalOnTimerStateChange.AddListener(OnPeriodStateChange);
        }

        private void OnDisable() {
            if (SpecialOfferTimerRef != null)
                SpecialOfferTimerRef.SignalOnTimerStateChange.RemoveListener(OnTimerStateChange);
            if (PeriodTimerRef)
                PeriodTimer.SignalOnTimerStateChange.RemoveListener(OnPeriodStateChange);
        }
        #endregion

        private void OfferRefresh() {
            // An existing list is cleared in place, so holders of the same reference also see it
            // empty before the refresh signal goes out.
            if (cardOffers != null)
                cardOffers.Clear();
            else
                cardOffers = new List<CardOffer>();
            SignalOnOfferRefresh.Dispatch();
        }

        private void OnCardTimerStateChange(global::DorlaVia.Timer.TimerController.TimerState obj) {
            switch (obj) {
                case global::DorlaVia.Timer.TimerController.TimerState.Created:
                    break;
                case global::DorlaVia.Timer.TimerController.TimerState.Idle:
                    break;
                case global::DorlaVia.Timer.TimerController.TimerState.Stopped:
                    break;
                case global::DorlaVia.Timer.TimerController.TimerState.Running:
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException("newState");
            }
        }

        private void Start() {
        }

        public RewardPack GetActualOffer() {
            // An offer is returned only when an index is set and the offer timer is running;
            // otherwise the result is null.
            if (ActiveOfferIndex != -1 && SpecialOfferTimer.State == TimerController.TimerState.Running)
                return SpecialOffers[ActiveOfferIndex];
            return null;
        }

        public RewardPack GetNewActualOffer() {
            // Expired purchases are pruned first, so a pack whose purchase just expired can
            // qualify in this same pass.
            CheckLastBuyTimestamp();
            for (var i = 0; i < SpecialOffers.Count; i++) {
                var Offer = SpecialOffers[i];
                if (Offer == null)
                    continue;
                var timeToShowPack = false;
                var otherConditionMet = false;

                // The bought list is read from ApplicationData, not from this component's
                // BoughtOffersList field.
                if (GlobalData.ApplicationData.BoughtOffersList.Contains(Offer.ID))
                    continue;

                if (GlobalData.StatsData.MatchesPlayedMultiplayer < Offer.ShowAfterMatchesPlayed)
                    continue;

                // Example with ShowAfterMatchesPlayed 5: at exactly 5 matches the pack is due
                // whatever its level conditions are. At 6 or more it is due only if it has level
                // conditions and all of them pass. A pack with no level conditions is never due
                // after match 5.
                if (GlobalData.StatsData.MatchesPlayedMultiplayer == Offer.ShowAfterMatchesPlayed)
                    timeToShowPack = true;

                if (Offer.LevelConditions.Length > 0 && !timeToShowPack)
                    timeToShowPack = ConditionsOK(Offer.LevelConditions);
                if (!timeToShowPack)
                    continue;

                // Every other condition must pass; an empty array requires none.
                if (Offer.OtherConditions.Length > 0) {
                    otherConditionMet = ConditionsOK(Offer.OtherConditions);
                    if (!otherConditionMet)
                        continue;
                }

                // The first qualifying pack in list order wins, so order in SpecialOffers sets
                // priority.
                ActiveOfferIndex = i;
                return Offer;
            }

            return null;
        }

        public void AddLastBoughtTimestamp(bool save) {
            var dt = System.DateTime.Now.ToUniversalTime();
            // The UTC time is stored in a fixed invariant format that CheckLastBuyTimestamp parses
            // with ParseExact, so the two format strings must stay identical.
            GlobalData.ApplicationData.LastOfferBoughtDT = dt.ToString("MM/dd/yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture);
            if (save)
                GlobalData.ApplicationDS.Save();
        }

        private bool ConditionsOK(OfferCondition[] conditionArray) {
            // Short-circuits on the first failing condition, and an empty array passes.
            for (int i = 0, imax = conditionArray.Length; i < imax; i++) {
                if (!conditionArray[i].CheckCondition())
                    return false;
            }

            return true;
        }

        private void SetActualOfferID() {
            var timerParam = SpecialOfferTimerRef.TimerParam;
            // The active offer is the first pack whose ID equals the timer parameter; with no
            // match the index becomes -1.
            for (int i = 0; i < SpecialOffers.Count; i++) {
                var offer = SpecialOffers[i];
                if (offer == null)
                    continue;

                if (offer.ID == timerParam) {
                    ActiveOfferIndex = i;
                    return;
                }
            }
            ActiveOfferIndex = -1;
        }

        private void CheckLastBuyTimestamp() {
            // Removes only the last bought entry per call. If others remain, the timestamp
            // restarts at now, so each remaining purchase waits another full period. Example with
            // 36 hours and two purchases: the last expires after 36 hours, and the other after 36
            // more.
            if (GlobalData.ApplicationData.BoughtOffersList.Count < 1)
                return;
            if (!string.IsNullOrEmpty(GlobalData.ApplicationData.LastOfferBoughtDT)) {
                var dt = System.DateTime.ParseExact(GlobalData.ApplicationData.LastOfferBoughtDT, "MM/dd/yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture);
                // Both sides are in UTC, matching how AddLastBoughtTimestamp writes the value.
                if (dt.AddHours(HoursToRefreshOffer) < System.DateTime.Now.ToUniversalTime()) {
                    GlobalData.ApplicationData.BoughtOffersList.RemoveAt(GlobalData.ApplicationData.BoughtOffersList.Count - 1);
                    if (GlobalData.ApplicationData.BoughtOffersList.Count > 0)
                        AddLastBoughtTimestamp(true);
                    else
                        GlobalData.ApplicationData.LastOfferBoughtDT = string.Empty;
                    GlobalData.ApplicationDS.Save();
                }
            }
        }

        private void OnTimerStateChange(TimerController.TimerState newState) {
            switch (newState) {
                case global::DorlaVia.Timer.TimerController.TimerState.Created:
                    break;
                case global::DorlaVia.Timer.TimerController.TimerState.Idle:
                    break;
                case global::DorlaVia.Timer.TimerController.TimerState.Stopped:
                    // A stopped offer timer clears the active offer, so GetActualOffer then
                    // returns null.
                    ActiveOfferIndex = -1;
                    break;
                case global::DorlaVia.Timer.TimerController.TimerState.Running:
                    SetActualOfferID();
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException("newState");
            }
        }

        internal void SetCardOffer(List<CardOffer> offers) {
            cardOffers = offers;
            // The list is stored even when null or empty, but the refresh signal fires only when
            // it has entries.
            if (cardOffers != null && cardOffers.Count > 0)
                SignalOnOfferRefresh.Dispatch();
        }
    }

}
