using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Objects.SpecialAbility;

namespace Assets.Scripts.Objects.LeveledCards
{
    /// <summary>
    /// The profile of the card. Containes :
    /// 1. All of the cards specific details
    /// 2. Calculations for max upgrades
    /// 3. Nothing that has to do with the cards behaviour or the players that currently have the card in their hands
    /// </summary>
    public interface ICardDef
    {
        string GetLocalizedName();

        bool IsTaunt();

        PlayerRarityTag Rarity { get; }

        int AvailableFromLvl { get; }

        SpecialAbilityInfo GetSpecialAbility(int index);

        /// <summary>
        /// DefensePriority and AttackType are the only settable members here; every other stat is
        /// read-only.
        /// </summary>
        int DefensePriority { get; set; }

        PlayerAttackType AttackType { get; set; }

        int LifeDrain { get; }

        int NumOfAttack { get; }

        int Spike { get; }

        int Armor { get; }

        int TauntBreak { get; }

        bool IgnoreTaunt { get; }

        bool StealthHunter { get; }
    }
    /// <summary>
    /// The generic form adds a strongly typed ID to the definition.
    /// </summary>
    public interface ICardDef<TID> : ICardDef
    {
        TID ID { get; }
    }
    /// <summary>
    /// The same typed-ID extension, applied to ICard.
    /// </summary>
    public interface ICard<TID> : ICard
    {
        TID ID { get; }
    }
}
