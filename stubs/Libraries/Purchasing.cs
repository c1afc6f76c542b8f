// Stands in for Unity IAP (UnityEngine.Purchasing), with only what src/BillingExecutor.cs calls.
// It is a billing stand-in: a purchase answers unpaid (OnPurchaseFailed) unless a test itself sets
// UnityPurchasing.TestPays. Every callback comes at once, inside the call that causes it.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }

    public enum PurchaseProcessingResult { Pending }

    public enum InitializationFailureReason { NoProductsAvailable }

    public enum PurchaseFailureReason { PaymentDeclined }

    public interface IPurchasingModule
    {
    }

    public interface IExtensionProvider
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> Products = new List<Product>();

        public static ConfigurationBuilder Instance(IPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// The product type is ignored and nothing is returned; Unity's AddProduct keeps the type
        /// and returns the builder, so calls can be chained.
        /// </summary>
        public void AddProduct(string id, ProductType type)
        {
            Products.Add(new Product(new ProductDefinition(id)));
        }
    }

    public class ProductDefinition
    {
        public readonly string id;
        public readonly string storeSpecificId;
        internal ProductDefinition(string id)
        {
            this.id = id;
            storeSpecificId = id;
        }
    }

    public class Product
    {
        public readonly ProductDefinition definition;
        /// <summary>
        /// Always true here; in Unity IAP it depends on what the store reports for the product.
        /// </summary>
        public readonly bool availableToPurchase = true;

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }
    }

    public class ProductCollection
    {
        private readonly List<Product> _products;

        internal ProductCollection(List<Product> products)
        {
            _products = products;
        }

        /// <summary>The product with that id, or null.</summary>
        public Product WithID(string id)
        {
            return _products.Find(product => product.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public readonly Product purchasedProduct;

        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public static class UnityPurchasing
    {
        /// <summary>Set only by a test: while true, purchases are paid (ProcessPurchase).</summary>
        public static bool TestPays;

        /// <summary>Calls back OnInitialized with the products added, or fails when there are none.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.Products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            // The extensions argument is null here, where Unity passes an object that gives the
            // store-specific extensions.
            listener.OnInitialized(new StoreController(listener, new ProductCollection(builder.Products)), null);
        }

        private class StoreController : IStoreController
        {
            private readonly IStoreListener _listener;

            public StoreController(IStoreListener listener, ProductCollection products)
            {
                _listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(Product product)
            {
                if (!TestPays)
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                // The PurchaseProcessingResult that ProcessPurchase returns is ignored; in Unity
                // IAP, Pending keeps the purchase pending until ConfirmPendingPurchase is called
                // for it.
                _listener.ProcessPurchase(new PurchaseEventArgs(product));
            }

            /// <summary>The stand-in keeps no pending purchases, so there is nothing to confirm.</summary>
            public void ConfirmPendingPurchase(Product product)
            {
            }
        }
    }
}
