/*
 * Runs a cycling daily reward gated by a timer. The saved DailyRewardIndex picks the entry from
 * DailyRewards and wraps to 0 whenever it is past the end of the array. Claiming grants the
 * reward, advances and saves the index, and restarts the timer using ResetHour. The timer's state
 * signal drives Claimable, whose changes are broadcast only when the value actually flips.
 * OnEnable subscribes first, starts the initial timer if the timer is disabled, then syncs from
 * the current state.
 */
using System;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using Assets.Scripts.Managers;
using Assets.Scripts.Utils.Firebase;
using DorlaVia.Server.Playfab;
using DorlaVia.Timer;
using DorlaVia.Utils;
using PlayFab.ClientModels;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Mobile
{
    public class DailyRewardsManager : MonoBehaviour
    {
        public int ResetHour;
        /// <summary>
        /// Used only when DailyTimer is Disabled at enable; zero or less marks the reward claimable
        /// at once. The sync that follows restarts the timer if it still reports Disabled.
        /// </summary>
        public float InitialTimerDuration = 15 * 60;//15 min
        public CurrencyAmount[] DailyRewards;
        public TimerController DailyTimer;
        bool _claimable;

        private Signal<bool> _onClaimStateChangeSignal = new Signal<bool>();

        public bool Claimable
        {
            get { return _claimable; }
            private set
            {
                // Listeners hear only real flips, never a repeat of the same value.
                if (_claimable != value)
                {
                    _claimable = value;
                    _onClaimStateChangeSignal.Dispatch(_claimable);
                }
            }
        }

        public bool CurrentRewardIsChest
        {
            get
            {
                var index = GlobalData.ApplicationData.DailyRewardIndex;
                // The same wrap as in ClaimReward; an empty DailyRewards array makes this and
                // CurrentReward throw.
                if (index >= DailyRewards.Length)
                {
                    index = 0;
                }
                var currentReward = DailyRewards[index].ID;
                return IsChest(currentReward);
            }
        }

        public CurrencyAmount CurrentReward
        {
            get
            {
                var index = GlobalData.ApplicationData.DailyRewardIndex;
                if (index >= DailyRewards.Length)
                {
                    index = 0;
                }

                return DailyRewards[index];
            }
        }

        public Signal<bool> OnClaimStateChangeSignal
        {
            get { return _onClaimStateChangeSignal; }
        }

        void Start()
        {
            if (GlobalData.ApplicationData.DailyRewardIndex >= DailyRewards.Length)
            {
                GlobalData.ApplicationData.DailyRewardIndex = 0;
                GlobalData.ApplicationDS.Save();
            }
        }

        void OnEnable()
        {
            // Subscribing before the restart below lets any state signal raised by that restart
            // reach OnTimerStateChange.
            DailyTimer.SignalOnTimerStateChange.AddListener(OnTimerStateChange);

            if (DailyTimer.State == TimerController.TimerState.Disabled)
            {
                if (InitialTimerDuration > 0)
                {
                    RestartTimer(InitialTimerDuration);
                    Claimable = false;
                }
                else
                {
                    Claimable = true;
                }
            }
            
            OnTimerStateChange(DailyTimer.State);
        }
        
        void OnDisable()
        {
            DailyTimer.SignalOnTimerStateChange.RemoveListener(OnTimerStateChange);
        }

        /// <summary>
        /// Returns false without granting when not claimable, but still saves the wrapped index in
        /// that case. PlayFab receives the base amount and the doubled flag before any local coin
        /// multiplier. Chests are not added locally. Example: 100 coins with multiplier 2 adds 200
        /// locally, or 400 when doubled, since it is added twice.
        /// </summary>
        public bool ClaimReward(bool bDoubled = false)
        {
            var currentIndex = GlobalData.ApplicationData.DailyRewardIndex;
            if (currentIndex >= DailyRewards.Length)
            {
                currentIndex = 0;
            }
            
            if (Claimable)
            {
                var currencyAmount = DailyRewards[currentIndex];


                Singleton<PlayfabManager>.Instance.ClaimDailyReward(currentIndex, currencyAmount.ID,
                    (int) currencyAmount.Value, bDoubled);


                if (!CurrentRewardIsChest)
                {
                    if (currencyAmount.ID == CurrencyID.Coins && GlobalData.ApplicationData.CoinsMultiplier > 1)
                    {
                        currencyAmount = new CurrencyAmount(currencyAmount.ID,
                            currencyAmount.Value * GlobalData.ApplicationData.CoinsMultiplier);
                    }

                    if (bDoubled)
                    {
                        Core.Dough.Currency.Instance.AddCurrencyLocal(currencyAmount);
                    }

                    Core.Dough.Currency.Instance.AddCurrencyLocal(currencyAmount);
                }

                if (bDoubled)
                {
                    FirebaseManager.LogVideoAdWatch(FirebaseManager.VideoAdWatchContext.DailyRewardDouble);
                }

                currentIndex++;
                // With 7 rewards, claiming at index 6 sets the next index to 0.
                if (currentIndex >= DailyRewards.Length)
                {
                    currentIndex = 0;
                }

                GlobalData.ApplicationData.DailyRewardIndex = currentIndex;
                GlobalData.ApplicationData.DailyRewardAllTimeIndex++;
                RestartTimer();
                // The claim time is stored after the timer restart and saved together with the new
                // index.
                GlobalData.ApplicationData.DailyRewardOpenedTicks = Singleton<TimerManager>.Instance.tm.GetCurrentTicks();
                GlobalData.ApplicationDS.Save();
                
                return true;
            }
            else
            {
                if (GlobalData.ApplicationData.DailyRewardIndex != currentIndex)
                {
                    GlobalData.ApplicationData.DailyRewardIndex = currentIndex;
                    GlobalData.ApplicationDS.Save();
                }
            }

            return false;
        }


        /// <summary>
        /// A timer without an ID locks the reward just as Running does; only an expired timer unlocks
        /// it.
        /// </summary>
        private void OnTimerStateChange(TimerController.TimerState state)
        {
            switch (state)
            {
                case TimerController.TimerState.NeverRan:
                case TimerController.TimerState.Running:
                    Claimable = false;
                    break;
                case TimerController.TimerState.Disabled:
                    // A disabled timer is restarted toward the reset hour and Claimable is left as
                    // it was; any unknown state throws.
                    RestartTimer();
                    break;
                case TimerController.TimerState.Expired:
                    Claimable = true;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("state");
            }
        }


        private void RestartTimer()
        {
            // The timer length comes from ResetHour through TimerUtils, unlike the overload below,
            // which takes explicit seconds.
            DailyTimer.StartTimer(global::DorlaVia.Timer.TimerUtils.GetExpirationDurationForUtcHour(ResetHour));
        }

        public void RestartTimer(float seconds)
        {
            DailyTimer.StartTimer(seconds);
        }


        public bool IsChest(CurrencyID id)
        {
            // Chests are the IDs in two inclusive enum ranges, E through G and ChestSilver through
            // ChestDiamond. This relies on the enum's numeric order, so an ID added inside either
            // range counts as a chest.
            return (((int) id >= (int) CurrencyID.E && (int) id <= (int) CurrencyID.G) ||
                    ((int) id >= (int) CurrencyID.ChestSilver && (int) id <= (int) CurrencyID.ChestDiamond));
        }
    }
}
