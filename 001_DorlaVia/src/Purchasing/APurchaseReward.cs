/*
 * Asset-based purchase hooks. Every hook does nothing by default and both bool hooks return false,
 * so a subclass overrides only the stages it needs.
 */
using UnityEngine;
using UnityEngine.Purchasing;

namespace DorlaVia.Purchasing
{
	public abstract class APurchaseReward : ScriptableObject {
		public bool ValidatePurchase;

		public virtual void OnPurchaseInitiated (string productID) {}

		public virtual bool OnPurchaseCompleteUnvalidated (Product product) { return false; }
		public virtual void OnPurchaseFailed (Product product) {}

		public virtual bool OnPurchaseValidated (Product product) { return false; }
		public virtual void OnValidationFailed (Product product, string errorMessage) {}
	}
}
