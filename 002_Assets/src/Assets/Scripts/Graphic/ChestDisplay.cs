/*
 * Fills a chest preview panel for a chest ID. It looks up the chest, sets its localized title and
 * closed icon, and shows one row per card rarity with the count range the chest's reward can
 * yield. Rows with nothing to give are hidden.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Data.ConditionalReward;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Utils;
using I2.Loc;
using DorlaVia.I2Utils;
using TMPro;
using UnityEngine;
 using UnityEngine.UI;

namespace Assets.Scripts.Graphic
{
    public class ChestDisplay : MonoBehaviour
    {
        public Localize ChestTitle;
        public I2TermSelector WoodenChestTerm;
        public I2TermSelector SilverChestTerm;
        public I2TermSelector GoldChestTerm;
        public I2TermSelector DiamondChestTerm;
        public I2TermSelector LegendaryChestTerm;
        
        [Space(5)]
        public Image ChestImage;

        public GameObject CommonCardsObj;
        public TextMeshProUGUI CommonCardsText;
        
        public GameObject RareCardsObj;
        public TextMeshProUGUI RareCardsText;
        
        public GameObject EpicCardsObj;
        public TextMeshProUGUI EpicCardsText;
        
        public GameObject LegendaryCardsObj;
        public TextMeshProUGUI LegendaryCardsText;

        /// <summary>
        /// When the lookup returns null, nothing changes and earlier values stay on screen. The
        /// title and image are optional here, but the rarity rows and texts are used without
        /// checks.
        /// </summary>
        public void SetChest(ChestID offerChest)
        {
            Chest chest = SoccerCurrency.SoccerInstance.GetChest(offerChest);
            if (chest != null)
            {
                if (ChestTitle)
                {
                    SetChestTitle(chest);
                }

                if (ChestImage)
                {
                    ChestImage.sprite = chest.ChestClosedIcon;
                }

                SetRewardsAmount(chest.ConditionalReward);
            }
        }

        private void SetChestTitle(Chest chest)
        {
            ChestTitle.Term = chest.NameTerm.Term;
        }

        /// <summary>
        /// CountRewards yields a minimum and a maximum per rarity, and each pair is passed on as
        /// amount and max.
        /// </summary>
        private void SetRewardsAmount(ConditionalRewardLevel3 reward)
        {
            ConditionalRewardExtensions.Amounts rewardAmounts = reward.CountRewards();

            SetCommon(rewardAmounts.CommonCards.Min, rewardAmounts.CommonCards.Max);
            SetRare(rewardAmounts.RareCards.Min, rewardAmounts.RareCards.Max);
            SetEpic(rewardAmounts.EpicCards.Min, rewardAmounts.EpicCards.Max);
            SetLegendary(rewardAmounts.LegendaryCards.Min, rewardAmounts.LegendaryCards.Max);
        }

        /// <summary>
        /// Callers can show a single value by leaving max at its default of 0, which SetItem treats
        /// as no range.
        /// </summary>
        public void SetCommon(int amount, int max = 0)
        {
            SetItem(CommonCardsObj, CommonCardsText, amount, max);
        }

        public void SetRare(int amount, int max = 0)
        {
            SetItem(RareCardsObj, RareCardsText, amount, max);
        }

        public void SetEpic(int amount, int max = 0)
        {
            SetItem(EpicCardsObj, EpicCardsText, amount, max);
        }

        public void SetLegendary(int amount, int max = 0)
        {
            SetItem(LegendaryCardsObj, LegendaryCardsText, amount, max);
        }

        /// <summary>
        /// Hides the row when both values are zero or less, and shows a range only when max is
        /// larger. For example, 3 and 5 show "3-5", 4 and 4 or 4 and 0 show "4", and 0 and 2 show
        /// "0-2".
        /// </summary>
        private void SetItem(GameObject display, TextMeshProUGUI text, long amount, long maxAmount = 0)
        {
            if (amount <= 0 && maxAmount <= 0)
            {
                display.SetActive(false);
                return;
            }
            display.SetActive(true);
            text.text = amount.ToString() + (maxAmount > amount ? "-" + maxAmount.ToString() : string.Empty);
        }
    }
}
