/*
 * A currency display that shows amounts scaled by the global coin multiplier. Each SetCurrency
 * override passes the amount through unchanged when ApplicationData.CoinsMultiplier is 1, and
 * otherwise shows the product and writes the unscaled amount to OriginalTextField. UpdateModifier
 * shows the "Nx" label and the original-amount field only for Coins with a multiplier above 1. It
 * runs after every graphic update and whenever a multiplier purchase is announced while the
 * display is enabled.
 */
using Assets.Scripts.Core.View.Screen;
using static Assets.Scripts.Data.GlobalData;
using Assets.Scripts.Mobile;
using DorlaVia.I2Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Dough.View
{
	public class CurrencyDisplayMultiplied : CurrencyDisplay
	{
		public TextMeshProUGUI OriginalTextField;
		public TextMeshProUGUI MultiplierText;

		/// <summary>
		/// The subscription is paired with removal in OnDisable, so an inactive display is not
		/// refreshed by purchase events.
		/// </summary>
		private void OnEnable()
		{
			CoinMultiplierPurchaser.CoinMultiplierBought.AddListener(UpdateModifier);
		}

		private void OnDisable()
		{
			CoinMultiplierPurchaser.CoinMultiplierBought.RemoveListener(UpdateModifier);
		}

		public override void SetCurrency(CurrencyID currencyID, long amount)
		{
			if (ApplicationData.CoinsMultiplier == 1)
			{
				base.SetCurrency(currencyID, amount);
			}
			else
			{
				// The scaling applies whatever the currency: with multiplier 2 and amount 150 the
				// main field shows 300 and OriginalTextField shows 150.
				base.SetCurrency(currencyID, ApplicationData.CoinsMultiplier * amount);
				if (OriginalTextField != null)
				{
					OriginalTextField.text = GetFormatedValue(amount);
				}
			}
		}

		/// <summary>
		/// This overload takes no ID, so the label visibility still follows the last currency set
		/// through UpdateGraphic.
		/// </summary>
		public override void SetCurrency(long amount)
		{
			if (ApplicationData.CoinsMultiplier == 1)
			{
				base.SetCurrency(amount);
			}
			else
			{
				base.SetCurrency(ApplicationData.CoinsMultiplier * amount);
				if (OriginalTextField != null)
				{
					OriginalTextField.text = GetFormatedValue(amount);
				}
			}
		}

		public override void SetCurrency(CurrencyID currencyID, long amount, Color overrideTextColor)
		{
			if (ApplicationData.CoinsMultiplier == 1)
			{
				base.SetCurrency(currencyID, amount, overrideTextColor);
			}
			else
			{
				base.SetCurrency(currencyID, ApplicationData.CoinsMultiplier * amount, overrideTextColor);
				if (OriginalTextField != null)
				{
					OriginalTextField.text = GetFormatedValue(amount);
				}
			}
		}

		protected override void UpdateGraphic(CurrencyID currencyID)
		{
			base.UpdateGraphic(currencyID);
			UpdateModifier();
		}

		/// <summary>
		/// Only toggles the labels. A purchase event does not rescale amounts already shown until
		/// SetCurrency is called again.
		/// </summary>
		private void UpdateModifier()
		{
			if (_currentCurrencyID == CurrencyID.Coins && ApplicationData.CoinsMultiplier > 1)
			{
				if (MultiplierText != null)
				{
					MultiplierText.text = ApplicationData.CoinsMultiplier + "x";
					MultiplierText.gameObject.SetActive(true);
				}
				if (OriginalTextField != null)
				{
					OriginalTextField.gameObject.SetActive(true);
				}
			}
			else
			{
				if (MultiplierText != null)
				{
					MultiplierText.gameObject.SetActive(false);
				}
				if (OriginalTextField != null)
				{
					OriginalTextField.gameObject.SetActive(false);
				}
			}
		}
	}
}
