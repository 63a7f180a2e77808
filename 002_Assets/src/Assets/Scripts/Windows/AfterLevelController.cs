using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.Rewarding;
using Assets.Scripts.Core.View.Window;
using Assets.Scripts.Core.Graphic;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Graphic;
#if USE_GAME_ANALYTICS
using Assets.Scripts.Utils.GameAnalyticsHandling;
#endif
using DorlaVia.Saving;
using DorlaVia.EditorUtils.EditorAttributes;
using DorlaVia.Utils;
using DorlaVia.Server.Playfab;
using DorlaVia.View.Window;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Offers;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Mobile;
using UnityEngine.UI;
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Graphic.UI;
using DorlaVia.I2Utils;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using Assets.Scripts.Graphic.Rewards;
using Assets.Scripts.Playfab;
using Assets.Scripts.Utils;
using Assets.Scripts.RateApp;
using I2.Loc;
using TMPro;

namespace Assets.Scripts.Windows
{
    public class AfterLevelController : AfterLevelBaseController
    {
        #region INSPECTOR
        [Space(10)]
        public CardRewardsDisplay RewardsDisplay;
        public StoneRewardsDisplay RewardStoneDisplay;
        public GameObject DefeaRewardDisplay;

        public Animator ContainerAnimator;
        //REWARDS
        public AfterLevelBonusDisplay AfterLevelBonusDisplay;

        public MatchTeamSlotsController MatchTeamSlotsController;
        public ToggleGameObject TrainerToggler;
        public GameObject WinnerHighlightLeft;
        public GameObject WinnerHighlightRight;
        public TextMeshProUGUI OpponentNameText;
        public BadgeShow OpponentBadge;
        public BadgeShow PlayerBadge;
        public TextMeshProUGUI PlayerClanName;
        public TextMeshProUGUI OpponentClanName;
        public string OpponentIDstring;
        public GameObject CrownsLeft;
        public GameObject CrownsRight;
        public GameObject TokensLeft;
        public GameObject TokensRight;
        public Image LeftPlayerFlag;
        public TextMeshProUGUI LeftPlayerFlagText;
        public Image RightPlayerFlag;
        public TextMeshProUGUI RightPlayerFlagText;
        public MatchResultsDisplay ScoreResults;

        [Header("Buttons")]
        public Button NextButton;
        public Button ClaimBtn;
        public Image IconCurrency;
        public Button SpecialOfferButton;
        public Button AlbumBtn;
        public Button ShopBtn;
        public Button ShopButtonOnTournamentDefeat;

        [Header("Window title")]
        public Localize TitleLocalize;
        public I2ColoredTermSelector VictoryTerm;
        public I2ColoredTermSelector DrawTerm;
        public I2ColoredTermSelector DefeatTerm;

        [Header("Continue CountDown")]
        public Localize ContinueButtonLocalize;
        public Localize CountDownLocalize;
        public int ContinueTime = 9;

        [Header("Continue Localization")]
        public I2TermSelector NextMatchTerm;
        public I2TermSelector NextMatchBtnTerm;
        public I2TermSelector RestartMatchTerm;
        public I2TermSelector RestartMatchBtnTerm;
        public I2TermSelector ClaimableRewardTerm;
        public I2TermSelector ClaimableRewardBtnTerm;

        [Header("Particles")]
        public GameObject Particles;

        #endregion INSPECTOR

        #region REFERENCES

        private MatchManager _matchManager;

        #endregion REFERENCES

        #region DATA

        private string _nextCampaignID;
        private string _nextMatchID;
        [SerializeField] [DisableInInspector]
        private List<CurrencyAmount> _currencyRewards;
        private List<CardAmount> _cardRewards;
        private string _claimableRewardAtCampaign; // if not null contains id of campaign that has reward for this place
        private MultiplayerLevelSettings _lvlSettings;
        private MultiplayerArena _MPMatch;

        #endregion DATA

        #region LOGIC
        private Coroutine _currentCoroutine;
        private bool _nextMatchAvailable;
        private bool _openBeforeLevel;

