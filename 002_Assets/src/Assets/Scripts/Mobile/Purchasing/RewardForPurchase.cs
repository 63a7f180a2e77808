/*
 * Pairs a product identifier with the reward granted for buying it.
 */
using System;
using DorlaVia.Purchasing;

namespace Assets.Scripts.Mobile.Purchasing {
	[Serializable]
	public class RewardForPurchase {
		public ProductID ProductID;
		public APurchaseReward Reward;
	}
}
