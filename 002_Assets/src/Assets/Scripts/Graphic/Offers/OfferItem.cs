/*
 * Displays one reward entry of an offer. InitializeItem records the reward type for every reward,
 * but only currency rewards get their sprite, amount text, colors and icon filled in. Other types
 * leave the visuals unchanged.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.Rewarding;
using Assets.Scripts.Core.Dough.View;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Offers
{
    public class OfferItem : MonoBehaviour
    {
        public Color RegularColor = Color.white;
        public Color DiamondsColor = Color.cyan;
        public Color CoinsColor = Color.yellow;

        [Space(5)] 
        
        public CurrencyAmount Currency;
        public Image MainImage;
        public Image Background;
        public TextMeshProUGUI TextLabel;
        public GameObject StarsObject;
        public CurrencyIconDisplay CurrencyIcon;

        public RewardType.ID ItemRewardType;

        public void InitializeItem(Reward reward)
        {
            ItemRewardType = reward.RewardType;
            if (ItemRewardType == RewardType.ID.Currency)
                InitializeCurrencyReward(reward);
        }

        private void InitializeCurrencyReward(Reward reward)
        {
            Currency = reward.CurrencyAmount;
            MainImage.sprite = reward.RewardSprite;
            // Shows the amount with a leading plus. A reward of 50 reads "+50".
            TextLabel.text = "+" + Currency.Value;

            // Diamonds get DiamondsColor, and any other currency takes CoinsColor.
            TextLabel.color = Currency.ID == CurrencyID.Diamonds ? DiamondsColor : CoinsColor;

            if (Background)
                Background.color = reward.BackgroundColor;
            
            // Stars are always hidden for currency rewards. MainImage, TextLabel and StarsObject
            // must be assigned, unlike the optional Background and CurrencyIcon.
            StarsObject.SetActive(false);

            if (CurrencyIcon != null)
            {
                CurrencyIcon.gameObject.SetActive(true);
                CurrencyIcon.SetCurrency(Currency.ID);
            }
        }
    }
}
