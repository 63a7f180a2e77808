/*
 * Shows up to six daily reward amounts in fixed slots: list index 0 goes to Item1 and so on up to
 * index 5, and entries beyond six are not shown. SetAmounts stores the list reference and Clear
 * drops it. Both redraw through UpdateGraphic, which hides every slot for a null or empty list.
 * Otherwise each slot fills or hides itself through SetItem. ItemsInside records whether the list
 * was non-empty.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using static Assets.Scripts.Core.Game;
using UnityEngine;

namespace Assets.Scripts.Graphic.Rewards
{
    public class DailyRewardDisplay : MonoBehaviour
    {
        [HeaderAttribute("Items")]
        public CurrencyDisplay Item1;
        public CurrencyDisplay Item2;
        public CurrencyDisplay Item3;
        public CurrencyDisplay Item4;
        public CurrencyDisplay Item5;
        public CurrencyDisplay Item6;

        public List<CurrencyAmount> CurrentAmounts;

        public bool ItemsInside { get; private set; }

        public void Clear()
        {
            CurrentAmounts = null;

            UpdateGraphic();
        }

        /// <summary>
        /// Keeps a reference to the caller's list, so later changes to it appear on the next
        /// redraw.
        /// </summary>
        public void SetAmounts(List<CurrencyAmount> currencyAmounts)
        {
            this.CurrentAmounts = currencyAmounts;

            UpdateGraphic();
        }

        /// <summary>
        /// ItemsInside becomes true for any non-empty list, even when every amount is zero or less
        /// and all slots end up hidden.
        /// </summary>
        private void UpdateGraphic()
        {
            if (CurrentAmounts == null || CurrentAmounts.Count == 0)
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
                if (Item4 != null)
                {
                    Item4.gameObject.SetActive(false);
                }
                if (Item5 != null)
                {
                    Item5.gameObject.SetActive(false);
                }
                if (Item6 != null)
                {
                    Item6.gameObject.SetActive(false);
                }

                ItemsInside = false;
            }
            else
            {
                if (Item1 != null)
                {
                    SetItem(Item1, 0);
                }
                if (Item2 != null)
                {
                    SetItem(Item2, 1);
                }
                if (Item3 != null)
                {
                    SetItem(Item3, 2);
                }
                if (Item4 != null)
                {
                    SetItem(Item4, 3);
                }
                if (Item5 != null)
                {
                    SetItem(Item5, 4);
                }
                if (Item6 != null)
                {
                    SetItem(Item6, 5);
                }

                ItemsInside = true;
            }
        }

        /// <summary>
        /// A slot shows only when its index is in range and the amount is positive, so 0 coins at
        /// index 2 hides Item3. Dumb1, Shields and Brick amounts switch on text additions with an
        /// "x" suffix before SetCurrency draws them.
        /// </summary>
        private void SetItem(CurrencyDisplay item, int index)
        {
            if (CurrentAmounts.Count > index && CurrentAmounts[index].Value > 0)
            {
                var amount = CurrentAmounts[index];

                item.gameObject.SetActive(true);

                if (amount.ID == CurrencyID.Dumb1 || amount.ID == CurrencyID.Shields || amount.ID == CurrencyID.Brick)
                {
                    item.UseTextAdditions = true;
                    item.Sufix = "x";
                }

                item.SetCurrency(amount);
            }
            else
            {
                item.gameObject.SetActive(false);
            }
        }
    }
}
