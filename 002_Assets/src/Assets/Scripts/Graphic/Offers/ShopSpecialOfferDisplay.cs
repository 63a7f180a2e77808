/*
 * Shows a reward pack's coin and diamond amounts as "+N" labels in the shop. SetReward keeps the
 * pack in _activeOffer and sends each reward to the label for its currency. Rewards in other
 * currencies are skipped, and so are labels that are not assigned.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.Rewarding;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic.Offers
{
    public class ShopSpecialOfferDisplay : MonoBehaviour
    {
        public TextMeshProUGUI CoinText;
        public TextMeshProUGUI DiamondsText;

        RewardPack _activeOffer;
        
        public void SetReward(RewardPack actualOffer)
        {
            // A null pack leaves the labels and the stored offer as they were.
            if(actualOffer == null) return;
            _activeOffer = actualOffer;
            for (int i = 0; i < actualOffer.Rewards.Length; i++)
            {
                Reward reward = actualOffer.Rewards[i];
                // If several rewards share a currency, the last one's value wins. For example, 500
                // coins shows as "+500".
                if (reward.CurrencyAmount.ID == CurrencyID.Coins)
                {
                    if (CoinText != null)
                    {
                        CoinText.text = "+" + reward.CurrencyAmount.Value;
                    }
                }
                else if(reward.CurrencyAmount.ID == CurrencyID.Diamonds)
                {
                    if (DiamondsText != null)
                    {
                        DiamondsText.text = "+" + reward.CurrencyAmount.Value;
                    }
                }
            }
        }
    }
}
