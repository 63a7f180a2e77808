using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Dough
{
    /// <summary>
    /// Asset listing the definition of every currency the wallet holds.
    /// </summary>
    [CreateAssetMenu(fileName = "CurrencyDefinitions", menuName = "DorlaVia/Currency/Currency Definitions")]
    public class CurrencyDefinitions : ScriptableObject
    {
        public List<CurrencyDefinition> List = new List<CurrencyDefinition>();
    }
}
