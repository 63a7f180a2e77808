using Assets.Scripts.Core.Dough;

namespace Assets.Scripts.Core.Protection
{
    /// <summary>
    /// One wallet balance, kept in memory only as a masked value so that it cannot be found and
    /// changed by scanning memory for the shown number. The save code it is made with is not kept.
    /// </summary>
    public class CurrencySafeItem
    {
        private static readonly System.Random MaskSource = new System.Random();

        private readonly long _mask;
        private long _maskedValue;

        public CurrencyID ID { get; private set; }

        public CurrencySafeItem(CurrencyID id, string saveID, long value)
        {
            ID = id;
            _mask = ((long)MaskSource.Next() << 32) ^ MaskSource.Next();
            Value = value;
        }

        public long Value
        {
            get { return _maskedValue ^ _mask; }
            set { _maskedValue = value ^ _mask; }
        }
    }
}
