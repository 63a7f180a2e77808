/*
 * Writes the price value for PriceName into the text once in Awake.
 */
using Assets.Scripts.Core.Dough;
using TMPro;
using UnityEngine;

public class PriceDisplay : MonoBehaviour
{
	public PriceNames PriceName;

	public TextMeshProUGUI PriceDisplayText;

	private void Awake()
	{
		if (PriceDisplayText == null)
		{
			return;
		}
		PriceDisplayText.text = Currency.GetPrice(PriceName).Value.ToString();
	}

	private void Update()
	{
	}
}
