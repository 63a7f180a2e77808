/*
 * Drives the button that opens the daily rewards window, showing an alert while a reward can be
 * claimed and a countdown otherwise. While enabled it listens to the manager's claim-state and
 * timer signals. It applies the current claim state at once, so the button is correct before the
 * next signal arrives.
 */
using DorlaVia.Utils;
using static Assets.Scripts.Core.Game;
using DorlaVia.View.Window;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Rewards
{
    public class DailyRewardNotificationButton : MonoBehaviour
    {
        public Button Button;
        public GameObject AlertGameObject;
        public GameObject TimerGameObject;
        public TextMeshProUGUI TimerText;

        private void OnEnable()
        {
            Button.onClick.AddListener(OnClick);
            DailyRewardsMgr.OnClaimStateChangeSignal.AddListener(OnClaimStateChange);
            DailyRewardsMgr.DailyTimer.SignalOnTimeChange.AddListener(OnTimeChange);

            OnClaimStateChange(DailyRewardsMgr.Claimable);
        }

        /// <summary>
        /// The manager is checked for null before unsubscribing, but Button is not, so Button must
        /// stay assigned.
        /// </summary>
        private void OnDisable()
        {
            Button.onClick.RemoveListener(OnClick);

            if (DailyRewardsMgr != null)
            {
                DailyRewardsMgr.OnClaimStateChangeSignal.RemoveListener(OnClaimStateChange);
                DailyRewardsMgr.DailyTimer.SignalOnTimeChange.RemoveListener(OnTimeChange);
            }
        }

        private void OnClick()
        {
            WindowMgr.OpenWindowOnRoot(WindowID.DailyRewards);
        }

        /// <summary>
        /// The timer is toggled only when the alert object is assigned, and always to the opposite
        /// of the alert.
        /// </summary>
        private void OnClaimStateChange(bool claimable)
        {
            if (AlertGameObject != null)
            {
                AlertGameObject.SetActive(claimable);
                if (TimerGameObject != null)
                {
                    TimerGameObject.SetActive(!claimable);
                }
            }
        }

        /// <summary>
        /// TimeToStringHighest2 formats the remaining time reported by the daily timer signal.
        /// </summary>
        private void OnTimeChange(double remainingTime)
        {
            if (TimerText != null)
            {
                TimerText.text = DateTimeHelper.TimeToStringHighest2(remainingTime);
            }
        }
    }
}
