/*
 * Shows the result window after a campaign soccer match and settles its outcome.
 * PrepareToOpenWindow takes the MatchManager, clears the window, and SetupWindow reads the match
 * result. On a win it scores stars against the level's star preset, stores a better star count,
 * generates rewards and looks up the next match; on a loss it shows the objectives as unmet. Once
 * the reward animation ends, or a timed fallback or defeat delay runs out, DoAfterAnimation
 * credits currency on a win and reveals the buttons one after another. The buttons close the
 * window and change screen, sometimes after a special offer window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.Rewarding;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.Graphic;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Graphic;
using Assets.Scripts.Graphic.Rewards;
using Assets.Scripts.Mobile;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.RateApp;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.SoccerMatchManager;
using I2.Loc;
using DorlaVia.EditorUtils.EditorAttributes;
using DorlaVia.I2Utils;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    /// <summary>
    /// Result window for campaign levels; _result comes from the base class and is set in
    /// SetupWindow before any later step reads it.
    /// </summary>
    public class AfterLevelCampaignController : AfterLevelBaseController
    {
        [Space(10)]
        public AnimatedStarsDisplay StarsDisplay;

        public StoneRewardsDisplay RewardStoneDisplay;

        public CardRewardsDisplay RewardsDisplay;

        public GameObject DefeatRewardDisplay;

        public Animator ContainerAnimator;

        public Animator StarContainerAnimator;

        public AfterLevelBonusDisplay AfterLevelBonusDisplay;

        public ToggleGameObject TrainerToggler;

        public int ContinueTime = 9;

        [Header("Buttons")]
        public Button NextButton;

        public Button UpgradeButton;

        public Button ShopButton;

        public Button SpecialOfferButton;

        [Header("Window title")]
        public TextMeshProUGUI ScoreText;

        public TextMeshProUGUI LevelText;

        public Localize TitleLocalize;

        public I2ColoredTermSelector VictoryTerm;

        public I2ColoredTermSelector DrawTerm;

        public I2ColoredTermSelector DefeatTerm;

        [Header("Particles")]
        public GameObject Particles;

        [Header("Objectives")]
        public StarRequirementDisplay FirstStarRequirementDisplay;

        public StarRequirementDisplay SecondStarRequirementDisplay;

        public StarRequirementDisplay ThirdStarRequirementDisplay;

        private StringBuilder _strBuilder;

        private MatchManager _matchManager;

        private string _nextCampaignID;

        private string _nextMatchID;

        /// <summary>
        /// Kept serialized but read-only in the inspector so the generated currency rewards can be
        /// looked at while the window is open; the list is rebuilt on each win.
        /// </summary>
        [SerializeField]
        [DisableInInspector]
        private List<CurrencyAmount> _currencyRewards;

        private List<CardAmount> _cardRewards;

        /// <summary>
        /// Season name returned by GetSeasonWithClaimableReward after the match, or null when no
        /// season has a claimable reward.
        /// </summary>
        private string _claimableRewardAtCampaign;

        private CampaignLevelSettings _lvlSettings;

        private SoccerMatch _seasonMatch;

        private Coroutine _currentCoroutine;

        /// <summary>
        /// Star count stored in the level settings before this match; comparing it with
        /// _currentStars decides whether progress is saved and whether coins are cut to a third.
        /// </summary>
        private int _previousStars;

        private int _currentStars;

        /// <summary>
        /// True when GetNextMatch returned a season or match ID that differs from the one just
        /// played.
        /// </summary>
        private bool _nextMatchAvailable;

        /// <summary>
        /// Reset to false on every open; OnWindowClosed restarts the same match only when it is
        /// true.
        /// </summary>
        private bool _restartLevelOnWindowClosed;

        protected override void Awake()
        {
            base.Awake();
            _strBuilder = new StringBuilder(6);
        }

        /// <summary>
        /// Listeners are added here and removed in OnDisable, so enabling the window again does not
        /// stack duplicate handlers on the same button.
        /// </summary>
        private void OnEnable()
        {
            if (NextButton != null)
            {
                NextButton.onClick.AddListener(OnContinueClicked);
            }

            if (UpgradeButton != null)
            {
                UpgradeButton.onClick.AddListener(OnUpgradeClicked);
            }

            if (ShopButton != null)
            {
                ShopButton.onClick.AddListener(OnShopClicked);
            }

            if (SpecialOfferButton != null)
            {
                SpecialOfferButton.onClick.AddListener(OnSpecialOfferClicked);
            }
        }

        private void OnDisable()
        {
            if (NextButton != null)
            {
                NextButton.onClick.RemoveListener(OnContinueClicked);
            }

            if (UpgradeButton != null)
            {
                UpgradeButton.onClick.RemoveListener(OnUpgradeClicked);
            }

            if (ShopButton != null)
            {
                ShopButton.onClick.RemoveListener(OnShopClicked);
            }

            if (SpecialOfferButton != null)
            {
                SpecialOfferButton.onClick.RemoveListener(OnSpecialOfferClicked);
            }
        }

        /// <summary>
        /// Claims every event by setting stopPropagation to true, but only reacts to the special
        /// offer event; its param must be a string, because the cast throws on any other type.
        /// </summary>
        public override void HandleGameEvent(string eventID, out bool stopPropagation, object param = null)
        {
            stopPropagation = true;
            if (eventID == SpecialOfferWindowController.SpecialOfferEventID)
            {
                string itemId = (string)param;
                // The item ID is read as a screen name; if it maps to a known screen the window
                // closes and moves there, otherwise play continues as after the Next button.
                ScreenID returnScreen = ScreenUtils.ScreenIDToEnum(itemId);

                if (returnScreen != ScreenID.Undefined)
                {
                    this.CloseWindow(null, delegate
                    {
                        ScreenMgr.ChangeScreen(ScreenUtils.ToStringID(returnScreen));
                    });
                }
                else
                {
                    ProceedContinue();
                }
            }
        }

        /// <summary>
        /// Runs once the result animation is over. Currency is credited only on a win, after
        /// UpdateObjectives has already applied the multiplier and the one-third cut to the coin
        /// amounts in the list.
        /// </summary>
        public void DoAfterAnimation()
        {
            if (_result == MatchManager.Result.Victory)
            {
                Currency.Instance.AddCurrencies(_currencyRewards, true, false);
                StartCoroutine(ShowButtonsAfterVictory());
            }
            else
            {
                StartCoroutine(ShowButtonsAfterLoosing());
            }
        }

        /// <summary>
        /// The context must be the MatchManager of the finished match. ResetWindow runs first so
        /// the next-match IDs and button states from an earlier opening are cleared before
        /// SetupWindow fills them again.
        /// </summary>
        public override void PrepareToOpenWindow(object context)
        {
            _matchManager = (MatchManager)context;
            ResetWindow();
            SetupWindow();
        }

        public override void OnWindowOpened()
        {
            base.OnWindowOpened();
            // On a win the stars animate from zero up to the count earned in this match, not from
            // the count stored before it.
            if (_matchManager.Settings is CampaignLevelSettings && _result == MatchManager.Result.Victory && StarsDisplay != null)
            {
                StarsDisplay.AnimateFromTo(0, _currentStars);
            }

            // With a rewards display the window waits for its done signal; without one, Invoke
            // calls OnRewardsAnimationComplete by name after three seconds, so that string must
            // match the method name.
            if (RewardsDisplay)
            {
                RewardsDisplay.OnAnimationDoneSignal.AddListener(OnRewardsAnimationComplete);
                RewardsDisplay.ChestInteractable = true;
            }
            else
            {
                Invoke("OnRewardsAnimationComplete", 3f);
            }

            MatchStarsChecker.CheckMatchStars();
        }

        private void ResetWindow()
        {
            // Both animators are sent back to their start state so the entry animation replays
            // each time the window opens.
            ContainerAnimator.SetTrigger("Restart");
            StarContainerAnimator.SetTrigger("Restart");
            // Clearing the next-match IDs makes ProceedContinue return to the current season
            // unless a win sets them again.
            _nextCampaignID = null;
            _nextMatchID = null;
            _restartLevelOnWindowClosed = false;
            // Only one reward display is switched on: the card display when it exists, the stone
            // display otherwise.
            if (RewardsDisplay != null)
            {
                RewardsDisplay.gameObject.SetActive(true);
            }
            else if (RewardStoneDisplay != null)
            {
                RewardStoneDisplay.gameObject.SetActive(true);
            }

            // All buttons start hidden; ShowButtonsAfterVictory or ShowButtonsAfterLoosing reveals
            // them later.
            if (NextButton != null)
            {
                NextButton.gameObject.SetActive(false);
            }

            if (UpgradeButton != null)
            {
                UpgradeButton.gameObject.SetActive(false);
            }

            if (ShopButton != null)
            {
                ShopButton.gameObject.SetActive(false);
            }

            if (SpecialOfferButton != null)
            {
                SpecialOfferButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Does nothing beyond copying the result unless the match settings are
        /// CampaignLevelSettings. The season and match are looked up first because UpdateObjectives
        /// writes stars to _seasonMatch and reads rewards from the season.
        /// </summary>
        private void SetupWindow()
        {
            bool chestReceived = false;
            int coinsReceived = 0;
            _result = _matchManager.BattleResult;
            if (_matchManager.Settings is CampaignLevelSettings)
            {
                _lvlSettings = _matchManager.Settings as CampaignLevelSettings;
                if (StarsDisplay != null)
                {
                    StarsDisplay.SetContinuousToggledState(0);
                }
                SoccerSeason campaign = SoccerCampaignsManager.Instance.GetSoccerSeason(_lvlSettings.SeasonID);
                _seasonMatch = campaign.GetSoccerSeasonMatch(_lvlSettings.MatchID);
                if (LevelText != null)
                {
                    LevelText.text = $"Level {_seasonMatch.LevelNumber}";
                }

                // The coin and chest values returned here are not read again in this method.
                UpdateObjectives(_result, out coinsReceived, out chestReceived);
                if (_result == MatchManager.Result.Victory)
                {
                    if (TrainerToggler != null)
                    {
                        TrainerToggler.State = true;
                    }
                    // Progress is refreshed before the next match is looked up, so a level that
                    // this win unlocks can be found, and is then saved.
                    SoccerCampaignsManager.Instance.RefreshLatestMatchProperties();
                    SoccerCampaignsManager.Instance.GetNextMatch(_lvlSettings.SeasonID, _lvlSettings.MatchID, out _nextCampaignID, out _nextMatchID);
                    // GetNextMatch can return the same IDs as the current match; in that case
                    // _nextMatchAvailable is false.
                    _nextMatchAvailable = ((_lvlSettings.SeasonID != _nextCampaignID || _lvlSettings.MatchID != _nextMatchID) ? true : false);
                    SoccerCampaignsManager.Instance.SaveIfNeeded();
                    if (Particles != null)
                    {
                        Particles.SetActive(value: true);
                        Particles.GetComponent<ParticleSystem>().Play();
                    }

                    if (TitleLocalize != null)
                    {
                        TitleLocalize.Term = VictoryTerm.Term;
                    }

                    if (ScoreText != null)
                    {
                        VictoryTerm.UpdateColor(ScoreText);
                    }

                    ASeason asSeason = SoccerCampaignsManager.Instance.GetSeasonWithClaimableReward();
                    _claimableRewardAtCampaign = ((asSeason != null) ? asSeason.SeasonName : null);
                }
                else
                {
                    if (TrainerToggler != null)
                    {
                        TrainerToggler.State = false;
                    }
                    if (Particles != null)
                    {
                        Particles.SetActive(value: false);
                    }
                    if (TitleLocalize != null)
                    {
                        TitleLocalize.Term = DefeatTerm.Term;
                    }
                    if (ScoreText != null)
                    {
                        DefeatTerm.UpdateColor(ScoreText);
                    }
                    ASeason seasonWithReward = SoccerCampaignsManager.Instance.GetSeasonWithClaimableReward();
                    _claimableRewardAtCampaign = ((seasonWithReward != null) ? seasonWithReward.SeasonName : null);
                    // On a loss the buttons wait for the current state of the animator above the
                    // star display to finish, using that state's length, or appear right away when
                    // there is no star display.
                    if (StarsDisplay != null)
                    {
                        float lenght = StarsDisplay.GetComponentInParent<Animator>().GetCurrentAnimatorStateInfo(0).length;
                        StartCoroutine(AfterLoosingDelay(lenght));
                    }
                    else
                    {
                        DoAfterAnimation();
                    }
                }
                AchievementsMgr.DoOnLevelEndAchievementsCheck();
            }
        }

        /// <summary>
        /// Shows the star objectives as met or unmet and, on a win, works out stars and rewards. A
        /// win is always worth one star, and each preset requirement that is met adds one, giving
        /// one to three stars; with no preset the count stays at one.
        /// </summary>
        private void UpdateObjectives(MatchManager.Result result, out int coinsReceived, out bool chestReceived)
        {
            chestReceived = false;
            coinsReceived = 0;
            if (result == MatchManager.Result.Victory)
            {
                if (DefeatRewardDisplay != null)
                {
                    DefeatRewardDisplay.SetActive(value: false);
                }

                int starsEarnet = 1;
                // The null check comes first and && short-circuits, so RequirementMet is never
                // called without a preset.
                bool starRequirement1Result = _lvlSettings.MatchStarsPreset != null && RequirementMet(_lvlSettings.MatchStarsPreset.Requrement1, _matchManager);
                bool starRequirement2Result = _lvlSettings.MatchStarsPreset != null && RequirementMet(_lvlSettings.MatchStarsPreset.Requrement2, _matchManager);
                if (_lvlSettings.MatchStarsPreset != null)
                {
                    if (starRequirement1Result)
                    {
                        starsEarnet++;
                    }
                    if (starRequirement2Result)
                    {
                        starsEarnet++;
                    }
                }

                if (FirstStarRequirementDisplay != null)
                {
                    FirstStarRequirementDisplay.Setup(StarRequirement.Requirement.Win, null, true);
                }

                if (_lvlSettings.MatchStarsPreset != null)
                {
                    StarRequirement requirement = _lvlSettings.MatchStarsPreset.Requrement1;
                    if (SecondStarRequirementDisplay != null)
                    {
                        SecondStarRequirementDisplay.gameObject.SetActive(value: true);
                        StarRequirementDisplay secondStarRequirementDisplay = SecondStarRequirementDisplay;
                        StarRequirement.Requirement requirementType = requirement.RequirementType;
                        int requirementValue = requirement.RequirementValue;
                        secondStarRequirementDisplay.Setup(requirementType, requirementValue.ToString(), starRequirement1Result);
                    }

                    requirement = _lvlSettings.MatchStarsPreset.Requrement2;
                    if (ThirdStarRequirementDisplay != null)
                    {
                        ThirdStarRequirementDisplay.gameObject.SetActive(value: true);
                        StarRequirementDisplay thirdStarRequirementDisplay = ThirdStarRequirementDisplay;
                        StarRequirement.Requirement requirementType = requirement.RequirementType;
                        int requirementValue = requirement.RequirementValue;
                        thirdStarRequirementDisplay.Setup(requirementType, requirementValue.ToString(), starRequirement2Result);
                    }
                }
                else
                {
                    if (SecondStarRequirementDisplay != null)
                    {
                        SecondStarRequirementDisplay.gameObject.SetActive(value: false);
                    }

                    if (ThirdStarRequirementDisplay != null)
                    {
                        ThirdStarRequirementDisplay.gameObject.SetActive(value: false);
                    }
                }

                // Example: two stars stored before and three earned now gives 3 > 2, so progress
                // is saved; earning two again saves nothing.
                _previousStars = _lvlSettings.UnlockedStars;
                _currentStars = starsEarnet;
                if (_currentStars > _previousStars)
                {
                    // The stored value adds three stars for each difficulty level. For example,
                    // difficulty 1 and two stars earned stores 1 * 3 + 2 = 5.
                    _seasonMatch.SetNumberOfUnlockedStars(SoccerCampaignsManager.Instance.CurrentDifficulty * 3 + starsEarnet);
                }

                if (RewardsDisplay != null || RewardStoneDisplay != null)
                {
                    _cardRewards = new List<CardAmount>();
                    _currencyRewards = new List<CurrencyAmount>();
                    SoccerSeason campaign = SoccerCampaignsManager.Instance.GetSoccerSeason(_lvlSettings.SeasonID);
                    // Rewards come from the season's shared match reward. Both lists are created
                    // fresh just before this call so a replay never carries over items from the
                    // last match.
                    campaign.MatchReward.ConditionalReward.GenerateRewards(ref _currencyRewards, ref _cardRewards, true);
                    Chest chest = null;
                    ChestSlotID chestPos = ChestSlotID.Undefined;
                    // Coins, card display and card unlocks are all handled only when at least one
                    // currency reward was generated; with none, the generated cards are neither
                    // displayed nor added.
                    if (_currencyRewards.Count > 0)
                    {
                        List<CurrencyAmount> coinsAmounts = _currencyRewards.FindAll((CurrencyAmount r) => r.ID == CurrencyID.Coins);
                        foreach (CurrencyAmount ca in coinsAmounts)
                        {
                            if (GlobalData.ApplicationData.CoinsMultiplier > 1)
                            {
                                // Values are changed in place inside _currencyRewards, so the
                                // display and the later AddCurrencies call both see the adjusted
                                // amounts.
                                ca.Value *= GlobalData.ApplicationData.CoinsMultiplier;
                            }

                            if (_currentStars <= _previousStars)
                            {
                                // Replaying without beating the stored star count pays a third,
                                // rounded up. For example, 50 coins with multiplier 2 becomes 100,
                                // and then CeilToInt(100 / 3f) = 34.
                                ca.Value = Mathf.CeilToInt(ca.Value / 3f);
                            }
                            coinsReceived += (int)ca.Value;
                        }

                        if (RewardsDisplay)
                        {
                            // No chest is chosen in this method, so the chest passed is null and
                            // the flag is false because chestPos stays Undefined.
                            RewardsDisplay.SetRewards(_currencyRewards, _cardRewards, chest, chestPos != ChestSlotID.Undefined);
                        }

                        if (RewardStoneDisplay)
                        {
                            RewardStoneDisplay.SetRewards(_currencyRewards, _cardRewards, chest, chestPos != ChestSlotID.Undefined);
                        }

                        CardUtils.UnlockAndAddCards(_cardRewards, false);
                    }
                }
            }
            else
            {
                // On a loss no rewards are given; the defeat panel replaces both reward displays,
                // and all three objectives are shown as unmet.
                if (DefeatRewardDisplay != null)
                {
                    DefeatRewardDisplay.SetActive(value: true);
                }

                if (RewardsDisplay != null)
                {
                    RewardsDisplay.gameObject.SetActive(value: false);
                }

                if (RewardStoneDisplay != null)
                {
                    RewardStoneDisplay.gameObject.SetActive(value: false);
                }

                if (FirstStarRequirementDisplay != null)
                {
                    FirstStarRequirementDisplay.gameObject.SetActive(value: true);
                    FirstStarRequirementDisplay.Setup(StarRequirement.Requirement.Win, null, false);
                }

                StarRequirement requirement2 = _lvlSettings.MatchStarsPreset.Requrement1;
                if (SecondStarRequirementDisplay != null)
                {
                    SecondStarRequirementDisplay.gameObject.SetActive(value: true);
                    SecondStarRequirementDisplay.Setup(requirement2.RequirementType, requirement2.RequirementValue.ToString(), false);
                }
                requirement2 = _lvlSettings.MatchStarsPreset.Requrement2;
                if (ThirdStarRequirementDisplay != null)
                {
                    ThirdStarRequirementDisplay.gameObject.SetActive(value: true);
                    ThirdStarRequirementDisplay.Setup(requirement2.RequirementType, requirement2.RequirementValue.ToString(), false);
                }
            }
        }

        /// <summary>
        /// Checks one star requirement against the finished match. For MaxPlayersEliminated, a
        /// limit of 2 passes with 2 lost cards and fails with 3. Any other requirement type throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private bool RequirementMet(StarRequirement requirement, MatchManager manager)
        {
            switch (requirement.RequirementType)
            {
                case StarRequirement.Requirement.Win:
                    return manager.BattleResult == MatchManager.Result.Victory;
                case StarRequirement.Requirement.MaxPlayersEliminated:
                    {
                        int lostCards = manager.player1.NumLostCards();
                        return lostCards <= requirement.RequirementValue;
                    }
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The listener is removed before continuing, so a later done signal from the same display
        /// does not run DoAfterAnimation a second time.
        /// </summary>
        private void OnRewardsAnimationComplete()
        {
            if (RewardsDisplay)
            {
                RewardsDisplay.OnAnimationDoneSignal.RemoveListener(OnRewardsAnimationComplete);
            }

            DoAfterAnimation();
        }

        /// <summary>
        /// Stops the stored coroutine, if there is one, and clears the reference so a second call
        /// does nothing.
        /// </summary>
        private void StopContinueCoroutine()
        {
            if (_currentCoroutine != null)
            {
                StopCoroutine(_currentCoroutine);
                _currentCoroutine = null;
            }
        }

        /// <summary>
        /// Each button is awaited in turn, so they appear one after another. The special offer
        /// button shows only while the offer reward timer runs, and the rate-app prompt is tried
        /// last.
        /// </summary>
        private IEnumerator ShowButtonsAfterVictory()
        {
            yield return StartCoroutine(ShowButton(NextButton));
            if (Singleton<OfferManager>.Instance.RewardTimerRunning)
            {
                yield return StartCoroutine(ShowButton(SpecialOfferButton));
            }
            if (_matchManager.BattleResult == MatchManager.Result.Victory)
            {
                RateAppUtils.OpenWindowIfAppropriate();
            }
        }

        /// <summary>
        /// Waits in real time, so a paused or scaled timeScale does not stretch the delay before
        /// the defeat buttons appear.
        /// </summary>
        private IEnumerator AfterLoosingDelay(float lenght)
        {
            yield return new WaitForSecondsRealtime(lenght);
            DoAfterAnimation();
        }

        /// <summary>
        /// After a loss the order is upgrade, shop, then next, with the special offer button last
        /// and only while the reward timer runs.
        /// </summary>
        private IEnumerator ShowButtonsAfterLoosing()
        {
            yield return StartCoroutine(ShowButton(UpgradeButton));
            yield return StartCoroutine(ShowButton(ShopButton));
            yield return StartCoroutine(ShowButton(NextButton));
            if (Singleton<OfferManager>.Instance.RewardTimerRunning)
            {
                yield return StartCoroutine(ShowButton(SpecialOfferButton));
            }
        }

        /// <summary>
        /// A null button yields nothing and the sequence moves on at once. An animated button holds
        /// the sequence for the length of its current state in real time; one without an animator
        /// waits until the end of the frame.
        /// </summary>
        private IEnumerator ShowButton(Button btn)
        {
            if (btn != null)
            {
                btn.gameObject.SetActive(value: true);
                Animator btnAnimator = btn.GetComponent<Animator>();
                if (btnAnimator == null)
                {
                    yield return new WaitForEndOfFrame();
                }
                else
                {
                    yield return new WaitForSecondsRealtime(btn.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
                }
            }
        }

        /// <summary>
        /// When no offer timer is running, a new offer takes priority and opens in the special
        /// offer window with this window's detail, and ProceedContinue is not called on that path.
        /// With no offer, or with the timer already running, play continues at once.
        /// </summary>
        private void OnContinueClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            StopContinueCoroutine();
            if (!Singleton<OfferManager>.Instance.RewardTimerRunning)
            {
                RewardPack offer = Singleton<OfferManager>.Instance.GetNewActualOffer();
                if (offer != null)
                {
                    Singleton<WindowManager>.Instance.OpenWindow(WindowID.SpecialOffer, GetOpenedWindowDetail(), offer);
                }
                else
                {
                    ProceedContinue();
                }
            }
            else
            {
                ProceedContinue();
            }
        }

        private void OnCloseWheel(WindowDetail returned, object obj)
        {
            ProceedContinue();
        }

        private void OnSpecialOfferClicked()
        {
            StopContinueCoroutine();
        }

        /// <summary>
        /// Shows an ad, then closes the window and opens the campaign screen. That screen gets the
        /// next season ID when both next IDs were set by a win, and otherwise the season just
        /// played.
        /// </summary>
        private void ProceedContinue()
        {
            ShowAd();
            CampaignLevelSettings lvlSettings = null;
            // lvlSettings is null unless the settings are campaign settings, and only the fallback
            // close callback reads it.
            if (_matchManager.Settings is CampaignLevelSettings)
            {
                lvlSettings = _matchManager.Settings as CampaignLevelSettings;
            }
            if (_nextCampaignID != null && _nextMatchID != null)
            {
                this.CloseWindow(null, delegate
                {
                    ScreenMgr.ChangeScreen(ScreenID.Campaign.ToString(), _nextCampaignID);
                });
            }
            else
            {
                this.CloseWindow(null, delegate
                {
                    ScreenMgr.ChangeScreen(ScreenID.Campaign.ToString(), lvlSettings.SeasonID);
                });
            }
        }

        /// <summary>
        /// The match is restarted only after the base close handling has run, and only when the
        /// restart flag is set.
        /// </summary>
        public override void OnWindowClosed(bool onPreload)
        {
            base.OnWindowClosed(onPreload);
            if (_restartLevelOnWindowClosed)
            {
                SoccerCampaignsManager.Instance.StartMatch(_lvlSettings.SeasonID, _lvlSettings.MatchID);
            }
        }

        /// <summary>
        /// Shows an ad and closes the window, and the album screen opens from the close callback.
        /// </summary>
        private void OnUpgradeClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            ShowAd();
            this.CloseWindow(null, delegate
            {
                ScreenMgr.ChangeScreen(ScreenIDs.ALBUM_SCREEN);
            });
        }

        /// <summary>
        /// The shop opens on its offers tab right after the close request, without waiting for the
        /// close callback that switches to the album screen.
        /// </summary>
        private void OnShopClicked()
        {
            this.CloseWindow(null, delegate
            {
                ScreenMgr.ChangeScreen(ScreenIDs.ALBUM_SCREEN);
            });
            WindowExt.ShowShop(NewShopWindowController.Tab.Offers);
        }

        /// <summary>
        /// Opens the shop on its coins tab, leaving this window open.
        /// </summary>
        private void OnDoubleClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            WindowExt.ShowShop(NewShopWindowController.Tab.Coins);
        }
    }
}
