/*
 * Looks up and refreshes the team slots assigned in the inspector. OnShowView copies Slots into
 * TeamSlots, and the other members read TeamSlots, so they depend on the view having been shown
 * first. Lookups by card ID match only occupied slots whose attached card is linked to that ID,
 * returning the first match or null.
 */
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.View.Behaviour;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Graphic.Team
{
    public class TeamController : AViewBehaviour
    {
        #region Fields
        public TeamSlot[] Slots;
        #endregion

        /// <summary>
        /// Holds the same array reference as Slots once the view is shown; null until then.
        /// </summary>
        protected TeamSlot[] TeamSlots;

        #region Properties
        /// <summary>
        /// Builds a new array on each access.
        /// </summary>
        public TeamSlot[] OccupiedSlots => TeamSlots.Where(s => s.Occupied).ToArray();
        #endregion

        public override void OnShowView(BaseParentViewBehaviour parentView)
        {
            base.OnShowView(parentView);
            TeamSlots = Slots;
        }

        public BaseCardController GetCardFromTeam(CardID cardID)
        {
            TeamSlot team = TeamSlots.FirstOrDefault(s => s.Occupied && s.AttachedCard.LinkedCardID == cardID);
            if (team != null)
            {
                return team.AttachedCard;
            }

            return null;
        }

        /// <summary>
        /// The index is not range-checked, and the slot's card is returned even when the slot is
        /// not occupied.
        /// </summary>
        public BaseCardController GetCardFromTeam(int index)
        {

            if (TeamSlots[index] != null)
            {
                return TeamSlots[index].AttachedCard;
            }

            return null;
        }

        public TeamSlot GetSlotByCardID(CardID cardID)
        {
            TeamSlot team = TeamSlots.FirstOrDefault(s => s.Occupied && s.AttachedCard.LinkedCardID == cardID);
            if (team != null)
            {
                return team;
            }

            return null;
        }

        #region RefreshTeamSlots
        /// <summary>
        /// Rebuilds every non-null slot, occupied or not, through each slot's own InitializeSlot.
        /// </summary>
        public void UpdateSlots()
        {
            foreach (TeamSlot slot in TeamSlots)
            {
                if (slot != null)
                {
                    slot.InitializeSlot();
                }
            }
        }

        /// <summary>
        /// Only the first occupied slot holding this card is rebuilt.
        /// </summary>
        public void UpdateSlot(CardID updatedCard)
        {
            TeamSlot team = TeamSlots.FirstOrDefault(s => s.Occupied && s.AttachedCard.LinkedCardID == updatedCard);

            if (team != null)
            {
                team.InitializeSlot();
            }
        }

        #endregion

    }
}
