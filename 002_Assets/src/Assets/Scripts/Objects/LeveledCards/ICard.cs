using Assets.Scripts.Objects.SpecialAbility;

namespace Assets.Scripts.Objects.LeveledCards
{
    /// <summary>
    /// The structure for all Cards.
    /// </summary>
    public interface ICard
    {
        /// <summary>
        /// The id of the card as a string. Should be in some common format for all the classes that implement the interface.
        /// </summary>
        string StringID { get; }

        /// <summary>
        /// The profile of the card. Containes :
        /// 1. All of the cards specific details
        /// 2. Calculations for max upgrades
        /// 3. Nothing that has to do with the cards behaviour or the players that currently have the card in their hands
        /// </summary>
        ICardDef IDefinition { get; }

        /// <summary>
        /// The data of the card. Containes :
        /// 1. Level of the card
        /// 2. if the card is unlocked
        /// 3. if the card is owned
        /// 4. Ability Id - selected ability Id of the card
        /// </summary>
        ICardData IData { get; }

        /// <summary>
        /// if the card is unlocked
        /// </summary>
        bool Unlocked { get; }
    }
}
