/*
 * Runs the chest-opening reward screen: SetChest and SetRewards fill a reveal queue of card,
 * currency and gift displays, and taps on the chest then open it and reveal that queue one item at
 * a time. Display objects are pooled between calls and wait inactive in the preview container
 * until revealed. Each reveal moves the previously shown item into RewardContainerTransform and
 * onto the summary list. Once everything is seen, or a video gift spawns its reward, a coroutine
 * replays the summary list and dispatches OnAnimationDoneSignal. OnShowView and OnHideView attach
 * and detach the chest listeners, so they must be called in pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Mobile;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards;
using DorlaVia.View.Behaviour;
using DorlaVia.View.Window.Behaviour;
using strange.extensions.signal.impl;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic
{
    /// <summary>
    /// Taps on ChestButton and the chest animator's opened event both end in OnChestClick, which
    /// steps through opening, speeding up, revealing and summarizing.
    /// </summary>
    public class ChestRewardsDisplay : AWindowBehaviour
    {
        public GameObject CardRewardDisplayPrefab;
        public GameObject CurrencyRewardDisplayPrefab;
        public GameObject GiftRewardDisplayPrefab;
        /// <summary>
        /// Seconds Summarize waits between replaying consecutive rewards; with 4 rewards and 0.5
        /// the done signal fires about 1.5 seconds after the summary starts.
        /// </summary>
        public float SummarizationCardDelay = 0.5f;
        /// <summary>
        /// Highest animator speed a tap can push the current reward to; once it is reached, taps
        /// stop speeding up and advance instead.
        /// </summary>
        public float MaxSpeedUpAnimationSpeed = 10f;

        [Space(10f)]
        public OpenChestVideoReward OpenChestVideoReward;
        public Button ChestButton;
        public Animator ChestAnimator;
        public ChestAnimationControllerScript ChestAnimationControll;
        public RectTransform RewardContainerTransform;
        public RectTransform RewardPreviewContainerTransform;

        [Space(10f)]
        public Image ChestOpenedImage;
        public Image ChestClosedImage;

        [Header("Counter")]
        public GameObject CounterGameObject;
        public TextMeshProUGUI CounterText;

        /// <summary>
        /// Dispatched by Summarize when it reaches the last summarized reward.
        /// </summary>
        private readonly Signal _onAnimationDoneSignal = new Signal();
        private List<CurrencyDisplay> _currencyRewardsList = new List<CurrencyDisplay>();
        private List<RewardedCardController> _cardRewardsList = new List<RewardedCardController>();
        private RewardVideoGiftCard _giftReward;

        /// <summary>
        /// Reveal queue built by SetRewards: shuffled cards first, then currencies in their given
        /// order, then the gift if it can be activated.
        /// </summary>
        private GameObject[] _rewardsToDisplay;
        /// <summary>
        /// Rewards already revealed and moved into RewardContainerTransform, in reveal order;
        /// Summarize replays this list, and AnimateOneReward and GetHiddenCardsCount skip its
        /// members.
        /// </summary>
        private List<GameObject> _rewardsToSummarize;

        /// <summary>
        /// The reward currently on show; it stays active and only moves to the summary list when
        /// the next one is revealed or the summary starts.
        /// </summary>
        private GameObject previouslyDisplayedReward;
        private Coroutine _animateCoroutine;

        /// <summary>
        /// Set by the first tap that opens the chest, so that tap plays the opening sound and waits
        /// instead of revealing.
        /// </summary>
        private bool _chestOpened;

        private Chest showedChest;
        /// <summary>
        /// When true, the next chest tap moves the shown reward to the summary list and starts
        /// Summarize.
        /// </summary>
        private bool allPreviewed;
        /// <summary>
        /// Set once a summary starts, so a later video reward spawn is only recorded and never
        /// added to _rewardsToSummarize while Summarize enumerates it, which would make its foreach
        /// throw.
        /// </summary>
        private bool ignoreVideoSpawnedSignal;
        /// <summary>
        /// Gift card component of the most recently revealed reward, or null when that reward has
        /// none; overwritten on every reveal.
        /// </summary>
        private RewardVideoGiftCard videoCard;
        /// <summary>
        /// True between the opening tap and the chest animator's opened event; taps in that window
        /// are ignored.
        /// </summary>
        private bool waitingForChestOpening;
        /// <summary>
        /// Last object a video gift card reported spawning; OnHideView destroys it.
        /// </summary>
        private GameObject _spawnedReward;
        /// <summary>
        /// Set-only; turning it off also disables raycasts on the button's target graphic so the
        /// chest image stops catching taps. Does nothing without a ChestButton.
        /// </summary>
        public bool ChestInteractable
        {
            set
            {
                if (ChestButton != null)
                {
                    ChestButton.interactable = value;
                    if (ChestButton.targetGraphic)
                    {
                        ChestButton.targetGraphic.raycastTarget = value;
                    }
                }
            }
        }

        public Signal OnAnimationDoneSignal
        {
            get
            {
                return _onAnimationDoneSignal;
            }
        }

        /// <summary>
        /// Leaves the chest button disabled until ChestInteractable is set, then subscribes the tap
        /// handler and the chest animator's opened event.
        /// </summary>
        public override void OnShowView( BaseParentViewBehaviour viewBehaviour )
        {
            base.OnShowView( viewBehaviour );

            if ( ChestButton != null )
            {
                ChestButton.interactable = false;
            }

            if ( ChestButton != null )
            {
                // Listeners are added on every show, so OnHideView must remove them or a second
                // show would make each tap run OnChestClick twice.
                ChestButton.onClick.AddListener(OnChestClick);
            }

            if (ChestAnimationControll)
            {
                ChestAnimationControll.OnChestOpened.AddListener(OnChestAnimationOpened);   
            }
        }

        public override void OnHideView( BaseParentViewBehaviour viewBehaviour )
        {
            base.OnHideView( viewBehaviour );

            if (ChestButton != null)
            {
                ChestButton.onClick.RemoveListener(OnChestClick);
            }
            
            if (ChestAnimationControll)
            {
                ChestAnimationControll.OnChestOpened.RemoveListener(OnChestAnimationOpened);
            }

            // Destroys the object spawned by a video gift card and the GameObject of the last
            // revealed gift card, if any.
            if (_spawnedReward)
            {
                Destroy(_spawnedReward);
            }
            if (videoCard)
            {
                Destroy(videoCard.gameObject);
            }
        }

        /// <summary>
        /// Full teardown; DeleteRewards destroys everything this display instantiated.
        /// </summary>
        protected override void OnDestroy()
        {
            DeleteRewards();

            base.OnDestroy();
        }

        /// <summary>
        /// Destroys the pooled display GameObjects, every child of RewardContainerTransform and the
        /// summarized rewards, then leaves an empty summary list and no queue. Unlike ClearRewards,
        /// the card and currency lists end up null rather than empty.
        /// </summary>
        public void DeleteRewards()
        {
            if (_cardRewardsList != null)
            {
                for (int i = 0; i < _cardRewardsList.Count; i++)
                {
                    Destroy( _cardRewardsList[i].gameObject );
                }

                _cardRewardsList = null;
            }

            if (_currencyRewardsList != null)
            {
                for (int i = 0; i < _currencyRewardsList.Count; i++)
                {
                    Destroy( _currencyRewardsList[i].gameObject );
                }

                _currencyRewardsList = null;
            }

            if (_giftReward != null)
            {
                // Passing the component to Destroy removes only the gift card component, not its
                // GameObject.
                Destroy(_giftReward);
                _giftReward = null;
            }

            if ( RewardContainerTransform != null )
            {
                for (int i = RewardContainerTransform.childCount - 1; i >= 0; --i)
                {
                    var child = RewardContainerTransform.GetChild(i);
                    if (child)
                    {
                        Destroy(child.gameObject);
                    }
                }
            }

            if (_rewardsToSummarize != null)
            {
                foreach (var reward in _rewardsToSummarize)
                {
                    Destroy(reward);
                }
            }

            _rewardsToSummarize = new List<GameObject>();
            _rewardsToDisplay = null;
        }

        /// <summary>
        /// Resets the display for reuse: shows the counter, hides the open-chest video offer, drops
        /// the pooled lists, destroys revealed rewards and the last gift card, and clears every
        /// flow flag. The pooled controllers and displays are passed to Destroy as components, so
        /// Unity removes only those components and unrevealed GameObjects stay in the preview
        /// container; with the lists replaced by empty ones, the next SetRewards instantiates fresh
        /// displays.
        /// </summary>
        public void ClearRewards()
        {
            if (CounterGameObject != null)
            {
                CounterGameObject.SetActive(true);
            }

            if (OpenChestVideoReward)
            {
                OpenChestVideoReward.gameObject.SetActive(false);
            }
            

            if (_cardRewardsList != null)
            {
                for (int i = 0; i < _cardRewardsList.Count; i++)
                {
                    Destroy( _cardRewardsList[i] );
                }
            }

            _cardRewardsList = new List<RewardedCardController>();

            if (_currencyRewardsList != null)
            {
                for (int i = 0; i < _currencyRewardsList.Count; i++)
                {
                    Destroy( _currencyRewardsList[i] );
                }
            }

            _currencyRewardsList = new List<CurrencyDisplay>();

            if (_giftReward != null)
            {
                Destroy(_giftReward);
                _giftReward = null;
            }

            if (RewardContainerTransform != null)
            {
                for (int i = RewardContainerTransform.childCount - 1; i >= 0; --i)
                {
                    var child = RewardContainerTransform.GetChild(i);
                    if (child)
                    {
                        Destroy(child.gameObject);
                    }
                }
            }

            if (videoCard)
            {
                Destroy(videoCard.gameObject);
            }
            
            _rewardsToDisplay = null;
            previouslyDisplayedReward = null;
            allPreviewed = false;
            ignoreVideoSpawnedSignal = false;
            _chestOpened = false;
            waitingForChestOpening = false;
        }
        
        /// <summary>
        /// Reuses pooled currency displays by moving each back under the preview container at its
        /// origin, then instantiates inactive copies until the pool holds at least
        /// currencyRewardAmount. The pool never shrinks; SetRewards deactivates the surplus. Throws
        /// if the prefab lacks a CurrencyDisplay.
        /// </summary>
        private void PrepareCurrencyRewards(int currencyRewardAmount)
        {
            for (int i = 0; i < _currencyRewardsList.Count; i++)
            {
                Transform trans = _currencyRewardsList[i].transform;
                trans.SetParent(RewardPreviewContainerTransform, false);
                trans.localPosition = Vector3.zero;
            }

            while (_currencyRewardsList.Count < currencyRewardAmount)
            {
                var rewardGameObject = Instantiate(CurrencyRewardDisplayPrefab, RewardPreviewContainerTransform);
                rewardGameObject.SetActive(false);
                var currencyDisplay  = rewardGameObject.GetComponent<CurrencyDisplay>();
                if (currencyDisplay != null)
                {
                    _currencyRewardsList.Add(currencyDisplay);
                }
                else
                {
                    Debug.LogError("[CardRewardsDisplay] CurrencyRewardDisplayPrefab does not contain currencyDisplay");
                    throw new Exception("[CardRewardsDisplay] CurrencyRewardDisplayPrefab does not contain currencyDisplay");
                }

                RectTransform rectTransform = rewardGameObject.transform as RectTransform;

                if (rectTransform != null)
                {
                    rectTransform.localPosition = Vector3.zero;

                    // Moves the new display just ahead of the container's previous last child:
                    // with children [A, B, V] the new X lands at index 2, giving [A, B, X, V].
                    if (RewardPreviewContainerTransform.childCount > 1)
                    {
                        rectTransform.SetSiblingIndex(RewardPreviewContainerTransform.childCount - 2);
                    }
                }
            }
        }

        /// <summary>
        /// Same pooling as PrepareCurrencyRewards, for RewardedCardController instances; throws if
        /// the prefab lacks that component.
        /// </summary>
        private void PrepareCardRewards(int cardRewardAmount)
        {
            for (int i = 0; i < _cardRewardsList.Count; i++)
            {
                Transform trans = _cardRewardsList[i].transform;
                trans.SetParent(RewardPreviewContainerTransform, false);
                trans.localPosition = Vector3.zero;
            }

            while (_cardRewardsList.Count < cardRewardAmount)
            {
                var rewardGameObject = Instantiate(CardRewardDisplayPrefab, RewardPreviewContainerTransform);
                rewardGameObject.SetActive(false);

                var controller = rewardGameObject.GetComponent<RewardedCardController>();
                if (controller != null)
                {
                    _cardRewardsList.Add(controller);
                }
                else
                {
                    Debug.LogError("[CardRewardsDisplay] CardRewardDisplayPrefab does not contain RewardedCardController");
                    throw new Exception("[CardRewardsDisplay] CardRewardDisplayPrefab does not contain RewardedCardController");
                }

                RectTransform rectTransform = rewardGameObject.transform as RectTransform;

                if (rectTransform != null)
                {
                    rectTransform.localPosition = Vector3.zero;
                    // Places the n-th created card at sibling index n-1, so newly created cards
                    // line up at the front of the container in creation order.
                    rectTransform.SetSiblingIndex(_cardRewardsList.Count - 1);
                }
            }
        }

        /// <summary>
        /// Keeps at most one gift display: an existing one is reused and given the new amount even
        /// when it is zero; otherwise one is created only for a positive amount with a prefab
        /// assigned. The amount is shown as coins in both paths.
        /// </summary>
        private void PrepareGiftReward(int giftRewardAmount)
        {
            if (_giftReward != null)
            {
                _giftReward.gameObject.SetActive(false);
                _giftReward.transform.SetParent(RewardPreviewContainerTransform, false);
                _giftReward.transform.localPosition = Vector3.zero;
                _giftReward.CurrencyDisplay.SetCurrency(CurrencyID.Coins, giftRewardAmount);
                return;
            }

            if (giftRewardAmount <= 0 || GiftRewardDisplayPrefab == null)
            {
                return;
            }

            var rewardGameObject = Instantiate(GiftRewardDisplayPrefab, RewardPreviewContainerTransform);
            rewardGameObject.SetActive(false);
            _giftReward = rewardGameObject.GetComponent<RewardVideoGiftCard>();
            if (_giftReward.CurrencyDisplay)
            {
                _giftReward.CurrencyDisplay.SetCurrency(CurrencyID.Coins, giftRewardAmount);
            }

            RectTransform rectTransform = rewardGameObject.transform as RectTransform;

            if (rectTransform != null)
            {
                rectTransform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// Call before SetRewards: the stored chest decides there whether a coin reward's
        /// AfterLevelVideoReward is activated, and also supplies the opened and closed sprites.
        /// </summary>
        public void SetChest(Chest chest)
        {
            showedChest = chest;
            SetChestSprites(chest.ChestOpenedIcon, chest.ChestClosedIcon);
        }

        /// <summary>
        /// A null sprite or missing image leaves the current sprite unchanged.
        /// </summary>
        private void SetChestSprites(Sprite openedChest, Sprite closedChest)
        {
            if (ChestOpenedImage != null && openedChest != null)
            {
                ChestOpenedImage.sprite = openedChest;
            }

            if (ChestClosedImage != null && closedChest != null)
            {
                ChestClosedImage.sprite = closedChest;
            }
        }

        /// <summary>
        /// Builds the reveal queue and returns its length; throws if either display prefab is
        /// missing. Resets the flow flags and the chest animator parameters and fires Restart.
        /// Example: 3 cards, 2 currencies and an activatable gift give a queue of 6, and the
        /// counter shows 6 because nothing is revealed yet.
        /// </summary>
        public int SetRewards(List<CurrencyAmount> currencyRewards, List<CardAmount> cardRewards, int giftValue = 0)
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

            var rewardsToDisplay = new List<GameObject>();
            _rewardsToDisplay = null;
            previouslyDisplayedReward = null;
            allPreviewed = false;
            ignoreVideoSpawnedSignal = false;
            _chestOpened = false;
            waitingForChestOpening = false;
            
            ChestAnimator.SetBool("open", false);
            ChestAnimator.SetBool("empty", false);
            ChestAnimator.ResetTrigger("tap");
            ChestAnimator.SetTrigger("Restart");
            
            // ---------------
            // Card rewards
            // ---------------

            if (cardRewards != null)
            {
                PrepareCardRewards(cardRewards.Count);

                // Shuffle rewards
                var currencyShuffled = cardRewards.OrderBy(a => UnityEngine.Random.Range(0f, 1f)).ToList();

                for (int i = 0; i < _cardRewardsList.Count; i++)
                {
                    RewardedCardController rewardedCard = _cardRewardsList[i];

                    // Pool entries beyond the reward count stay inactive and out of the queue.
                    if (i < cardRewards.Count)
                    {
                        CardAmount reward = currencyShuffled[i];

                        rewardedCard.LinkCard(reward.CardID);
                        rewardedCard.SetNumOfRewardedCards(reward.Value);
                        rewardedCard.SetProgressBar();

                        rewardedCard.gameObject.SetActive(false);
                        rewardsToDisplay.Add(rewardedCard.gameObject);
                    }
                    else
                    {
                        rewardedCard.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                for (int i = 0; i < _cardRewardsList.Count; i++)
                {
                    _cardRewardsList[i].gameObject.SetActive(false);
                }
            }

            // -------------------
            // Currency rewards
            // -------------------

            if (currencyRewards != null)
            {
                PrepareCurrencyRewards(currencyRewards.Count);

                for (int i = 0; i < _currencyRewardsList.Count; i++)
                {
                    CurrencyDisplay currencyDisplay = _currencyRewardsList[i];
                    if (i < currencyRewards.Count)
                    {
                        currencyDisplay.SetCurrency(currencyRewards[i]);

                        currencyDisplay.gameObject.SetActive(false);
                        rewardsToDisplay.Add(currencyDisplay.gameObject);
                        var afterLevelReward = currencyDisplay.gameObject.GetComponent<AfterLevelVideoReward>();
                        if (afterLevelReward)
                        {
                            // The video offer is activated only for a coin reward from a Wooden or
                            // Bronze chest, after all tutorials have played and once total matches
                            // reach the configured threshold; otherwise auto activation is turned
                            // off and the video button hidden.
                            if (showedChest && GlobalData.HintsData.SoftCheckAllTutorialsPlayed &&
                                (showedChest.ChestID == ChestID.Wooden || showedChest.ChestID == ChestID.Bronze) &&
                                currencyRewards[i].ID == CurrencyID.Coins &&
                                GlobalData.ApplicationDataLoaded.NumMatchesBeforeShowDouble <= GlobalData.StatsData.MatchesPlayedTotal)
                            {
                                afterLevelReward.CurrencyDisplay = currencyDisplay;
                                afterLevelReward.ActivateIfReady(true);
                            }
                            else
                            {
                                afterLevelReward.AutoActivateSelfAllowed = false;
                                if (afterLevelReward.VideoButton)
                                {
                                    afterLevelReward.VideoButton.gameObject.SetActive(false);   
                                }
                            }
                            
                        }
                    }
                    else
                    {
                        currencyDisplay.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                for (int i = 0; i < _currencyRewardsList.Count; i++)
                {
                    _currencyRewardsList[i].gameObject.SetActive(false);
                }
            }
            
            //----------------------
            // Gift Reward
            //----------------------
            if (giftValue > 0|| _giftReward != null)
            {
                PrepareGiftReward(giftValue);
                if (_giftReward.CanBeActivated())
                {
                    rewardsToDisplay.Add(_giftReward.gameObject);
                }
            }

            if (OpenChestVideoReward != null)
            {
                // Puts the open-chest video offer after its siblings, which in Unity UI draws it
                // on top of them.
                OpenChestVideoReward.transform.SetAsLastSibling();
            }
            
            _rewardsToDisplay = rewardsToDisplay.ToArray();
            // A fresh summary list; the previous list's objects are no longer tracked here.
            _rewardsToSummarize = new List<GameObject>();

            // -------------------
            // Counter text
            // -------------------

            if (CounterGameObject != null && GetHiddenCardsCount() > 0)
            {
                CounterGameObject.SetActive(true);
            }

            if (CounterText != null)
            {
                CounterText.text = GetHiddenCardsCount().ToString();
            }

            return _rewardsToDisplay != null ? _rewardsToDisplay.Length: 0;
        }

        /// <summary>
        /// Reveals the first queued reward that is neither summarized nor active, first moving the
        /// currently shown one into RewardContainerTransform and the summary list. Returns how many
        /// queue entries come after the revealed one: with 5 rewards, revealing index 0 returns 4
        /// and index 4 returns 0. With no candidate the loop ends at Length and the result is -1;
        /// OnChestClick calls this only when GetHiddenCardsCount, which applies the same test, is
        /// positive.
        /// </summary>
        private int AnimateOneReward()
        {
            if (_rewardsToDisplay == null || _rewardsToDisplay.Length == 0)
            {
                return 0;
            }

            int i;
            for (i = 0; i < _rewardsToDisplay.Length; i++)
            {
                GameObject cardToDisplay = _rewardsToDisplay[i];

                if (_rewardsToSummarize.Contains(cardToDisplay) || cardToDisplay.activeSelf)
                {
                    continue;
                }

                if (previouslyDisplayedReward)
                {
                    previouslyDisplayedReward.SetActive(false);
                    previouslyDisplayedReward.transform.SetParent(RewardContainerTransform, false);
                    _rewardsToSummarize.Add(previouslyDisplayedReward);
                }
                
                cardToDisplay.SetActive( true );
                // As last sibling the revealed reward draws on top of the others in its container.
                cardToDisplay.transform.SetAsLastSibling();
                previouslyDisplayedReward = cardToDisplay;

                // Gift cards report what they spawn through OnRewardCardSpawned, which feeds
                // OnVideoRewardSpawned.
                videoCard = cardToDisplay.GetComponent<RewardVideoGiftCard>();
                if (videoCard != null)
                {
                    videoCard.OnRewardCardSpawned.AddListener(OnVideoRewardSpawned);
                }
                break;
            }

            int retval = _rewardsToDisplay.Length - i - 1;
            return retval;
        }

        /// <summary>
        /// Counts rewards from the first inactive, unsummarized one to the end. The loop stops at the first
        /// hidden reward, so any that were hidden earlier but come after it still count. Throws if
        /// SetRewards has not run yet.
        /// </summary>
        public int GetHiddenCardsCount()
        {
            int i;
            for (i = 0; i < _rewardsToDisplay.Length; i++)
            {
                GameObject cardToDisplay = _rewardsToDisplay[i];

                if ( !cardToDisplay.activeSelf && !_rewardsToSummarize.Contains(cardToDisplay) )
                {
                    break;
                }
            }

            int retval = _rewardsToDisplay.Length - i;
            return retval;
        }

        /// <summary>
        /// Chest animator's opened event: lifts the tap block and replays a tap one frame later,
        /// which reveals the first reward because _chestOpened is already set.
        /// </summary>
        private void OnChestAnimationOpened()
        {
            waitingForChestOpening = false;
            StartCoroutine(OnChestAnimationOpenedDelayed());
           
        }

        private IEnumerator OnChestAnimationOpenedDelayed()
        {
            // Waits one frame so the tap runs in the coroutine instead of inside the event
            // callback.
            yield return null;
            OnChestClick();
        }

        /// <summary>
        /// Recorded even when ignored so OnHideView can destroy it. Otherwise the spawned object
        /// joins the summary list last and the summary starts at once, even if rewards are still
        /// hidden.
        /// </summary>
        private void OnVideoRewardSpawned(GameObject reward)
        {
            _spawnedReward = reward;
            
            if (ignoreVideoSpawnedSignal)
            {
                return;
            }
            reward.transform.SetParent(RewardContainerTransform, false);
            reward.SetActive(false);
            _rewardsToSummarize.Add(reward);
            ChestInteractable = false;
            ignoreVideoSpawnedSignal = true;
            SummarizeCards();
        }
        
        /// <summary>
        /// Replays the summary list in order: each item is activated, its animator switched to
        /// summary with any tap speed-up undone, and SummarizationCardDelay seconds pass before the
        /// next. The last item sets the chest animator to empty, dispatches OnAnimationDoneSignal
        /// and disables the chest. An empty list finishes without dispatching.
        /// </summary>
        private IEnumerator Summarize()
        {
            foreach (var reward in _rewardsToSummarize)
            {
                reward.SetActive(true);
                var anim = reward.GetComponent<Animator>();
                if (anim)
                {
                    anim.SetBool("summary", true);
                    anim.speed = 1f;
                }

                // IndexOf returns the first match, so detecting the last item relies on each
                // object appearing once in the list.
                if (_rewardsToSummarize.IndexOf(reward) == _rewardsToSummarize.Count - 1)
                {
                    ChestAnimator.SetBool("empty", true);
                    _onAnimationDoneSignal.Dispatch();
                    ChestInteractable = false;
                    yield return null;
                    
                }
                else
                {
                    yield return new WaitForSeconds(SummarizationCardDelay);
                }
                
              
            }
        }
        
        private void SummarizeCards()
        {
            // The string form needs the coroutine method to keep the exact name Summarize.
            StartCoroutine("Summarize");
        }
        
        /// <summary>
        /// Handles every chest tap and the replay after the opening animation. In order it ignores
        /// taps while the chest opens, speeds up a reward still animating, starts the summary once
        /// everything is seen, opens the chest on the first tap, reveals the next reward on later
        /// taps, and when nothing is hidden offers the video reward and disables the chest.
        /// </summary>
        private void OnChestClick()
        {
            
            if (waitingForChestOpening)
            {
                return;
            }
           
            if (previouslyDisplayedReward)
            {
                var animator = previouslyDisplayedReward.GetComponent<Animator>();
                if (animator)
                {
                    AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
                    // A tap during a reward's animation speeds it up instead of advancing. Speed
                    // follows normalized time: at 0.5 with a cap of 10, Lerp(1, 10, 0.5) gives
                    // 5.5. Lerp clamps at 1, so the cap is reached exactly, the speed test then
                    // fails and the next tap falls through.
                    if (!state.IsName("Finished") && animator.speed < MaxSpeedUpAnimationSpeed)
                    {
                        animator.speed = Mathf.Lerp(1f, MaxSpeedUpAnimationSpeed, state.normalizedTime);
                        return;
                    }
                }
            }

            // Show summary
            if (allPreviewed && previouslyDisplayedReward)
            {
                previouslyDisplayedReward.transform.SetParent(RewardContainerTransform, false);
                previouslyDisplayedReward.SetActive(false);
                _rewardsToSummarize.Add(previouslyDisplayedReward);
                ChestInteractable = false;
                ignoreVideoSpawnedSignal = true;
                SummarizeCards();
                return;
            }

            if (ChestAnimator != null)
            {
                ChestAnimator.SetBool("open", true);
            }

            int hiddenCardsCount = GetHiddenCardsCount();
            if (hiddenCardsCount > 0)
            {
                // First tap with something hidden only plays the opening sound and waits for the
                // animator's opened event, so the chest opens before the first reward appears.
                if (!_chestOpened)
                {
                    SoundManager.PlaySFX(SoundModel.Instance.EffectChestOpened, false);
                    _chestOpened = true;
                    waitingForChestOpening = true;
                    return;
                }
                
                SoundManager.PlaySFX(SoundModel.Instance.RandomCardFlip, false);
                ChestAnimator.SetTrigger("tap");
               
                hiddenCardsCount = AnimateOneReward();
				
                if ( CounterText != null )
                {
                    CounterText.text = hiddenCardsCount.ToString();
                }

                // Last reward revealed: if an open-chest video offer can still be activated,
                // allPreviewed stays false so the next tap takes the branch below and offers it;
                // otherwise the next tap starts the summary.
                if ( hiddenCardsCount == 0 )
                {
                    if (!OpenChestVideoReward || !OpenChestVideoReward.CanBeActivated())
                    {
                        if (CounterGameObject != null)
                        {
                            CounterGameObject.SetActive(false);
                        }
                    
                        allPreviewed = true;
                    }
                    
                    
                }
            }
            else
            {
                // Nothing hidden, either because the queue was empty or every reward is revealed:
                // offer the video reward if ready, disable the chest and mark everything
                // previewed.
                if (OpenChestVideoReward)
                {
                    OpenChestVideoReward.ActivateIfReady(true);
                }

                ChestInteractable = false;
                _chestOpened = false;
                
                if (CounterGameObject != null)
                {
                    CounterGameObject.SetActive(false);
                }
            
                allPreviewed = true;
            }
        }
    }
}
