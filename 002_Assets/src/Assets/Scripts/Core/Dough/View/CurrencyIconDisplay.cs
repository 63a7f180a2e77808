using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Dough.View
{
	/// <summary>
	/// Icon of a currency, taken from its definition.
	/// </summary>
	public class CurrencyIconDisplay : MonoBehaviour
	{
		public Image Icon;
		public CurrencyDefinition.SpriteSize SpriteSize = CurrencyDefinition.SpriteSize.Normal;

		public void SetCurrency(CurrencyID currencyID)
		{
			CurrencyDefinition currencyDefinition = Currency.Instance.GetCurrencyDefinition(currencyID);
			// An unknown currency shows no icon.
			Icon.enabled = currencyDefinition != null;
			if (currencyDefinition != null)
			{
				Icon.sprite = currencyDefinition.GetSprite(SpriteSize);
			}
		}
	}
}
