/*
 * Shows the instant-chests countdown. The inherited timer logic is bound to the chest manager's
 * instant-chest timer ID, state changes swap the countdown display with an optional placeholder,
 * and time updates write the formatted remaining duration into text.
 */
using Assets.Scripts.Playfab.Data;
using DorlaVia.Timer;
using DorlaVia.Utils;
using System;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Timers
{
    public class InstantChestsTimer : TimerController
    {
        public GameObject TimerDisplay;
        public GameObject Placeholder;
        public TextMeshProUGUI RemainingTimeText;

        protected override void OnEnable()
        {
            base.OnEnable();
            // Runs after base enable logic, so the timer ID is reassigned on every enable.
            SetTimerID(ChestManager.InstantChestsTimerID);
        }

        protected override void OnStateChange(TimerState newState)
        {
            switch (newState)
            {
                // Every non-Running state hides the countdown. TimerDisplay has no null check and
                // must be assigned, while Placeholder is shown only if set.
                case TimerState.NOT_RUNNING:
                case TimerState.NOT_SET:
                case TimerState.WAITING_RESPONSE:
                    TimerDisplay.SetActive(false);
                    if (Placeholder != null)
                    {
                        Placeholder.SetActive(true);
                    }
                    break;
                case TimerState.Running:
                    TimerDisplay.SetActive(true);
                    if (Placeholder != null)
                    {
                        Placeholder.SetActive(false);
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException("newState");
            }
        }

        public override void UpdateTime()
        {
            // The timer manager singleton formats CurrentTimerInfo as the remaining duration until
            // expiry.
            RemainingTimeText.text = Singleton<TimerManager>.Instance.tm.GetTimerExpirationDurationFormat(CurrentTimerInfo);
        }
    }
}