        #endregion LOGIC

        #region INTERFACE METHODS

        protected override void ShowWindow()
        {
            base.ShowWindow();

            if (NextButton != null)
            {
                NextButton.onClick.AddListener(OnContinueClicked);
            }

            if (SpecialOfferButton != null)
            {
                SpecialOfferButton.onClick.AddListener(OnSpecialOfferClicked);
            }
            if(AlbumBtn != null)
            {
                AlbumBtn.onClick.AddListener(OnPlayersClicked);
            }
            if (ShopBtn != null)
            {
                ShopBtn.onClick.AddListener(OnShopClicked);
            }
            if(ShopButtonOnTournamentDefeat)
                ShopButtonOnTournamentDefeat.onClick.AddListener(OnShopClicked);
        }

        protected override void HideWindow()
        {
            base.HideWindow();

            if (NextButton != null)
            {
                NextButton.onClick.RemoveListener(OnContinueClicked);
            }

            if (SpecialOfferButton != null)
            {
                SpecialOfferButton.onClick.RemoveListener(OnSpecialOfferClicked);
            }
            if (AlbumBtn != null)
            {
                AlbumBtn.onClick.RemoveListener(OnPlayersClicked);
            }
            if (ShopBtn != null)
            {
                ShopBtn.onClick.RemoveListener(OnShopClicked);
            }
            if(ShopButtonOnTournamentDefeat)
                ShopButtonOnTournamentDefeat.onClick.RemoveListener(OnShopClicked);
        }

        public override void HandleGameEvent(string eventID, out bool stopPropagation, object param = null)
        {
            stopPropagation = true;
            if (eventID == SpecialOfferWindowController.SpecialOfferEventID)
            {
                string returnScreenString = (string) param;
                ScreenID returnScreen = ScreenUtils.ScreenIDToEnum(returnScreenString);
                if (returnScreen != ScreenID.Undefined)
                {
                    CloseWindow(null,
                        delegate { ScreenMgr.ChangeScreen(returnScreen.ToStringID()); });
                }
                else
                    ProceedContinue();
            }
        }

        #endregion INTERFACE METHODS

        #region GENERAL LOGIC
        public void DoAfterAnimation()
        {
            if (_result == MatchManager.Result.Victory)
            {
                if (!_matchManager.IsTournament)
                {
                    Currency.Instance.AddCurrencies (_currencyRewards, true, false);
                }
                StartCoroutine(ShowButtonsAfterVictory());
            }
            else
            {
                StartCoroutine(ShowButtonsAfterLoosing());
            }   
        }
        public override void PrepareToOpenWindow(object context)
        {
            _matchManager = context as MatchManager;
            OpponentIDstring = MultiplayerData.CurrentOpponent.PlayfabID;
            if (_matchManager != null && OpponentNameText != null)
            {
                OpponentNameText.text = MultiplayerData.CurrentOpponent.Name;
                if (OpponentBadge)
                {
                    var hash = MultiplayerData.CurrentOpponent.ClanName == string.Empty ? -1 : MultiplayerData.CurrentOpponent.ClanBadgeHash;
                    OpponentBadge.SetupFlagFromHash(hash);
                }
                if (OpponentClanName)
                {
                    OpponentClanName.text = MultiplayerData.CurrentOpponent.ClanName;
                }
            }
            else
            {
                if (_matchManager == null) Debug.LogError("Match manager is not in context");
                if (OpponentNameText == null) Debug.LogError("OpponentNameText is not assigned");
                if (OpponentIDstring == null) Debug.LogError("OpponentIDText is not assigned");
            }


            var flagLeft = Resources.Load<Sprite>("Flags/Flag_" + MultiplayerData.CurrentOpponent.Country);
            var flagRight = Resources.Load<Sprite>("Flags/Flag_" + MultiplayerData.PlayerCountry);
            if (flagLeft != null)
            {
                RightPlayerFlag.sprite = flagLeft;
            }
            else
            {
                RightPlayerFlagText.text = MultiplayerData.CurrentOpponent.Country;
            }
            RightPlayerFlagText.gameObject.SetActive(flagLeft == null);
            if (flagRight != null)
            {
                LeftPlayerFlag.sprite = flagRight;
            }
            else
            {
                LeftPlayerFlagText.text = MultiplayerData.PlayerCountry;
            }
            LeftPlayerFlagText.gameObject.SetActive(flagRight == null);

            var pClandata = ClanPlayFab.Instance.Clan;
            var pFlagHash = pClandata == null || pClandata.ClanID == string.Empty ? -1 : pClandata.FlagData;
            if (PlayerBadge)
            {
                PlayerBadge.SetupFlagFromHash(pFlagHash);
            }
            if (PlayerClanName)
            {
                if (pFlagHash != -1)
                {
                    PlayerClanName.SetText(ClanPlayFab.Instance.Clan.ClanName);
                }
                else
                { 
                    PlayerClanName.SetText(string.Empty);
                }
            }
                
            ResetWindow();
            SetupWindow();
        }

