/*
 * Keeps a UI element in step with one store product and relays that product's purchase and
 * validation outcomes. While enabled it listens to three IAPManager events. OnStateChange fills in
 * the title, description and price from the product metadata, or writes N/A before the manager is
 * initialized. Results for other products are ignored; matching ones go to the overridable
 * handlers first and then to the serialized UnityEvents.
 */
using DorlaVia.Utils;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Events;

namespace DorlaVia.Purchasing {
	public abstract class APurchaseDisplay : MonoBehaviour {
		[System.Serializable]
		public class OnPurchaseResultEvent : UnityEvent<Product, bool, PurchaseFailureReason> {}
		[System.Serializable]
		public class OnValidationResultEvent : UnityEvent<Product, bool, string> {}

		/// <summary>
		/// Each Enabled flag guards its matching property, so the base class never reads or writes
		/// a text target that a subclass left unassigned.
		/// </summary>
		public abstract bool TitleEnabled { get; }
		public abstract bool DescriptionEnabled { get; }
		public abstract bool PriceEnabled { get; }

		public abstract string Title { get; set; }
		public abstract string Description { get; set; }
		public abstract string Price { get; set; }

		[SerializeField]
		private ProductID _productID;

		public OnPurchaseResultEvent OnPurchaseResult;
        public OnValidationResultEvent OnValidationResult;

		public string ProductID 
		{ 
			get { return _productID.ID; }
			// Refreshes right away only when the object's own active flag is set; otherwise
			// OnEnable does the refresh later.
			set 
			{ 
				_productID.ID = value; 
				if( gameObject.activeSelf )
				{
					OnStateChange(); 
				}
			}
		}

		protected virtual void OnEnable () 
		{
			IAPManager.Instance.OnStateChange.AddListener(OnStateChange);
			IAPManager.Instance.OnPurchaseResult.AddListener(OnPurchaseResultCheck);
      		IAPManager.Instance.OnValidationResult.AddListener(OnValidationResultCheck);
			// Refreshes once on enable, because state changes made while the component was
			// disabled were not heard.
			OnStateChange();
		}

		protected virtual void OnDisable ()
		{
			// Skips unsubscribing when IAPManager.Instance is null at disable time.
			if (IAPManager.Instance != null)
			{
				IAPManager.Instance.OnStateChange.RemoveListener(OnStateChange);
				IAPManager.Instance.OnPurchaseResult.RemoveListener(OnPurchaseResultCheck);
				IAPManager.Instance.OnValidationResult.RemoveListener(OnValidationResultCheck);
			}
		}

		protected virtual void OnStateChange()
		{
			if (IAPManager.Instance.Initialized)
			{
				Product product = IAPManager.Instance.GetProduct(_productID.ID);

				// When GetProduct returns null, the texts keep whatever they showed before.
				if (product != null)
				{
					if (TitleEnabled)
						Title = product.metadata.localizedTitle;

					if (DescriptionEnabled)
						Description = product.metadata.localizedDescription;

					if (PriceEnabled)
						Price = product.metadata.localizedPriceString;
				}
			}
			else
			{
				if (TitleEnabled)
					Title = "N/A";

				if (DescriptionEnabled)
					Description = "N/A";

				if (PriceEnabled)
					Price = "N/A";
			}
		}

		void OnPurchaseResultCheck (Product product, bool successful, PurchaseFailureReason failureReason) 
		{
			// Every product's result arrives here, so only results with this display's ID pass,
			// and HandlePurchaseResult runs before external listeners.
			if(product.definition.id == _productID.ID)
			{
				HandlePurchaseResult(product, successful, failureReason);
				OnPurchaseResult.Invoke(product, successful, failureReason);
			}
		}

		void OnValidationResultCheck (Product product, bool successful, string failureReason) 
		{
			if(product.definition.id == _productID.ID)
			{
				HandleValidationResult(product, successful, failureReason);

				if(OnValidationResult != null)
					OnValidationResult.Invoke(product, successful, failureReason);
			}
		}

		protected virtual void HandlePurchaseResult (Product product, bool successful, PurchaseFailureReason failureReason) {}
		protected virtual void HandleValidationResult (Product product, bool successful, string failureReason) {}
	}
}
