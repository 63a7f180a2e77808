/*
 * Shows the server special offer button only while a special offer timer is running, and keeps its
 * countdown text in step with that timer. The button subscribes to the time and state signals of
 * the timer found for the first available offer, and re-attaches when that timer finishes while
 * others still run. A click walks through all available offers in turn, opening each offer window
 * from the close callback of the previous one.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Playfab;
using DorlaVia.Timer;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Buttons
{    
    public class ServerSpecialOfferButton : MonoBehaviour
    {
        #region Public Fields
        public Button SpecialOfferButton;
        public TextMeshProUGUI TimeRemainingText; 
        #endregion
        
        #region Special Methods
        private void OnEnable()
        {
            if (SpecialOfferButton)
            {
                // With no offer timer running the button is hidden; when one runs, it is shown and
                // tied to a timer only if a countdown text is assigned.
                if (!Assets.Scripts.Timers.PSLTimerManager.ServerSpecialOfferTimersRef.TimerRunning)
                {
                    SpecialOfferButton.gameObject.SetActive(false);
                }
                else if (TimeRemainingText)
                {
                    SpecialOfferButton.gameObject.SetActive(true);
                    AssignTimer();
                }

                SpecialOfferButton.onClick.AddListener(OnSpecialOfferButtonClick);
            }
        }

        private void OnDisable()
        {
            RemoveTimerListeners();

            SpecialOfferButton.onClick.RemoveListener(OnSpecialOfferButtonClick);
        }
        #endregion
        
        #region Custom Utility Methods
        
        private void AssignTimer()
        {
            // Looks up the running timer by the ID of the first entry in AvailableOffers; a null
            // result leaves the countdown unsubscribed.
            _assignedTimer =  Timers.PSLTimerManager.ServerSpecialOfferTimersRef.GetRunningTimerWithID(Singleton<ServerSpecialOfferManager>.Instance.AvailableOffers[0].ID);

            if (_assignedTimer != null)
            {
                _assignedTimer.SignalOnTimeChange.AddListener(UpdateTimeCounter);
                _assignedTimer.SignalOnTimerStateChange.AddListener(UpdateTimerState);
            }
        }
        
        private void RemoveTimerListeners()
        {
            if (_assignedTimer != null)
            {
                _assignedTimer.SignalOnTimeChange.RemoveListener(UpdateTimeCounter);
                _assignedTimer.SignalOnTimerStateChange.RemoveListener(UpdateTimerState);
            }
        }

        private void UpdateTimeCounter(double remainingTime)
        {
            var timeToDisplay = DateTimeHelper.TimeToStringHighest2(remainingTime);
            TimeRemainingText.text = timeToDisplay;
        }

        /// <summary>
        /// On Finished, the button hides if no offer timer is left; otherwise the old subscriptions
        /// are dropped and AssignTimer runs again, reading the first offer's ID anew. Running shows
        /// the button again.
        /// </summary>
        private void UpdateTimerState(TimerController.TimerState newState)
        {
            if (newState == TimerController.TimerState.Finished)
            {
                if (!Timers.PSLTimerManager.ServerSpecialOfferTimersRef.TimerRunning)
                {
                    SpecialOfferButton.gameObject.SetActive(false);
                }
                else
                {
                    RemoveTimerListeners();
                    AssignTimer();
                }
            }
            else if (newState == TimerController.TimerState.Running)
            {
                SpecialOfferButton.gameObject.SetActive(true);
            }
        }

        private void OnSpecialOfferButtonClick()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            OpenOfferWindow();
        }

        private void OpenOfferWindow()
        {
            ServerSpecialOfferManager.ServerSpecialOffer offer = Singleton<ServerSpecialOfferManager>.Instance.AvailableOffers[_actualOfferIndex];
            Core.Game.WindowMgr.OpenWindowOnRoot(WindowID.ServerOffer, offer, OfferWindowCloseCallback);
        }

        /// <summary>
        /// Advances through offers after each close. With three offers, closing offer 0 opens 1 and
        /// closing 1 opens 2. Closing 2 resets the index to 0 without opening anything, so the next
        /// click starts from the first offer again.
        /// </summary>
        private void OfferWindowCloseCallback(WindowReturnData windowReturnData)
        {
            _actualOfferIndex++;
            if (_actualOfferIndex >= Singleton<ServerSpecialOfferManager>.Instance.AvailableOffers.Count)
            {
                _actualOfferIndex = 0;
            }
            else
            {
                OpenOfferWindow();
            }
        }
        #endregion
        
        #region Private Fields

        
        /// <summary>
        /// Index of the next offer window to open; it persists between clicks and wraps to 0 after
        /// the last offer.
        /// </summary>
        private int _actualOfferIndex = 0;
        private TimerController _assignedTimer;
        #endregion
    }
}