        public override void OnWindowOpened()
        {
            base.OnWindowOpened();
            if (RewardsDisplay)
            {
                RewardsDisplay.OnAnimationDoneSignal.AddListener(OnRewardsAnimationComplete);
                RewardsDisplay.ChestInteractable = true;
            }
            else
            {
                Invoke("OnRewardsAnimationComplete", 1f);
            }

            FirebaseManager.LogNewScreen(WindowID.AfterLevel.ToString(), FirebaseManager.PuppetScreenClass.Gameplay);
        }

        private void ResetWindow()
        {
            ContainerAnimator.SetTrigger("Restart");

            _nextCampaignID = null;
            _nextMatchID = null;
            _openBeforeLevel = false;

            if (RewardsDisplay != null)
            {
                RewardsDisplay.gameObject.SetActive(true);
            }
            else if (RewardStoneDisplay != null)
            {
                RewardStoneDisplay.gameObject.SetActive(true );
            }

            if (NextButton != null)
            {
                NextButton.gameObject.SetActive(false);
            }

            if (CountDownLocalize != null)
            {
                CountDownLocalize.gameObject.SetActive(false);
            }

            if (SpecialOfferButton != null)
            {
                SpecialOfferButton.gameObject.SetActive(false);
            }
        }

        private void SetupWindow()
        {
            _result = _matchManager.BattleResult;

            WinnerHighlightLeft.SetActive(_result == MatchManager.Result.Victory);
            WinnerHighlightRight.SetActive(_result == MatchManager.Result.Defeat);

            if (_matchManager.Settings is MultiplayerLevelSettings)
            {
                _lvlSettings = _matchManager.Settings as MultiplayerLevelSettings;

                MultiplayerLeague currentLeague =
                    MultiplayerLeaguesManager.Instance.GetMultiplayerLeague(_lvlSettings.SeasonID);

                if(_MPMatch != null)
                {
                    _MPMatch = currentLeague.GetMultiplayerLeagueArena(_lvlSettings.MatchID);
                }
                if (!_matchManager.IsTournament)
                {
                    UpdateObjectives(_result);
                }
                if (CrownsLeft)
                    CrownsLeft.SetActive(!_matchManager.IsTournament);
                if (CrownsRight)
                    CrownsRight.SetActive(!_matchManager.IsTournament);

                if (TokensLeft)
                    TokensLeft.SetActive(_matchManager.IsTournament);
                if (TokensRight)
                    TokensRight.SetActive(_matchManager.IsTournament);

                if (ShopButtonOnTournamentDefeat)
                {
                    ShopButtonOnTournamentDefeat.gameObject.SetActive(_matchManager.IsTournament &&
                        _result == MatchManager.Result.Defeat);
                }
                
                if(_matchManager.IsTournament && RewardsDisplay && DefeaRewardDisplay)
                {
                    RewardsDisplay.gameObject.SetActive(false);
                    DefeaRewardDisplay.gameObject.SetActive(false);
                }

                if (_result == MatchManager.Result.Victory)
                {
                    if (TrainerToggler != null)
                    {
                        TrainerToggler.State = true;
                    }

                    SoccerCampaignsManager.Instance.RefreshLatestMatchProperties();

                    SoccerCampaignsManager.Instance.GetNextMatch(_lvlSettings.SeasonID, _lvlSettings.MatchID,
                        out _nextCampaignID, out _nextMatchID);

                    _nextMatchAvailable = _lvlSettings.SeasonID != _nextCampaignID ||
                                          _lvlSettings.MatchID != _nextMatchID;
                    
                    SoccerCampaignsManager.Instance.SaveIfNeeded();

                    if (Particles != null)
                    {
                        Particles.SetActive(true);
                    }

                    if (TitleLocalize != null)
                    {
                        TitleLocalize.Term = VictoryTerm.Term;
                    }
                    if (ContinueButtonLocalize != null)
                    {
                        ContinueButtonLocalize.Term = _claimableRewardAtCampaign != null
                            ? ClaimableRewardBtnTerm.Term
                            :NextMatchBtnTerm.Term;
                    }
                    if (CountDownLocalize != null)
                    {
                        CountDownLocalize.Term = _claimableRewardAtCampaign != null ? ClaimableRewardTerm.Term
                            :NextMatchTerm.Term;
                    }
                    if (_matchManager.IsTournament)
                    {
                        DoAfterAnimation();
                    }
                }
                else
                {
                    if (TrainerToggler != null)
                    {
                        TrainerToggler.State = false;
                    }

                    if (Particles != null)
                    {
                        Particles.SetActive(false);
                    }

                    if (TitleLocalize != null)
                    {
                        TitleLocalize.Term = DefeatTerm.Term;
                    }
                    if (ContinueButtonLocalize != null)
                    {
                        ContinueButtonLocalize.Term = _claimableRewardAtCampaign != null
                            ? ClaimableRewardBtnTerm.Term
                            :NextMatchBtnTerm.Term;
                    }

                    DoAfterAnimation();
                }

                GlobalData.StatsDS.Save();

                AchievementsMgr.DoOnLevelEndAchievementsCheck();
            }
        }

