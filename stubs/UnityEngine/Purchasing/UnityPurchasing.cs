// Stand-in for Unity IAP's store (UnityEngine.Purchasing): it initializes with the products that it is
// given and answers on the next frame, as a store answers after the call. Every purchase fails unpaid
// (PaymentDeclined) unless a test sets StandInPays; a paid one has a Google Play receipt (the signed
// purchase data), which the store keeps so the server stand-in can check it. A restore finds nothing.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Receives the store's answers.
    /// </summary>
    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    /// <summary>
    /// The initialized store: its products and the purchase calls.
    /// </summary>
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IGooglePlayStoreExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IPurchasingModule
    {
    }

    /// <summary>
    /// The platform's store module.
    /// </summary>
    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    /// <summary>
    /// The products to initialize the store with.
    /// </summary>
    public class ConfigurationBuilder
    {
        internal readonly HashSet<ProductDefinition> Products = new HashSet<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.Add(new ProductDefinition(id));
            return this;
        }
    }

    /// <summary>
    /// Starts the store.
    /// </summary>
    public static class UnityPurchasing
    {
        /// <summary>
        /// Stand-in only: while true, the store pays every purchase (ProcessPurchase with a
        /// receipt); while false, the default, every purchase fails unpaid.
        /// </summary>
        public static bool StandInPays;

        /// <summary>
        /// Stand-in only: the purchase data of each receipt that the store paid, with its signature.
        /// </summary>
        internal static readonly Dictionary<string, string> StandInPaid = new Dictionary<string, string>();

        /// <summary>
        /// Answers OnInitialized with the given products, or OnInitializeFailed when there are none.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = new List<Product>();
            foreach (var definition in builder.Products)
            {
                products.Add(new Product(definition));
            }
            Debug.LogFormat("[UnityPurchasing] Initialize with {0} products", products.Count);
            StoreAnswers.Post(() =>
            {
                if (products.Count == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                }
                else
                {
                    listener.OnInitialized(new StoreController(listener, products), new StoreExtensions());
                }
            });
        }

        private class StoreController : IStoreController
        {
            private readonly IStoreListener _listener;

            public StoreController(IStoreListener listener, List<Product> products)
            {
                _listener = listener;
                this.products = new ProductCollection(products);
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                if (product == null)
                {
                    Debug.LogWarning("[UnityPurchasing] Trying to purchase null Product");
                    return;
                }
                Debug.LogFormat("[UnityPurchasing] Purchase {0}", product.definition.id);
                StoreAnswers.Post(() =>
                {
                    if (StandInPays)
                    {
                        product.transactionID = Guid.NewGuid().ToString("N");
                        var json = JsonConvert.SerializeObject(new { orderId = product.transactionID, productId = product.definition.id });
                        var signature = Guid.NewGuid().ToString("N");
                        StandInPaid[json] = signature;
                        product.receipt = JsonConvert.SerializeObject(new { Store = "GooglePlay", TransactionID = product.transactionID, Payload = JsonConvert.SerializeObject(new { json, signature }) });
                        Debug.LogFormat("[UnityPurchasing] Purchase {0} paid", product.definition.id);
                        _listener.ProcessPurchase(new PurchaseEventArgs(product));
                    }
                    else
                    {
                        Debug.LogFormat("[UnityPurchasing] Purchase {0} failed: {1}", product.definition.id, PurchaseFailureReason.PaymentDeclined);
                        _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    }
                });
            }
        }

        private class StoreExtensions : IExtensionProvider, IAppleExtensions, IGooglePlayStoreExtensions
        {
            public T GetExtension<T>() where T : IStoreExtension
            {
                return (T)(object)this;
            }

            /// <summary>There is nothing to restore: the callback is told that the restore succeeded.</summary>
            public void RestoreTransactions(Action<bool> callback)
            {
                Debug.Log("[UnityPurchasing] Restore transactions: nothing to restore");
                StoreAnswers.Post(() =>
                {
                    if (callback != null)
                    {
                        callback(true);
                    }
                });
            }
        }
    }

    /// <summary>
    /// Stand-in only: runs the store's answers in the next frame's Update.
    /// </summary>
    internal class StoreAnswers : MonoBehaviour
    {
        private static StoreAnswers _instance;

        private readonly List<Action> _answers = new List<Action>();

        internal static void Post(Action answer)
        {
            if (_instance == null)
            {
                var go = new GameObject("UnityPurchasing");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<StoreAnswers>();
            }
            _instance._answers.Add(answer);
        }

        private void Update()
        {
            var answers = _answers.ToArray();
            _answers.Clear();
            foreach (var answer in answers)
            {
                answer();
            }
        }
    }
}
