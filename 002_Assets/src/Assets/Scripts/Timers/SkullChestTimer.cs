/*
 * Drives the skull chest widget, which unlocks once enough skulls are collected and then runs a
 * countdown. UpdateState reads the stored skull count, caps it at SkullsToUnlock, and shows
 * exactly one mode: the countdown while Timer is running, the open button when the threshold is
 * met and no timer runs, or the skull count otherwise. Opening the chest resets the skulls, starts
 * the timer with the chest's unlock seconds and shows loading visuals until PlayfabManager raises
 * OnSkullChestLoaded. SetSkullCount can play an animation for newly added skulls, and
 * _runningAnimation blocks text updates until AfterSkullAnimation runs. Listeners are added in
 * OnShowView and removed in OnHideView, so those calls must be paired.
 */
using Assets.Scripts.Core.Utils;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.UI;
using Assets.Scripts.Utils.Firebase;
using DorlaVia.Server.Playfab;
using DorlaVia.Timer;
using DorlaVia.Utils;
using DorlaVia.View.Behaviour;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Assets.Scripts.Timers
{
    public class SkullChestTimer : AViewBehaviour
    {
        /// <summary>
        /// Shared by every instance; Awake copies it onto Timer.
        /// </summary>
        public static string TimerID = "SkullChest";

        [Header("References")] public Button InfoButton;
        public GameObject Info;
        public Button OpenButton;
        public TextMeshProUGUI SkullCountText;
        public GameObject SkullCountDisplay;
        public TextMeshProUGUI TimerText;
        public GameObject TimerDisplay;
        public ActiveAnimationController ActiveAnimationController;
        public TimerController Timer;
        public SkullAddedAnimation SkullAdded;
        public GameObject OpenChestObj, LoadingChestObj;
        public Image Backgrnd;

        [Header("Chest Setup")]
        public ChestID ChestID;
        public ChestSecondaryID SecondaryID;
        public Image Chest1Image;
        public Color InactiveColor = Color.white;
        /// <summary>
        /// This is both the unlock threshold and the cap for the displayed count.
        /// </summary>
        public int SkullsToUnlock = 25;
        /// <summary>
        /// Holds the capped count from the latest UpdateState; AfterSkullAnimation uses it for the
        /// final text.
        /// </summary>
        private int _skullsGot = 0;
        /// <summary>
        /// While true, SetSkullCount returns at once, so a running animation is not overwritten.
        /// </summary>
        private bool _runningAnimation = false;

        /// <summary>
        /// Reports false, and ignores writes, when Info is not assigned.
        /// </summary>
        bool showedInfo
        {
            get
            {
                if (Info == null) return false;
                return Info.activeSelf;
            }
            set { if (Info != null) { Info.SetActive(value); } }
        }

        void Awake()
        {
            Timer.TimerID = TimerID;
        }

        public override void OnShowView(BaseParentViewBehaviour parentView)
        {
            base.OnShowView(parentView);

            // Refreshes the view before the listeners are attached, so it is correct on the first
            // frame.
            UpdateState();

            Timer.SignalOnTimerStateChange.AddListener(OnTimerChanged);
            OpenButton.onClick.AddListener(OnOpenClicked);
            PlayfabManager.Instance.OnSkullChestLoaded.AddListener(OnLoaded);

            if (InfoButton)
            {
                InfoButton.onClick.AddListener(OnInfoClick);
            }
        }

        public override void OnHideView(BaseParentViewBehaviour parentView)
        {
            base.OnHideView(parentView);
            
            Timer.SignalOnTimerStateChange.RemoveListener(OnTimerChanged);
            OpenButton.onClick.RemoveListener(OnOpenClicked);            
            PlayfabManager.Instance.OnSkullChestLoaded.RemoveListener(OnLoaded);
            if (InfoButton)
            {
                InfoButton.onClick.RemoveListener(OnInfoClick);
            }
        }

        private void OnTimerChanged(TimerController.TimerState state)
        {
            UpdateState();
        }

        public void UpdateTime(double remainingTime)
        {
            // Called on every SignalOnTimeChange while the timer runs, with the remaining time in
            // seconds.
            TimerText.text = DateTimeHelper.TimeToStringHighest2(remainingTime);
        }


        private void UpdateState()
        {
            // Example: 30 stored skulls with a threshold of 25 gives _skullsGot = 25, shown as
            // 25/25.
            _skullsGot = Mathf.Min(GlobalData.StatsData.ChestSkulls, SkullsToUnlock);
            SetSkullCount(_skullsGot);
            bool active = Timer.State == TimerController.TimerState.StateRunning;
            if (active)
            {
                TimerDisplay.SetActive(true);
                SkullCountDisplay.SetActive(false);
                // Removing before adding keeps repeated UpdateState calls from stacking duplicate
                // handlers.
                Timer.SignalOnTimeChange.RemoveListener(UpdateTime);
                Timer.SignalOnTimeChange.AddListener(UpdateTime);
            }
            else
            {
                TimerDisplay.SetActive(false);
                Timer.SignalOnTimeChange.RemoveListener(UpdateTime);
            }

            // Example: 25/25 with an idle timer shows the open button, hides the count and info
            // button and gives the chest full colour; a running timer hides both the count and the
            // open button.
            bool canOpen = _skullsGot >= SkullsToUnlock && !active;
            SkullCountDisplay.SetActive(!canOpen && !active);
            OpenButton.gameObject.SetActive(canOpen);
            if (InfoButton)
            {
                InfoButton.gameObject.SetActive(!canOpen);
            }
            if (ActiveAnimationController != null)
            {
                ActiveAnimationController.IsActive = canOpen;
            }

            Chest1Image.color = canOpen ? Color.white : InactiveColor;

        }

        void OnOpenClicked()
        {
            var chest = SoccerCurrency.SoccerInstance.GetChest(ChestID, SecondaryID);
            // The reset is saved before UpdateState runs at the end, so the count shows 0
            // afterwards.
            GlobalData.StatsData.ChestSkulls = 0;
            GlobalData.StatsDS.Save();
            FirebaseManager.LogOpenedChests(ChestIDUtils.ChestIDToString(ChestID));
            Timer.StartTimer(chest.UnlockSeconds);
            TimerDisplay.SetActive(false);
            OpenChestObj.SetActive(false);
            // The loading object and background stay visible until OnLoaded swaps them back for
            // the timer display.
            LoadingChestObj.SetActive(true);
            Backgrnd.gameObject.SetActive(true);
            PlayfabManager.Instance.AddChestToPlayer(ChestSlotID.SkullSlot, ChestID.Skull);
            UpdateState();
        }

        void OnInfoClick()
        {
            if (Info)
            {
                showedInfo = !showedInfo;
                Info.gameObject.SetActive(showedInfo);
            }
        }
        
        void SetSkullCount(int count)
        {
            if (_runningAnimation) return;
            
            // A positive ChestSkullsAdded is consumed here: it is zeroed and saved, so the
            // animation plays only once.
            if (GlobalData.StatsData.ChestSkullsAdded > 0 && SkullAdded)
            {
                int added = GlobalData.StatsData.ChestSkullsAdded;
                GlobalData.StatsData.ChestSkullsAdded = 0;
                GlobalData.StatsData.Save();

                // Example: 22 stored with 3 added gives old = 19; the text shows 19/25 and the
                // animation adds 3. If old already reaches the threshold, the animation is skipped
                // and the final text is written instead.
                int old = GlobalData.StatsData.ChestSkulls - added;
                if (old < SkullsToUnlock)
                {
                    SkullCountText.text = $"{old.ToString()}/{SkullsToUnlock.ToString()}";
                    SkullAdded.AddSkull(count - old, AfterSkullAnimation);
                    _runningAnimation = true;
                    return;
                }
            }
            else
            {
                if (SkullAdded)
                {
                    // With no pending additions, the animation object is hidden and the guard is
                    // cleared.
                    SkullAdded.gameObject.SetActive(false);
                }
                _runningAnimation = false;
            }
            
            SkullCountText.text = $"{count.ToString()}/{SkullsToUnlock.ToString()}";
        }

        /// <summary>
        /// The animation callback re-enables updates and writes the capped total.
        /// </summary>
        void AfterSkullAnimation()
        {
            _runningAnimation = false;
            SkullCountText.text = $"{_skullsGot.ToString()}/{SkullsToUnlock.ToString()}";
        }

        void OnLoaded()
        {
            LoadingChestObj.SetActive(false);
            Backgrnd.gameObject.SetActive(false);
            TimerDisplay.SetActive(true);
        }
    }
}
