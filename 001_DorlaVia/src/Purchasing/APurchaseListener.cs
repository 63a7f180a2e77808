/*
 * Contract for components that take part in each stage of a purchase for the product IDs they
 * report listening to.
 */
using UnityEngine;
using UnityEngine.Purchasing;

namespace DorlaVia.Purchasing
{
	public abstract class APurchaseListener : MonoBehaviour {
		public abstract void OnPurchaseInitiated (string productID);
		public abstract PurchaseProcessingResult ProcessPurchase (Product product);
		public abstract void OnPurchaseFailed (Product product, PurchaseFailureReason reason);
		public abstract bool IsListeningToId (string id);
	}
}
