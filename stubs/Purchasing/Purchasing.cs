// Stand-in for Unity IAP, namespace UnityEngine.Purchasing (stubs/Purchasing). There is no store here:
// initialising hands the listener a controller with the products the builder added, all available, and
// every purchase fails as unpaid (PaymentDeclined). Only test code may set
// StandardPurchasingModule.PaidForTests, which makes purchases go through to ProcessPurchase instead.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Imitates Unity IAP's types for a store held in memory: products come only from the builder,
    /// and each purchase is settled before InitiatePurchase returns.
    /// </summary>
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IPurchasingModule { }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public ProductDefinition(string id) { this.id = id; }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public bool availableToPurchase { get; private set; }
        internal Product(ProductDefinition definition) { this.definition = definition; availableToPurchase = true; }
    }

    public class ProductCollection
    {
        readonly List<Product> mProducts;
        internal ProductCollection(List<Product> products) { mProducts = products; }
        public Product WithID(string id) { return mProducts.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        /// <summary>TEST-ONLY switch: when true, purchases count as paid and reach ProcessPurchase.
        /// Nothing in the game sets it; only test code may.</summary>
        public static bool PaidForTests = false;

        static readonly StandardPurchasingModule sInstance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return sInstance; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        /// <summary>
        /// Both module arguments are ignored in this stub, while Unity's builder takes its
        /// configuration from them.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        /// <summary>
        /// The type argument is ignored here; Unity's product definitions record it.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.RemoveAll(p => p.id == id);
            Products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            List<Product> products = builder.Products.ConvertAll(d => new Product(d));
            Debug.Log("[IAP] initialized with " + products.Count + " products");
            Store store = new Store(listener, new ProductCollection(products));
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener mListener;
            public ProductCollection products { get; private set; }

            public Store(IStoreListener listener, ProductCollection products) { mListener = listener; this.products = products; }

            public void InitiatePurchase(Product product)
            {
                if (StandardPurchasingModule.PaidForTests)
                {
                    Debug.Log("[IAP] purchase " + product.definition.id + ": paid (test switch)");
                    // Its result is ignored, so returning Pending changes nothing here, unlike
                    // Unity, which keeps such a purchase until it is confirmed.
                    mListener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    Debug.Log("[IAP] purchase " + product.definition.id + ": not paid");
                    mListener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
            }

            public T GetExtension<T>() where T : IStoreExtension { return this is T ? (T)(object)this : default(T); }

            public void RestoreTransactions(Action<bool> callback)
            {
                Debug.Log("[IAP] restore transactions: nothing to restore");
                if (callback != null) callback(true);
            }
        }
    }
}
