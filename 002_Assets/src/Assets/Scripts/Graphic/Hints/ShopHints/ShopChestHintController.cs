/*
 * Shows or hides the Hint object according to whether the timer with FreeChestTimer.Timer1ID has
 * expired. The check runs on enable and again whenever FreeChestTimer.OnFreeChestChange fires.
 */
using Assets.Scripts.Timers;
using DorlaVia.Timer;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Graphic.Hints.ShopHints
{
    public class ShopChestHintController : MonoBehaviour
    {
        public GameObject Hint;

        /// <summary>
        /// Applies the current timer state right away, because the event only reports changes made
        /// after this point.
        /// </summary>
        private void OnEnable()
        {
            SetStatus();
            FreeChestTimer.OnFreeChestChange.AddListener(SetStatus);
        }

        private void OnDisable()
        {
            FreeChestTimer.OnFreeChestChange.RemoveListener(SetStatus);
        }

        private bool ConditionsCheck()
        {
            // check fo expired pack
            if (Singleton<TimerManager>.Instance.tm.IsTimerExpired(FreeChestTimer.Timer1ID))
                return true;
            return false;
        }

        private void SetStatus()
        {
            if (Hint != null)
                Hint.SetActive(ConditionsCheck());
        }
    }
}
