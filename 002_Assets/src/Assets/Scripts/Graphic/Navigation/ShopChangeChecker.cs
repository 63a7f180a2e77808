/*
 * Shows a badge on the shop button when the free offer can be claimed. SetStatus recomputes the
 * state through ConditionsCheck, then sets the badge, its background and its number. It runs on
 * enable and on every free-offer, offer-update and special-offer-expiry signal subscribed there,
 * and the subscriptions are removed in OnDisable. Two context-menu entries let a timer be expired
 * by hand from the Inspector.
 */
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Timers;
using DorlaVia.Timer;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic.Navigation
{
    public class ShopChangeChecker : MonoBehaviour
    {
        public GameObject Hint;
        public GameObject FreeBG;
        public GameObject OfferBG;
        public TextMeshProUGUI Number;

        /// <summary>
        /// _count is the number shown on the badge, and _state picks its look: 0 is the free
        /// background, 1 the offer background, -1 hidden.
        /// </summary>
        private int _count;
        private int _state = -1;
        
        private void OnEnable()
        {
            SetStatus();
            
            ConsumedTimersChecker.OnFreeOfferTimerExpired.AddListener(SetStatus);
            FreeOfferTimerController.OnFreeOfferObtained.AddListener(SetStatus);
            
            Singleton<OfferManager>.Instance.SignalOnUpdateOffers.AddListener(SetStatus);

            // The special offer timer is subscribed only if it exists when the component is
            // enabled; one created later isn't listened to until the next enable.
            if (OfferManager.SpecialOfferTimerRef != null)
            {
                OfferManager.SpecialOfferTimerRef.OnTimerExpiredSignal.AddListener(SetStatus);
            }
        }

        private void OnDisable()
        {
            ConsumedTimersChecker.OnFreeOfferTimerExpired.RemoveListener(SetStatus);
            FreeOfferTimerController.OnFreeOfferObtained.RemoveListener(SetStatus);
            
            if (Singleton<OfferManager>.Instance)
            {
                Singleton<OfferManager>.Instance.SignalOnUpdateOffers.RemoveListener(SetStatus);
            }

            if (OfferManager.SpecialOfferTimerRef != null)
            {
                OfferManager.SpecialOfferTimerRef.OnTimerExpiredSignal.RemoveListener(SetStatus);
            }
        }

        /// <summary>
        /// Resets to hidden, then marks the free offer as available when its timer has expired or
        /// isn't running at all, which gives count 1 and state 0.
        /// </summary>
        private void ConditionsCheck()
        {
            _count = 0;
            _state = -1;

            var manager = Singleton<TimerManager>.Instance.tm;


            // Evaluate Free Chest
            if (manager.IsTimerExpired(FreeOfferTimerController.FreeOfferTimerID) ||
                !manager.IsTimerRunning(FreeOfferTimerController.FreeOfferTimerID))
            {
                _count++;
                _state = 0;
            }
        }

        /// <summary>
        /// Listed in the component's context menu in the Inspector; expires the timer only if it is
        /// running.
        /// </summary>
        [ContextMenu("Expire freechest1 ")]
        void ExpireTimersFreeChest1()
        {
            Singleton<TimerManager>.Instance.tm.SetExpiredIfRunning(FreeChestTimer.Timer1ID);
        }

        [ContextMenu("Expire freeoffer ")]
        void ExpireTimersFreeOffer()
        {
            Singleton<TimerManager>.Instance.tm.SetExpiredIfRunning(FreeOfferTimerController.FreeOfferTimerID);
        }

        private void SetStatus()
        {
            ConditionsCheck();

            // Each missing reference is logged and ends the update. When Hint exists it is hidden
            // first, so a partly set-up badge is not shown.
            if (Hint == null)
            {
                Debug.LogError("Hint object not set.");
                return;
            }

            if (OfferBG == null)
            {
                Hint.SetActive(false);
                Debug.LogError("OfferBG object not set.");
                return;
            }
            
            if (FreeBG == null)
            {
                Hint.SetActive(false);
                Debug.LogError("FreeBG object not set.");
                return;
            }
            
            if (Number == null)
            {
                Hint.SetActive(false);
                Debug.LogError("Number object not set.");
                return;
            }

            // With state 0 and count 1 the badge shows FreeBG and the text 1. Any state other than
            // 0 or 1 hides the badge and leaves the backgrounds and text unchanged.
            switch (_state)
            {
                case 0:
                    Hint.SetActive(true);
                    FreeBG.SetActive(true);
                    OfferBG.SetActive(false);
                    Number.text = _count.ToString();
                    break;
                case 1:
                    Hint.SetActive(true);
                    OfferBG.SetActive(true);
                    FreeBG.SetActive(false);
                    Number.text = _count.ToString();
                    break;
                default:
                    Hint.SetActive(false);
                    break;
            }
            ConditionsCheck();
        }
    }
}
