using System;
using Assets.Scripts.Objects.LeveledCards.Presets;

namespace Assets.Scripts.Objects.LeveledCards.Reward
{
    /// <summary>
    /// Copies of a random unlocked card of one rarity, either a fixed number (Amount) or rolled
    /// between MinAmount and MaxAmount, both inclusive.
    /// </summary>
    [Serializable]
    public class RandomCardAmount
    {
        public PlayerRarityTag Rarity;
        public bool IsRandom;
        public int Amount;
        public int MinAmount;
        public int MaxAmount;

        public CardAmount GenerateCardAmount()
        {
            int amount = IsRandom ? UnityEngine.Random.Range(MinAmount, MaxAmount + 1) : Amount;
            return new CardAmount(CardUtils.GetCardWithRarity(Rarity), amount);
        }
    }
}
