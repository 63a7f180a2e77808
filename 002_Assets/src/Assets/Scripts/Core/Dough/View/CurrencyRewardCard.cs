using UnityEngine;

namespace Assets.Scripts.Core.Dough.View
{
	/// <summary>
	/// Reward tile of a currency. Once the daily income limit is reached it shows the limit notice
	/// in place of the amount.
	/// </summary>
	public class CurrencyRewardCard : MonoBehaviour
	{
		public GameObject AmountObject;
		public GameObject DailyLimitObject;

		public void SetupDailyLimit(bool dailyLimit)
		{
			if (AmountObject != null)
			{
				AmountObject.SetActive(!dailyLimit);
			}
			if (DailyLimitObject != null)
			{
				DailyLimitObject.SetActive(dailyLimit);
			}
		}
	}
}
