/*
 * Pre-match popup for a campaign level. OpenForLevel stores the level settings, fills in stars,
 * star requirements, level number, energy cost and opponent icons, then activates the object and
 * sets the animator's Open flag. StartMatch uses the stored settings. If there is enough energy it
 * spends it locally and starts the match, otherwise it opens an offer for the missing energy.
 * Close clears the settings so StartMatch does nothing until the window is reopened. Button
 * listeners are added on enable and removed on disable, so they are never added twice.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using Assets.Scripts.Grahic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.CampaignScreen
{
    public class BeforeCampaignWindow : MonoBehaviour
    {
        /// <summary>
        /// SetStars turns on the first N entries. For example, 2 unlocked stars shows indices 0 and
        /// 1.
        /// </summary>
        public GameObject[] StarDisplays = new GameObject[3];

        public StarRequirementDisplay FirstStarRequirementDisplay;
        public StarRequirementDisplay SecondStarRequirementDisplay;
        public StarRequirementDisplay ThirdStarRequirementDisplay;

        public TMPro.TextMeshProUGUI LevelNumber;

        public GameObject FrameHard;

        public GridLayoutGroup EnemiesGrid;

        /// <summary>
        /// Only this many opponents can be shown. Cards beyond the array length are not drawn.
        /// </summary>
        public CardIconDisplay[] OpponentCardIcons = new CardIconDisplay[8];

        private CampaignLevelSettings _currentLvlSettings;

        public TMPro.TextMeshProUGUI EnergyCostText;

        public Button StartMatchButton;
        public Button CloseButton;

        public Animator Animator;
        /// <summary>
        /// Hashed once so each SetBool avoids a string lookup.
        /// </summary>
        private readonly int _animatorHashOpen = Animator.StringToHash("Open");

        private void OnEnable()
        {
            if (StartMatchButton != null)
            {
                StartMatchButton.onClick.AddListener(StartMatch);
            }

            if (CloseButton != null)
            {
                CloseButton.onClick.AddListener(Close);
            }
        }

        private void OnDisable()
        {
            if (StartMatchButton != null)
            {
                StartMatchButton.onClick.RemoveListener(StartMatch);
            }

            if (CloseButton != null)
            {
                CloseButton.onClick.RemoveListener(Close);
            }
        }

        public void OpenForLevel(CampaignLevelSettings lvlSettings)
        {
            _currentLvlSettings = lvlSettings;

            var season = SoccerCampaignsManager.Instance.GetSoccerSeason(lvlSettings.SeasonID);
            var match = season.GetSoccerSeasonMatch(lvlSettings.MatchID);

            int numberOfUnlockedStars = match.GetNumberOfUnlockedStarsAtCurrentDifficulty();

            SetStars(numberOfUnlockedStars);

            SetRequirementDisplays(season.MatchStarsPreset, numberOfUnlockedStars);

            if (LevelNumber)
            {
                LevelNumber.text = match.LevelNumber.ToString();
            }

            if (FrameHard)
            {
                // The hard frame appears only for that exact match ID.
                FrameHard.SetActive(lvlSettings.MatchID == "_cmat5");
            }

            if (EnergyCostText)
            {
                EnergyCostText.text = lvlSettings.EnergyCost.ToString();
            }

            SetCardIcons();

            gameObject.SetActive(true);
            Animator.SetBool(_animatorHashOpen, true);
        }

        public void StartMatch()
        {
            if (_currentLvlSettings != null)
            {
                if (Currency.Instance.HasEnoughCurrency(CurrencyID.Energy, _currentLvlSettings.EnergyCost))
                {
                    Currency.Instance.SpendCurrencyLocal(CurrencyID.Energy, _currentLvlSettings.EnergyCost);
                    Currency.Instance.RefreshDisplayValue(CurrencyID.Energy);

                    // The window hides at once here, without the close animation Close uses.
                    gameObject.SetActive(false);

                    SoccerCampaignsManager.Instance.StartMatch(_currentLvlSettings);
                }
                else
                {
                    // The offer covers the gap up to the maximum. For example, a maximum of 30
                    // with 2 held offers 28, not just the cost.
                    Game.WindowMgr.OpenWindowOnRoot(WindowID.SingleOffer, new CurrencyAmount(CurrencyID.Energy, GlobalData.ApplicationDataLoaded.MaxEnergyPoints - Currency.Instance.GetCurrency(CurrencyID.Energy)));
                }
            }
        }

        public void Close()
        {
            _currentLvlSettings = null;
            Animator.SetBool(_animatorHashOpen, false);
        }

        private void SetStars(int stars)
        {
            for (int i = 0; i < StarDisplays.Length; i++)
            {
                StarDisplays[i].SetActive(i < stars);
            }
        }

        private void SetCardIcons()
        {
            // Sorted by quality score, highest first, so the strongest opponents fill the first
            // icons.
            var cards = _currentLvlSettings.OpponentTeam.OrderByDescending(c => LeveledCardPresets.Instance.GetQualityScoreAlt(c.CardID, c.Level)).ToArray();

            float scaleFactor = 1;
            // Fewer opponents get larger icons: 1–2 give 2, 3 gives 1.6, 4 gives 1.2, and zero or
            // five or more give 1.
            switch (cards.Length)
            {
                case 1:
                case 2:
                    scaleFactor = 2f;
                    break;
                case 3:
                    scaleFactor = 1.6f;
                    break;
                case 4:
                    scaleFactor = 1.2f;
                    break;
                default:
                    scaleFactor = 1f;
                    break;
            }

            for (int i = 0; i < OpponentCardIcons.Length; i++)
            {
                if (i < cards.Length)
                {
                    OpponentCardIcons[i].Initialize(cards[i].CardID, cards[i].Level, 0, scaleFactor);
                }
                else
                {
                    // Unused icons are reset to an undefined card at level -1 with no scaling.
                    OpponentCardIcons[i].Initialize(CardID.Undefined, -1, 0, 1);
                }
            }
            float cellSize = 114;

            if (EnemiesGrid)
            {
                // Only the cell width scales, as 114 × (scale − 0.1). For example, 3 cards give
                // 114 × 1.5 = 171, and the height stays as set.
                EnemiesGrid.cellSize = new Vector2(cellSize * (scaleFactor - 0.1f), EnemiesGrid.cellSize.y);
            }
        }

        private void SetRequirementDisplays(Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem.MatchStarsPreset matchStarsPreset, int unlockedStars)
        {
            if(FirstStarRequirementDisplay != null)
            {
                // The first star always needs a win and has no value. It counts as earned at one
                // unlocked star or more.
                FirstStarRequirementDisplay.Setup(Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem.StarRequirement.Requirement.Win, null, unlockedStars >= 1);
            }

            if(matchStarsPreset != null)
            {
                // The preset's two requirements map to the second and third stars, earned at 2 and
                // 3 unlocked stars.
                var currentRequirement = matchStarsPreset.Requrement1;
                if(SecondStarRequirementDisplay != null)
                {
                    SecondStarRequirementDisplay.gameObject.SetActive(true);
                    SecondStarRequirementDisplay.Setup(currentRequirement.RequirementType, currentRequirement.RequirementValue.ToString(), unlockedStars >= 2);
                }

                currentRequirement = matchStarsPreset.Requrement2;
                if (ThirdStarRequirementDisplay != null)
                {
                    ThirdStarRequirementDisplay.gameObject.SetActive(true);
                    ThirdStarRequirementDisplay.Setup(currentRequirement.RequirementType, currentRequirement.RequirementValue.ToString(), unlockedStars >= 3);
                }
            }
            else
            {
                if (SecondStarRequirementDisplay != null)
                {
                    // Without a preset, only the win requirement is shown.
                    SecondStarRequirementDisplay.gameObject.SetActive(false);
                }

                if (ThirdStarRequirementDisplay != null)
                {
                    ThirdStarRequirementDisplay.gameObject.SetActive(false);
                }
            }
        }
    }
}
