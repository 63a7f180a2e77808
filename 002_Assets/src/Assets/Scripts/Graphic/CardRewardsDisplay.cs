/*
 * Drives an end-of-level reward reveal. SetRewards fills reusable pools of card and currency
 * display objects, then gathers the ones to show, in order, into _rewardsToDisplay. A click on the
 * chest button plays the open animation and starts a coroutine that activates those objects one at
 * a time, and the skip button can finish the reveal at once. Both paths end in OnAnimationEnded,
 * which clears the array and dispatches OnAnimationDoneSignal. Coin rewards also read and add to a
 * daily income value held by PlayfabManager; when that value is used up, the coin reward is zeroed
 * and a daily-limit marker is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Mobile;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Utils;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Behaviour;
using DorlaVia.View.Window.Behaviour;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic
{
    public class CardRewardsDisplay : AWindowBehaviour
    {
        public GameObject CardRewardDisplayPrefab;
        public GameObject CurrencyRewardDisplayPrefab;
        public ChestRewardCard ChestRewardCard;
        public AfterLevelVideoReward AfterLevelVideoReward;
        public RectTransform RewardContainerTransform;
        public Button ChestButton;
        public Button SkipButton;
        public Animator ChestAnimator;
        /// <summary>
        /// Real-time wait in seconds between the chest click and the first reward appearing;
        /// WaitForSecondsRealtime ignores Time.timeScale, so a paused game does not stall the
        /// reveal.
        /// </summary>
        public float DelayDelayFromChestOpeninig = 0.5f;
        /// <summary>
        /// Real-time pause in seconds after each reward is activated, and after the video reward if
        /// it is shown.
        /// </summary>
        public float DelayBetweenRewards = 0.7f;
        /// <summary>
        /// Set to true by SetRewards when a coin reward is zeroed because the daily income is
        /// exhausted; reset to false each time the view is shown.
        /// </summary>
        public bool CoinRevenueDisabled = false;

        private List<CurrencyRewardCard> _currencyRewardCardList = new List<CurrencyRewardCard>();
        

        private Signal _onAnimationDoneSignal = new Signal();
        private List<CurrencyDisplay> _currencyRewardsList = new List<CurrencyDisplay>();
        /// <summary>
        /// Pools of reused display instances; they only grow, up to the largest count requested so
        /// far, and any surplus entries stay hidden.
        /// </summary>
        private List<RewardedCardController> _cardRewardsList = new List<RewardedCardController>();
        /// <summary>
        /// Ordered slots the reveal activates: the chest card first, then cards, then currencies.
        /// It is null until SetRewards runs and again after a reveal ends.
        /// </summary>
        private GameObject[] _rewardsToDisplay;
        /// <summary>
        /// Handle of the reveal coroutine started by OnChestClick; SkipAnimation only stops and
        /// completes a reveal while this is non-null.
        /// </summary>
        private Coroutine _animateCoroutine;

        /// <summary>
        /// Write-only switch for the chest button; it is ignored when no button is assigned.
        /// </summary>
        public bool ChestInteractable
        {
            set
            {
                if (ChestButton != null)
                {
                    ChestButton.interactable = value;
                }
            }
        }

        public Signal OnAnimationDoneSignal => _onAnimationDoneSignal;


      
        /// <summary>
        /// Hides the skip button and locks the chest until a caller sets ChestInteractable, so a
        /// click cannot start a reveal at startup.
        /// </summary>
        private void Start()
        {
            if (SkipButton != null)
            {
                SkipButton.gameObject.SetActive(false);
            }

            if (ChestButton != null)
            {
                ChestButton.interactable = false;
            }
        }

        /// <summary>
        /// Listeners are added on every show and the same delegates are removed in OnHideView, so
        /// repeated show and hide cycles do not stack duplicate handlers.
        /// </summary>
        public override void OnShowView(BaseParentViewBehaviour viewBehaviour)
        {
            base.OnShowView(viewBehaviour);
            if (ChestButton != null)
            {
                ChestButton.onClick.AddListener(OnChestClick);
            }
            if (SkipButton != null)
            {
                SkipButton.onClick.AddListener(OnSkipClick);
            }
            // Each new showing starts with the daily-limit flag cleared; SetRewards may set it
            // again.
            CoinRevenueDisabled = false;
        }

        public override void OnHideView(BaseParentViewBehaviour viewBehaviour)
        {
            base.OnHideView(viewBehaviour);
            if (ChestButton != null)
            {
                ChestButton.onClick.RemoveListener(OnChestClick);
            }
            if (SkipButton != null)
            {
                SkipButton.onClick.RemoveListener(OnSkipClick);
            }
        }

        protected override void OnDestroy()
        {
            DeleteRewards();

            base.OnDestroy();
        }
        
        /// <summary>
        /// Destroys every pooled display object, then sets the pool fields and the pending reward
        /// array to null.
        /// </summary>
        public void DeleteRewards()
        {
            if (_cardRewardsList != null)
            {
                for (int i = 0; i < _cardRewardsList.Count; i++)
                {
                    Destroy(_cardRewardsList[i].gameObject);
                }
                _cardRewardsList = null;
            }

            if (_currencyRewardsList != null)
            {
                for (int i = 0; i < _currencyRewardsList.Count; i++)
                {
                    Destroy(_currencyRewardsList[i].gameObject);
                }
                _currencyRewardsList = null;
            }

            if (_currencyRewardCardList != null)
            {
                for (int i = 0; i < _currencyRewardCardList.Count; i++)
                {
                    Destroy(_currencyRewardCardList[i].gameObject);
                }
                _currencyRewardCardList = null;
            }
            _rewardsToDisplay = null;
        }
        /// <summary>
        /// Hides the chest card, the video reward and the pooled objects without destroying them,
        /// so the next SetRewards can reuse them.
        /// </summary>
        public void ClearRewards()
            {
            
                ChestRewardCard.gameObject.SetActive(false);
                if (AfterLevelVideoReward)
                {
                    AfterLevelVideoReward.gameObject.SetActive(false);
                }

                if (_cardRewardsList != null)
                {
                    for (int i = 0; i < _cardRewardsList.Count; i++)
                    {
                        _cardRewardsList[i].gameObject.SetActive(false);
                    }
                }

                if (_currencyRewardsList != null)
                {
                    for (int i = 0; i < _currencyRewardsList.Count; i++)
                    {
                        _currencyRewardsList[i].gameObject.SetActive(false);
                    }
                }
                _rewardsToDisplay = null;
            }

        /// <summary>
        /// Moves each existing currency display back under the container at its local origin and
        /// hides it. It then instantiates hidden prefab copies until the pool holds at least
        /// currencyRewardAmount entries. For example, a pool of 2 and an amount of 5 creates 3
        /// copies and returns true, while an amount of 1 creates none and returns false. It throws
        /// if the prefab has no CurrencyDisplay.
        /// </summary>
        private bool PrepareCurrencyRewards(int currencyRewardAmount)
        {
            // reset currency rewards
            for (int i = 0; i < _currencyRewardsList.Count; i++)
            {
                Transform currencyRewardTransform = _currencyRewardsList[i].transform;
                // With worldPositionStays false, the object keeps its local transform values under
                // the new parent instead of being shifted to hold its world position.
                currencyRewardTransform.SetParent(RewardContainerTransform, false);
                currencyRewardTransform.localPosition = Vector3.zero;
                currencyRewardTransform.gameObject.SetActive(false);
            }

            bool addedReward = false;

            // add new currency rewards if needed
            while (_currencyRewardsList.Count < currencyRewardAmount)
            {
                GameObject currencyRewardObj = Instantiate(CurrencyRewardDisplayPrefab, RewardContainerTransform);
                currencyRewardObj.SetActive(false);
                CurrencyDisplay currencyDisplay = currencyRewardObj.GetComponent<CurrencyDisplay>();
                AfterLevelVideoReward videoReward = currencyRewardObj.GetComponent<AfterLevelVideoReward>();
                if (currencyDisplay != null)
                {
                    _currencyRewardsList.Add(currencyDisplay);
                }
                else
                {
                    Debug.LogError("[CardRewardsDisplay] CurrencyRewardDisplayPrefab does not contain currencyDisplay");
                    throw new Exception("[CardRewardsDisplay] CurrencyRewardDisplayPrefab does not contain currencyDisplay");
                }

                addedReward = true;
            }

            return addedReward;
        }

        /// <summary>
        /// Performs the same reset-and-grow step as PrepareCurrencyRewards for the card pool, and
        /// requires a RewardedCardController on the prefab.
        /// </summary>
        private bool PrepareCardRewards(int cardRewardAmount)
        {
            for (int i = 0; i < _cardRewardsList.Count; i++)
            {
                Transform cardRewardTransform = _cardRewardsList[i].transform;
                cardRewardTransform.SetParent(RewardContainerTransform, false);
                cardRewardTransform.localPosition = Vector3.zero;
                cardRewardTransform.gameObject.SetActive(false);
            }

            bool addedReward = false;
            while (_cardRewardsList.Count < cardRewardAmount)
            {
                GameObject cardRewardObj = Instantiate(CardRewardDisplayPrefab, RewardContainerTransform);
                cardRewardObj.SetActive(false);
                RewardedCardController cardReward = cardRewardObj.GetComponent<RewardedCardController>();
                if (cardReward != null)
                {
                    _cardRewardsList.Add(cardReward);
                }
                else
                {
                    Debug.LogError("[CardRewardsDisplay] CardRewardDisplayPrefab does not contain RewardedCardController");
                    throw new Exception("[CardRewardsDisplay] CardRewardDisplayPrefab does not contain RewardedCardController");
                }

                addedReward = true;
            }

            return addedReward;
        }

        /// <summary>
        /// Sets sibling order under the shared parent. The chest card goes first, then cards and
        /// currencies are moved to the end in pool order. Finally the video reward is moved in
        /// front of everything, ahead of the chest card.
        /// </summary>
        private void ReorderCards()
        {
            if (ChestRewardCard)
            {
                ChestRewardCard.transform.SetAsFirstSibling();
            }

            for (int i = 0; i < _cardRewardsList.Count; i++)
            {
                _cardRewardsList[i].transform.SetAsLastSibling();
            }

            for (int i = 0; i < _currencyRewardsList.Count; i++)
            {
                _currencyRewardsList[i].transform.SetAsLastSibling();
            }

            if (AfterLevelVideoReward)
            {
                AfterLevelVideoReward.transform.SetAsFirstSibling();
            }
        }


        /// <summary>
        /// Shows or hides the daily-limit marker on the given currency card.
        /// </summary>
        public void SetDailyLimit(CurrencyRewardCard rewardDisplayObj, bool dailyLimit = true)
        {
            rewardDisplayObj.SetupDailyLimit(dailyLimit);
        }
        
        
        /// <summary>
        /// Fills the pools for one reward screen and returns the number of slots in
        /// _rewardsToDisplay. The count is one for a non-null chest plus the sizes of both lists.
        /// For example, a chest, 2 cards and 3 currencies give 6 slots: index 0 is the chest, 1 and
        /// 2 are cards, and 3 to 5 are currencies. It must run before the chest is clicked, because
        /// the reveal walks this array.
        /// </summary>
        public int SetRewards(List<CurrencyAmount> currencyRewards, List<CardAmount> cardRewards, Chest chest,
            bool chestAvailable)
        {
            if (CurrencyRewardDisplayPrefab == null)
            {
                Debug.LogError("[CardRewardsDisplay] CardRewardDisplayPrefab is null");
                throw new Exception("[CardRewardsDisplay] CurrencyRewardDisplayPrefab is null");
            }

            if (CardRewardDisplayPrefab == null)
            {
                Debug.LogError("[CardRewardsDisplay] CardRewardDisplayPrefab is null");
                throw new Exception("[CardRewardsDisplay] CardRewardDisplayPrefab is null");
            }

            // Returns the chest animator to its closed state, so a reused window replays the
            // opening from the start.
            ChestAnimator.SetBool("open", false);
            ChestAnimator.SetTrigger("Restart");

            bool addedReward = false;

            int numRewardDisplayObjects = 0;
            if (chest != null)
            {
                numRewardDisplayObjects++;
            }

            if (currencyRewards != null)
            {
                numRewardDisplayObjects += currencyRewards.Count;
            }

            if (cardRewards != null)
            {
                numRewardDisplayObjects += cardRewards.Count;
            }

            _rewardsToDisplay = new GameObject[numRewardDisplayObjects];

            int currentIndex = 0;
            if (ChestRewardCard != null)
            {
                // The chest card is hidden here and only becomes visible when the reveal activates
                // it.
                ChestRewardCard.gameObject.SetActive(false);
                if (chest != null)
                {
                    ChestRewardCard.Setup(chestAvailable, chest);
                    _rewardsToDisplay[currentIndex] = ChestRewardCard.gameObject;
                    currentIndex++;
                }
            }

            if (cardRewards != null)
            {
                // prepare the card rewards slots
                addedReward = PrepareCardRewards(cardRewards.Count);

                // The loop walks the whole pool but fills only entries below the requested count;
                // surplus entries stay hidden from PrepareCardRewards.
                for (int i = 0; i < _cardRewardsList.Count; i++)
                {
                    RewardedCardController reward = _cardRewardsList[i];
                    if (i < cardRewards.Count)
                    {
                        CardAmount cardReward = cardRewards[i];
                        reward.LinkCard(cardReward.CardID);
                        reward.SetNumOfRewardedCards(cardReward.Value);
                        reward.SetProgressBar();

                        _rewardsToDisplay[currentIndex] = reward.gameObject;
                        currentIndex++;
                    }


                }
            }

            if (currencyRewards != null)
            {
                // prepare the currency rewards slots
                addedReward = (PrepareCurrencyRewards(currencyRewards.Count) || addedReward);

                
                for (int i = 0; i < _currencyRewardsList.Count; i++)
                {
                    CurrencyDisplay currencyReward = _currencyRewardsList[i];
                    if (i < currencyRewards.Count)
                    {
                        // When the remaining daily income is below zero, the coin reward's Value
                        // is set to 0 on the caller's own list entry, the display is not given a
                        // currency, and the limit marker is shown. Otherwise the amount is
                        // displayed and added to daily income, so each coin reward in one call
                        // counts toward the limit.
                        if (PlayfabManager.Instance.GetRemainingDailyIncome() < 0 && currencyRewards[i].ID == CurrencyID.Coins)
                        {
                            currencyRewards[i].Value = 0;
                            CoinRevenueDisabled = true;
                            SetDailyLimit(currencyReward.gameObject.GetComponent<CurrencyRewardCard>(), true);
                        }
                        else
                        {
                            currencyReward.SetCurrency(currencyRewards[i]);
                            SetDailyLimit(currencyReward.gameObject.GetComponent<CurrencyRewardCard>(), false);
                            PlayfabManager.Instance.AddDailyIncome((int) currencyRewards[i].Value);
                        }


                        _rewardsToDisplay[currentIndex] = currencyReward.gameObject;
                        // The search includes inactive children. Because AddDailyIncome has
                        // already run for this reward, the remaining-income check sees the total
                        // after this reward is counted. The double-reward button appears only for
                        // coins, only while income stays above zero, and only after the tutorial
                        // check passes and the total matches played reach the configured
                        // threshold.
                        AfterLevelVideoReward doubleReward =
                            currencyReward.gameObject.GetComponentInChildren<AfterLevelVideoReward>(true);
                        if (doubleReward)
                        {
                            if (currencyRewards[i].ID == CurrencyID.Coins && PlayfabManager.Instance.GetRemainingDailyIncome() > 0 && (GlobalData.HintsData.SoftCheckAllTutorialsPlayed && GlobalData.ApplicationDataLoaded.NumMatchesBeforeShowDouble <= GlobalData.StatsData.MatchesPlayedTotal ))
                            {
                                doubleReward.CurrencyDisplay = currencyReward;
                                doubleReward.ActivateIfReady(true);
                                doubleReward.hide = false;
                            }
                            else
                            {
                                doubleReward.hide = true;
                                doubleReward.gameObject.SetActive(false);
                            }
                        }

                        // currentIndex advances only for filled entries, which keeps the slots
                        // contiguous.
                        currentIndex++;
                    }
                }

            }

            ReorderCards();

            return _rewardsToDisplay != null ? _rewardsToDisplay.Length : 0;
        }

        /// <summary>
        /// Ends a running reveal at once. It stops the coroutine, activates every slot not yet
        /// shown, activates the window-level video reward if it is hidden, and raises the done
        /// signal. With no reveal started, it only hides the skip button.
        /// </summary>
        public void SkipAnimation()
        {
            if (SkipButton != null)
            {
                SkipButton.gameObject.SetActive(false);
            }

            if (_animateCoroutine != null)
            {
                StopCoroutine(_animateCoroutine);
                for (int i = 0; i < _rewardsToDisplay.Length; i++)
                {
                    GameObject rewardToDisplay = _rewardsToDisplay[i];
                    if (!rewardToDisplay.activeSelf)
                    {
                        rewardToDisplay.SetActive(true);
                    }
                }

                if (AfterLevelVideoReward && !AfterLevelVideoReward.gameObject.activeSelf)
                {
                    AfterLevelVideoReward.ActivateIfReady(true);
                }

                OnAnimationEnded();
            }
        }

        /// <summary>
        /// Reveal coroutine. With nothing to show it ends at once. Otherwise it waits, shows the
        /// skip button, and activates each slot in order with a flip sound and a pause. It then
        /// shows the video reward if that can be activated, hides the skip button and ends. With 3
        /// slots and the default delays, the last slot appears 0.5 + 2 × 0.7 = 1.9 s after the
        /// click.
        /// </summary>
        private IEnumerator AnimateRewards()
        {
            if (_rewardsToDisplay == null || _rewardsToDisplay.Length == 0)
            {
                OnAnimationEnded();
                yield break;
            }

            yield return new WaitForSecondsRealtime(DelayDelayFromChestOpeninig);

            if (SkipButton != null)
            {
                SkipButton.gameObject.SetActive(true);
            }

            for (int i = 0; i < _rewardsToDisplay.Length; i++)
                {
                    SoundManager.PlaySFX(SoundModel.Instance.EffectCardFlip3);
                    GameObject rewardToDisplay = _rewardsToDisplay[i];
                    rewardToDisplay.SetActive(true);
                    yield return new WaitForSecondsRealtime(DelayBetweenRewards);
                }
            
                if (AfterLevelVideoReward && AfterLevelVideoReward.CanBeActivated())
                {
                    SoundManager.PlaySFX(SoundModel.Instance.EffectCardFlip3);
                    AfterLevelVideoReward.ActivateIfReady(true);
                    yield return new WaitForSecondsRealtime(DelayBetweenRewards);
                }

            if (SkipButton != null)
            {
                SkipButton.gameObject.SetActive(false);
            }

            OnAnimationEnded();
        }

        /// <summary>
        /// This is the shared end of the full reveal and the skip. Clearing the array means
        /// SetRewards must run again before another reveal shows anything.
        /// </summary>
        private void OnAnimationEnded()
        {
            _rewardsToDisplay = null;
            OnAnimationDoneSignal.Dispatch();
        }

        /// <summary>
        /// The open animation, the sound and the button lock need an animator, but the reveal
        /// coroutine starts in either case.
        /// </summary>
        private void OnChestClick()
        {
            if (ChestAnimator != null)
            {
                SoundManager.PlaySFX(SoundModel.Instance.CoinsBag);
                ChestAnimator.SetBool("open", true);
                if (ChestButton != null)
                {
                    ChestButton.interactable = false;
                }
            }

            _animateCoroutine = StartCoroutine(AnimateRewards());
        }

        private void OnSkipClick()
        {
            SkipAnimation();
        }
    }
}
