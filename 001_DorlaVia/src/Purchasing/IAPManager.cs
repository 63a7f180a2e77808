/*
 * Initialize registers each product ID once with Unity IAP and passes this object to
 * UnityPurchasing as the store listener; OnInitialized then keeps the controller and extensions,
 * and from that point Initialized is true. InitiatePurchase and RestoreTransactions share
 * CurrentPurchaseID and RestoringTransactions as a busy lock, so each refuses to start while the
 * other runs. The store answers through ProcessPurchase or OnPurchaseFailed, which tell the
 * matching listeners and reward, raise OnPurchaseResult and release the lock through EndPurchase.
 * The server's validation answer comes later, on its own, through OnValidated.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Mobile.Purchasing;
using DorlaVia.Utils;
using Newtonsoft.Json.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

namespace DorlaVia.Purchasing
{
    /// <summary>
    /// The game's in-app store: initializes the store with its products, runs one purchase at a
    /// time and restores purchases. A paid purchase reaches the purchase listeners and the product's
    /// reward (at purchase, or after its receipt is validated, as the reward asks), once per
    /// transaction; its receipt goes to the game's server, which validates it and grants what was
    /// bought. Every result and state change is told through its events.
    /// </summary>
    public class IAPManager : Singleton<IAPManager>, IStoreListener
    {
        /// <summary>
        /// A product that the store sells.
        /// </summary>
        [Serializable]
        public struct StoreProduct
        {
            public ProductID ProductID;
            public ProductType Type;
        }

        [Tooltip("Products the store sells; products of the rewards list are added as consumables.")]
        public List<StoreProduct> Products = new List<StoreProduct>();
        /// <summary>
        /// Rewards are matched by product ID in list order, so with two entries for one ID only the
        /// first one's reward is ever used.
        /// </summary>
        public List<RewardForPurchase> Rewards = new List<RewardForPurchase>();
        /// <summary>
        /// Each listener chooses its products through IsListeningToId; null entries are skipped.
        /// </summary>
        public List<APurchaseListener> PurchaseListeners = new List<APurchaseListener>();

        /// <summary>
        /// Raised when Initialized, CurrentPurchaseID or RestoringTransactions change.
        /// </summary>
        public UnityEvent OnStateChange = new UnityEvent();
        public APurchaseDisplay.OnPurchaseResultEvent OnPurchaseResult = new APurchaseDisplay.OnPurchaseResultEvent();
        public APurchaseDisplay.OnValidationResultEvent OnValidationResult = new APurchaseDisplay.OnValidationResultEvent();

        /// <summary>
        /// Null until OnInitialized runs; every call that needs the store checks Initialized first.
        /// </summary>
        private IStoreController _storeController;
        private IExtensionProvider _storeExtensions;
        /// <summary>
        /// Transaction IDs already handled; the set starts empty for each instance.
        /// </summary>
        private readonly HashSet<string> _processedTransactions = new HashSet<string>();

        protected IAPManager() { }

        public bool Initialized
        {
            get { return _storeController != null; }
        }

        /// <summary>
        /// The product being bought, null when no purchase runs.
        /// </summary>
        public string CurrentPurchaseID { get; private set; }

        /// <summary>
        /// True from RestoreTransactions until the platform's callback reaches
        /// OnTransactionsRestored.
        /// </summary>
        public bool RestoringTransactions { get; private set; }

        protected override void Initialize()
        {
            base.Initialize();

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            // Keeps an ID from being registered twice, and Products are added first. For example,
            // a Products entry "gems" as NonConsumable plus a reward for "gems" registers a single
            // NonConsumable "gems".
            var added = new HashSet<string>();
            for (var i = 0; i < Products.Count; i++)
            {
                if (added.Add(Products[i].ProductID.ID))
                {
                    builder.AddProduct(Products[i].ProductID.ID, Products[i].Type);
                }
            }

            for (var i = 0; i < Rewards.Count; i++)
            {
                if (Rewards[i] != null && added.Add(Rewards[i].ProductID.ID))
                {
                    builder.AddProduct(Rewards[i].ProductID.ID, ProductType.Consumable);
                }
            }

            // The count is of distinct product IDs, not of list entries.
            Debug.LogFormat("[IAPManager] Initializing the store with {0} products", added.Count);
            // Initialization runs asynchronously; its outcome arrives in OnInitialized or
            // OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }

        public Product GetProduct(string productID)
        {
            // Before initialization this returns null, the same as for an unknown product.
            return Initialized ? _storeController.products.WithID(productID) : null;
        }

        public void InitiatePurchase(string productID)
        {
            if (!Initialized)
            {
                Debug.LogWarningFormat("[IAPManager] The store is not initialized; cannot buy '{0}'.", productID);
                return;
            }

            // Only one operation runs at a time: a purchase in progress or a restore blocks any
            // new purchase.
            if (CurrentPurchaseID != null || RestoringTransactions)
            {
                Debug.LogWarningFormat("[IAPManager] Busy ('{0}'); cannot buy '{1}' now.", CurrentPurchaseID, productID);
                return;
            }

            var product = GetProduct(productID);
            if (product == null)
            {
                Debug.LogErrorFormat("[IAPManager] Unknown product '{0}'.", productID);
                return;
            }

            Debug.LogFormat("[IAPManager] Purchase of '{0}' initiated", productID);
            // Set before the store is asked, so EndPurchase, run from the store's callbacks, finds
            // and clears it.
            CurrentPurchaseID = productID;

            foreach (var listener in ListenersOf(productID))
            {
                listener.OnPurchaseInitiated(productID);
            }

            var reward = GetReward(productID);
            if (reward != null)
            {
                reward.OnPurchaseInitiated(productID);
            }

            // State listeners see the new CurrentPurchaseID before the store takes over.
            OnStateChange.Invoke();
            _storeController.InitiatePurchase(product);
        }

        public void RestoreTransactions()
        {
            // Refuses silently, without a log, when the store is not ready or another operation
            // runs.
            if (!Initialized || RestoringTransactions || CurrentPurchaseID != null)
            {
                return;
            }

            Debug.Log("[IAPManager] Restoring transactions");
            RestoringTransactions = true;
            OnStateChange.Invoke();

            // The callback clears RestoringTransactions; until it arrives, purchases are refused.
            Action<bool> onRestored = OnTransactionsRestored;
            // iPhone restores through the Apple extension; every other platform uses the Google
            // Play one.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                _storeExtensions.GetExtension<IAppleExtensions>().RestoreTransactions(onRestored);
            }
            else
            {
                _storeExtensions.GetExtension<IGooglePlayStoreExtensions>().RestoreTransactions(onRestored);
            }
        }

        #region IStoreListener

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            Debug.Log("[IAPManager] Store initialized");
            _storeController = controller;
            _storeExtensions = extensions;
            OnStateChange.Invoke();
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // Initialized stays false, so InitiatePurchase and RestoreTransactions keep refusing.
            Debug.LogErrorFormat("[IAPManager] Store initialization failed: {0}", error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            var product = e.purchasedProduct;
            var productID = product.definition.id;
            // Complete unless some listener answers Pending; a single Pending listener makes the
            // whole result Pending.
            var result = PurchaseProcessingResult.Complete;

            // A transaction that was already handled (the store may send it again) rewards nothing.
            if (!string.IsNullOrEmpty(product.transactionID) && !_processedTransactions.Add(product.transactionID))
            {
                Debug.LogFormat("[IAPManager] Purchase of '{0}' was already processed", productID);
                // The lock is released here too, so a repeated delivery cannot leave the manager
                // busy.
                EndPurchase(productID);
                return result;
            }

            Debug.LogFormat("[IAPManager] Purchase of '{0}' paid", productID);
            // The receipt goes before the rewards' own server calls, so a resync reads what it granted.
            ValidateOnServer(product);

            // Each listener is asked even after one has answered Pending.
            foreach (var listener in ListenersOf(productID))
            {
                if (listener.ProcessPurchase(product) == PurchaseProcessingResult.Pending)
                {
                    result = PurchaseProcessingResult.Pending;
                }
            }

            var reward = GetReward(productID);
            // Rewards that ask for validation wait for OnValidated instead; the others are granted
            // here at once.
            if (reward != null && !reward.ValidatePurchase)
            {
                reward.OnPurchaseCompleteUnvalidated(product);
            }

            OnPurchaseResult.Invoke(product, true, PurchaseFailureReason.Unknown);
            // Runs after the listeners and the reward, so state listeners see the purchase end
            // last.
            EndPurchase(productID);
            return result;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            var productID = product.definition.id;
            Debug.LogFormat("[IAPManager] Purchase of '{0}' failed: {1}", productID, failureReason);

            foreach (var listener in ListenersOf(productID))
            {
                listener.OnPurchaseFailed(product, failureReason);
            }

            var reward = GetReward(productID);
            if (reward != null)
            {
                reward.OnPurchaseFailed(product);
            }

            OnPurchaseResult.Invoke(product, false, failureReason);
            // A failure releases the lock just as a success does, so a new purchase can start.
            EndPurchase(productID);
        }

        #endregion

        private void OnTransactionsRestored(bool success)
        {
            Debug.LogFormat("[IAPManager] Transactions restored: {0}", success);
            // The lock is released whether or not the restore succeeded.
            RestoringTransactions = false;
            OnStateChange.Invoke();
        }

        private void EndPurchase(string productID)
        {
            // Only the purchase that was started is cleared; a purchase of another product
            // processed meanwhile leaves CurrentPurchaseID as it is, though the state event still
            // fires.
            if (CurrentPurchaseID == productID)
            {
                CurrentPurchaseID = null;
            }

            OnStateChange.Invoke();
        }

        private APurchaseReward GetReward(string productID)
        {
            // Returns the first entry whose product ID matches.
            for (var i = 0; i < Rewards.Count; i++)
            {
                if (Rewards[i] != null && Rewards[i].ProductID.ID == productID)
                {
                    return Rewards[i].Reward;
                }
            }

            return null;
        }

        private List<APurchaseListener> ListenersOf(string productID)
        {
            // FindAll builds a new list, so a listener that changes PurchaseListeners during its
            // callback does not disturb the caller's loop.
            return PurchaseListeners.FindAll(l => l != null && l.IsListeningToId(productID));
        }

        /// <summary>
        /// Hands the Google Play receipt (the signed purchase data) to the server; its answer runs
        /// the reward's validated hooks, when the reward asks for validation, and the validation
        /// result.
        /// </summary>
        private void ValidateOnServer(Product product)
        {
            // The receipt is JSON whose Payload field holds a second JSON text; that inner object
            // carries the purchase data under "json" and its signature under "signature".
            var payload = JObject.Parse((string)JObject.Parse(product.receipt)["Payload"]);
            var request = new ValidateGooglePlayPurchaseRequest { ReceiptJson = (string)payload["json"], Signature = (string)payload["signature"] };
            // Both answers go to OnValidated: a null message means success, the error report means
            // failure.
            PlayFabClientAPI.ValidateGooglePlayPurchase(request, result => OnValidated(product, null), error => OnValidated(product, error.GenerateErrorReport()));
        }

        private void OnValidated(Product product, string errorMessage)
        {
            var reward = GetReward(product.definition.id);
            if (errorMessage != null)
            {
                Debug.LogWarningFormat("[IAPManager] Purchase of '{0}' not validated: {1}", product.definition.id, errorMessage);
            }

            // Only rewards that set ValidatePurchase are granted or refused here; the others were
            // already granted in ProcessPurchase.
            if (reward != null && reward.ValidatePurchase)
            {
                if (errorMessage == null)
                {
                    reward.OnPurchaseValidated(product);
                }
                else
                {
                    reward.OnValidationFailed(product, errorMessage);
                }
            }

            // Raised for every validated product, whether or not it has a reward.
            OnValidationResult.Invoke(product, errorMessage == null, errorMessage);
        }
    }
}
