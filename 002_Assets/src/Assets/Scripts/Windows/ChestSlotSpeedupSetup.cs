/*
 * Serializable bundle that describes a chest timer slot to speed up: the chest, its slot index,
 * the slot and timer IDs, and flags for the shop source and video use. GetNew only wraps the
 * constructor.
 */
using System;
using Assets.Scripts.Objects.Chests;

namespace Assets.Scripts.Windows
{
	[Serializable]
	public class ChestSlotSpeedupSetup
	{
		public Chest Chest;
		public int SlotIndex;
		public String SlotUniqueID;
		public String TimerID;
		public bool bOpenedFromShop;
		public bool VideoEnabled = true;
		/// <summary>
		/// 3 * 60 * 60 = 10800. The constructor leaves this field and bOpenedFromShop at their
		/// defaults.
		/// </summary>
		public int SkipTime = 3 * 60 * 60;

		public ChestSlotSpeedupSetup (Chest chest, int slotIndex, String slotUniqueID, String timerID, bool videoEnabled)
		{
			Chest = chest;
			SlotIndex = slotIndex;
			SlotUniqueID = slotUniqueID;
			TimerID = timerID;
			VideoEnabled = videoEnabled;
		}

		public static ChestSlotSpeedupSetup GetNew (Chest chest, int slotIndex, String slotUniqueID, String timerID,
				bool videoEnabled)
		{
			return new ChestSlotSpeedupSetup (chest, slotIndex, slotUniqueID, timerID, videoEnabled);
		}
	}
}
