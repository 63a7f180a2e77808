/*
 * Draws one day tile of the daily reward calendar in one of three states and forwards clicks to
 * the daily rewards manager. SetupReward sets chest formatting, applies the coin multiplier to
 * coin rewards, then sets the visibility of the amount, icon, day number and claim markers for the
 * chosen state. The button listener is added in OnEnable and removed in OnDisable, so enabling the
 * tile again does not stack handlers.
 */
using System;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using static Assets.Scripts.Core.Game;
using static Assets.Scripts.Data.GlobalData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Rewards
{
    public class DailyRewardItemController : MonoBehaviour
    {
        public enum State
        {
            Disabled,
            Claimable,
            Claimed
        }

        public CurrencyDisplay CurrencyDisplay;

        public Button Button;
        public CurrencyIconDisplay CurrencyIconDisplay;
        public TextMeshProUGUI DayNumberText;

        public GameObject ClaimedGraphic;
        public GameObject ClaimableGraphic;

        public bool IsChest { get; private set; }

        private void OnEnable()
        {
            if (Button != null)
            {
                Button.onClick.AddListener(OnClicked);
            }
        }

        private void OnDisable()
        {
            if (Button != null)
            {
                Button.onClick.RemoveListener(OnClicked);
            }
        }

        /// <summary>
        /// CurrencyDisplay and CurrencyIconDisplay must be assigned, since they are used without
        /// null checks. The chest flag and suffix are set before the switch, so an undefined state
        /// throws only after changing them. Every state leaves the button non-interactable.
        /// </summary>
        public void SetupReward(State state, CurrencyAmount currencyAmount, int day)
        {
            // For chests the currency display keeps its own icon and shows an "x" suffix. Other
            // rewards clear the suffix and let the display update the icon.
            IsChest = DailyRewardsMgr.IsChest(currencyAmount.ID);

            CurrencyDisplay.UpdateIcon = !IsChest;
            CurrencyDisplay.Sufix = IsChest ? "x" : string.Empty;
            CurrencyDisplay.UseTextAdditions = IsChest;

            // Only coins are scaled, and only when the multiplier is above 1: 100 coins with a
            // multiplier of 3 show as 300. A new CurrencyAmount is assigned to the local
            // parameter, so the caller's value is left alone.
            if (currencyAmount.ID == CurrencyID.Coins && ApplicationData.CoinsMultiplier > 1)
            {
                currencyAmount = new CurrencyAmount(currencyAmount.ID, currencyAmount.Value * ApplicationData.CoinsMultiplier);
            }

            switch (state)
            {
                case State.Disabled:
                    if (Button)
                    {
                        Button.interactable = false;
                    }

                    CurrencyDisplay.gameObject.SetActive(true);
                    CurrencyDisplay.SetCurrency(currencyAmount);

                    CurrencyIconDisplay.SetCurrency(currencyAmount.ID);

                    if (DayNumberText != null)
                    {
                        DayNumberText.text = day.ToString();
                    }

                    if (ClaimableGraphic != null)
                    {
                        ClaimableGraphic.gameObject.SetActive(false);
                    }

                    if (ClaimedGraphic != null)
                    {
                        ClaimedGraphic.SetActive(false);
                    }

                    break;

                // Same as Disabled except that the claimable marker is shown.
                case State.Claimable:
                    if (Button)
                    {
                        Button.interactable = false;
                    }

                    CurrencyDisplay.gameObject.SetActive(true);
                    CurrencyDisplay.SetCurrency(currencyAmount);

                    CurrencyIconDisplay.SetCurrency(currencyAmount.ID);

                    if (DayNumberText != null)
                    {
                        DayNumberText.text = day.ToString();
                    }

                    if (ClaimableGraphic != null)
                    {
                        ClaimableGraphic.gameObject.SetActive(true);
                    }

                    if (ClaimedGraphic != null)
                    {
                        ClaimedGraphic.SetActive(false);
                    }

                    break;
                // The amount is hidden and only the icon and the claimed marker remain.
                case State.Claimed:
                    if (Button)
                    {
                        Button.interactable = false;
                    }

                    CurrencyDisplay.gameObject.SetActive(false);

                    CurrencyIconDisplay.SetCurrency(currencyAmount.ID);

                    if (DayNumberText != null)
                    {
                        DayNumberText.text = day.ToString();
                    }

                    if (ClaimableGraphic != null)
                    {
                        ClaimableGraphic.gameObject.SetActive(false);
                    }

                    if (ClaimedGraphic != null)
                    {
                        ClaimedGraphic.SetActive(true);
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException("state");
            }
        }

        /// <summary>
        /// Passes false to ClaimReward on the DailyRewardsMgr reached through the static Game
        /// import.
        /// </summary>
        private void OnClicked()
        {
            DailyRewardsMgr.ClaimReward(false);
        }
    }
}
