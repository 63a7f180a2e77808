/*
 * A UI component that shows a currency amount as text, with an icon, text colour and background
 * taken from that currency's definition. The SetCurrency overloads format the number, either with
 * FormatHelper's large-number format or as plain digits, record it in _amount, and hand the text
 * to SetCurrencyText. Overloads that take a CurrencyID first run UpdateGraphic, which subclasses
 * override to add their own visuals. SetPriceToFree instead gives the field to the localization
 * component and hides the icon.
 */
using Assets.Scripts.Core.View.Screen;
using DorlaVia.I2Utils;
using DorlaVia.Utils;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Dough.View
{
	public class CurrencyDisplay : MonoBehaviour
	{
		public bool UpdateIcon = true;
		public bool UpdateTextColor;
		public bool UpdateBkgColor;
		public I2ColoredTermSelector FreeTerm;

		[Space(10f)]
		public bool UseTextAdditions;
		public string Prefix;
		public string Sufix;

		[Space(10f)]
		public TextMeshProUGUI TextField;
		public I2.Loc.Localize TextFieldLoc;
		public Image CurrencyImage;
		public Image Background;

		[Space(10f)]
		public CurrencyDefinition.SpriteSize SpriteSize = CurrencyDefinition.SpriteSize.Normal;
		public bool UsePresetFormat = true;

		private long _amount;

		protected CurrencyID _currentCurrencyID;

		/// <summary>
		/// One builder is shared by every CurrencyDisplay; each use clears it and turns it into a
		/// string before returning, so no text carries over between calls.
		/// </summary>
		private static StringBuilder _stringBuilder = new StringBuilder(15);
		/// <summary>
		/// Setting this also refreshes the icon and colours for the new currency.
		/// </summary>
		public CurrencyID CurrentCurrencyID
		{
			get
			{
				return _currentCurrencyID;
			}
			set
			{
				_currentCurrencyID = value;
				UpdateGraphic(value);
			}
		}
		/// <summary>
		/// Reports the last amount passed to a SetCurrency overload, which writes _amount directly.
		/// </summary>
		public long Amount
		{
			get
			{
				return _amount;
			}
			private set
			{
			}
		}

		public virtual void SetCurrency(long amount)
		{
			string text;
			if (UsePresetFormat)
			{
				text = FormatHelper.FormatLargeNumber(amount);
			}
			else
			{
				text = amount + "";
			}
			_amount = amount;
			SetCurrencyText(text);
		}

		public void SetCurrencyText(string text)
		{
			// Turns off the localization component that SetPriceToFree enables, so it stops
			// driving the field once a numeric amount is shown again.
			if (TextFieldLoc != null)
			{
				TextFieldLoc.enabled = false;
			}
			if (UseTextAdditions)
			{
				// With Prefix "+" and text "250", the field shows "+250"; an empty Prefix or Sufix
				// is skipped.
				_stringBuilder.Length = 0;
				if (!string.IsNullOrEmpty(Prefix))
				{
					_stringBuilder.Append(Prefix);
				}
				_stringBuilder.Append(text);
				if (!string.IsNullOrEmpty(Sufix))
				{
					_stringBuilder.Append(Sufix);
				}
				TextField.text = _stringBuilder.ToString();
			}
			else
			{
				TextField.text = text;
			}
		}

		public void SetCurrencyText(CurrencyID currencyID, string text)
		{
			UpdateGraphic(currencyID);
			SetCurrencyText(text);
		}

		public void SetCurrencyText(CurrencyID currencyID, string text, Color overrideTextColor)
		{
			UpdateGraphic(currencyID);
			SetCurrencyText(text);
			// The colour is set last so it wins over the definition's TextColor that UpdateGraphic
			// applies when UpdateTextColor is on.
			TextField.color = overrideTextColor;
		}

		public virtual void SetCurrency(CurrencyID currencyID, long amount)
		{
			if (UsePresetFormat)
			{
				SetCurrencyText(currencyID, FormatHelper.FormatLargeNumber(amount));
			}
			else
			{
				SetCurrencyText(currencyID, amount + "");
			}
			_amount = amount;
		}

		public virtual void SetCurrency(CurrencyID currencyID, long amount, Color overrideTextColor)
		{
			if (UsePresetFormat)
			{
				SetCurrencyText(currencyID, FormatHelper.FormatLargeNumber(amount), overrideTextColor);
			}
			else
			{
				SetCurrencyText(currencyID, amount + "", overrideTextColor);
			}
			_amount = amount;
		}

		public void SetCurrency(CurrencyAmount currencyAmount)
		{
			SetCurrency(currencyAmount.ID, currencyAmount.Value);
		}

		public void SetCurrency(CurrencyAmount currencyAmount, Color overrideTextColor)
		{
			SetCurrency(currencyAmount.ID, currencyAmount.Value, overrideTextColor);
		}

		/// <summary>
		/// Shows this display (a reward row hidden until it has an amount) with the amount.
		/// </summary>
		public void SetCurrencyActivated(CurrencyAmount currencyAmount)
		{
			gameObject.SetActive(true);
			SetCurrency(currencyAmount);
		}

		/// <summary>
		/// Builds the same string SetCurrencyText would show, without touching the UI; the
		/// multiplied subclass uses it for the unscaled amount.
		/// </summary>
		public string GetFormatedValue(long amount)
		{
			string text;
			if (UsePresetFormat)
			{
				text = FormatHelper.FormatLargeNumber(amount);
			}
			else
			{
				text = amount + "";
			}
			if (UseTextAdditions)
			{
				_stringBuilder.Length = 0;
				if (!string.IsNullOrEmpty(Prefix))
				{
					_stringBuilder.Append(Prefix);
				}
				_stringBuilder.Append(text);
				if (!string.IsNullOrEmpty(Sufix))
				{
					_stringBuilder.Append(Sufix);
				}
				return _stringBuilder.ToString();
			}
			return text;
		}

		/// <summary>
		/// The free term and its colour apply only when TextFieldLoc is assigned. The icon comes
		/// back only through UpdateGraphic, when a definition exists and UpdateIcon is on.
		/// </summary>
		public void SetPriceToFree()
		{
			if (TextFieldLoc != null)
			{
				TextFieldLoc.enabled = true;
				TextFieldLoc.Term = FreeTerm.Term;
				FreeTerm.UpdateColor(TextField);
			}
			if (CurrencyImage != null)
			{
				CurrencyImage.enabled = false;
			}
		}

		/// <summary>
		/// Stores the ID first, so subclasses reading _currentCurrencyID in their overrides see the
		/// new currency.
		/// </summary>
		protected virtual void UpdateGraphic(CurrencyID currencyID)
		{
			_currentCurrencyID = currencyID;
			// Requires the Currency singleton to be available when any currency is shown.
			CurrencyDefinition currencyDefinition = Currency.Instance.GetCurrencyDefinition(currencyID);
			if (currencyDefinition != null)
			{
				if (UpdateIcon && CurrencyImage != null)
				{
					Sprite sprite = currencyDefinition.GetSprite(SpriteSize);
					// A missing sprite for the chosen size keeps the previous sprite but still
					// shows the image.
					if (sprite != null)
					{
						CurrencyImage.sprite = sprite;
					}
					CurrencyImage.enabled = true;
					CurrencyImage.gameObject.SetActive(true);
				}
				if (UpdateTextColor)
				{
					TextField.color = currencyDefinition.TextColor;
				}
				if (UpdateBkgColor && Background != null)
				{
					Background.color = currencyDefinition.BackgroundColor;
				}
			}
			else if (CurrencyImage != null)
			{
				// An ID with no definition, such as Undefined, hides the icon rather than leaving
				// a stale one.
				CurrencyImage.enabled = false;
			}
		}
	}
}
