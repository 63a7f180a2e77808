/*
 * Adds a second text field to the currency display that shows a gained amount as "+" followed by
 * the number.
 */
using TMPro;

namespace Assets.Scripts.Core.Dough.View
{
	public class CurrencyAdditionDisplay : CurrencyDisplay
	{
		public TextMeshProUGUI AdditionText;

		public void SetCurrencyAddition(int amount)
		{
			AdditionText.text = "+" + amount;
			AdditionText.gameObject.SetActive(value: true);
		}
	}
}
