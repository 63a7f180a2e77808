/*
 * Mirrors PlayfabManager.Crowns into AmountText while enabled, writing the current value at once
 * and then on each crowns-changed signal.
 */
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI
{
	public class CrownsDisplay : MonoBehaviour
	{
		public TextMeshProUGUI AmountText;

		private void OnEnable()
		{
			UpdateAmountText(Singleton<PlayfabManager>.Instance.Crowns);
			Singleton<PlayfabManager>.Instance.SignalOnCrownsChanged.AddListener(UpdateAmountText);
		}

		private void OnDisable()
		{
			// The instance is checked first, so disabling still completes when no manager exists.
			if (Singleton<PlayfabManager>.Instance != null)
			{
				Singleton<PlayfabManager>.Instance.SignalOnCrownsChanged.RemoveListener(UpdateAmountText);
			}
		}

		private void UpdateAmountText(int amount)
		{
			AmountText.text = amount.ToString();
		}
	}
}
