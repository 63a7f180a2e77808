/*
 * Drives the chest speed-up window, which runs in one of two modes chosen by the context given to
 * PrepareToOpenWindow. In shop mode a chest is bought outright for a fixed diamond price. In slot
 * mode the chest's unlock runs on the TimerController, and the player can start it, pay diamonds
 * to skip it (one diamond per full 600 seconds left), watch a rewarded video that cuts time, or
 * watch one that opens the chest at once. Timer signals refresh the countdown and price, and close
 * the window when this slot's timer expires. ShowWindow reads the mode flag that
 * PrepareToOpenWindow sets, and HideWindow detaches what ShowWindow and later steps attached.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.UI;
using Assets.Scripts.Windows.Extensions;
using Assets.Scripts.Windows.Tutorial;
using DorlaVia.Adverts;
using DorlaVia.Server.Playfab;
using DorlaVia.Timer;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    /// <summary>
    /// Slot outcomes go back to the caller by passing a ChestSlotSpeedupResult to CloseWindow;
    /// plain closes and the insufficient-diamonds path pass no result.
    /// </summary>
    public class BriefcaseSpeedupWindowController : WindowControllerExtended
    {
        [Space(10f)]
        public TextMeshProUGUI ChestTitle;
        
        
        /// <summary>
        /// Visible only in slot mode, with InstantOpenText as its shop-mode counterpart;
        /// PrepareToOpenWindow null-checks both, so either may be left unassigned.
        /// </summary>
        public GameObject TimerDisplay;
        public GameObject InstantOpenText;
        /// <summary>
        /// Active only while the running timer belongs to this window's slot.
        /// </summary>
        public GameObject TimerAnim;
        public TextMeshProUGUI TimerText;
        /// <summary>
        /// One timer serves every slot: StartTimer stores the slot's SlotUniqueID in TimerParam, so
        /// a running timer may belong to another slot, and every check here compares TimerParam
        /// before treating it as this chest's timer.
        /// </summary>
        public TimerController TimerController;
        public BriefcaseContentsDisplay BriefcaseContentsDisplay;
        public Button OpenButton;
        public Button SkipButton;

        /// <summary>
        /// Starts the rewarded video that subtracts VideoAdRemoveTime seconds; OpenNowVideoButton
        /// starts the video that opens the chest outright and is null-checked everywhere because it
        /// is optional.
        /// </summary>
        public Button VideoButton;
        public Button OpenNowVideoButton;
        /// <summary>
        /// Shown after a shop purchase or while a video is playing, when every other action button
        /// is hidden.
        /// </summary>
        public Button GenerateButton;
        public TextMeshProUGUI SkipText;
        public GameObject VideoButtonNowText;
        public Button CloseButton;
        public Image ChestIconDisplay;

        public CurrencyDisplay SkipPrice;

        public TutorialChestController ChestController;

        /// <summary>
        /// Seconds by which the remaining time must drop before UpdateSkipPrice recomputes the
        /// price.
        /// </summary>
        public int ButtonPriceRefreshRate = 60;

        private ChestSlotSpeedupSetup _chestSlotSetup;
        private ShopChestSetup _shopChestSetup;

        /// <summary>
        /// True from a finished time-cut video until the server reports the chest updated;
        /// HideWindow uses it to drop the pending OnChestUpdated listener.
        /// </summary>
        private bool _waitForUpdatedChest;
        private bool _windowAnimating;
        /// <summary>
        /// Baseline for the refresh check in UpdateSkipPrice; it starts at 0 and OnSkipClicked
        /// resets it to 0.
        /// </summary>
        private double _lastRemainingTime;
        private bool _bOpenedFromShop;
        /// <summary>
        /// Prevents adding the timer listeners twice and tells HideWindow whether there is anything
        /// to remove.
        /// </summary>
        private bool _bTimerEventsRegistered;
        private Chest _chest;
        private int _shopChestPrice;
        /// <summary>
        /// Set when UpdateButtons opens the tutorial chest by itself, and consumed by the next
        /// Expired state.
        /// </summary>
        private bool _bTutorialRunning;
        /// <summary>
        /// While true, an Expired timer state does not close the window, leaving the outcome to
        /// OnVideoCompleted.
        /// </summary>
        private bool _showingVideo;

        /// <summary>
        /// Ad location IDs passed to the ad manager and matched in OnVideoCompleted to tell the
        /// time-cut video from the open-now video.
        /// </summary>
        private const string BriefcaseVideoID = "briefcase";
        private const string BriefcaseInstantVideoID = "briefcase_instant";

        /// <summary>
        /// True only when the shared timer is running for this window's slot; always false in shop
        /// mode, where _chestSlotSetup is never assigned.
        /// </summary>
        private bool IsCurrentlyBeingOpened
        {
            get
            {
                return
                    _chestSlotSetup != null 
                && TimerController != null
                && TimerController.State == TimerController.TimerState.Running
                && _chestSlotSetup.SlotUniqueID == TimerController.TimerParam;
            }
        }

        protected override void ShowWindow()
        {
            base.ShowWindow();
            
            OpenButton.onClick.AddListener(OnOpenClicked);
            SkipButton.onClick.AddListener(OnSkipClicked);
            CloseButton.onClick.AddListener(OnCloseClicked);

            // Timer listeners matter only in slot mode, and the flag stops a second ShowWindow
            // from subscribing them again.
            if (!_bOpenedFromShop && !_bTimerEventsRegistered)
            {
                TimerController.SignalOnTimeChange.AddListener(OnTimeChange);
                TimerController.SignalOnTimerStateChange.AddListener(OnTimerStateChange);
                _bTimerEventsRegistered = true;
            }


            VideoButton.onClick.AddListener(OnVideoClicked);
            if (OpenNowVideoButton != null)
            {
                OpenNowVideoButton.onClick.AddListener(OnOpenNowVideoClicked);
            }

            // Added in both modes; OnVideoCompleted ignores results whose location ID is not one
            // of this window's two IDs.
            AAdsManager.Instance.OnRewardedVideoResultSignal.AddListener(OnVideoCompleted);
        }

        protected override void HideWindow()
        {
            base.HideWindow();

            OpenButton.onClick.RemoveListener(OnOpenClicked);
            SkipButton.onClick.RemoveListener(OnSkipClicked);
            CloseButton.onClick.RemoveListener(OnCloseClicked);

            if (_bTimerEventsRegistered)
            {
                TimerController.SignalOnTimeChange.RemoveListener(OnTimeChange);
                TimerController.SignalOnTimerStateChange.RemoveListener(OnTimerStateChange);
                _bTimerEventsRegistered = false;
            }

            // This listener exists only while a time-cut reward waits for the server; TimerUpdated
            // removes it itself when the update arrives.
            if (_waitForUpdatedChest)
            {
                PlayfabManager.Instance.OnChestUpdated.RemoveListener(TimerUpdated);    
            }

            VideoButton.onClick.RemoveListener(OnVideoClicked);
            if (OpenNowVideoButton != null)
            {
                OpenNowVideoButton.onClick.RemoveListener(OnOpenNowVideoClicked);
            }

            // ShowVideoButton may have left an availability listener waiting for an ad to load; it
            // is removed here so it cannot fire after the window is hidden.
            AAdsManager.Instance.OnRewardedVideoAvailabilityChangeSignal.RemoveListener(ShowVideoButtonWhenReady);
            AAdsManager.Instance.OnRewardedVideoResultSignal.RemoveListener(OnVideoCompleted);
        }

        /// <summary>
        /// Records the tutorial step as played and saved, then runs the normal paid-skip flow,
        /// including the diamond check.
        /// </summary>
        public void TutorialChestBtnWindowCallback(WindowReturnData windowReturnData)
        {
            GlobalData.HintsData.TutorialCompleted(new List<string> { "ChestTutorial2Played" });
            GlobalData.HintsData.Save();
            
            OnSkipClicked();
        }

        /// <summary>
        /// The context must be a ShopChestSetup or a ChestSlotSpeedupSetup: anything else fails the
        /// cast, and a null context fails on the first use of _chestSlotSetup.
        /// </summary>
        public override void PrepareToOpenWindow(object context)
        {
            CloseButton.gameObject.SetActive(true);
            GenerateButton.gameObject.SetActive(false);
            SkipButton.gameObject.SetActive(true);
            
            _windowAnimating = true;

            if (context is ShopChestSetup )
            {
                _shopChestSetup = (ShopChestSetup)context;
                _bOpenedFromShop = true;
                
                if (InstantOpenText != null)
                {
                    InstantOpenText.SetActive(true);
                }
                
                if (TimerDisplay != null)
                {
                    TimerDisplay.SetActive(false);
                }
                
                if (OpenButton != null)
                {
                    OpenButton.gameObject.SetActive(false);
                }
                
                ShowOpenNowVideoButton(false);
                ShowVideoButton(false);
                
                _chest = _shopChestSetup.Chest;
                // The purchase price is converted once here and reused by OnSkipClicked, so the
                // charge matches the price shown.
                _shopChestPrice = Convert.ToInt32(_shopChestSetup.PurchasePrice.Value);
                SkipPrice.SetCurrency(CurrencyID.Diamonds, _shopChestPrice);
            }
            else
            {
                _chestSlotSetup = (ChestSlotSpeedupSetup)context;
                _bOpenedFromShop = false;
                
                if (InstantOpenText != null)
                {
                    InstantOpenText.SetActive(false);
                }
                
                if (TimerDisplay != null)
                {
                    TimerDisplay.SetActive(true);
                }
                
                // The slot's chest is resolved from the stored slot data rather than from the
                // setup object, and OnSkipClicked and OnOpenClicked repeat the same lookup.
                Truhla truhla = GlobalData.TruhlyData.GetTruhla(_chestSlotSetup.SlotIndex);
                _chest = SoccerCurrency.SoccerInstance.GetChest( truhla.ChestID, truhla.ChestSecondaryID);

                
                // The timer must point at this slot's timer before UpdateButtons reads its state;
                // OnWindowClosed clears it again.
                TimerController.TimerID = _chestSlotSetup.TimerID;
                UpdateButtons();
            }

            // Runs in both modes, so _chest must be set by either branch above.
            BriefcaseContentsDisplay.InitializeFromConditionalReward(_chest.ConditionalReward);

            if (ChestIconDisplay != null)
            { 
                ChestIconDisplay.sprite = _chest.ChestClosedIcon;
            }

            if (ChestTitle != null)
            {
                ChestTitle.text = _chest.NameTerm.GetTranslation();
            }
        }

        /// <summary>
        /// Replaying the current timer state here means a timer that expired while the window was
        /// opening closes it at once.
        /// </summary>
        public override void OnWindowOpened()
        {
            base.OnWindowOpened();

            _windowAnimating = false;
            if (!_bOpenedFromShop)
            {
                OnTimerStateChange(TimerController.State);
            }
            ChestController.InitializeTutorial(this);
            Assets.Scripts.Utils.Firebase.FirebaseManager.LogNewScreen(WindowID.ChestSpeedup.ToString(), Assets.Scripts.Utils.Firebase.FirebaseManager.PuppetScreenClass.Menu);
        }

        /// <summary>
        /// Ticks come from the shared timer, so only ticks for this slot update the display.
        /// </summary>
        private void OnTimeChange(double time)
        {
            if (IsCurrentlyBeingOpened)
            {
                UpdateTime(time);
            }
        }

        private void UpdateTime(double time)
        {
            TimerText.text = DateTimeHelper.TimeToStringHighest2(time);
            UpdateSkipPrice(time);
        }

        /// <summary>
        /// diff is how far the remaining time has dropped since _lastRemainingTime. With that
        /// baseline at 0 and a positive time, diff is negative, so every tick recomputes the price.
        /// Example: 1250 seconds left gives floor(1250/600) = 2 diamonds; below 600 seconds the
        /// price is 0, the display turns free and the video button is hidden.
        /// </summary>
        private void UpdateSkipPrice(double remainingTime)
        {

            double diff =  _lastRemainingTime - remainingTime;

            //Do not update when list is being traversed or close window is animating
            if (diff <= 0 || diff >= ButtonPriceRefreshRate)
            {
                int price = GetPrice(remainingTime);
                if (price > 0)
                {
                    SkipPrice.SetCurrency(CurrencyID.Diamonds, price);
                }
                else
                {
                    SkipPrice.SetPriceToFree();
                    if (VideoButton != null)
                    {
                        VideoButton.gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses one of three layouts from the shared timer. If it is running for this slot, it
        /// shows skip, the video button (only while a price is due) and a live countdown. If it is
        /// running for another slot, it shows skip, the open-now video and the full unlock time. If
        /// it is not running, it shows the open button and the full unlock time, and an unplayed
        /// tutorial chest starts itself.
        /// </summary>
        private void UpdateButtons()
        {
            //Get remaining time
            string chestSlot = "Slot" + _chestSlotSetup.SlotIndex.ToString();
            // The unlock duration is the slot reward's UT when one exists, otherwise the chest's
            // UnlockSeconds; the same fallback is used in OnSkipClicked and OnOpenClicked.
            ChestSlotReward slotReward = ChestManager.Instance.GetSlotReward( ChestIDUtils.ChestSlotStringToID(chestSlot) );
            
            int chestUTime = 0;
            if (slotReward != null)
            {
                chestUTime = slotReward.UT;
            }
            else
            {
                chestUTime = _chest.UnlockSeconds;   
            }

            bool isCurrentChest = _chestSlotSetup.SlotUniqueID == TimerController.TimerParam;

            GenerateButton.gameObject.SetActive(false);
            if (TimerController.State == TimerController.TimerState.Running)
            {
                OpenButton.gameObject.SetActive(false);
                if (isCurrentChest)
                {
                    SkipButton.gameObject.SetActive(true);
                    TimerAnim.SetActive(true);
                    
                    ShowVideoButton(true);
                    ShowOpenNowVideoButton(false);

                    // The second ShowVideoButton call decides the final state: with less than 600
                    // seconds left the price is 0 and the video button stays hidden.
                    double remainingTime = TimerController.GetRemainingTimeInSeconds();
                    int price = GetPrice(remainingTime);
                    ShowVideoButton(price>0);
                    UpdateTime(remainingTime);
                }
                else
                {
                    ShowVideoButton(false);
                    SkipButton.gameObject.SetActive(true);
                    ShowOpenNowVideoButton(true);
                    TimerAnim.SetActive(false);
                    // Another slot owns the timer, so this chest's price and time are shown from
                    // its full unlock duration, which is also what a skip would cost.
                    UpdateTime(chestUTime);
                }
            }
            else
            {
                OpenButton.gameObject.SetActive(true);
                SkipButton.gameObject.SetActive(false);
                TimerAnim.SetActive(false);
                UpdateTime(chestUTime);
                
                ShowVideoButton(false);
                ShowOpenNowVideoButton(false);

                // A tutorial chest whose third tutorial step has not played is opened
                // automatically instead of waiting for a click.
                bool bOpenChestAfterTutorial = _chest.ChestID == ChestID.Tutorial
                                               && GlobalData.HintsData.ChestTutorial3Played == false;

                if (bOpenChestAfterTutorial)
                {
                    _bTutorialRunning = true;
                    OnOpenClicked();
                    isCurrentChest = true;
                }
            }
        }

        /// <summary>
        /// Only Expired has an effect; the other states just keep the current layout.
        /// </summary>
        private void OnTimerStateChange(TimerController.TimerState state)
        {
            switch (state)
            {
                case TimerController.TimerState.NeverRan:
                    break;
                case TimerController.TimerState.WaitingToStart:
                    break;
                case TimerController.TimerState.Running:
                    break;
                case TimerController.TimerState.Expired:
                    // The expiry came from a video reward in progress, so OnVideoCompleted handles
                    // what follows.
                    if (_showingVideo)
                    {
                        return;
                    }

                    if (_bTutorialRunning)
                    {
                        _bTutorialRunning = false;
                        
                        //Ugly, but we need to close TutorialMain window before closing this, otherwise chest will be opened again
                        if (GlobalData.StatsData.MatchesWonMultiplayer == 1)
                        {
                            WindowManager.Instance.CloseWindow(WindowID.TutorialMain);
                            CloseWindow(new ChestSlotSpeedupResult(_chestSlotSetup.SlotIndex));
                            break;
                        }
                    }
                    // Expiry of a timer owned by another slot leaves this window open.
                    if (_chestSlotSetup.SlotUniqueID == TimerController.TimerParam)
                    {
                        CloseWindow();
                    }
                    break;
                default:
                    // Reached only by enum values outside the four handled states.
                    throw new ArgumentOutOfRangeException("state");
            }
        }

        /// <summary>
        /// The price comes from one of three places: the fixed shop price, the live remaining time
        /// when this slot's timer runs, or the full unlock time otherwise. For example, a chest
        /// that has not started, with a 10800-second unlock, costs floor(10800/600) = 18 diamonds.
        /// </summary>
        private void OnSkipClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            
            int price;
            Chest chestInstance;

            if (_bOpenedFromShop)
            {
                price = _shopChestPrice;
                chestInstance = _chest;
            }
            else
            {
                Truhla truhla = GlobalData.TruhlyData.GetTruhla(_chestSlotSetup.SlotIndex);
                chestInstance = SoccerCurrency.SoccerInstance.GetChest( truhla.ChestID, truhla.ChestSecondaryID);
            
                if (IsCurrentlyBeingOpened)
                {
                    double remainingTime = TimerController.GetRemainingTimeInSeconds();
                    price = GetPrice(remainingTime);
                }
                else
                {
                    //Get remaining time
                    string chestSlot = "Slot" + _chestSlotSetup.SlotIndex.ToString();
                    ChestSlotReward slotReward = ChestManager.Instance.GetSlotReward(ChestIDUtils.ChestSlotStringToID(chestSlot));

                    price = GetPrice(slotReward != null ? slotReward.UT : chestInstance.UnlockSeconds);
                }
            }
            

            // With too few diamonds nothing is spent: the window closes and the shop opens on the
            // Diamonds tab.
            if ( price>Currency.Instance.GetCurrency(CurrencyID.Diamonds))
            {
                CloseWindow();
                WindowExt.ShowShop( GetOpenedWindowDetail(), NewShopWindowController.Tab.Diamonds);
                return;
            }

            if (_bOpenedFromShop == false)
            {
                if (_chestSlotSetup != null)
                {
                    // The server calls take SlotIndex - 1, while the local lookups here use
                    // SlotIndex directly, so the two indexings differ by one.
                    PlayfabManager.Instance.SkipChest(_chestSlotSetup.SlotIndex - 1, price);
                    Utils.Firebase.FirebaseManager.LogVirtualCurrencySpend(Utils.Firebase.FirebaseManager.CurrencySpendContext.ChestSpeedup, _chestSlotSetup.Chest.ID, CurrencyID.Diamonds, price);
                    Utils.Firebase.FirebaseManager.LogOpenedChests(ChestIDUtils.ChestIDToString(_chestSlotSetup.Chest.ChestID));
                    PlayfabManager.Instance.OnChestSkipped.Dispatch(_chestSlotSetup.Chest.ChestID, price);
                }    
            }
            else if (_shopChestSetup != null)
            {
                Utils.Firebase.FirebaseManager.LogVirtualCurrencySpend(Utils.Firebase.FirebaseManager.CurrencySpendContext.ShopChest, _shopChestSetup.Chest.ID, CurrencyID.Diamonds, price);
                Utils.Firebase.FirebaseManager.LogOpenedChests(ChestIDUtils.ChestIDToString(_shopChestSetup.Chest.ChestID));
                PlayfabManager.Instance.OnShopChestBought.Dispatch(_shopChestSetup.Chest.ChestID, price);
            }

            // The local balance is reduced in both modes after the analytics events and dispatches
            // above.
            Currency.Instance.SpendCurrencyLocal(CurrencyID.Diamonds, price);

            if (_bOpenedFromShop)
            {
                // In shop mode the window stays open after the purchase, with close and skip
                // hidden and only GenerateButton visible.
                PlayfabManager.Instance.AddChestToPlayer(ChestSlotID.Undefined, chestInstance.ChestID, true, false, false, -1);
                CloseButton.gameObject.SetActive(false);
                SkipButton.gameObject.SetActive(false);
                GenerateButton.gameObject.SetActive(true);
            }
            else
            {
                if (IsCurrentlyBeingOpened)
                {
                    // The state listener is removed before ExpireTimer so that expiry does not
                    // trigger the result-less CloseWindow in OnTimerStateChange; the window closes
                    // below with a SkipUsed result instead.
                    TimerController.SignalOnTimerStateChange.RemoveListener(OnTimerStateChange);
                    TimerController.ExpireTimer();
                    _lastRemainingTime = 0;
                }
                
                CloseWindow(new ChestSlotSpeedupResult(_chestSlotSetup.SlotIndex, true ));
            }
        }

        /// <summary>
        /// Slot mode only. It starts the shared timer tagged with this slot's unique ID, so
        /// IsCurrentlyBeingOpened becomes true and ticks start reaching this window.
        /// </summary>
        private void OnOpenClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            
            Truhla truhla = GlobalData.TruhlyData.GetTruhla(_chestSlotSetup.SlotIndex);
            Chest chestInstance = SoccerCurrency.SoccerInstance.GetChest( truhla.ChestID, truhla.ChestSecondaryID);
            
            //Get remaining time
            string chestSlot = "Slot" + _chestSlotSetup.SlotIndex.ToString();
            ChestSlotReward slotReward = ChestManager.Instance.GetSlotReward( ChestIDUtils.ChestSlotStringToID(chestSlot) );
            int time = slotReward != null ? slotReward.UT : chestInstance.UnlockSeconds;
            
            TimerController.StartTimer(time, _chestSlotSetup.SlotUniqueID);
            // The first chest ever started sets BriefcaseUnlocked, saved through HintsDS.
            if(!GlobalData.HintsData.BriefcaseUnlocked) {
                GlobalData.HintsData.BriefcaseUnlocked = true;
                GlobalData.HintsDS.Save();
            }

            TimerAnim.SetActive(true);
            // Refreshes the countdown and price right away instead of waiting for the first tick.
            OnTimeChange(TimerController.GetRemainingTimeInSeconds());
            OpenButton.gameObject.SetActive(false);
            SkipButton.gameObject.SetActive(true);

            // Resetting the used count gives each newly started chest a fresh allowance of
            // time-cut videos, which ShowVideoButton checks against the per-size maximum.
            GlobalData.ApplicationData.UsedVideoAdRemoveTime = 0;
            GlobalData.ApplicationData.Save();

            // A slot reward whose UT is exactly 5 gets no video button.
            if (slotReward != null && slotReward.UT == 5)
            {
                ShowVideoButton(false);
            }
            else
            {
                ShowVideoButton(true);
            }
            
            PlayfabManager.Instance.StartTimer(_chestSlotSetup.SlotIndex - 1);
        }
        
        
        /// <summary>
        /// Shown only when the chest's whole UnlockSeconds fits within the seconds one video
        /// removes and all tutorials are played. If no ad is loaded yet, it waits on the
        /// availability signal, which calls back through ShowOpenNowVideoButtonWhenReady; hiding
        /// the button also drops that pending listener.
        /// </summary>
        private void ShowOpenNowVideoButton(bool show)
        {
            if ( !OpenNowVideoButton)
            {
                return;
            }
            
            if (!show)
            {
                AAdsManager.Instance.OnRewardedVideoAvailabilityChangeSignal.RemoveListener(ShowOpenNowVideoButtonWhenReady);
                OpenNowVideoButton.gameObject.SetActive(false);
                return;
            }
            
            Truhla truhla = GlobalData.TruhlyData.GetTruhla(_chestSlotSetup.SlotIndex);
            Chest chest = SoccerCurrency.SoccerInstance.GetChest( truhla.ChestID);

            if (chest != null && chest.UnlockSeconds <= GlobalData.ApplicationData.VideoAdRemoveTime && GlobalData.HintsData.SoftCheckAllTutorialsPlayed)
            {
                OpenNowVideoButton.gameObject.SetActive(AAdsManager.Instance.IsRewardedVideoReady);

                if ( !AAdsManager.Instance.IsRewardedVideoReady )
                {
                    AAdsManager.Instance.OnRewardedVideoAvailabilityChangeSignal.AddListener(ShowOpenNowVideoButtonWhenReady);
                }
            }
            else
            {
                OpenNowVideoButton.gameObject.SetActive(false);
            }
        }
        
        /// <summary>
        /// Shown only while this chest has time-cut uses left and all tutorials are played. Wooden
        /// chests use the small-chest cap, and every other chest uses the big-chest cap. If no ad
        /// is loaded yet, it shows once ShowVideoButtonWhenReady hears that one has loaded.
        /// </summary>
        private void ShowVideoButton(bool show)
        {
            if ( !VideoButton)
            {
                return;
            }
            
            if (!show)
            {
                AAdsManager.Instance.OnRewardedVideoAvailabilityChangeSignal.RemoveListener(ShowVideoButtonWhenReady);
                VideoButton.gameObject.SetActive(false);
                return;
            }
            
            Truhla truhla = GlobalData.TruhlyData.GetTruhla(_chestSlotSetup.SlotIndex);
            
            bool bisSmallChest = truhla.ChestID == ChestID.Wooden;
            int maxSkipUses = bisSmallChest ? GlobalData.ApplicationData.MaxUsesVideoAdRemoveTimeSmall : GlobalData.ApplicationData.MaxUsesVideoAdRemoveTimeBig;
            
            if ( GlobalData.ApplicationData.UsedVideoAdRemoveTime < maxSkipUses && GlobalData.HintsData.SoftCheckAllTutorialsPlayed)
            {
                bool isReady = AAdsManager.Instance.IsRewardedVideoReady;
                VideoButton.gameObject.SetActive(isReady);

                int secOmit = GlobalData.ApplicationData.VideoAdRemoveTime;

                if (VideoButtonNowText && SkipText)
                {
                    // Example: if a video removes 1800 seconds and 1200 remain, VideoButtonNowText
                    // shows instead of the reduction text; with 4000 left, SkipText shows the
                    // 1800-second reduction.
                    bool bShowSkipText = TimerController.GetRemainingTimeInSeconds() <= secOmit;
                    SkipText.gameObject.SetActive(!bShowSkipText);
                    VideoButtonNowText.gameObject.SetActive(bShowSkipText);

                    SkipText.text = "- " + DateTimeHelper.TimeToStringReduct(secOmit);
                }

                if (!isReady)
                {
                    AAdsManager.Instance.OnRewardedVideoAvailabilityChangeSignal.AddListener(ShowVideoButtonWhenReady);
                }
            }
            else
            {
                VideoButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Hides every action and sets _showingVideo, so a timer expiry during the ad does not
        /// close the window before OnVideoCompleted runs.
        /// </summary>
        private void OnVideoClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            
            ShowVideoButton(false);
            OpenButton.gameObject.SetActive(false);
            SkipButton.gameObject.SetActive(false);
            TimerAnim.SetActive(false);
            ShowOpenNowVideoButton(false);
            GenerateButton.gameObject.SetActive(true);
            
            _showingVideo = true;

            if (AAdsManager.Instance.IsRewardedVideoReady)
            {
                // Requested right before the ad is shown, so it applies to the pause and resume
                // caused by this ad.
                PlayfabManager.Instance.PreventNextResyncOnUnpause();
                AAdsManager.Instance.ShowRewardedVideoIfReady(BriefcaseVideoID);
            }
        }

        /// <summary>
        /// Same flow as OnVideoClicked, but the instant location ID makes OnVideoCompleted open the
        /// chest rather than cut its time.
        /// </summary>
        private void OnOpenNowVideoClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            
            ShowOpenNowVideoButton(false);
            ShowVideoButton(false);
            OpenButton.gameObject.SetActive(false);
            SkipButton.gameObject.SetActive(false);
            TimerAnim.SetActive(false);
            GenerateButton.gameObject.SetActive(true);
            GenerateButton.gameObject.SetActive(true);
            
            _showingVideo = true;
            
            if (AAdsManager.Instance.IsRewardedVideoReady)
            {
                PlayfabManager.Instance.PreventNextResyncOnUnpause();
                AAdsManager.Instance.ShowRewardedVideoIfReady(BriefcaseInstantVideoID);
            }
        }

        /// <summary>
        /// Available from the component's context menu in the Unity editor; it runs the time-cut
        /// reward path without showing an ad.
        /// </summary>
        [ContextMenu("VideoCompleted")]
        private void VideoComplete()
        {
            OnVideoCompleted(BriefcaseVideoID, true);
        }

        /// <summary>
        /// Removes itself on the first load so the callback runs once per wait.
        /// </summary>
        private void ShowOpenNowVideoButtonWhenReady(bool loaded)
        {
            if (loaded)
            {
                AAdsManager.Instance.OnRewardedVideoAvailabilityChangeSignal.RemoveListener(ShowOpenNowVideoButtonWhenReady);
                ShowOpenNowVideoButton(true);
            }
        }
        
        private void ShowVideoButtonWhenReady(bool loaded)
        {
            if (loaded)
            {
                AAdsManager.Instance.OnRewardedVideoAvailabilityChangeSignal.RemoveListener(ShowVideoButtonWhenReady);
                ShowVideoButton(true);
            }
        }

        /// <summary>
        /// Receives every rewarded video result, so both branches check the location ID. For a
        /// time-cut video it subtracts VideoAdRemoveTime, counts the use, reports the slot to the
        /// server as SlotIndex - 1, and waits for OnChestUpdated to rebuild the buttons. For an
        /// instant video it opens the chest through the server and closes with a SkipUsed result.
        /// </summary>
        private void OnVideoCompleted(string locationID, bool completed)
        {
            if ( locationID == BriefcaseVideoID && completed )
            {
                // Cleared before any ExpireTimer call below; otherwise OnTimerStateChange would
                // ignore the expiry and the window would stay open.
                _showingVideo = false;
                
                Assets.Scripts.Utils.Firebase.FirebaseManager.LogVideoAdWatch(Assets.Scripts.Utils.Firebase.FirebaseManager.VideoAdWatchContext.ChestSpeedUp);
                TimerController.RemoveTime(GlobalData.ApplicationData.VideoAdRemoveTime);
                GlobalData.ApplicationData.UsedVideoAdRemoveTime += 1;
                GlobalData.ApplicationData.Save();

                //This logs an api call event that should spin the wheel fortune when watching videos
                PlayfabManager.Instance.LogUseVideoReward();
                PlayfabManager.Instance.VideoCompletedTimestamp(_chestSlotSetup.SlotIndex - 1);

                _waitForUpdatedChest = true;
                PlayfabManager.Instance.OnChestUpdated.AddListener(TimerUpdated);
                
                // If the cut leaves no time, the timer is expired now, and OnTimerStateChange
                // closes the window because the timer belongs to this slot.
                if (TimerController.GetRemainingTimeInSeconds() <=0)
                {
                    TimerController.ExpireTimer();
                }
            }

            if (locationID == BriefcaseInstantVideoID && completed)
            {
                _showingVideo = false;
                
                Assets.Scripts.Utils.Firebase.FirebaseManager.LogVideoAdWatch(Assets.Scripts.Utils.Firebase.FirebaseManager.VideoAdWatchContext.ChestInstantSpeedUp);
                
                string chestSlot = "Slot" + _chestSlotSetup.SlotIndex.ToString();

                
                PlayfabManager.Instance.OpenChest(ChestIDUtils.ChestSlotStringToID(chestSlot), false);
                CloseWindow(new ChestSlotSpeedupResult(_chestSlotSetup.SlotIndex, true ));
            }

            // Any unfinished video, from any location, restores the layout from the current timer
            // state.
            if (completed == false)
            {
                UpdateButtons();
            }
        }

        /// <summary>
        /// Runs once per time-cut reward: it clears the flag, removes itself, and rebuilds the
        /// buttons from the updated timer.
        /// </summary>
        private void TimerUpdated()
        {
            _waitForUpdatedChest = false;
            PlayfabManager.Instance.OnChestUpdated.RemoveListener(TimerUpdated);
            UpdateButtons();
        }

        /// <summary>
        /// One diamond per full 600 seconds, rounded down after a float cast: 599 seconds cost 0,
        /// 600 cost 1, 3599 cost 5. Results of 0 or below are treated as free by UpdateSkipPrice.
        /// </summary>
        public static int GetPrice(double remainingTime)
        {
            return Mathf.FloorToInt((float) remainingTime / 600);
        }

        private void OnCloseClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            
            CloseWindow();
        }

        public override void OnWindowClosed(bool onPreload)
        {
            base.OnWindowClosed(onPreload);
            // Detaches the timer from this slot; PrepareToOpenWindow sets it again on the next
            // slot-mode open.
            TimerController.TimerID = null;
        }
    }

    /// <summary>
    /// SpedupIndex holds the slot's SlotIndex as used locally, not the minus-one index sent to the
    /// server. SkipUsed is true after a paid skip or an instant video, and false on the tutorial
    /// close path.
    /// </summary>
    public class ChestSlotSpeedupResult
    {
        public int SpedupIndex = -1;
        public bool SkipUsed = false;

        public ChestSlotSpeedupResult(int spedupIndex, bool skipUsed = false)
        {
            SpedupIndex = spedupIndex;
            SkipUsed = skipUsed;
        }
    }
}