        private void OnPlayersClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            CloseWindow(null,
                delegate { ScreenMgr.ChangeScreen(ScreenIDs.ALBUM_SCREEN); });
        }
        private void OnShopClicked()
        {
            CloseWindow(null,
                delegate { ScreenMgr.ChangeScreen(ScreenIDs.ALBUM_SCREEN); });

            WindowExt.ShowShop(NewShopWindowController.Tab.Offers);
        }

        private void UpdateObjectives(MatchManager.Result result)
        {
            if (result == MatchManager.Result.Victory)
            {
                if (DefeaRewardDisplay != null)
                {
                    DefeaRewardDisplay.SetActive(false);
                }
                if (RewardsDisplay != null || RewardStoneDisplay!=null)
                {
                    _cardRewards = new List<CardAmount>();
                    _currencyRewards = new List<CurrencyAmount>();
                    MultiplayerLeague currentLeague =
                        MultiplayerLeaguesManager.Instance.GetMultiplayerLeague(_lvlSettings.SeasonID);
                    if (currentLeague)
                        currentLeague.MatchReward.ConditionalReward.GenerateRewards(ref _currencyRewards, ref _cardRewards,true);
                    else
                        Debug.LogError("Season is null");
                    Truhla emptySlot = null;
                    Chest defaultChest = null;
                    ChestSlotID defaultSlotID = ChestSlotID.Undefined;

                    ChestProbability chest = null;
                    if (GlobalData.StatsData.MatchesWonMultiplayer == 1 || GlobalData.StatsData.MatchesWonMultiplayer == 2)
                        chest = new ChestProbability
                        {
                            ChestID = ChestID.Tutorial,
                            ChestSecondaryID = ChestSecondaryID.Worst
                        };
                    else if (currentLeague)
                        chest = currentLeague.RandomChestDefinition.PickChest();
                    else
                        chest = new ChestProbability();

                    if (chest != null && chest.ChestID != ChestID.Undefined)
                    {
                        defaultChest = SoccerCurrency.SoccerInstance.GetChest(chest.ChestID, chest.ChestSecondaryID);
                        emptySlot = GlobalData.TruhlyData.GetFreeSlot();
                        defaultSlotID = GlobalData.TruhlyData.GetFreeChestSlot();
                        if (defaultSlotID != ChestSlotID.Undefined)
                        {
                            PlayfabManager.Instance.AddChestToPlayer(defaultSlotID, chest.ChestID);
                        }
                    }

                    if (_currencyRewards.Count > 0)
                    {
                        List<CurrencyAmount> coins = _currencyRewards.FindAll(r => r.ID == CurrencyID.Coins);

                        foreach (var crns in coins)
                        {
                            if (GlobalData.ApplicationData.CoinsMultiplier > 1)
                            {
                                crns.Value *= GlobalData.ApplicationData.CoinsMultiplier;
                            }                   
                        }
                        if (RewardsDisplay)
                        {
                            RewardsDisplay.SetRewards (_currencyRewards, _cardRewards, defaultChest, defaultSlotID != ChestSlotID.Undefined);
                        }

                        if (RewardStoneDisplay)
                        {
                            RewardStoneDisplay.SetRewards(_currencyRewards, _cardRewards, defaultChest, defaultSlotID != ChestSlotID.Undefined);
                        }

                        CardUtils.UnlockAndAddCards (_cardRewards,false);

                    }


                }
            }
            else
            {
                if (DefeaRewardDisplay != null)
                {
                    DefeaRewardDisplay.SetActive(true);
                }
                if (RewardsDisplay != null)
                {
                    RewardsDisplay.gameObject.SetActive(false);
                }

                if (RewardStoneDisplay != null)
                {
                    RewardStoneDisplay.gameObject.SetActive(false);
                }
            }
        }

