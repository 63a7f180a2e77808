/*
 * Shows the Hint object unless the timer with FreeOfferTimerController.FreeOfferTimerID is running
 * and unexpired. The check runs on enable and again on either of two events, and both
 * subscriptions are removed on disable.
 */
using Assets.Scripts.Timers;
using DorlaVia.Timer;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Graphic.Hints.ShopHints
{
    public class ShopCoinsHintController : MonoBehaviour
    {
        public GameObject Hint;

        private void OnEnable()
        {
            // Syncs the hint to the current timer state before any event arrives.
            SetStatus();
            ConsumedTimersChecker.OnFreeOfferTimerExpired.AddListener(SetStatus);
            FreeOfferTimerController.OnFreeOfferObtained.AddListener(SetStatus);
        }

        private void OnDisable()
        {
            ConsumedTimersChecker.OnFreeOfferTimerExpired.RemoveListener(SetStatus);
            FreeOfferTimerController.OnFreeOfferObtained.RemoveListener(SetStatus);
        }

        private bool ConditionsCheck()
        {
            // check fo expired pack
            if (Singleton<TimerManager>.Instance.tm.IsTimerExpired(FreeOfferTimerController.FreeOfferTimerID))
                return true;

            // or not running
            if (!Singleton<TimerManager>.Instance.tm.IsTimerRunning(FreeOfferTimerController.FreeOfferTimerID))
                return true;

            // Reached only while the timer is running and not yet expired.
            return false;
        }

        private void SetStatus()
        {
            // An unassigned Hint makes every update a no-op.
            if (Hint != null)
                Hint.SetActive(ConditionsCheck());
        }
    }
}
