/*
 * Drives one chest slot's UI from the shared GroupTimer, this slot's Truhla data and the
 * ChestManager reward for the same slot. OnEnable subscribes to button clicks, the PlayfabManager
 * chest-opened signal, the timer state signal and the Truhla change signal, and every one of these
 * ends in OnTimerStateChange, which works out which chest art, buttons, icons and timer text are
 * visible. A claimable reward overrides the timer state. The timer's TimerParam names the slot
 * currently being timed, and it is compared with UniqueID to decide whether this slot shows the
 * countdown, skip or claim. Open and Skip open a speedup window whose close callback may claim,
 * and claiming opens the chest on the server, shows the claim window and resets the chest timers.
 */
using System;
using Assets.Scripts.Core.Utils;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows;
using DorlaVia.Server.Playfab;
using DorlaVia.Timer;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Timers
{
    public class LinkedChestTimer : MonoBehaviour
    {
        [Header("Buttons")]
        public Button OpenButton;
        public Button PreviewButton;
        public Button SkipButton;
        public Button ClaimButton;

        [Header("Animation")]
        public ActiveAnimationController ActiveAnimationController;
        public ChestSlotAnimation ChestSlotAnimation;

        [Header("Chest")]
        public GameObject EmptyChestGO;
        public GameObject ChestGO;
        public Image ChestImage;
        public GameObject NoTimerIco;
        public GameObject FreeSpeedupGO;
        public GameObject FreeSkipAvailableGO;

        [Header("Chest Timer Setup")] 
        public TimerController GroupTimer;
        public TextMeshProUGUI TimerText;
        /// <summary>
        /// Compared with GroupTimer.TimerParam to tell whether this slot is the one being timed;
        /// the OVERTIME branch treats "slot1" to "slot4" as valid params, so a value such as
        /// "slot2" is expected here.
        /// </summary>
        public string UniqueID;
        
        /// <summary>
        /// Selects the Truhla entry and builds the reward key "Slot{n}" (capital S), which differs
        /// from the lowercase timer param; OnClaimClicked opens the chest on the server only for 1
        /// to 4.
        /// </summary>
        [Range(1, 4)] public int SlotIndex = 1;

        /// <summary>
        /// Set when the speedup window removed an expired timer for this slot, and cleared again by
        /// OnClaimClicked.
        /// </summary>
        private bool shouldRemoveTimer;

        /// <summary>
        /// Every listener added here has a matching removal in OnDisable; the final UpdateGraphic
        /// syncs the UI, because signals raised while the object was disabled were not received.
        /// </summary>
        private void OnEnable()
        {
            OpenButton.onClick.AddListener(OnOpenClicked);
            PreviewButton.onClick.AddListener(OnOpenClicked);
            SkipButton.onClick.AddListener(OnSkipClicked);
            ClaimButton.onClick.AddListener(OnClaimClicked);

            Singleton<PlayfabManager>.Instance.OnChestOpened.AddListener(OnChestOpened);
            GroupTimer.SignalOnTimerStateChange.AddListener(OnTimerStateChange);
            GlobalData.TruhlyData.GetTruhla(SlotIndex).OnChangedSignal.AddListener(OnTruhlaDataChanged);

            UpdateGraphic();
        }

        /// <summary>
        /// The null checks allow teardown when referenced objects are already destroyed;
        /// OnTimeUpdate is removed here too because only the STOPPED branch adds it.
        /// </summary>
        private void OnDisable()
        {
            if (GroupTimer != null)
            {
                GroupTimer.SignalOnTimerStateChange.RemoveListener(OnTimerStateChange);
                GroupTimer.SignalOnTimeChange.RemoveListener(OnTimeUpdate);
            }

            if (OpenButton != null)
            {
                OpenButton.onClick.RemoveListener(OnOpenClicked);
            }

            if (PreviewButton != null)
            {
                PreviewButton.onClick.RemoveListener(OnOpenClicked);
            }

            if (SkipButton != null)
            {
                SkipButton.onClick.RemoveListener(OnSkipClicked);
            }

            if (ClaimButton != null)
            {
                ClaimButton.onClick.RemoveListener(OnClaimClicked);
            }

            // Unity's implicit bool conversion is false for a destroyed singleton, so no listener
            // removal is attempted on it.
            if (Singleton<PlayfabManager>.Instance)
            {
                Singleton<PlayfabManager>.Instance.OnChestOpened.RemoveListener(OnChestOpened);
            }

            GlobalData.TruhlyData.GetTruhla(SlotIndex).OnChangedSignal.RemoveListener(OnTruhlaDataChanged);
        }

        /// <summary>
        /// The tutorial entry points reuse the click handlers, so the click sound, windows and
        /// server calls behave as if the player had tapped.
        /// </summary>
        public void OpenTutorialChest()
        {
            OnOpenClicked();
        }

        public void ClaimTutorialChest()
        {
            OnClaimClicked();
        }

        private void OnTruhlaDataChanged(Truhla truhla)
        {
            UpdateGraphic();
        }

        /// <summary>
        /// Re-runs the state handler with the timer's current state, so data changes and chest
        /// openings refresh the UI the same way a timer transition does.
        /// </summary>
        private void UpdateGraphic()
        {
            OnTimerStateChange(GroupTimer.State);
        }
        
        private void OnChestOpened()
        {
            UpdateGraphic();
        }
        
        private void OnTimerStateChange(TimerController.TimerState newState)
        {
            // The slot number is used in two forms: as an index into the Truhla data and as the
            // "Slot{n}" string converted to a slot ID for the reward lookup.
            var truhla = GlobalData.TruhlyData.GetTruhla(SlotIndex);
            var slotName = $"Slot{SlotIndex}";

            var reward = Singleton<ChestManager>.Instance.GetSlotReward(ChestIDUtils.ChestSlotStringToID(slotName));
            // Only logs the mismatch; with a null reward the claimable branch is skipped and the
            // timer state alone decides the UI.
            if (reward == null && truhla.ChestID != ChestID.UndefinedID) Debug.LogError($"null reward but chest is not undefined");
            
            // A claimable reward wins over any timer state: the claim button shows, open, skip and
            // the timer text hide, and the chest art appears only if the slot holds a defined
            // chest.
            if (reward != null && reward.IsClaimable())
            {
                if (truhla.ChestID != ChestID.UndefinedID)
                {
                    var chest = SoccerCurrency.SoccerInstance.GetChest(truhla.ChestID, truhla.ChestSecondaryID);

                    ChestGO.gameObject.SetActive(true);
                    PreviewButton.gameObject.SetActive(true);
                    EmptyChestGO.gameObject.SetActive(false);
                    ChestImage.sprite = chest.ChestClosedIcon;
                }
                else
                {
                    ChestGO.gameObject.SetActive(false);
                    PreviewButton.gameObject.SetActive(false);
                    EmptyChestGO.gameObject.SetActive(true);
                }

                TimerText.gameObject.SetActive(false);

                OpenButton.gameObject.SetActive(false);
                SkipButton.gameObject.SetActive(false);
                if(FreeSpeedupGO != null) FreeSpeedupGO.SetActive(false);
                ClaimButton.gameObject.SetActive(true);

                // The no-timer icon marks a reward whose UT is 0.
                if (reward != null && reward.UT == 0)
                {
                    NoTimerIco.gameObject.SetActive(true);
                }
                else
                {
                    NoTimerIco.gameObject.SetActive(false);
                }

                // Stops live countdown updates, because no timer text is shown while the reward
                // waits to be claimed.
                GroupTimer.SignalOnTimeChange.RemoveListener(OnTimeUpdate);


                if (ActiveAnimationController != null)
                {
                    ActiveAnimationController.IsActive = true;
                }

                return;
            }


            switch (newState)
            {
                // An idle timer makes the slot look empty no matter what the Truhla holds; every
                // button, including claim, is hidden.
                case TimerController.TimerState.NOT_STARTED:

                    TimerText.gameObject.SetActive(false);

                    OpenButton.gameObject.SetActive(false);
                    PreviewButton.gameObject.SetActive(false);
                    SkipButton.gameObject.SetActive(false);
                    if(FreeSpeedupGO != null) FreeSpeedupGO.SetActive(false);
                    ClaimButton.gameObject.SetActive(false);

                    ChestGO.gameObject.SetActive(false);
                    EmptyChestGO.gameObject.SetActive(true);

                    if (ActiveAnimationController != null)
                    {
                        ActiveAnimationController.IsActive = false;
                    }

                    if (FreeSkipAvailableGO != null) FreeSkipAvailableGO.SetActive(false);

                    break;
                // RUNNING shows the open button and a fixed duration rather than a live countdown,
                // since OnTimeUpdate is not subscribed in this branch.
                case TimerController.TimerState.RUNNING:

                    if (truhla.ChestID != ChestID.UndefinedID)
                    {
                        var chest = SoccerCurrency.SoccerInstance.GetChest(truhla.ChestID,
                            truhla.ChestSecondaryID);
                        ChestGO.gameObject.SetActive(true);
                        EmptyChestGO.gameObject.SetActive(false);
                        ChestImage.sprite = chest.ChestClosedIcon;
                        ShowNewChestAnim(truhla, chest);

                        OpenButton.gameObject.SetActive(true);
                        if (FreeSkipAvailableGO != null) FreeSkipAvailableGO.SetActive(false);


                        if (ActiveAnimationController != null)
                        {
                            ActiveAnimationController.IsActive = true;
                        }

                        int timerLeft;

                        if (reward != null)
                        {
                            // While the reward's UT is 0, the no-timer icon still stays hidden
                            // until AlbumTutorial5Played is set.
                            if (reward.UT == 0 && GlobalData.HintsData.AlbumTutorial5Played)
                            {
                                NoTimerIco.gameObject.SetActive(true);
                            }
                            else
                            {
                                NoTimerIco.gameObject.SetActive(false);
                            }

                            // The reward's UT takes precedence over the chest's UnlockSeconds as
                            // the duration shown; UnlockSeconds is used only when there is no
                            // reward.
                            timerLeft = reward.UT;
                        }
                        else
                        {
                            timerLeft = chest.UnlockSeconds;
                        }

                        TimerText.gameObject.SetActive(true);
                        TimerText.text = DateTimeHelper.TimeToStringHighest2((float)timerLeft);
                    }
                    else
                    {
                        ChestGO.gameObject.SetActive(false);
                        EmptyChestGO.gameObject.SetActive(true);
                        OpenButton.gameObject.SetActive(false);


                        if (ActiveAnimationController != null)
                        {
                            ActiveAnimationController.IsActive = false;
                        }

                        if (TimerText != null) TimerText.gameObject.SetActive(false);
                        if (FreeSkipAvailableGO != null) FreeSkipAvailableGO.SetActive(false);
                    }

                    // These hides apply whether or not the slot holds a chest.
                    SkipButton.gameObject.SetActive(false);
                    if (FreeSpeedupGO != null) FreeSpeedupGO.SetActive(false);
                    PreviewButton.gameObject.SetActive(false);
                    ClaimButton.gameObject.SetActive(false);

                    break;
                // STOPPED separates the slot that owns the timer, which shows the live countdown
                // and the skip button, from the other slots, which show only the closed chest.
                case TimerController.TimerState.STOPPED:

                    if (truhla.ChestID != ChestID.UndefinedID)
                    {
                        var chest = SoccerCurrency.SoccerInstance.GetChest(truhla.ChestID, truhla.ChestSecondaryID);
                        ChestGO.gameObject.SetActive(true);
                        PreviewButton.gameObject.SetActive(true);
                        EmptyChestGO.gameObject.SetActive(false);
                        ChestImage.sprite = chest.ChestClosedIcon;

                        if (reward != null && reward.UT == 0)
                        {
                            NoTimerIco.gameObject.SetActive(true);
                        }
                        else
                        {
                            NoTimerIco.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        ChestGO.gameObject.SetActive(false);
                        PreviewButton.gameObject.SetActive(false);
                        EmptyChestGO.gameObject.SetActive(true);
                    }

                    // Subscribes to ticks, then calls OnTimeUpdate at once so the text and the
                    // free-speedup marker are correct before the next tick arrives.
                    if (UniqueID == GroupTimer.TimerParam)
                    {
                        TimerText.gameObject.SetActive(true);
                        OpenButton.gameObject.SetActive(false);
                        SkipButton.gameObject.SetActive(true);
                        ClaimButton.gameObject.SetActive(false);

                        if (FreeSkipAvailableGO != null) FreeSkipAvailableGO.SetActive(false);

                        GroupTimer.SignalOnTimeChange.AddListener(OnTimeUpdate);

                        OnTimeUpdate(GroupTimer.GetRemainingTimeInSeconds());
                    }
                    else
                    {
                        TimerText.gameObject.SetActive(false);
                        OpenButton.gameObject.SetActive(false);
                        SkipButton.gameObject.SetActive(false);
                        ClaimButton.gameObject.SetActive(false);
                        // The free-skip marker shows when the chest unlocks within
                        // VideoAdRemoveTime; for example 300 unlock seconds against a limit of 600
                        // shows it, 900 does not.
                        var chest = SoccerCurrency.SoccerInstance.GetChest(truhla.ChestID, truhla.ChestSecondaryID);
                        if (FreeSkipAvailableGO != null)
                            FreeSkipAvailableGO.SetActive(chest != null && chest.UnlockSeconds <=
                                GlobalData.ApplicationData.VideoAdRemoveTime);

                        ShowNewChestAnim(truhla, chest);
                    }

                    if (ActiveAnimationController != null)
                    {
                        ActiveAnimationController.IsActive = false;
                    }

                    break;
                // In OVERTIME, a timer param that names none of the four slots is re-pointed at
                // the first occupied slot (a positive index) with a zero-length timer and expired
                // at once, so the expired state belongs to a real slot.
                case TimerController.TimerState.OVERTIME:

                    if ((GroupTimer.TimerParam != "slot1" &&
                         GroupTimer.TimerParam != "slot2" &&
                         GroupTimer.TimerParam != "slot3" &&
                         GroupTimer.TimerParam != "slot4"))
                    {
                        var index = GlobalData.TruhlyData.GetIndexOfFirstOccupiedSlot();
                        if (index > 0)
                        {
                            GroupTimer.StartTimer(0, $"slot{index}");
                            GroupTimer.ExpireTimer();
                        }
                    }

                    if (FreeSkipAvailableGO != null) FreeSkipAvailableGO.SetActive(false);

                    if (truhla.ChestID != ChestID.UndefinedID)
                    {
                        var chest = SoccerCurrency.SoccerInstance.GetChest(truhla.ChestID, truhla.ChestSecondaryID);
                        ChestGO.gameObject.SetActive(true);
                        PreviewButton.gameObject.SetActive(true);
                        EmptyChestGO.gameObject.SetActive(false);
                        ChestImage.sprite = chest.ChestClosedIcon;
                    }
                    else
                    {
                        ChestGO.gameObject.SetActive(false);
                        PreviewButton.gameObject.SetActive(false);
                        EmptyChestGO.gameObject.SetActive(true);
                    }

                    // Only the slot that owns the expired timer offers claim, and its countdown
                    // listener is removed because the time no longer changes.
                    if (UniqueID == GroupTimer.TimerParam)
                    {
                        TimerText.gameObject.SetActive(false);
                        OpenButton.gameObject.SetActive(false);
                        SkipButton.gameObject.SetActive(false);
                        ClaimButton.gameObject.SetActive(true);

                        if (reward != null && reward.UT == 0)
                        {
                            NoTimerIco.gameObject.SetActive(true);
                        }
                        else
                        {
                            NoTimerIco.gameObject.SetActive(false);
                        }

                        GroupTimer.SignalOnTimeChange.RemoveListener(OnTimeUpdate);

                        if (ActiveAnimationController != null)
                        {
                            ActiveAnimationController.IsActive = true;
                        }
                    }
                    else
                    {
                        TimerText.gameObject.SetActive(false);
                        OpenButton.gameObject.SetActive(false);
                        SkipButton.gameObject.SetActive(false);
                        ClaimButton.gameObject.SetActive(false);

                        if (ActiveAnimationController != null)
                        {
                            ActiveAnimationController.IsActive = false;
                        }
                    }

                    break;
                // Any state outside the four handled ones is treated as a programming error.
                default:
                    throw new ArgumentOutOfRangeException(nameof(newState));
            }
        }

        /// <summary>
        /// Clears NewFlag before animating, so later refreshes of the same chest do not replay the
        /// arrival animation.
        /// </summary>
        private void ShowNewChestAnim(Truhla truhla, Chest chest)
        {
            if (truhla.NewFlag && ChestSlotAnimation != null)
            {
                truhla.NewFlag = false;
                ChestSlotAnimation.gameObject.SetActive(true);
                ChestSlotAnimation.Animate(chest.ChestClosedIcon);
            }
        }

        /// <summary>
        /// Tick handler used only while this slot owns a STOPPED timer.
        /// </summary>
        private void OnTimeUpdate(double remainingTime)
        {
            if (TimerText != null)
            {
                TimerText.text = DateTimeHelper.TimeToStringHighest2(remainingTime);
            }

            // The free-speedup marker shows once the speedup price for the remaining time drops to
            // 0 or below.
            bool wasEmpty = BriefcaseSpeedupWindowController.GetPrice(remainingTime) <= 0;
            if (FreeSpeedupGO != null) FreeSpeedupGO.SetActive(wasEmpty);
        }

        // TIMER CONTROLS
        private void OnOpenClicked()
        {
            // Opens the speedup window with the skip flag false; OnSkipClicked differs only by
            // passing true, and both return through OnSpeedupWndClosed.
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            var truhla = GlobalData.TruhlyData.GetTruhla(SlotIndex);
            var chest = SoccerCurrency.SoccerInstance.GetChest(truhla.ChestID, truhla.ChestSecondaryID);

            Singleton<WindowManager>.Instance.OpenWindowOnRoot(WindowID.ChestSpeedup,
                ChestSlotSpeedupSetup.GetNew(chest, SlotIndex, UniqueID, GroupTimer.TimerID, false),
                OnSpeedupWndClosed);
        }

        private void OnSkipClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            var truhla = GlobalData.TruhlyData.GetTruhla(SlotIndex);
            var chest = SoccerCurrency.SoccerInstance.GetChest(truhla.ChestID, truhla.ChestSecondaryID);

            Singleton<WindowManager>.Instance.OpenWindowOnRoot(WindowID.ChestSpeedup,
                ChestSlotSpeedupSetup.GetNew(chest, SlotIndex, UniqueID, GroupTimer.TimerID, true), OnSpeedupWndClosed);
        }

        /// <summary>
        /// Only a ChestSlotSpeedupResult is acted on; any other result from the window leaves the
        /// slot unchanged.
        /// </summary>
        void OnSpeedupWndClosed(WindowReturnData windowReturnData)
        {
            if (windowReturnData.Result is ChestSlotSpeedupResult result)
            {
                // If this slot's timer has already expired, the expired timer is removed before
                // claiming.
                if (GroupTimer.State == TimerController.TimerState.OVERTIME && GroupTimer.TimerParam == UniqueID)
                {
                    GroupTimer.RemoveExpiredTimer();
                    shouldRemoveTimer = true;
                }

                if (GroupTimer.State != TimerController.TimerState.OVERTIME && GroupTimer.TimerParam == UniqueID)
                {
                    //claim was allowed but chest is not ready yet, ignore
                }
                else
                {
                    // After the album tutorial, and when no skip was used, the chest is claimed
                    // directly; otherwise only the claim window opens, without the server-side
                    // open in OnClaimClicked.
                    if (GlobalData.HintsData.AlbumTutorial5Played && !result.SkipUsed)
                    {
                        OnClaimClicked();
                    }
                    else
                    {
                        Singleton<WindowManager>.Instance.OpenWindowOnRoot(WindowID.ClaimChest, SlotIndex);
                    }
                }
            }
        }

        private void OnClaimClicked()
        {
            // Sound, timer cleanup, server open, analytics, claim window, then reward timer and
            // chest timer resets, in that order.
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);

            // Removes the expired timer before anything else, without checking which slot it
            // belongs to.
            GroupTimer.RemoveExpiredTimer();

            var truhla = GlobalData.TruhlyData.GetTruhla(SlotIndex);

            // Server-side opening is guarded to slots 1 to 4; outside that range, logging, the
            // claim window and the resets still run.
            if (SlotIndex >= 1 && SlotIndex <= 4)
            {
                var slotName = $"Slot{SlotIndex}";
                Singleton<PlayfabManager>.Instance.OpenChest(ChestIDUtils.ChestSlotStringToID(slotName), true);

                ClaimButton.gameObject.SetActive(false);
            }

            FirebaseManager.LogOpenedChests(ChestIDUtils.ChestIDToString(truhla.ChestID));

            Singleton<WindowManager>.Instance.OpenWindowOnRoot(WindowID.ClaimChest, SlotIndex);

            var ssFirstInt = $"Slot{SlotIndex}"; // Pouzit string pri oteviran chestu
            // The reward is looked up again after OpenChest, and its timer is removed only if a
            // reward exists.
            var reward = Singleton<ChestManager>.Instance.GetSlotReward(ChestIDUtils.ChestSlotStringToID(ssFirstInt));
            reward?.RemoveTimer();
            shouldRemoveTimer = false;

            Singleton<PlayfabManager>.Instance.ResetChestTimers();
        }
    }
}
