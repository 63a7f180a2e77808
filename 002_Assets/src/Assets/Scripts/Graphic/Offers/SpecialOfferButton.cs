/*
 * Shows the special-offer button and its countdown while the local special-offer timer or a server
 * special-offer timer is running, and only once more than three matches have been played. The
 * countdown follows whichever timer ends sooner. It subscribes to the local timer by default, and
 * AssignServerOfferTimer moves the text to the first available server offer's timer when that one
 * ends earlier or the local timer is not running. Timer state changes hide the button when neither
 * timer runs, and otherwise rebuild the subscriptions. OnDisable drops every listener, so each
 * OnEnable registers them again.
 */
using System;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Playfab;
using static Assets.Scripts.Playfab.ServerSpecialOfferManager;
using Assets.Scripts.Windows;
using DorlaVia.Timer;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Timers;

namespace Assets.Scripts.Graphic.Offers
{
    public class SpecialOfferButton : MonoBehaviour
    {
        public Button OfferButton;
        public TextMeshProUGUI TimeText;
        /// <summary>
        /// Prevents adding the click listener twice. It is cleared in OnDisable so the next enable
        /// adds it again.
        /// </summary>
        private bool _listenerRegistered = false;
        private bool _buttonClicked = false;
        private TimerController _assignedServerOfferTimer;

        private void OnEnable()
        {
            // For example, with 3 matches played the button hides even while a timer runs. At 4 it
            // can show.
            if ((OfferManager.SpecialOfferTimerRef.State != TimerController.TimerState.Running &&
                 !PSLTimerManager.ServerSpecialOfferTimersRef.TimerRunning) ||
                GlobalData.StatsData.MatchesPlayedTotal <= 3)
            {
                gameObject.SetActive(false);
                return;
            }

            _buttonClicked = false;

            if (OfferButton != null && !_listenerRegistered)
            {
                _listenerRegistered = true;
                OfferButton.onClick.AddListener(OnOfferClick);
            }

            if (OfferManager.SpecialOfferTimerRef) {
                OfferManager.SpecialOfferTimerRef.SignalOnTimerStateChange.AddListener(OnTimerStateChange);
            }

            if(OfferManager.SpecialOfferTimerRef) 
                OfferManager.SpecialOfferTimerRef.SignalOnTimeChange.AddListener(UpdateTime);

            // The server timer is handled last, so it can take over the countdown from the local
            // time listener added just above.
            if (PSLTimerManager.ServerSpecialOfferTimersRef.TimerRunning)
                AssignServerOfferTimer();
        }

        private void AssignServerOfferTimer()
        {
            // Always uses the first entry of AvailableOffers, so that list must be non-empty
            // whenever a server timer is running.
            _assignedServerOfferTimer = PSLTimerManager.ServerSpecialOfferTimersRef.GetRunningTimerWithID(Singleton<ServerSpecialOfferManager>.Instance.AvailableOffers[0].ID);

            if (_assignedServerOfferTimer != null)
            {
                // For example, a server offer with 600 s left against a local timer with 3600 s
                // makes the text follow the server timer, and the local time listener is removed.
                if (_assignedServerOfferTimer.GetRemainingTimeInSeconds() < OfferManager.SpecialOfferTimerRef.GetRemainingTimeInSeconds() ||
                    OfferManager.SpecialOfferTimerRef.State != TimerController.TimerState.Running)
                {
                    _assignedServerOfferTimer.SignalOnTimeChange.AddListener(UpdateTime);
                    if (OfferManager.SpecialOfferTimerRef)
                        OfferManager.SpecialOfferTimerRef.SignalOnTimeChange.RemoveListener(UpdateTime);
                }

                // State changes are watched on the server timer whichever timer drives the text.
                _assignedServerOfferTimer.SignalOnTimerStateChange.AddListener(OnTimerStateChange);
            }
        }

        private void OnDisable()
        {
            _listenerRegistered = false;

            if (OfferButton != null)
                OfferButton.onClick.RemoveListener(OnOfferClick);

            if (OfferManager.SpecialOfferTimerRef != null) {
                OfferManager.SpecialOfferTimerRef.SignalOnTimerStateChange
                    .RemoveListener(OnTimerStateChange);
                OfferManager.SpecialOfferTimerRef.SignalOnTimeChange.RemoveListener(UpdateTime);
            }

            // Only the server timer last assigned is detached. The reference itself is kept.
            RemoveServerOfferTimerListeners();
        }

        /// <summary>
        /// Only the local timer decides visibility here, so a running server timer alone does not
        /// keep the button shown.
        /// </summary>
        public void AfterShowCallback()
        {
            _buttonClicked = false;
            if (OfferManager.SpecialOfferTimerRef.State != TimerController.TimerState.Running)
                gameObject.SetActive(false);
            else
                gameObject.SetActive(true);
        }

        private void RemoveServerOfferTimerListeners()
        {
            if (_assignedServerOfferTimer != null)
            {
                _assignedServerOfferTimer.SignalOnTimeChange.RemoveListener(UpdateTime);
                _assignedServerOfferTimer.SignalOnTimerStateChange.RemoveListener(OnTimerStateChange);
            }
        }

        private void OnOfferClick()
        {
            _buttonClicked = true;
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            var offer = new Windows.OfferWrapper(Assets.Scripts.Data.Offers.OfferManager.Instance.GetActualOffer(), ServerSpecialOfferManager.Instance.AvailableOffers);
            WindowManager.Instance.OpenWindow(WindowID.SpecialOffer,
                WindowManager.GetParentWindowDetail(gameObject), offer);
        }

        private void OnTimerStateChange(TimerController.TimerState newState)
        {
            switch (newState)
            {
                case TimerController.TimerState.NotRunning:
                case TimerController.TimerState.Paused:
                case TimerController.TimerState.Stopped:
                {                    
                    // Hides only when neither timer runs. Otherwise it rebuilds the listeners so
                    // the countdown can switch to the timer still running.
                    if(!PSLTimerManager.ServerSpecialOfferTimersRef.TimerRunning && OfferManager.SpecialOfferTimerRef.State != TimerController.TimerState.Running)
                        gameObject.SetActive(false);

                    else
                    {
                        RemoveServerOfferTimerListeners();
                        if (OfferManager.SpecialOfferTimerRef)
                        {
                            // Removing before adding keeps exactly one UpdateTime subscription on
                            // the local timer.
                            OfferManager.SpecialOfferTimerRef.SignalOnTimeChange.RemoveListener(UpdateTime);
                            OfferManager.SpecialOfferTimerRef.SignalOnTimeChange.AddListener(UpdateTime);
                        }
                        if (PSLTimerManager.ServerSpecialOfferTimersRef.TimerRunning)
                            AssignServerOfferTimer();
                    }
                    break;
                }
                case TimerController.TimerState.Running:
                    gameObject.SetActive(true);
                    break;
                default:
                    // Any state outside the four handled values throws.
                    throw new ArgumentOutOfRangeException("newState");
            }
        }

        private void UpdateTime(double remainingTime)
        {
            var text = DateTimeHelper.TimeToStringHighest2(remainingTime);
            // TimeText must be assigned, since whichever timer is subscribed writes here on every
            // tick.
            TimeText.text = text;
        }
    }
}
