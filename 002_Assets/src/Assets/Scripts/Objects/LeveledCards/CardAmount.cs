using System;
using System.Collections.Generic;
using Assets.Scripts.Objects.LeveledCards.Presets;

namespace Assets.Scripts.Objects.LeveledCards
{
    /// <summary>
    /// A number of copies of one card, e.g. 3 × Troll_0.
    /// </summary>
    [Serializable]
    public class CardAmount
    {
        public CardID CardID;
        public int Value;

        public CardAmount(CardID cardID, int amount)
        {
            CardID = cardID;
            Value = amount;
        }

        /// <summary>
        /// Adds the copies to the entry of the same card, or appends a new entry when the list has
        /// none. A null list is created.
        /// </summary>
        public static void AddCardAmount(ref List<CardAmount> cardAmounts, CardAmount cardAmount)
        {
            AddCardAmount(ref cardAmounts, cardAmount.CardID, cardAmount.Value);
        }

        public static void AddCardAmount(ref List<CardAmount> cardAmounts, CardID cardID, int amount)
        {
            if (cardAmounts == null)
            {
                cardAmounts = new List<CardAmount>();
            }

            CardAmount existing = cardAmounts.Find(item => item.CardID == cardID);
            if (existing != null)
            {
                existing.Value += amount;
            }
            else
            {
                cardAmounts.Add(new CardAmount(cardID, amount));
            }
        }
    }
}
