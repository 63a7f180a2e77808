/*
 * TextMeshPro version of the purchase button. A click starts a purchase of this display's product
 * ID, and each manager state change sets whether the button can be pressed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorlaVia.Purchasing.TMPro {
	[RequireComponent(typeof(Button))]
	public class PurchaseButtonTMP : PurchaseDisplayTMP {
		private Button _button;
		public bool UninteractiveWhenPurchasing = true;

		protected virtual void Awake () 
		{
			_button = GetComponent<Button>();
		}

		protected override void OnEnable () 
		{
			// Subscribes before base.OnEnable, whose immediate refresh also sets the button's
			// state.
			_button.onClick.AddListener(OnClick);
			base.OnEnable();
		}

		protected override void OnDisable ()
		{
			_button.onClick.RemoveListener(OnClick);
			base.OnDisable();
		}

		void OnClick ()
		{
			IAPManager.Instance.InitiatePurchase(ProductID);
		}

		protected override void OnStateChange()
		{
			base.OnStateChange();

			if(_button != null)
			{
				if(IAPManager.Instance.Initialized)
				{
					// The flag only decides whether the button follows the manager's busy state
					// once the store is initialized; if the flag is off, interactability stays as
					// it was. An uninitialized store always disables the button.
					if (UninteractiveWhenPurchasing)
						_button.interactable = IAPManager.Instance.Initialized && 
										   IAPManager.Instance.CurrentPurchaseID == null &&
						                   !IAPManager.Instance.RestoringTransactions;
				}
				else
				{
					_button.interactable = false;
				}
			}
		}
	}
}
