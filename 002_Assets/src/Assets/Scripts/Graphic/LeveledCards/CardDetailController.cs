using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Windows;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic.LeveledCards
{
    /// <summary>
    /// The card of the upgrade window, shown in full on a CardView at the level the window names:
    /// its name (or alternative name), avatar, background and stats. With the helpers on and the
    /// card below its max level, the gain of the next upgrade is shown beside health and attack.
    /// </summary>
    public class CardDetailController : MonoBehaviour
    {
        public CardView View;
        public TextMeshProUGUI HealthIncrease;
        public TextMeshProUGUI AttackIncrease;
        public Animator UpgradeAnimator;
        public string UpgradeTrigger = "Upgrade";
        public float UpgradeAnimationTime = 1f;

        public bool MaxLevel { get; set; }

        /// <summary>
        /// Hides the next-upgrade gains until a card is displayed with helpers.
        /// </summary>
        public void ResetShowLabels()
        {
            ShowIncrease(HealthIncrease, 0);
            ShowIncrease(AttackIncrease, 0);
        }

        public void DisplayCard(CardID cardID, int level, string altName, int selectedAbility,
            UpgradeCardController.UpgradeCardInfoWrapper info, bool showHelpers)
        {
            CardDefinition definition = Singleton<LeveledCardPresets>.Instance.GetCardDefinition(cardID);
            if (View == null || definition == null)
            {
                return;
            }

            if (View.AvatarController)
            {
                View.AvatarController.SetPlayer(definition.AvatarDefinition, selectedAbility);
            }

            if (View.CardBackground)
            {
                View.CardBackground.sprite = Singleton<LeveledCardPresets>.Instance.GetBackgroundSprite(definition);
            }

            if (View.Name)
            {
                View.Name.text = string.IsNullOrEmpty(altName) ? definition.GetLocalizedName() : altName;
            }

            if (View.LevelNumText)
            {
                View.LevelNumText.text = level.ToString();
            }

            CardUpgradeConstants.FighterLevelStats stats = CardUpgradeConstants.GetFighterLevelStats(cardID, level);
            SetStat(View.Health, stats.Health);
            SetStat(View.Attack, stats.Damage);
            SetStat(View.Initiative, definition.Initiative);
            SetStat(View.Armor, definition.Armor);
            SetStat(View.Shield, definition.Shield);
            SetStat(View.Spike, definition.Spike);
            SetStat(View.LifeDrain, definition.LifeDrain);
            SetStat(View.TauntBreak, definition.TauntBreak);

            if (showHelpers && !MaxLevel)
            {
                CardUpgradeConstants.FighterLevelStats next = CardUpgradeConstants.GetFighterLevelStats(cardID, level + 1);
                ShowIncrease(HealthIncrease, next.Health - stats.Health);
                ShowIncrease(AttackIncrease, next.Damage - stats.Damage);
            }
            else
            {
                ResetShowLabels();
            }
        }

        /// <summary>
        /// Plays the end of an upgrade and returns how long it lasts, in seconds.
        /// </summary>
        public float PlayUpgradeEndAnimation()
        {
            if (UpgradeAnimator)
            {
                UpgradeAnimator.SetTrigger(UpgradeTrigger);
            }

            return UpgradeAnimationTime;
        }

        private static void SetStat(CardDetailInfoDisplay display, int value)
        {
            if (display)
            {
                display.Set(value, false);
            }
        }

        private static void ShowIncrease(TextMeshProUGUI label, int increase)
        {
            if (label == null)
            {
                return;
            }

            label.gameObject.SetActive(increase > 0);
            label.text = "+" + increase;
        }
    }
}
