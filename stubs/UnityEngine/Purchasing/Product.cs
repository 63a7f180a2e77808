// Stand-in for Unity IAP's products (UnityEngine.Purchasing): a product's definition, its store
// metadata (blank on the stand-in: there is no store to give titles and prices) and its receipt.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable
    }

    /// <summary>
    /// A product's id as the game declares it.
    /// </summary>
    public class ProductDefinition
    {
        public ProductDefinition(string id)
        {
            this.id = id;
        }

        public string id { get; private set; }
    }

    /// <summary>
    /// What the store tells about a product; the stand-in store tells nothing, so all is blank.
    /// </summary>
    public class ProductMetadata
    {
        public string localizedTitle { get; private set; } = string.Empty;
        public string localizedDescription { get; private set; } = string.Empty;
        public string localizedPriceString { get; private set; } = string.Empty;
    }

    /// <summary>
    /// A product of the store; it has a receipt once it was paid.
    /// </summary>
    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata();
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    /// <summary>
    /// The products that the store was initialized with.
    /// </summary>
    public class ProductCollection
    {
        private readonly List<Product> _products;

        internal ProductCollection(List<Product> products)
        {
            _products = products;
        }

        /// <summary>Null when the store has no product with that id.</summary>
        public Product WithID(string id)
        {
            return _products.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined,
        Unknown
    }

    public enum InitializationFailureReason
    {
        NoProductsAvailable
    }
}
