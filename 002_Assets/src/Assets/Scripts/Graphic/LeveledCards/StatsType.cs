/*
 * Kinds of card stat, from numeric values such as Damage and Armor to flags like Taunt and
 * Stealth. None is 0, the default.
 */
namespace Assets.Scripts.Graphic.LeveledCards
{
    public enum StatsType
    {
        None,
        Damage,//halt
			Armor,//woodshield
        Shield,//stone shield
			LifeDrain,
        Spike,

        Initiative,
        AttackType,
        DefensePriority,
        AttacksNum,
        TauntBreak,
        IgnoreTaunt,
        StealthHunter,
        SplashAttack,
        AllAttack,
        NormalAttack,
        AttacksTwice,
        AttacksThrice,
        Stealth,
        Taunt,
        Poison,
        Stun,
        Health,
        /// <summary>
        /// Attack aliases Damage (value 1), so both names select the same stat.
        /// </summary>
        Attack = Damage
    }

}
