/*
 * Extends a currency display so that, after the base class redraws the graphic for a currency, an
 * optional localized label is set to a term built from that same currency ID. GetTerm builds the
 * term by appending a name to the "Currency/" prefix, and several numbered IDs share one name.
 */
using UnityEngine;
using I2.Loc;

namespace Assets.Scripts.Core.Dough.View
{
    public class CurrencyDisplayWithLabel : CurrencyDisplay
    {
        /// <summary>
        /// Optional; when unassigned, UpdateGraphic does only the base redraw.
        /// </summary>
        public Localize label;

        protected override void UpdateGraphic(CurrencyID currencyID)
        {
            base.UpdateGraphic(currencyID);

            // The base redraw runs first, so the graphic updates even when no label is set.
            if (label)
            {
                label.SetTerm(GetTerm(currencyID));

                if (UpdateTextColor)
                {
                    var def = Currency.Instance.GetCurrencyDefinition(currencyID);
                }
            }
        }

        /// <summary>
        /// For example, Spring2 returns "Currency/Springs" and Coins returns "Currency/Coins".
        /// </summary>
        public string GetTerm(CurrencyID currencyID)
        {
            string term = "Currency/";
            switch (currencyID)
            {
                case CurrencyID.Coins:
                    term += "Coins";
                    break;
                case CurrencyID.Diamonds:
                    term += "Diamonds";
                    break;
                case CurrencyID.Shields:
                    term += "Shields";
                    break;
                case CurrencyID.Dumb1:
                case CurrencyID.Dumb2:
                case CurrencyID.Dumb3:
                    term += "Dumbells";
                    break;
                case CurrencyID.Spring1:
                case CurrencyID.Spring2:
                case CurrencyID.Spring3:
                    term += "Springs";
                    break;
                case CurrencyID.Wing1:
                case CurrencyID.Wing2:
                case CurrencyID.Wing3:
                    term += "Wings";
                    break;
                case CurrencyID.Brick:
                    term += "Bricks";
                    break;
                // Unlisted IDs return "-" with no prefix, because this case replaces the term
                // instead of appending to it.
                default:
                    term = "-";
                    break;
            }

            return term;
        }
    }
}
