using System;

namespace Assets.Scripts.Core.Dough.Rewarding
{
    /// <summary>
    /// An amount of one currency, either fixed (Amount) or rolled between MinAmount and MaxAmount,
    /// both inclusive.
    /// </summary>
    [Serializable]
    public class RandomCurrencyAmount
    {
        public CurrencyID CurrencyID;
        public bool IsRandom;
        public long Amount;
        public long MinAmount;
        public long MaxAmount;

        public void GetCurrencyAmount(out CurrencyID currencyID, out long amount)
        {
            currencyID = CurrencyID;
            amount = IsRandom ? UnityEngine.Random.Range((int)MinAmount, (int)MaxAmount + 1) : Amount;
        }
    }
}
