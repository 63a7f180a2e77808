using Assets.Scripts.Objects.LeveledCards;
using TMPro;

namespace Assets.Scripts.Graphic.LeveledCards
{
    /// <summary>
    /// A card shown as a reward: the card, how many copies were received, and the progress of the
    /// copies owned toward its next upgrade.
    /// </summary>
    public class RewardedCardController : SimpleCardControler
    {
        public TextMeshProUGUI NumOfCardsText;

        public void SetNumOfRewardedCards(int count)
        {
            if (NumOfCardsText)
            {
                NumOfCardsText.text = "x" + count;
            }
        }

        /// <summary>
        /// Reads the copies owned now, so rewards already credited show in the bar.
        /// </summary>
        public void SetProgressBar()
        {
            if (_card == null || View == null || View.ProgressBar == null)
            {
                return;
            }

            View.ProgressBar.SetupProgressBar(_card.Data.NumOfCardsOwned,
                CardUpgradeConstants.GetNeededCardsForLevelUpgrade(_card.Data.Level + 1));
        }
    }
}