        private void UpdateHistory()
        {
            char[] sep = new char[2] {':', '+'};
            string[] partsLeftCrowns = ScoreResults.CrownsDiffLeft.text.Split(sep, StringSplitOptions.RemoveEmptyEntries);
            string[] partsRightCrowns = ScoreResults.CrownsDiffRight.text.Split(sep, StringSplitOptions.RemoveEmptyEntries);
        }

        private void OnRewardsAnimationComplete()
        {
            if (RewardsDisplay)
            {
                RewardsDisplay.OnAnimationDoneSignal.RemoveListener(OnRewardsAnimationComplete);
            }

            DoAfterAnimation();
        }

        #endregion

        #region COUNTDOWN LOGIC

        private void StartContinueCoroutine()
        {
            _currentCoroutine = StartCoroutine(ContinueCoroutine());
        }

        private void StopContinueCoroutine()
        {
            if (_currentCoroutine != null)
            {
                StopCoroutine(_currentCoroutine);
                _currentCoroutine = null;
            }
        }

        private IEnumerator ContinueCoroutine()
        {
            int remainingTime = ContinueTime;
			
            while ( remainingTime > 0 )
            {
                remainingTime--;
                yield return new WaitForSecondsWindow(this, 1);
                
            }

            _currentCoroutine = null;
            OnContinueClicked();
        }
        #endregion COUNTDOWN LOGIC

        #region ANIMATION LOGIC

        private IEnumerator ShowButtonsAfterVictory()
        {
            yield return StartCoroutine(ShowButton(NextButton));
            if (OfferManager.Instance.RewardTimerRunning)
            {
                yield return StartCoroutine(ShowButton(SpecialOfferButton));
            }
            bool rateAppShown = false;
            if (_matchManager.BattleResult == MatchManager.Result.Victory)
            {
                rateAppShown = RateAppUtils.OpenWindowIfAppropriate();
            }
            if (rateAppShown)
            {
                yield break;
            }
        }

