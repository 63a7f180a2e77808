/*
 * Names price and bonus entries with implicit values 0 to 19 in declaration order, so inserting a
 * member renumbers every later one.
 */
namespace Assets.Scripts.Core.Dough
{
    public enum PriceNames
    {
        BaseBoostCoinsPrice,
        BaseBoostDiamondsPrice,
        GoalBonus,
        PowerUpBonus,
        SavesBonus,
        AbilityBonus,
        GoalHitsBonus,
        ShieldReffilPrice,
        OneGoalSave,

        CommonCardPrice,
        RareCardPrice,
        EpicCardPrice,
        LegendaryCardPrice,

        SwitchCardPrice,
        FoodBasePrice,
        RevivePrice,

        SmallPotion,
        BigPotion,
        LargePotion,

        CreateClanFee,
    }
}
