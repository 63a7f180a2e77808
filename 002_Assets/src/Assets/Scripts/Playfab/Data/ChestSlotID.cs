/*
 * Chest slots numbered from Slot1 (0) to Undefined (6), so the default value is Slot1.
 */
namespace Assets.Scripts.Playfab.Data
{
  public enum ChestSlotID
  {
    Slot1,
    Slot2,
    Slot3,
    Slot4,
    FreeSlot,
    SkullSlot,
    Undefined
  }
}
