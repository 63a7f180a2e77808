/*
 * A purchase display that is also a Button. A click asks IAPManager to buy the configured product,
 * and each state refresh also decides whether the button can be pressed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorlaVia.Purchasing
{
	[RequireComponent(typeof(Button))]
	public class PurchaseButton : PurchaseDisplay {
		private Button _button;
		public bool UninteractiveWhenPurchasing = true;

		protected virtual void Awake () 
		{
			_button = GetComponent<Button>();
		}

		protected override void OnEnable () 
		{
			// The click listener is added before base.OnEnable, whose refresh relies on _button,
			// which was set in Awake.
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
					// With the flag on, the button is pressable only when no purchase is pending
					// and no restore is running; with it off, it keeps its last state. Before
					// initialization it is always disabled.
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
