/*
 * Converts between CurrencyID values and the short string keys used when saving, building both
 * lookup tables lazily on first use. IDToSaveID indexes a string array by the enum's integer
 * value, and SaveIDtoID looks the key up in a dictionary built from that same array, so the two
 * directions always share one set of strings. GetStringToEnumDictionary calls GetEnumToStringArray
 * itself, so either public method can be called first. A key with no entry comes back as
 * CurrencyID.Undefined.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Core.Dough
{
    public static class CurrencyUtils
    {
        private static string[] _enumToStringArray;

        private static Dictionary<string, CurrencyID> _stringToEnumDictionary;

        public static CurrencyID SaveIDtoID(this string saveID)
        {
            Dictionary<string, CurrencyID> stringToEnumDictionary = GetStringToEnumDictionary();
            if (stringToEnumDictionary.TryGetValue(saveID, out var value))
            {
                return value;
            }
            // Any key absent from the table, such as a misspelled or retired save key, lands here
            // instead of throwing.
            return CurrencyID.Undefined;
        }

        public static string IDToSaveID(CurrencyID currencyID)
        {
            string[] enumToStringArray = GetEnumToStringArray();
            // A value of zero returns null even though slot 0 of the array holds a string, so only
            // non-zero IDs produce save keys.
            if (currencyID != 0)
            {
                return enumToStringArray[(int)currencyID];
            }
            return null;
        }

        private static string[] GetEnumToStringArray()
        {
            if (_enumToStringArray == null)
            {
                // The array is sized by the largest enum value: if that value is 23, the array
                // gets 24 slots. Slots without an assignment below stay null.
                int max = Enum.GetValues(typeof(CurrencyID)).Cast<int>().Max();
                _enumToStringArray = new string[max + 1];
                _enumToStringArray[0] = "$$$";
                _enumToStringArray[1] = "Coin";
                _enumToStringArray[2] = "Diamond";
                _enumToStringArray[3] = "Shield";
                _enumToStringArray[9] = "BCBasic";
                _enumToStringArray[10] = "BCRare";
                _enumToStringArray[11] = "BCLegen";
                _enumToStringArray[4] = "PlBox1";
                _enumToStringArray[5] = "PlBox2";
                _enumToStringArray[6] = "PlBox3";
                _enumToStringArray[7] = "PlBox4";
                _enumToStringArray[8] = "PlBox5";
                _enumToStringArray[12] = "Dumb1";
                _enumToStringArray[13] = "Dumb2";
                _enumToStringArray[14] = "Dumb3";
                _enumToStringArray[15] = "Spring1";
                _enumToStringArray[16] = "Spring2";
                _enumToStringArray[17] = "Spring3";
                _enumToStringArray[18] = "Wing1";
                _enumToStringArray[19] = "Wing2";
                _enumToStringArray[20] = "Wing3";
                _enumToStringArray[21] = "Brick";
                _enumToStringArray[22] = "Energy";
                _enumToStringArray[23] = "EventTicket";
            }
            return _enumToStringArray;
        }

        private static Dictionary<string, CurrencyID> GetStringToEnumDictionary()
        {
            if (_stringToEnumDictionary == null)
            {
                _stringToEnumDictionary = new Dictionary<string, CurrencyID>();
                string[] enumToStringArray = GetEnumToStringArray();
                // Distinct keeps enum members that share a number from adding the same key twice,
                // since Dictionary.Add throws on a duplicate key.
                int[] codes = Enum.GetValues(typeof(CurrencyID)).Cast<int>().Distinct().ToArray();
                foreach (int code in codes)
                {
                    _stringToEnumDictionary.Add(enumToStringArray[code], (CurrencyID)code);
                }
            }
            return _stringToEnumDictionary;
        }
    }
}
