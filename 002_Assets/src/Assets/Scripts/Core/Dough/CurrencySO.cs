using System;
using DorlaVia.Saving;

namespace Assets.Scripts.Core.Dough
{
    /// <summary>
    /// The wallet's local store. Balances live on the server and in memory, so it holds nothing.
    /// </summary>
    [Serializable]
    public class CurrencySO : ASaveObject
    {
        public override void WriteDefaults()
        {
        }
    }
}
