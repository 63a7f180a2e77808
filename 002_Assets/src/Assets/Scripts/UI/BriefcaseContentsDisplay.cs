/*
 * Displays what a briefcase reward contains: coins, then common, rare and epic cards. Each entry
 * shows a single amount or a "min-max" range and is hidden when both values are zero or less.
 * InitializeFromConditionalReward takes the ranges from CountRewards and then calls
 * UpdateLeagueLocks. That method shows a rare or epic badge when the earliest arena offering that
 * rarity is beyond the player's current season.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using DorlaVia.Utils;
using Assets.Scripts.Data.ConditionalReward;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Utils;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class BriefcaseContentsDisplay : MonoBehaviour
    {
        [SerializeField] private GameObject Coins;
        [SerializeField] private GameObject Common;
        [SerializeField] private GameObject Rare;
        [SerializeField] private GameObject Epic;

        [SerializeField] private TextMeshProUGUI CoinsAmount;
        [SerializeField] private TextMeshProUGUI CommonAmount;
        [SerializeField] private TextMeshProUGUI RareAmount;
        [SerializeField] private TextMeshProUGUI EpicAmount;

        [SerializeField] private GameObject LeagueLockRareObj;
        [SerializeField] private TextMeshProUGUI LeagueLockRareTxt;
        [SerializeField] private GameObject LeagueLockEpicObj;
        [SerializeField] private TextMeshProUGUI LeagueLockEpicTxt;

        public void InitializeFromConditionalReward(ConditionalRewardLevel3 reward)
        {
            var amounts = reward.CountRewards();
            SetCoins(amounts.Coins.Min, amounts.Coins.Max);
            SetCommon(amounts.CommonCards.Min, amounts.CommonCards.Max);
            SetRare(amounts.RareCards.Min, amounts.RareCards.Max);
            SetEpic(amounts.EpicCards.Min, amounts.EpicCards.Max);
            UpdateLeagueLocks();
        }

        /// <summary>
        /// max defaults to 0, so a call with one value shows just that amount.
        /// </summary>
        public void SetCoins(long min, long max = 0) { SetItem(Coins, CoinsAmount, min, max); }
        public void SetCommon(int amount, int max = 0) { SetItem(Common, CommonAmount, amount, max); }
        public void SetRare(int amount, int max = 0) { SetItem(Rare, RareAmount, amount, max); }
        public void SetEpic(int amount, int max = 0) { SetItem(Epic, EpicAmount, amount, max); }

        private void SetItem(GameObject display, TextMeshProUGUI text, long amount, long maxAmount = 0)
        {
            // An entry is hidden only when both values are zero or less; for example, min 0 and
            // max 3 still shows "0-3".
            if (amount <= 0 && maxAmount <= 0)
            {
                display.SetActive(false);
                return;
            }

            display.SetActive(true);
            // A range appears only when max exceeds amount: (2, 5) shows "2-5", while (5, 5) and
            // (5, 0) both show "5".
            text.text = amount + (maxAmount > amount ? "-" + maxAmount : string.Empty);
        }

        private void UpdateLeagueLocks()
        {
            // Both badges are reset on every call; the early return below leaves them hidden.
            LeagueLockEpicObj.SetActive(false);
            LeagueLockRareObj.SetActive(false);

            var cardPresets = Singleton<LeveledCardPresets>.Instance.CardDefinitions;
            if (cardPresets == null || cardPresets.Length < 1)
            {
                return;
            }

            // These start at int.MaxValue and keep the smallest AvailableFromArena found for each
            // rarity.
            var lowestArenaRare = int.MaxValue;
            var lowestArenaEpic = int.MaxValue;

            foreach (var arena in cardPresets)
            {
                if (arena.Rarity == PlayerRarityTag.Rare)
                {
                    lowestArenaRare = Mathf.Min(arena.AvailableFromArena, lowestArenaRare);
                }
                else if (arena.Rarity == PlayerRarityTag.Epic)
                {
                    lowestArenaEpic = Mathf.Min(arena.AvailableFromArena, lowestArenaEpic);
                }
            }

            // Adding 1 makes the season index count from 1. Example: index 2 gives 3, so a rare
            // card first available from arena 4 shows the rare badge with "4", while arena 3 shows
            // no badge.
            var currentSeasonIndex = ACampaignsManager.MainManager.GetSeasonIndex(ACampaignsManager.MainManager.GetLastUnlockedSeasonID()) + 1;

            if (lowestArenaRare > currentSeasonIndex)
            {
                LeagueLockRareObj.SetActive(true);
                LeagueLockRareTxt.text = lowestArenaRare.ToString();
            }

            if (lowestArenaEpic > currentSeasonIndex)
            {
                LeagueLockEpicObj.SetActive(true);
                LeagueLockEpicTxt.text = lowestArenaEpic.ToString();
            }
        }
    }
}
