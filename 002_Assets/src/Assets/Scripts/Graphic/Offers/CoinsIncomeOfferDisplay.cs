/*
 * Fills the coin-income offer panel with the coin multiplier, the effect length in days and the
 * diamond price. It also sets the window title from the selector's term. Display fields that are
 * not assigned are skipped.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using static Assets.Scripts.Playfab.ServerSpecialOfferManager;
using I2.Loc;
using DorlaVia.I2Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Offers
{
    public class CoinsIncomeOfferDisplay : MonoBehaviour
    {
        public Localize WindowTitle;
        public I2TermSelector TitleSelector;
        public Text MultiplierVal, DayDuration;
        public CurrencyDisplay Price;

        public void SetOffer(ServerSpecialOffer offer)
        {
            if (MultiplierVal)
                MultiplierVal.text = "x" + offer.CoinMultiplier;

            // EffectDuration is in hours and is shown as days. For example, 72 hours shows 3.
            if (DayDuration)
                DayDuration.text = (offer.EffectDuration / 24).ToString();

            if (Price)
                Price.SetCurrency(new CurrencyAmount(CurrencyID.Diamonds, offer.Price.To));

            if (WindowTitle)
                WindowTitle.SetTerm(TitleSelector.Term);
        }
    }
}
