/*
 * Button that asks IAPManager to restore earlier transactions. It can be pressed only while the
 * manager is initialized, has no purchase pending and is not already restoring, and it rechecks
 * this on every manager state change.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorlaVia.Purchasing {
	public class RestorePurchasesButton : MonoBehaviour {
		private Button _button;

		protected virtual void Awake () 
		{
			_button = GetComponent<Button>();
		}
		
		protected virtual void OnEnable () 
		{
			IAPManager.Instance.OnStateChange.AddListener(OnStateChange);
            _button.onClick.AddListener(OnClick);
			OnStateChange();
		}

		protected virtual void OnDisable ()
		{
			if (IAPManager.Instance != null)
				IAPManager.Instance.OnStateChange.RemoveListener(OnStateChange);
            
			// Either reference may be null when the component is disabled, so each removal is
			// guarded on its own.
			if(_button != null)
                _button.onClick.RemoveListener(OnClick);
		}

		void OnClick ()
		{
			IAPManager.Instance.RestoreTransactions();
		}
	
		void OnStateChange ()
		{
			_button.interactable = IAPManager.Instance.Initialized && IAPManager.Instance.CurrentPurchaseID == null && !IAPManager.Instance.RestoringTransactions;
		}
	    
	}
}
