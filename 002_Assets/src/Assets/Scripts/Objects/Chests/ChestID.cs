/*
 * Chest kinds. Undefined is 0, and None and UndefinedID alias it, so default-initialised fields
 * read as undefined.
 */
namespace Assets.Scripts.Objects.Chests
{
    public enum ChestID
    {
        Undefined = 0,
        Wooden,
        Silver,
        Gold,
        Diamond,
        Free,
        Bronze,
        Skull,
        Tutorial,
        PlayerBoxRare,
        PlayerBoxEpic,
        Legendary,
        Epic,
        FortunateDrawBox,

        None = Undefined,
        UndefinedID = Undefined
    }
}
