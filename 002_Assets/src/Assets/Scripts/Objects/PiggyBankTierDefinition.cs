using System;

namespace Assets.Scripts.Objects
{
    /// <summary>
    /// One piggy bank tier: the coins it starts with after a claim, how many it holds, the most
    /// that one add puts in, and the store product that breaks it.
    /// </summary>
    [Serializable]
    public class PiggyBankTierDefinition
    {
        public int InitialDeposit;
        public int Capacity;
        public int MaxAdd;
        public string ProductID;
    }
}
