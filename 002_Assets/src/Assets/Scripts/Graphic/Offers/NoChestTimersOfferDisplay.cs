/*
 * Fills the no-chest-timers offer panel with the effect duration, the diamond price and the title
 * term from the selector.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using DorlaVia.I2Utils;
using DorlaVia.Utils;

using static Assets.Scripts.Playfab.ServerSpecialOfferManager;
using I2.Loc;

using Assets.Scripts.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Offers
{
    public class NoChestTimersOfferDisplay : MonoBehaviour
    {
        public Localize WindowTitle;
        public I2TermSelector TitleSelector;
        public TextMeshProUGUI Duration;
        public CurrencyDisplay Price;

        public void SetOffer(ServerSpecialOffer offer)
        {
            if(Duration)
                Duration.text = "+" + DateTimeHelper.TimeToStringReduct(offer.EffectDuration * 60 * 60);

            if (Price)
                Price.SetCurrency(new CurrencyAmount(CurrencyID.Diamonds, offer.Price.To));

            if (WindowTitle)
                WindowTitle.SetTerm(TitleSelector.Term);
        }
    }
}
