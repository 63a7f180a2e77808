/*
 * Keeps a badge showing how many players are new or ready to level up. CheckNumsOfPlayers scans
 * every card definition into two counters, and UpdateUpgrade turns those counters into the badge
 * number and background. The two always run together: when a window closes, when a card's new
 * state is cancelled, and on the first screen change after leaving the level screen. Screen and
 * window listeners are held from Start to OnDestroy, the card event only while the component is
 * enabled.
 */
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data.Cards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic.Navigation
{
    public class PlayerUpgradeHint : MonoBehaviour
    {
        public GameObject upgrade;
        public TextMeshProUGUI number;

        public GameObject NewPlayerBG;
        public GameObject NormalBG;

        /// <summary>
        /// Written only by CheckNumsOfPlayers and read by UpdateUpgrade, so they must be recounted
        /// before each UpdateUpgrade call.
        /// </summary>
        private int _numNewCards;
        private int _numUpgradeCards;
        /// <summary>
        /// Set after a count on a non-level screen and cleared on entering the level screen. Moving
        /// between other screens doesn't recount, but the first screen after a level triggers one
        /// fresh count.
        /// </summary>
        private bool _checked;
        
        private void Start()
        {
            ScreenMgr.OnScreenChangedSignal.AddListener(OnScreenChanged);
            WindowMgr.OnWindowEventSignal.AddListener(OnWindowChanged);
        }

        private void OnDestroy()
        {
            // The null checks let teardown proceed when a manager is no longer available.
            if (ScreenMgr != null)
            {
                ScreenMgr.OnScreenChangedSignal.RemoveListener(OnScreenChanged);
            }
            if (WindowMgr)
            {
                WindowMgr.OnWindowEventSignal.RemoveListener(OnWindowChanged);
            }
        }

        private void OnWindowChanged(WindowEventType type, WindowDetail detail)
        {
            if (type == WindowEventType.Closed)
            {
                CheckNumsOfPlayers();
                UpdateUpgrade();
            }
        }

        private void OnEnable()
        {
            CardData.OnNewStateCancle += OnNewStateCancle;
        }

        private void OnDisable()
        {
            CardData.OnNewStateCancle -= OnNewStateCancle;
        }

        private void OnNewStateCancle(CardData data)
        {
            CheckNumsOfPlayers();
            UpdateUpgrade();
        }

        private void OnScreenChanged(string screenID)
        {
            if (screenID != ScreenIDs.LEVEL_SCREEN)
            {
                if (!_checked)
                {
                    CheckNumsOfPlayers();
                    UpdateUpgrade();
                    _checked = true;
                }
            }
            else
            {
                _checked = false;
            }
        }

        /// <summary>
        /// New players take priority over upgrades. With 2 new and 5 upgradable the badge reads 2
        /// on NewPlayerBG; with 0 new and 3 upgradable it reads 3 on NormalBG; with both 0 the text
        /// is cleared and the badge hidden. If either background is unassigned, show stays false
        /// and the badge is hidden whatever the counts.
        /// </summary>
        private void UpdateUpgrade()
        {
            bool show = false;
            if (NormalBG != null && NewPlayerBG != null)
            {
                if (_numNewCards > 0)
                {
                    show = true;
                    number.text = _numNewCards.ToString();
                    if (NormalBG != null && NewPlayerBG != null)
                    {
                        NewPlayerBG.SetActive(true);
                        NormalBG.SetActive(false);
                    }
                    else
                    {
                        Debug.LogError("Not set visual for upgrade");
                    }
                }
                else
                {
                    if (_numUpgradeCards > 0)
                    {
                        show = true;
                        number.text = _numUpgradeCards.ToString();
                    }
                    else
                    {
                        number.text = string.Empty;
                    }

                    if (NormalBG != null && NewPlayerBG != null)
                    {
                        NewPlayerBG.SetActive(false);
                        NormalBG.SetActive(true);
                    }
                    else
                    {
                        Debug.LogError("Not set visual for upgrade");
                    }
                }
            }
            if (upgrade != null)
            {
                upgrade.SetActive(show);
            }
            else
            {
                Debug.LogError("Not set visual for upgrade");
            }
        }

        /// <summary>
        /// Counts card definitions whose cached data is flagged new, without the upgradability
        /// filter that CheckNumsOfPlayers applies.
        /// </summary>
        private int GetCountNewCards()
        {
            int count = 0;

            foreach (CardDefinition cardDefinition in Singleton<LeveledCardPresets>.Instance.CardDefinitions)
            {
                CardID cardID = cardDefinition.ID;
                CardData cardData = CardData.GetCachedCardData(cardID);

                if (cardData.NewCard)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Resets both counters and rebuilds them from every card definition. A card with no cached
        /// Card or data, or one that isn't upgradable, is skipped before either test, so a new but
        /// non-upgradable card adds to neither count.
        /// </summary>
        private void CheckNumsOfPlayers()
        {
            _numNewCards = 0;
            _numUpgradeCards = 0;

            foreach (CardDefinition cardDefinition in Singleton<LeveledCardPresets>.Instance.CardDefinitions)
            {
                CardID cardID = cardDefinition.ID;
                Card card = Card.GetCachedCard(cardID);
                if (card == null)
                    continue;

                CardData data = card.Data;
                if (data == null)
                    continue;

                if (!CardUpgradeConstants.IsUpgradable(card))
                    continue;

                // Compares owned copies with the amount needed for the next level, Level + 1. For
                // example, a level-2 card with 10 owned counts if the level-3 requirement is 10 or
                // less.
                bool requiredAmountMet =
                    data.NumOfCardsOwned >= CardUpgradeConstants.GetNeededCardsForLevelUpgrade(data.Level + 1);

                if (requiredAmountMet)
                {
                    _numUpgradeCards++;
                }

                if (data.NewCard)
                {
                    _numNewCards++;
                }
            }
        }
    }
}
