/*
 * Numbers every leveled card. Undefined is 0, followed by five blocks of twenty, one for each
 * suffix from _0 to _4, and each block lists the same names in the same order.
 */
namespace Assets.Scripts.Objects.LeveledCards.Presets
{
    public enum CardID
    {
        /// <summary>
        /// Reserved zero, so a default CardID names no card.
        /// </summary>
        Undefined = 0,

        //c
        Troll_0,
        /// <summary>
        /// A card's value is 1 + 20 × suffix + its position in the block. Troll is at position 0,
        /// so Shaman_0 is 2.
        /// </summary>
        Shaman_0,
        Berserker_0,
        WolfRider_0,

        //r
        Zombie_0,
        Spectra_0,
        Vampire_0,
        Lich_0,

        //e
        Ent_0,
        Archer_0,
        Druid_0,
        StagRider_0,

        //l
        Defender_0,
        Mechanic_0,
        Bombardier_0,
        MechGolem_0,

        //g
        Knight_0,
        Mage_0,
        Priest_0,
        Cavalery_0,

        //Level 2 Cards
        //c
        Troll_1,
        /// <summary>
        /// The second block starts at Troll_1 = 21; Druid sits at position 10, so Druid_1 is 21 +
        /// 10 = 31.
        /// </summary>
        Shaman_1,
        Berserker_1,
        WolfRider_1,

        //r
        Zombie_1,
        Spectra_1,
        Vampire_1,
        Lich_1,

        //e
        Ent_1,
        Archer_1,
        Druid_1,
        StagRider_1,

        //l
        Defender_1,
        Mechanic_1,
        Bombardier_1,
        MechGolem_1,

        //g
        Knight_1,
        Mage_1,
        Priest_1,
        Cavalery_1,


        //Level 3 Cards
        //c
        Troll_2,
        Shaman_2,
        Berserker_2,
        WolfRider_2,

        //r
        Zombie_2,
        Spectra_2,
        Vampire_2,
        Lich_2,

        //e
        Ent_2,
        Archer_2,
        Druid_2,
        StagRider_2,

        //l
        Defender_2,
        Mechanic_2,
        Bombardier_2,
        MechGolem_2,

        //g
        Knight_2,
        Mage_2,
        Priest_2,
        Cavalery_2,

        //Level 4 Cards
        //c
        Troll_3,
        /// <summary>
        /// The fourth block starts at Troll_3 = 61, so Druid_3 is 61 + 10 = 71. Reordering names in
        /// one block alone breaks the formula.
        /// </summary>
        Shaman_3,
        Berserker_3,
        WolfRider_3,

        //r
        Zombie_3,
        Spectra_3,
        Vampire_3,
        Lich_3,

        //e
        Ent_3,
        Archer_3,
        Druid_3,
        StagRider_3,

        //l
        Defender_3,
        Mechanic_3,
        Bombardier_3,
        MechGolem_3,

        //g
        Knight_3,
        Mage_3,
        Priest_3,
        Cavalery_3,

        //Level 5 Cards
        //c
        Troll_4,
        /// <summary>
        /// The last block runs from Troll_4 = 81 to Cavalery_4 = 100, the highest card value.
        /// </summary>
        Shaman_4,
        Berserker_4,
        WolfRider_4,

        //r
        Zombie_4,
        Spectra_4,
        Vampire_4,
        Lich_4,

        //e
        Ent_4,
        Archer_4,
        Druid_4,
        StagRider_4,

        //l
        Defender_4,
        Mechanic_4,
        Bombardier_4,
        MechGolem_4,

        //g
        Knight_4,
        Mage_4,
        Priest_4,
        Cavalery_4,

        /// <summary>
        /// None, NONE and kNone all equal Undefined (0), so all three compare equal to each other
        /// and to a default CardID.
        /// </summary>
        None = Undefined,
        NONE = Undefined,
        kNone = Undefined
    }
}
