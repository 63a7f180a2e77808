/*
 * Serializable per-user subscription record holding its terms plus start and last-claim times.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Data.Subscriptions
{
	[Serializable]
	public class SubscriptionUserData
	{
		public int NumOfDays;

		public string Currency;

		public int AmountPerDay;

		public long StartTime;

		public long LastClaimTime;
	}
}
