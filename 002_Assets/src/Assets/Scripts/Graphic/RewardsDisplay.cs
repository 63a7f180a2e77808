/*
 * Spawns one currency display per reward inside a container, one after another with a real-time
 * delay. It also credits rewards to the shared currency store through a separate call. ShowRewards
 * is a coroutine that fills _rewardsList. DeleteRewards destroys the displays held in that list
 * and sets it to null, so calling it before the next ShowRewards keeps earlier displays from
 * piling up. ApplyRewards does not touch the visuals, so showing and crediting are independent
 * calls the caller must both make.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using UnityEngine;

namespace Assets.Scripts.Graphic
{
    public class RewardsDisplay : MonoBehaviour
    {
        public GameObject RewardDisplayPrefab;
        public RectTransform RewardContainerTransform;

        /// <summary>
        /// Filled by ShowRewards and set to null by DeleteRewards; null means no displays are
        /// tracked.
        /// </summary>
        public List<CurrencyDisplay> _rewardsList;

        /// <summary>
        /// Seconds of unscaled time waited between spawns, and once more after the last spawn, so a
        /// paused timeScale does not stall the sequence.
        /// </summary>
        public float DelayBetweenRewards = 0.7f;

        private void Start()
        {
        }

        private void Update()
        {
        }

        public void DeleteRewards()
        {
            if (_rewardsList == null)
            {
                return;
            }
            for (int i = 0; i < _rewardsList.Count; i++)
            {
                Destroy(_rewardsList[i].gameObject);
            }

            _rewardsList = null;
        }

        /// <summary>
        /// Adds each reward to the shared Currency instance in list order; the list itself is not
        /// null-checked.
        /// </summary>
        public void ApplyRewards(List<CurrencyAmount> rewards)
        {
            for (int i = 0; i < rewards.Count; i++)
            {
                CurrencyAmount reward = rewards[i];
                Currency.Instance.AddCurrency(reward);
            }
        }

        public IEnumerator ShowRewards(List<CurrencyAmount> rewards)
        {
            if(RewardDisplayPrefab == null)
            {
                Debug.LogError("[RewardsDisplay] RewardDisplayPrefab is null");
                yield break;
            }

            // A new list replaces the old reference without destroying earlier displays, which is
            // left to DeleteRewards.
            _rewardsList = new List<CurrencyDisplay>();
            int addedRewardIndex = 0;
            // Progress is counted by displays added. With three rewards, the waits fall before the
            // second and third spawns plus one final wait: 0.7 s each by default, about 2.1 s in
            // all.
            while (_rewardsList.Count < rewards.Count)
            {
                if (addedRewardIndex > 0)
                {
                    yield return new WaitForSecondsRealtime(DelayBetweenRewards);
                }

                GameObject rewardDisplayObj =
                    Instantiate(RewardDisplayPrefab);
                CurrencyDisplay currencyDisplay = rewardDisplayObj.GetComponent<CurrencyDisplay>();

                if (currencyDisplay != null)
                {
                    _rewardsList.Add(currencyDisplay);
                }
                else
                {
                    Debug.LogError("[RewardsDisplay] RewardDisplayPrefab does not contain currencyDisplay");
                }

                // SetParent with worldPositionStays false keeps the prefab's local layout so the
                // container places it; an object without a RectTransform stays where Instantiate
                // put it.
                if (rewardDisplayObj.transform is RectTransform rectTransform)
                {
                    rectTransform.SetParent(RewardContainerTransform, false);
                }

                // Fills the most recently added display with the reward at the same index.
                _rewardsList[_rewardsList.Count - 1].SetCurrency(rewards[addedRewardIndex]);
                addedRewardIndex++;
            }
            yield return new WaitForSecondsRealtime(DelayBetweenRewards);
        }
    }
}