        private IEnumerator AfterLoosingDelay(float lenght)
        {
            yield return new WaitForSecondsRealtime(lenght);
            DoAfterAnimation();
        }
        private IEnumerator ShowButtonsAfterLoosing()
        {
            yield return StartCoroutine(ShowButton(NextButton));
            if (OfferManager.Instance.RewardTimerRunning)
            {
                yield return StartCoroutine(ShowButton(SpecialOfferButton));
            }
        }

        private IEnumerator ShowButton(Button btn)
        {
            if (btn != null)
            {
                btn.gameObject.SetActive(true);
                if (btn.GetComponent<Animator>() != null)
                {
                    yield return new WaitForSecondsRealtime(btn.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
                }
            }
        }
        #endregion ANIMATION LOGIC
        
        #region BUTTON LOGIC
        private void OnContinueClicked()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            
            if (_matchManager.BattleResult == MatchManager.Result.Victory)
            {
                PlayfabManager.Instance.AfterMatchDailyQuest();
            }
            // LOGGING
            
            if (GlobalData.StatsData.MatchesWonMultiplayer-1 <= 5)
            {
                switch (GlobalData.StatsData.MatchesWonMultiplayer-1)
                {
                    case 0 : //Match1
                        FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._0_06_Match1Continue);
                        break;
                    case 1 : //Match2
                        FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._2_03_Match2AfterLevelContinue);
                        break;
                    case 2 : //Match3
                        FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._3_03_Match3AfterLevelContinue);
                        break;
                    case 3 : //Match4
                        FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._4_03_Match4AfterLevelContinue);
                        break;
                    case 4 : //Match5
                        FirebaseManager.LogTutorialProgress(FirebaseManager.TutorialPart._5_03_Match5AfterLevelContinue);
                        break;
                    default:
                        break;
                }
            }



            StopContinueCoroutine();

            if (OfferManager.Instance.RewardTimerRunning == false)
            {
                RewardPack specialOffer = OfferManager.Instance.GetNewActualOffer();

                if (specialOffer!=null)
                {
                    WindowManager.Instance.OpenWindow(WindowID.SpecialOffer, GetOpenedWindowDetail(), specialOffer);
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
        private void OnCloseWheel(WindowDetail returned, System.Object obj)
        {
            ProceedContinue();
        }

        private void OnSpecialOfferClicked()
        {
            CountDownLocalize.gameObject.SetActive(false);
            StopContinueCoroutine();
        }

        private void ProceedContinue()
        {
            ShowAd();

            MultiplayerLevelSettings settings = null;
            if (_matchManager.Settings is MultiplayerLevelSettings)
            {
                settings = _matchManager.Settings as MultiplayerLevelSettings;
            }

            if (_matchManager.IsTournament)
            {
                CloseWindow(null,
                    delegate { ScreenMgr.ChangeScreen(ScreenIDs.CHAMPIONSHIP_SCREEN); });
            }
            else
            {
                CloseWindow(null,
                    delegate { ScreenMgr.ChangeScreen(ScreenIDs.MAIN_SCREEN, _nextCampaignID); });
            }

        }

        #endregion

        #region CLEANUP
        public override void OnWindowClosed(bool onPreload)
        {
            base.OnWindowClosed(onPreload);
            PlayfabManager.Instance.LastMatchResults = null;
            if (!onPreload)
            {
                SoundManager.SetCrossDuration(1);
                SoundManager.PlayList(new[] {SoundModel.Instance.MenuMusic1, SoundModel.Instance.MenuMusic2});
            }

            if (_openBeforeLevel)
            {
                // open pre level window for next campaign
                WindowMgr.OpenWindowOnRoot(WindowID.PreLevelWindow,_lvlSettings);
            }
        }

        public void StopCountdown()
        {
            CountDownLocalize.gameObject.SetActive(false);
            StopContinueCoroutine();
        }

        #endregion CLEANUP
    }
}
