/*
 * Shows up to three currency requirements as owned/required counts, tinted by whether the player
 * has enough. SetAmounts stores the requirement array and redraws. While enabled, the component
 * listens to the shared currency-change signal and redraws when a changed currency is among the
 * requirements. The listener is added in OnEnable and removed in OnDisable, so a disabled display
 * does not update.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using DorlaVia.Utils;
using System.Text;
using UnityEngine;

namespace Assets.Scripts.Graphic.Upgrades
{
    public class UpgradeRequirementsDisplay : MonoBehaviour
    {
        [Header("Items")]
        public CurrencyDisplay Item1;
        public CurrencyDisplay Item2;
        public CurrencyDisplay Item3;
        [Header("Colors")]
        public Color CorrectAmountColor;
        public Color NotEnoughColor;

        /// <summary>
        /// Entries map by index to Item1, Item2 and Item3; entries past the third are not shown.
        /// </summary>
        public CurrencyAmount[] CurrentAmounts;

        private void OnEnable()
        {
            Core.Dough.Currency.Instance.SignalOnCurrencyChange.AddListener(OnCurrencyChange);
        }

        private void OnDisable()
        {
            // Guards the case where the currency instance is already gone when this component is
            // disabled.
            if (Assets.Scripts.Core.Dough.Currency.Instance != null)
            {
                Assets.Scripts.Core.Dough.Currency.Instance.SignalOnCurrencyChange.RemoveListener(OnCurrencyChange);
            }
        }

        public void SetAmounts(CurrencyAmount[] currencyAmounts)
        {
            CurrentAmounts = currencyAmounts;
            UpdateGraphic();
        }

        /// <summary>
        /// Only the currency ID is checked; a change to any listed currency redraws all three
        /// items.
        /// </summary>
        private void OnCurrencyChange(CurrencyID currencyID, long amount, long difference, Vector3 position)
        {
            if (CurrentAmounts != null)
            {
                for (int i = 0; i < CurrentAmounts.Length; i++)
                {
                    if (CurrentAmounts[i].ID == currencyID)
                    {
                        UpdateGraphic();
                        return;
                    }
                }
            }
        }

        private void UpdateGraphic()
        {
            if (CurrentAmounts == null)
            {
                if (Item1 != null)
                {
                    Item1.gameObject.SetActive(false);
                }

                if (Item2 != null)
                {
                    Item2.gameObject.SetActive(false);
                }

                if (Item3 != null)
                {
                    Item3.gameObject.SetActive(false);
                }
            }
            else
            {
                if (Item1 != null)
                {
                    // A slot is hidden when its entry is missing or its required value is zero or
                    // less.
                    if (CurrentAmounts.Length > 0 && CurrentAmounts[0].Value > 0)
                    {
                        Item1.gameObject.SetActive(true);
                        SetItem(Item1, CurrentAmounts[0]);
                    }
                    else
                    {
                        Item1.gameObject.SetActive(false);
                    }
                }

                if (Item2 != null)
                {
                    if (CurrentAmounts.Length > 1 && CurrentAmounts[1].Value > 0)
                    {
                        Item2.gameObject.SetActive(true);
                        SetItem(Item2, CurrentAmounts[1]);
                    }
                    else
                    {
                        Item2.gameObject.SetActive(false);
                    }
                }

                if (Item3 != null)
                {
                    if (CurrentAmounts.Length > 2 && CurrentAmounts[2].Value > 0)
                    {
                        Item3.gameObject.SetActive(true);
                        SetItem(Item3, CurrentAmounts[2]);
                    }
                    else
                    {
                        Item3.gameObject.SetActive(false);
                    }
                }
            }
        }

        private void SetItem(CurrencyDisplay item, CurrencyAmount currencyAmount)
        {
            // The owned amount is capped at the requirement: owning 250 of 100 shows 100/100 in
            // CorrectAmountColor, while owning 40 shows 40/100 in NotEnoughColor.
            int amount = Mathf.Min((int)Core.Dough.Currency.Instance.GetCurrency(currencyAmount.ID), (int)currencyAmount.Value);
            Color amountColor = amount == (int)currencyAmount.Value ? CorrectAmountColor : NotEnoughColor;

            // Reuses a shared StringBuilder, so it is cleared first and turned into a string
            // before being handed on.
            StringBuilder builder = StringHelper.StringBuilder;
            builder.Length = 0;
            builder.Append(amount);
            builder.Append("/");
            builder.Append(currencyAmount.Value);
            item.SetCurrencyText(currencyAmount.ID, builder.ToString(), amountColor);
        }
    }
}
