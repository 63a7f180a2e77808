using System;
using System.Collections.Generic;

namespace Assets.Scripts.Core.Dough
{
    /// <summary>
    /// An amount of one currency, e.g. 50 coins.
    /// </summary>
    [Serializable]
    public class CurrencyAmount
    {
        public CurrencyID ID;
        public long Value;

        public CurrencyAmount(CurrencyID id, long value)
        {
            ID = id;
            Value = value;
        }

        public static CurrencyAmount GetNew(CurrencyID id, long value)
        {
            return new CurrencyAmount(id, value);
        }

        /// <summary>
        /// Adds the amount to the entry of the same currency, or appends a new entry when the list
        /// has none. A null list is created.
        /// </summary>
        public static void AddCurrencyAmount(ref List<CurrencyAmount> currencyAmounts, CurrencyID id, long value)
        {
            if (currencyAmounts == null)
            {
                currencyAmounts = new List<CurrencyAmount>();
            }

            CurrencyAmount existing = currencyAmounts.Find(item => item.ID == id);
            if (existing != null)
            {
                existing.Value += value;
            }
            else
            {
                currencyAmounts.Add(new CurrencyAmount(id, value));
            }
        }
    }
}
