using Assets.Scripts.Data.Cards;

namespace Assets.Scripts.Objects.LeveledCards
{
    /// <summary>
    /// The data of the card. Containes :
    /// 1. Level of the card
    /// 2. if the card is unlocked
    /// 3. if the card is owned
    /// 4. Ability Id - selected ability Id of the card
    /// </summary>
    public interface ICardData
    {
        /// <summary>
        /// Number of cards owned.
        /// </summary>
        int NumOfCardsOwned { get; set; }

        /// <summary>
        /// Current level of the card. Zero based.
        /// </summary>
        int Level { get; set; }

        /// <summary>
        /// <para>If current level (zero based) is equal to number of cards needed to reach the next level the method returns true.</para>
        /// <para>For example a card with 3 cards needed to reach level three will have the property Complete = true when NumOfCardsOwned = 3 and Level = 3.</para>
        /// </summary>
        bool Complete { get; }

        /// <summary>
        /// If atleast 1 card of the specified cardId is owned.
        /// </summary>
        bool Owned { get; }

        /// <summary>
        /// If the card is new - true else false
        /// </summary>
        bool NewCard { get; set; }

        /// <summary>
        /// A plain int, not a SpecialAbilityAction. No range is stated here, so any mapping to an
        /// ability is left to implementations and their callers.
        /// </summary>
        int SelectedAbility { get; set; }
    }
}
