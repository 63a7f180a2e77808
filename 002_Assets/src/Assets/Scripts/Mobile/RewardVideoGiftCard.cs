/*
 * Turns a rewarded-video button into a one-shot gift card. After the video pays out, it credits
 * the currency shown on its CurrencyDisplay and spawns a card showing that reward beside itself.
 * It announces the spawned card through OnRewardCardSpawned, then hides itself. The hide flag and
 * the base class's _rewarded and _rewardPending fields decide whether the card may show at all.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Utils.Firebase;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Mobile
{
    public class RewardVideoGiftCard : VideoRewardButton
    {
        public bool hide;
        public GameObject CurrencyRewardCardPrefab;
        public GameObject[] HideOnClicked;

        private readonly Signal<GameObject> _onRewardCardSpawned = new Signal<GameObject>();

        public Signal<GameObject> OnRewardCardSpawned
        {
            get { return _onRewardCardSpawned; }
        }

        protected override void OnEnable()
        {
            // This runs before base.OnEnable so that a card that cannot be offered is switched off
            // first; a pending reward keeps it visible so OnRewarded can still finish.
            if (!CanBeActivated() && !_rewardPending)
            {
                gameObject.SetActive(false);
            }

            base.OnEnable();
        }


        public override bool CanBeActivated()
        {
            // Once rewarded, or while hide is set, the card is not offered, whatever the base
            // class decides.
            if (_rewarded || hide)
            {
                return false;
            }

            return base.CanBeActivated();
        }

        /// <summary>
        /// Hides the HideOnClicked objects and locks the button whether or not the base accepted
        /// the click, then passes the base result on.
        /// </summary>
        protected override bool OnVideoClicked()
        {
            bool canBeClicked = base.OnVideoClicked();

            if (HideOnClicked != null)
            {
                for (var i = 0; i < HideOnClicked.Length; i++)
                {
                    HideOnClicked[i].SetActive(false);
                }
            }

            if (VideoButton != null)
            {
                VideoButton.interactable = false;
            }

            return canBeClicked;
        }

        protected override void OnRewarded()
        {
            base.OnRewarded();

            if (CurrencyDisplay)
            {
                //create new panel with rewarded currency
                Currency.Instance.AddCurrency(CurrencyDisplay.CurrentCurrencyID, CurrencyDisplay.Amount);

                // The currency is already credited above, so a missing prefab loses only the
                // visual card, not the reward.
                if (CurrencyRewardCardPrefab != null)
                {
                    GameObject currentCurrencyRewardCard =
                        Instantiate(CurrencyRewardCardPrefab, transform.parent, false);
                    currentCurrencyRewardCard.transform.localScale = transform.localScale;
                    CurrencyDisplay currencyDisplay = currentCurrencyRewardCard.GetComponent<CurrencyDisplay>();

                    currencyDisplay.SetCurrency(CurrencyDisplay.CurrentCurrencyID, CurrencyDisplay.Amount);
                    _onRewardCardSpawned.Dispatch(currentCurrencyRewardCard);

                    AfterLevelVideoReward afterLevelVideoReward =
                        currentCurrencyRewardCard.GetComponent<AfterLevelVideoReward>();
                    // A spawned card that carries AfterLevelVideoReward gets its video button
                    // hidden and that component disabled, so it only displays the amount.
                    if (afterLevelVideoReward != null)
                    {
                        if (afterLevelVideoReward.VideoButton != null)
                        {
                            afterLevelVideoReward.VideoButton.gameObject.SetActive(false);
                        }

                        afterLevelVideoReward.enabled = false;
                    }
                }
                else
                {
                    Debug.LogError("No CurrencyRewardCardPrefab");
                }
            }
            else
            {
                Debug.LogError("No CurrencyDisplay");
            }

            FirebaseManager.LogVideoAdWatch(FirebaseManager.VideoAdWatchContext.RewardedChestGift);
            // The card stays active only while another reward is pending.
            if (!_rewardPending)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
