/*
 * Drives a daily-rewards window that lays out 30 day tiles, marks each as claimed, claimable or
 * locked, and scrolls the list to today. Opening runs PrepareToOpenWindow, which builds the tiles
 * with the buttons hidden, then OnWindowOpened, which fills in today's reward and shows the
 * buttons after a delay. Signals from DailyRewardsMgr rebuild the tiles when the claim state
 * changes and update the countdown text. A reward is claimed either directly, by Claim, Close or
 * Back, or doubled through a rewarded video, and the result goes back to
 * DailyRewardsMgr.ClaimReward.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DorlaVia.Utils;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using DorlaVia.ExtensionMethods;
using Assets.Scripts.Graphic.Rewards;
using UnityEngine.UI;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Core.Dough;

namespace Assets.Scripts.Windows
{
    public class DailyRewardsController : Extensions.WindowControllerExtended
    {
		[Space(10f), SerializeField] public RectTransform DailyRewardsRootTransform;
        [SerializeField] public ScrollRect Scroller;
        [SerializeField] public DailyRewardItemController ThirtiethDayRewardItem;
        [SerializeField] public GameObject RewardNormalPrefab;
        [SerializeField] public GameObject RewardSpecialPrefab;
        [Space(10f), SerializeField] public RectTransform TodayRectTransform;
        [Space(10f), SerializeField] public GameObject TimerGameObject;
        [SerializeField] public TMPro.TextMeshProUGUI TimerText;
        [Space(10f), SerializeField] public Button CloseButton;
        [SerializeField] public Button ClaimButton;
        [SerializeField] public Button VideoButton;
        [SerializeField] public CurrencyDisplay CurrencyClaimDisplay;
        [SerializeField] public GameObject ChestClaimObject;
        [SerializeField] public Image ChestClaimImage;
        [SerializeField] public CurrencyDisplay DoubleValue;
        [SerializeField] public GameObject LoadingPopUp;

        private bool _initializedWinow;
        /// <summary>
        /// Index of today's tile, or of the last claimed tile while nothing is claimable; it can be
        /// -1 before any claim.
        /// </summary>
        private int _currentDayIndex;
        private const string DailyRewardVideoID = "DailyRewardDouble";
        /// <summary>
        /// 25 normal and 4 special tiles cover days 1 to 29: indexes 6, 13, 20 and 27 are the
        /// special ones. Tiles are created once and reused on later refreshes.
        /// </summary>
        private DailyRewardItemController[] NormalDayRewardItems = new DailyRewardItemController[25];
        private DailyRewardItemController[] SeventhDayRewardItems = new DailyRewardItemController[4];
		public float ShowClaimDelay = 3f;
        public float ShowVideoDelay = 0.5f;

        private void OnEnable()
        {
            VideoButton.onClick.AddListener(OnVideoClicked);
            global::DorlaVia.Utils.Singleton<global::DorlaVia.Adverts.AAdsManager>.Instance.OnRewardedVideoResultSignal.AddListener(OnVideoCompleted);
            DailyRewardsMgr.OnClaimStateChangeSignal.AddListener(OnClaimableStateChanged);
            DailyRewardsMgr.DailyTimer.SignalOnTimeChange.AddListener(OnTimeChange);
            // For a chest reward, Close only closes the window. Otherwise Close also claims the
            // reward, so it cannot be dismissed unclaimed.
            if (DailyRewardsMgr.CurrentRewardIsChest)
            {
                ClaimButton.onClick.AddListener(OnClaimClicked);
                CloseButton.onClick.AddListener(OnCloseClicked);
            }
            else
            {
                ClaimButton.onClick.AddListener(OnClaimClicked);
                CloseButton.onClick.AddListener(OnClaimClicked);
            }

            // The countdown is visible only while there is nothing to claim.
            TimerGameObject.SetActive(!DailyRewardsMgr.Claimable);
        }

        private void OnDisable()
        {
            VideoButton.onClick.RemoveListener(OnVideoClicked);
            global::DorlaVia.Utils.Singleton<global::DorlaVia.Adverts.AAdsManager>.Instance.OnRewardedVideoResultSignal.RemoveListener(OnVideoCompleted);
            if (DailyRewardsMgr != null)
            {
                DailyRewardsMgr.OnClaimStateChangeSignal.RemoveListener(OnClaimableStateChanged);
                DailyRewardsMgr.DailyTimer.SignalOnTimeChange.RemoveListener(OnTimeChange);
            }
            ClaimButton.onClick.RemoveListener(OnClaimClicked);
            CloseButton.onClick.RemoveListener(OnCloseClicked);
			// Both possible Close handlers are removed, because OnEnable attached one of the two
			// depending on the reward type.
			CloseButton.onClick.RemoveListener(OnClaimClicked);
		}

        private void Start()
        { }

        public override void PrepareToOpenWindow(object context)
        {
            // Scrolling stays off until the window is open; the buttons are revealed later by
            // OnWindowOpened.
            Scroller.enabled = false;
			RefreshRewards();
			ClaimButton.gameObject.SetActive(false);
			VideoButton.gameObject.SetActive(false);
		}

        public override void OnWindowOpened()
        {
			var isNormalReward = !DailyRewardsMgr.CurrentRewardIsChest;
            Scroller.enabled = true;

            // Max guards the -1 case. For example, with DailyRewardIndex 0 and nothing claimable,
            // index -1 reads reward 0.
            var dayReward = DailyRewardsMgr.DailyRewards[Mathf.Max(0, _currentDayIndex)];

            if (isNormalReward && !GlobalData.ApplicationData.VideoAdsOff)
            {
				StartCoroutine(ShowDelayedButton(VideoButton.gameObject, ShowVideoDelay));
				// The preview shows twice the base value, for example 50 becomes 100, matching
				// ClaimReward(true) after a video.
				if (DailyRewardsMgr.DailyRewards != null &&
                    _currentDayIndex >= 0 &&
                    _currentDayIndex < DailyRewardsMgr.DailyRewards.Length &&
                    DoubleValue)
                    DoubleValue.SetCurrency(dayReward.ID, dayReward.Value * 2);
				}

			// The Claim button uses the same delay as the video button.
			StartCoroutine(ShowDelayedButton(ClaimButton.gameObject, ShowVideoDelay));

			if (DailyRewardsMgr.CurrentRewardIsChest)
            {
                if (CurrencyClaimDisplay)
                    CurrencyClaimDisplay.gameObject.SetActive(false);
                if (ChestClaimObject)
                    ChestClaimObject.SetActive(true);

                if (ChestClaimImage)
                {
                    var chest = Currency.Instance.GetCurrencyDefinition(dayReward.ID);
                    ChestClaimImage.sprite = chest.NormalSprite;
                }
			}
            else
            {
				if (CurrencyClaimDisplay)
				{
					CurrencyClaimDisplay.gameObject.SetActive(true);
					CurrencyClaimDisplay.SetCurrency(dayReward.ID, dayReward.Value);
				}

				if (ChestClaimObject)
					ChestClaimObject.SetActive(false);
			}
		}

        public IEnumerator ShowDelayedButton(GameObject button, float delay)
        {
            // Realtime waiting keeps working while Time.timeScale is zero.
            yield return new WaitForSecondsRealtime(delay);
            button.SetActive(true);
            // This overrides the previous line, so the button ends up visible only if a reward is
            // claimable.
            button.gameObject.SetActive(DailyRewardsMgr.Claimable);
        }

        public void RefreshRewards()
        {
            // When claimable, DailyRewardIndex is today's tile. Otherwise it already points past
            // the claimed day. For example, index 3 gives tile 3 when claimable and tile 2 after
            // the claim.
            _currentDayIndex = DailyRewardsMgr.Claimable ? GlobalData.ApplicationData.DailyRewardIndex : GlobalData.ApplicationData.DailyRewardIndex - 1;

            int normalIndex = 0;
            int specialIndex = 0;
            DailyRewardItemController todayReward = null;

            // Days 1 to 29 come from the pooled tiles; day 30 has its own serialized tile, handled
            // below.
            for (int i = 0; i < 29; i++)
            {
                int index = i;
                var dayReward = DailyRewardsMgr.DailyRewards[index];

                DailyRewardItemController dayRewardItem;

                // Every seventh day (7, 14, 21, 28) uses the special prefab.
                if ((index + 1) % 7 == 0)
                {
                    if (SeventhDayRewardItems.Length <= specialIndex || SeventhDayRewardItems[specialIndex] == null)
                    {
                        dayRewardItem = Instantiate(RewardSpecialPrefab, DailyRewardsRootTransform).GetComponent<DailyRewardItemController>();
                        SeventhDayRewardItems[specialIndex] = dayRewardItem;
                    }
                    else dayRewardItem = SeventhDayRewardItems[specialIndex];
                    specialIndex++;
                }
                else
                {
                    if (NormalDayRewardItems.Length <= normalIndex || NormalDayRewardItems[normalIndex] == null)
                    {
                        dayRewardItem = Instantiate(RewardNormalPrefab, DailyRewardsRootTransform).GetComponent<DailyRewardItemController>();
                        NormalDayRewardItems[normalIndex] = dayRewardItem;
                    }
                    else dayRewardItem = NormalDayRewardItems[normalIndex];
                    normalIndex++;
                }


                // Earlier days are claimed and later days are disabled. Today is claimable or
                // claimed depending on DailyRewardsMgr. With index 3 and claimable, days 1 to 3
                // are claimed, day 4 is claimable and days 5 to 29 are disabled.
                if (index < _currentDayIndex)
                {
                    dayRewardItem.SetupReward(DailyRewardItemController.State.Claimed, dayReward, index + 1);
                }
                else if (index == _currentDayIndex)
                {
                    if (DailyRewardsMgr.Claimable)
                        dayRewardItem.SetupReward(DailyRewardItemController.State.Claimable, dayReward, index + 1);
                    else
                        dayRewardItem.SetupReward(DailyRewardItemController.State.Claimed, dayReward, index + 1);
                    todayReward = dayRewardItem;
                }
                else
                {
                    dayRewardItem.SetupReward(DailyRewardItemController.State.Disabled, dayReward, index + 1);
                }
            }

            // Day 30 is today only once the index reaches 29; before that it is locked.
            if (_currentDayIndex < 29)
                ThirtiethDayRewardItem.SetupReward(DailyRewardItemController.State.Disabled, DailyRewardsMgr.DailyRewards[29], 30);
            else
            {
                if (DailyRewardsMgr.Claimable)
                    ThirtiethDayRewardItem.SetupReward(DailyRewardItemController.State.Claimable, DailyRewardsMgr.DailyRewards[29], 30);
                else
                    ThirtiethDayRewardItem.SetupReward(DailyRewardItemController.State.Claimed, DailyRewardsMgr.DailyRewards[29], 30);
                todayReward = ThirtiethDayRewardItem;
            }


            // Forces a layout pass so tile positions are final before the marker is attached and
            // ScrollToPos reads them.
            LayoutRebuilder.ForceRebuildLayoutImmediate(DailyRewardsRootTransform);

            if (TodayRectTransform != null)
            {
                if (todayReward != null)
                {
                    TodayRectTransform.gameObject.SetActive(true);
                    // Keeping the world position and then zeroing anchored X centres the marker
                    // horizontally on today's tile while keeping its vertical offset.
                    TodayRectTransform.SetParent(todayReward.transform, true);
                    TodayRectTransform.anchoredPosition = TodayRectTransform.anchoredPosition.WithX(0);
                }
                else
                {
                    TodayRectTransform.gameObject.SetActive(false);
                }
            }

            StartCoroutine(ScrollToPos());
        }

        private void OnClaimableStateChanged(bool claimable)
        {
            RefreshRewards();
            // Rebuilding here moves the marker and tile states without reopening the window.
            TimerGameObject.SetActive(!claimable);
        }

        private void OnTimeChange(double remainingTime)
        {
            if (TimerText != null)
                TimerText.text = DateTimeHelper.TimeToStringHighest2(remainingTime);
        }

        private void OnClaimClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            // For chests the loading popup is shown before claiming. It is hidden again in
            // OnWindowClosed.
            if (DailyRewardsMgr.CurrentRewardIsChest)
            {
                OnChestClaimed();
            }
            // false claims the base amount; the doubled claim goes through OnVideoCompleted.
            DailyRewardsMgr.ClaimReward(false);
            CloseWindow();
        }

        private void OnCloseClicked()
        {
            CloseWindow();
        }
        private void OnChestClaimed()
        {
            if (LoadingPopUp != null)
                LoadingPopUp.SetActive(true);
        }

        public override void OnWindowClosed(bool onPreload)
        {
			base.OnWindowClosed(onPreload);
            if (LoadingPopUp != null)
                LoadingPopUp.SetActive(false);
        }

        public override void HandleBackKeyPress()
        {
            // Back claims the reward rather than just closing, even for a chest, when the base
            // class allows closing on back.
            if (CloseWindowOnBackPress)
                OnClaimClicked();
        }

        private void OnVideoClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
			// Does nothing if no rewarded video is ready. The resync suppression is requested only
			// right before an ad is actually shown.
			if(global::DorlaVia.Utils.Singleton<global::DorlaVia.Adverts.AAdsManager>.Instance.IsRewardedVideoReady)
			{
				global::DorlaVia.Utils.Singleton<global::DorlaVia.Server.Playfab.PlayfabManager>.Instance.PreventNextResyncOnUnpause();
				if (global::DorlaVia.Utils.Singleton<global::DorlaVia.Adverts.AAdsManager>.Instance.ShowRewardedVideoIfReady(DailyRewardVideoID)) { }
			}
        }

        private void OnVideoCompleted(string locationID, bool completed)
        {
            // The ads manager signal is shared, so results are filtered by this window's placement
            // ID and ignored unless the video finished.
            if (locationID == DailyRewardVideoID && completed)
            {
                // A chest keeps the window open with the loading popup; a normal reward closes
                // first. Both then claim the doubled amount.
                if (DailyRewardsMgr.CurrentRewardIsChest)
                {
                    OnChestClaimed();
                }
                else
                {
                    CloseWindow();
                }
                DailyRewardsMgr.ClaimReward(true);
                global::DorlaVia.Utils.Singleton<global::DorlaVia.Server.Playfab.PlayfabManager>.Instance.LogUseVideoReward();
            }
        }

        private IEnumerator ScrollToPos()
        {
            var distance = 500f;
            var duration = 1.8f;
            // Scrollable range is the content height minus the viewport height.
            var scrollHeight = DailyRewardsRootTransform.rect.height - Scroller.GetComponent<RectTransform>().rect.height;
            // Uses the day index as a child index of the content root, clamped to the existing
            // children. This relies on children being ordered by day.
            var targetIndex = Mathf.Clamp(_currentDayIndex, 0, DailyRewardsRootTransform.childCount - 1);
            var targetItem = (RectTransform)DailyRewardsRootTransform.GetChild(targetIndex);
            // Scrolls so the tile's vertical centre sits at the top edge, clamped to the range.
            // For example, y -650 and height 200 give 550.
            var targetPos = Mathf.Clamp(-targetItem.anchoredPosition.y - targetItem.rect.height / 2, 0, scrollHeight);
            // On the first open, the animation starts 500 units away from the target. Later
            // refreshes start from the current position, so the list glides rather than jumps.
            var startPos = _initializedWinow ? DailyRewardsRootTransform.anchoredPosition.y :
                            targetPos <= -distance ? targetPos + distance : targetPos - distance;
            _initializedWinow = true;

            // Quadratic ease-out over 1.8 seconds of unscaled time. At t = 0.5 the eased value is
            // 0.75, so three quarters of the distance is covered at half time.
            for (float t = 0; t < 1.0f; t += Time.unscaledDeltaTime / duration)
            {
                float oneMinus = 1f - t;
                float val = 1f - oneMinus * oneMinus;
                DailyRewardsRootTransform.anchoredPosition = DailyRewardsRootTransform.anchoredPosition.WithY(Mathf.Lerp(startPos, targetPos, val));
                yield return null;
            }
            // The loop stops before t reaches 1, so the final position is set exactly here.
            DailyRewardsRootTransform.anchoredPosition = DailyRewardsRootTransform.anchoredPosition.WithY(targetPos);
        }
    }
}
