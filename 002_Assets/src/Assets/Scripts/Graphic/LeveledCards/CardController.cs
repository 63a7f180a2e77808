/*
 * Fills a CardView from the cached data of one card ID and passes the view's taps on through a
 * static signal that all CardControllers share. OnEnable and OnDisable add and remove the same
 * click and use-button listeners as a pair. LinkCard reads the card and picks the level and owned
 * state; an opponent card is always shown as owned, at the level it was given. It then sets each
 * view part that is present. The use button signals only when CardUtils.SelectCard accepts the
 * linked ID.
 */
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Utils;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Graphic.LeveledCards
{
    /// <summary>
    /// Shows one card on a detailed CardView (album, offers, sharing). An opponent card shows the
    /// level given to SetAsOpponentCard instead of the player's own level. A tap selects the card,
    /// and the use button picks it as the card to play; both are announced through
    /// SignalOnCardAction.
    /// </summary>
    public class CardController : MonoBehaviour
    {
        public enum CardAction
        {
            Select,
            ShowUpgrade,
            Remove,
            SelectForGame
        }

        /// <summary>
        /// Static and shared by all instances, so listeners get the sending controller as the first
        /// argument to tell the cards apart.
        /// </summary>
        public static Signal<CardController, CardAction> SignalOnCardAction { get; } = new Signal<CardController, CardAction>();

        public CardView View;
        public bool OpponentCard;
        public bool InAlbum = true;

        private int _opponentLevel;
        /// <summary>
        /// Set even when the card is not in the cache, so the use button still tries to select that
        /// ID.
        /// </summary>
        private CardID _linkedCardID;

        /// <summary>
        /// Whether the card takes taps; a card without a button never does.
        /// </summary>
        public bool Interactable
        {
            get { return View != null && View.Button != null && View.Button.interactable; }
            set
            {
                if (View != null && View.Button != null)
                {
                    View.Button.interactable = value;
                }
            }
        }

        private void Awake()
        {
            // Falls back to a CardView on the same object; if there is none, OnEnable and
            // OnDisable skip all wiring.
            if (View == null)
            {
                View = GetComponent<CardView>();
            }
        }

        private void OnEnable()
        {
            if (View == null)
            {
                return;
            }

            View.OnClickEvent += SelectCard;
            if (View.UseButton)
            {
                View.UseButton.onClick.AddListener(SelectForGame);
            }
        }

        private void OnDisable()
        {
            if (View == null)
            {
                return;
            }

            View.OnClickEvent -= SelectCard;
            if (View.UseButton)
            {
                View.UseButton.onClick.RemoveListener(SelectForGame);
            }
        }

        /// <summary>
        /// OpponentCard must be set before LinkCard for the opponent level to be shown.
        /// </summary>
        public void SetAsOpponentCard(int level)
        {
            _opponentLevel = level;
            OpponentCard = true;
        }

        public void LinkCard(CardID cardID)
        {
            _linkedCardID = cardID;
            Card card = Card.GetCachedCard(cardID);
            if (View == null || card == null)
            {
                return;
            }

            CardDefinition definition = card.Definition;
            // Example: an opponent card set to level 5 shows 5 and counts as owned even if the
            // player lacks it. The player's own card shows its stored level and counts as owned
            // only if the player has it.
            int level = OpponentCard ? _opponentLevel : card.Data.Level;
            bool owned = OpponentCard || card.Data.Owned;

            if (View.AvatarController)
            {
                // Opponent avatars use ability 0 rather than the player's selected ability.
                View.AvatarController.SetPlayer(definition.AvatarDefinition, OpponentCard ? 0 : card.Data.SelectedAbility);
            }

            if (View.CardBackground)
            {
                View.CardBackground.sprite = Singleton<LeveledCardPresets>.Instance.GetBackgroundSprite(definition);
            }

            if (View.Name)
            {
                View.Name.text = definition.GetLocalizedName();
            }

            if (View.LevelNumText)
            {
                View.LevelNumText.text = level.ToString();
            }

            if (View.LevelTextGO)
            {
                View.LevelTextGO.SetActive(owned);
            }

            if (View.ShadowImage)
            {
                View.ShadowImage.gameObject.SetActive(!owned);
            }

            if (View.LockGO)
            {
                // The lock and the New ribbon never show on opponent cards; the ribbon also needs
                // InAlbum.
                View.LockGO.SetActive(!OpponentCard && !card.Unlocked);
            }

            if (View.RibbonNew)
            {
                View.RibbonNew.SetActive(!OpponentCard && InAlbum && card.Data.NewCard);
            }

            // Health and attack come from the level chosen above, so an opponent card shows the
            // stats of its given level. Initiative comes from the definition and does not change
            // with level.
            CardUpgradeConstants.FighterLevelStats stats = CardUpgradeConstants.GetFighterLevelStats(cardID, level);
            if (View.Health)
            {
                View.Health.Set(stats.Health, false);
            }

            if (View.Attack)
            {
                View.Attack.Set(stats.Damage, false);
            }

            if (View.Initiative)
            {
                View.Initiative.Set(definition.Initiative, false);
            }
        }

        public void SelectCard()
        {
            if (View != null && View.Selector)
            {
                View.Selector.SetActive(true);
            }

            SignalOnCardAction.Dispatch(this, CardAction.Select);
        }

        private void SelectForGame()
        {
            if (CardUtils.SelectCard(_linkedCardID))
            {
                SignalOnCardAction.Dispatch(this, CardAction.SelectForGame);
            }
        }
    }
}
