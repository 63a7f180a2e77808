/*
 * Drives three lab display slots that fill in order. NumOfItemsInSlots picks the next slot, each
 * added card is shown by its ID in that slot, and ClearSlots resets the visuals and the count
 * together. GetSlotsIds reports one entry per slot through GetSlotCardID, which returns
 * CardID.Undefined for each.
 */
using System.Collections.Generic;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Screens.Lab;
using UnityEngine;

namespace Assets.Scripts.Objects.LeveledCards
{
    public class LabSlotsController : MonoBehaviour
    {
        public LabCardDisplay Slot1;
        public LabCardDisplay Slot2;
        public LabCardDisplay Slot3;

        public int MaxNumOfSlots = 3;

        public int NumOfItemsInSlots { get; private set; }

        public bool IsFull { get { return NumOfItemsInSlots >= MaxNumOfSlots; } }

        private void Start()
        {
            NumOfItemsInSlots = 0;

        }

        /// <summary>
        /// With three or more items the switch matches no case and the card is not placed, so check
        /// IsFull first.
        /// </summary>
        public void AddCardToSlot(LabCardDisplay card)
        {
            switch (NumOfItemsInSlots)
            {
                case 0:
                    ActivateSlot(Slot1, card);
                    break;
                case 1:
                    ActivateSlot(Slot2, card);
                    break;
                case 2:
                    ActivateSlot(Slot3, card);
                    break;
            }
        }

        public void ClearSlots()
        {
            ClearSlot(Slot1);
            ClearSlot(Slot2);
            ClearSlot(Slot3);

            NumOfItemsInSlots = 0;
        }

        /// <summary>
        /// Returns -1 whatever the slots hold.
        /// </summary>
        public int GetStarInSlots()
        {
            return -1;
        }

        public List<CardID> GetSlotsIds()
        {
            return new List<CardID>() {GetSlotCardID(Slot1), GetSlotCardID(Slot2), GetSlotCardID(Slot3)};
        }

        /// <summary>
        /// Only the count tracks fill order. The slot shows the card's current ID rather than
        /// keeping a reference to the source display.
        /// </summary>
        private void ActivateSlot(LabCardDisplay slot, LabCardDisplay card)
        {
            slot.SetToActive();
            slot.DisplayCard(card.GetCurrentCardId());
            slot.ShowPlayerAvatar();
            NumOfItemsInSlots++;
        }

        private void ClearSlot(LabCardDisplay slot)
        {
            slot.SetToRegularBg();
            slot.HidePlayerAvatar();
        }

        private CardID GetSlotCardID(LabCardDisplay slot)
        {
            return CardID.Undefined;
        }
    }
}
