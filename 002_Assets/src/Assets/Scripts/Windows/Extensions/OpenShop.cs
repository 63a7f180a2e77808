/*
 * Opens the shop when the Button on the same GameObject is clicked. The Button is found once in
 * Awake, and its listener is tied to enable and disable. The target tab depends on the free-offer
 * timer.
 */
using DorlaVia.Utils;
using DorlaVia.Timer;
using Assets.Scripts.Timers;
using static Assets.Scripts.Core.Game;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Extensions
{
    public class OpenShop : MonoBehaviour
    {
        public NewShopWindowController.Tab Tab;

        private Button _button;

        private void Awake()
        {
            // If the GameObject has no Button, this is null and enable, disable and clicks do
            // nothing.
            _button = GetComponent<Button>();
        }

        private void OnEnable()
        {
            if (_button != null)
            {
                _button.onClick.AddListener(OnClick);
            }
        }

        private void OnDisable()
        {
            if (_button != null)
            {
                _button.onClick.RemoveListener(OnClick);
            }
        }

        private void OnClick()
        {
            // If the free-offer timer has expired or is not running, the shop opens on Coins. Only
            // while that timer is running and unexpired does it open on the configured Tab.
            if (Singleton<TimerManager>.Instance.tm.IsTimerExpired(FreeOfferTimerController.FreeOfferTimerID) || !Singleton<TimerManager>.Instance.tm.IsTimerRunning(FreeOfferTimerController.FreeOfferTimerID)){
                WindowExt.ShowShop(NewShopWindowController.Tab.Coins);
            }else{
                 WindowExt.ShowShop(Tab);
            }

        }

    }
}
