/*
 * Drives the free chest button from the shared period timer and the FreeChestReady flag in the
 * loaded application data. On enable it subscribes to the timer, the Playfab chest-loaded event,
 * the button clicks and the data-ready signal, then calls UpdateState to swap between the
 * claimable look and the waiting look. Claiming clears FreeChestReady, shows a loading overlay and
 * asks PlayfabManager to add a free chest; OnLoaded hides the overlay again.
 */
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.Utils;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows;
using DorlaVia.Server.Playfab;
using DorlaVia.Timer;
using DorlaVia.Utils;
using strange.extensions.signal.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Timers
{
    public class FreeChestTimer : MonoBehaviour
    {
        /// <summary>
        /// ConsumedTimersChecker matches this ID to raise its free-chest-expired signal when the
        /// timer with this ID is consumed.
        /// </summary>
        public static string Timer1ID = "FreeChest1";

        [Header("Usage")]
        public bool OpenShopWindowToClaim;

        [Header("References")]
        public Button OpenButton;
        public GameObject Info;
        public Button InfoButton;
        public TextMeshProUGUI TimerText;
        public GameObject TimerDisplay;
        public ActiveAnimationController ActiveAnimationController;
        public GameObject OpenChestObj;
        public GameObject LoadingChestObj;
        public Image Backgrnd;

        private TimerController _timer;
        public Color InactiveColor = Color.white;

        [Header("Chest Setup")]
        public ChestID ChestID;
        public ChestSecondaryID SecondaryID;
        public Image Chest1Image;

        /// <summary>
        /// Reads and writes the Info object's active flag directly; with no Info assigned it reads
        /// false and ignores writes.
        /// </summary>
        private bool showedInfo
        {
            get
            {
                if(Info==null)
                    return false;
                return Info.activeSelf;
            }
            set
            {
                if(Info!=null)
                    Info.SetActive(value);
            }
        }

        private static Signal _onFreeChestChange;
        /// <summary>
        /// Created on first read; UpdateState and OnOpenClicked dispatch only through the field, so
        /// nothing fires until some code has read this property.
        /// </summary>
        public static Signal OnFreeChestChange
        {
            get
            {
                if (_onFreeChestChange == null) _onFreeChestChange = new Signal();
                return _onFreeChestChange;
            }
        }

        public int TutorialUnlockSeconds = 3600;

        private void Awake()
        {
            // Unity runs Awake before OnEnable, so _timer is already set when OnEnable subscribes
            // to it.
            _timer = OfferManager.PeriodTimerRef;
        }

        private void OnEnable()
        {
            Singleton<PlayfabManager>.Instance.OnFreeChestLoaded.AddListener(OnLoaded);
            _timer.SignalOnTimerStateChange.AddListener(OnTimer1Changed);
            OpenButton.onClick.AddListener(OnOpenClicked);
            if(InfoButton) InfoButton.onClick.AddListener(OnInfoClick);
            GlobalData.ApplicationDataLoaded.SignalOnFreeChestReady.AddListener(UpdateState);
            // Applies the current state immediately instead of waiting for the first timer or data
            // signal.
            UpdateState();
        }

        private void OnDisable()
        {
            _timer.SignalOnTimerStateChange.RemoveListener(OnTimer1Changed);
            // The tick listener is added by UpdateState, not OnEnable, so it is removed here as
            // well, which stops a disabled object from updating its text.
            _timer.SignalOnTimeChange.RemoveListener(UpdateTime);
            OpenButton.onClick.RemoveListener(OnOpenClicked);
            Singleton<PlayfabManager>.Instance.OnFreeChestLoaded.RemoveListener(OnLoaded);
            if(InfoButton) InfoButton.onClick.RemoveListener(OnInfoClick);
            GlobalData.ApplicationDataLoaded.SignalOnFreeChestReady.RemoveListener(UpdateState);
        }

        private void OnDestroy()
        {

        }

        private void OnTimer1Changed(TimerController.TimerState state)
        {
            UpdateState();
        }

        private void UpdateState()
        {
            var chest = SoccerCurrency.SoccerInstance.GetChest(ChestID, SecondaryID);

            // Which controls are visible depends only on FreeChestReady, not on the timer state;
            // the timer state only decides below whether the countdown text is fed.
            if (GlobalData.ApplicationDataLoaded.FreeChestReady)
            {
                TimerDisplay.SetActive(false);
                if (ActiveAnimationController != null)
                {
                    ActiveAnimationController.IsActive = true;
                }
                OpenButton.gameObject.SetActive(true);
                if(InfoButton) InfoButton.gameObject.SetActive(false);
                Chest1Image.color = Color.white;
            }
            else
            {
                TimerDisplay.SetActive(true);
                if (ActiveAnimationController != null)
                {
                    ActiveAnimationController.IsActive = false;
                }
                OpenButton.gameObject.SetActive(false);
                if(InfoButton) InfoButton.gameObject.SetActive(true);
                Chest1Image.color = InactiveColor;
            }

            if (_timer.State == TimerController.TimerState.Active)
            {
                // Removing before adding keeps a single UpdateTime subscription even though
                // UpdateState runs on every state change and every data-ready signal.
                _timer.SignalOnTimeChange.RemoveListener(UpdateTime);
                _timer.SignalOnTimeChange.AddListener(UpdateTime);
            }
            else
            {
                _timer.SignalOnTimeChange.RemoveListener(UpdateTime);
            }

            if (_onFreeChestChange != null) _onFreeChestChange.Dispatch();
        }

        public void UpdateTime(double remainingTime)
        {
            // Called on each tick of the period timer while it is Active, with the remaining time
            // from the timer.
            TimerText.text = DateTimeHelper.TimeToStringHighest2(remainingTime);
        }

        /// <summary>
        /// Public entry to the same claim path as a button press, including the shop redirect when
        /// OpenShopWindowToClaim is set.
        /// </summary>
        public void TutorialOpenChest()
        {
            OnOpenClicked();
        }

        private void OnOpenClicked()
        {
            // In shop mode the claim happens in the shop's Chests tab, and this return skips the
            // OnFreeChestChange dispatch at the end.
            if(OpenShopWindowToClaim)
            {
                WindowExt.ShowShop(NewShopWindowController.Tab.Chests);
                return;
            }

            var chest = SoccerCurrency.SoccerInstance.GetChest(ChestID, SecondaryID);
            if (GlobalData.ApplicationDataLoaded.FreeChestReady)
            {
                FirebaseManager.LogOpenedChests(ChestID.Free.ToString());

                TimerDisplay.SetActive(false);
                OpenChestObj.SetActive(false);
                LoadingChestObj.SetActive(true);
                Backgrnd.gameObject.SetActive(true);
                // Because the flag is cleared before the server call, a second click before
                // OnLoaded finds the chest not ready and only dispatches the change signal.
                GlobalData.ApplicationDataLoaded.FreeChestReady = false;
                Singleton<PlayfabManager>.Instance.AddChestToPlayer(ChestSlotID.FreeSlot, ChestID.Free, false);

            }
            if (_onFreeChestChange != null) _onFreeChestChange.Dispatch();
        }

        private void OnInfoClick()
        {
            if(Info)
            {
                showedInfo=!showedInfo;
                Info.gameObject.SetActive(showedInfo);
            }
        }

        /// <summary>
        /// Runs when PlayfabManager reports the free chest loaded; the null checks let it run even
        /// when some overlay references are unassigned.
        /// </summary>
        private void OnLoaded() //chest
        {
            if (LoadingChestObj != null)
            {
                LoadingChestObj.SetActive(false);
            }
            if (Backgrnd != null)
            {
                Backgrnd.gameObject.SetActive(false);
            }

            if (TimerDisplay != null)
            {
                TimerDisplay.SetActive(true);
            }
        }
    }
}
