/*
 * Chest variant qualifiers; Undefined is 0, so unset variants read as undefined.
 */
namespace Assets.Scripts.Objects.Chests
{
    public enum ChestSecondaryID
    {
        Undefined = 0,
        Base,
        Free,
        Better,
        Best,
        Worse,
        Worst,
        Shop,
        Special_1,
        Special_2,
        Special_3
    }
}
