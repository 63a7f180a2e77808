using System.Collections.Generic;

namespace Assets.Scripts.Core.Dough
{
    /// <summary>
    /// A store bundle from the catalog: its virtual-currency prices, the currencies and items it
    /// holds (item ID → count), and its custom data.
    /// </summary>
    public class BundleInfo
    {
        public List<CurrencyAmount> VirtualPrices;
        public List<CurrencyAmount> ContentCurrencies;
        public Dictionary<string, int> ContentItems;
        public Dictionary<string, string> CustomData;

        /// <summary>
        /// Starts every list and map empty.
        /// </summary>
        public void Init()
        {
            VirtualPrices = new List<CurrencyAmount>();
            ContentCurrencies = new List<CurrencyAmount>();
            ContentItems = new Dictionary<string, int>();
            CustomData = new Dictionary<string, string>();
        }
    }
}
