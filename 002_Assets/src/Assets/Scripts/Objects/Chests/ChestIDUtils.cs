/*
 * Converts chest and slot identifiers between enum values and strings. An Undefined value is
 * written as the fixed text in Undefined instead of the enum name. Each parse method turns null,
 * unknown or out-of-range text into its enum's Undefined value instead of throwing.
 */
using System;

namespace Assets.Scripts.Objects.Chests
{
    /// <summary>
    /// Pairs a primary and a secondary chest ID; Default sets both to Undefined.
    /// </summary>
    public struct ChestFullID
    {
        public ChestID ChestID;
        public ChestSecondaryID SecondaryID;

        public ChestFullID(ChestID chestID, ChestSecondaryID secondaryID)
        {
            ChestID = chestID;
            SecondaryID = secondaryID;
        }

        public static ChestFullID Default()
        {
            return new ChestFullID(ChestID.Undefined, ChestSecondaryID.Undefined);
        }
    }
    
    public static class ChestIDUtils
    {
        /// <summary>
        /// This text is written for Undefined. Reading it back lands in the ArgumentException
        /// branch, and so in Undefined, as long as the enum has no member of that name.
        /// </summary>
        public static string Undefined = "UNDEF";

        public static string ChestIDToString(ChestID chestID)
        {
            if (chestID == ChestID.Undefined)
            {
                return Undefined;
            }
            
            return chestID.ToString();
        }
        
        public static string ChestSecondaryIDToString(ChestSecondaryID chestSecondaryID)
        {
            if (chestSecondaryID == ChestSecondaryID.Undefined)
            {
                return Undefined;
            }
            
            return chestSecondaryID.ToString();
        }
        
        /// <summary>
        /// An extension on string. Enum.Parse is case-sensitive here, so a name in the wrong case
        /// falls to Undefined. A numeric string parses to that number even if no member has it.
        /// </summary>
        public static ChestID ChestStringToID(this string chest)
        {
            try
            {
                return (ChestID) Enum.Parse(typeof(ChestID), chest);
            }
            catch (ArgumentNullException e)
            {
                return ChestID.Undefined;
            }
            catch (ArgumentException e)
            {
                return ChestID.Undefined;
            }
            catch (OverflowException e)
            {
                return ChestID.Undefined;
            }
        }
        
        public static ChestSecondaryID ChestSecondaryStringToID(string chestSecondary)
        {
            try
            {
                return (ChestSecondaryID) Enum.Parse(typeof(ChestSecondaryID), chestSecondary);
            }
            catch (ArgumentNullException e)
            {
                return ChestSecondaryID.Undefined;
            }
            catch (ArgumentException e)
            {
                return ChestSecondaryID.Undefined;
            }
            catch (OverflowException e)
            {
                return ChestSecondaryID.Undefined;
            }
        }

        /// <summary>
        /// The same pattern for slot IDs, falling back to ChestSlotID.Undefined.
        /// </summary>
        public static Playfab.Data.ChestSlotID ChestSlotStringToID(string chest)
        {
            try
            {
                return (Playfab.Data.ChestSlotID) Enum.Parse(typeof(Playfab.Data.ChestSlotID), chest);
            }
            catch (ArgumentNullException e)
            {
                return Playfab.Data.ChestSlotID.Undefined;
            }
            catch (ArgumentException e)
            {
                return Playfab.Data.ChestSlotID.Undefined;
            }
            catch (OverflowException e)
            {
                return Playfab.Data.ChestSlotID.Undefined;
            }
        }
    }
}
