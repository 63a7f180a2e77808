/*
 * Base for a team position holding a card controller; subclasses implement InitializeSlot and use
 * SetCard to place or clear a card.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using UnityEngine;

namespace Assets.Scripts.Graphic.Team
{
    public abstract class TeamSlot : MonoBehaviour
    {

        public bool Occupied;

        public int Position;

        public BaseCardController AttachedCard;

        public abstract void InitializeSlot();

        /// <summary>
        /// CardID.None only clears Occupied and leaves AttachedCard untouched; any other ID links
        /// the card, enables its canvas, deselects it and marks the slot occupied.
        /// </summary>
        protected void SetCard(CardID positionID)
        {
            if (positionID == CardID.None)
            {
                Occupied = false;
                return;
            }

            AttachedCard.InTeam = true;
            AttachedCard.LinkCard(positionID, CardPlace.Album);
            AttachedCard.View.canvas.enabled = true;
            AttachedCard.DeselectCard();

            Occupied = true;
        }

    }
}
