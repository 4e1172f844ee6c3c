// Stand-in for Unity IAP (UnityEngine.Purchasing). The store answers unpaid: every product is listed, none is
// owned, and a purchase fails (PurchasingUnavailable). Only a test may mark a product paid
// (UnityPurchasing.TestPaidProductIds); such a product then has a receipt and its purchase goes through.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Imitates Unity IAP with no store behind it. The one Store object serves as the controller,
    /// the extension provider and the Apple extension.
    /// </summary>
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public enum PurchaseProcessingResult { Complete, Pending }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
        public ProductDefinition(string id, ProductType type) : this(id, id, type) { }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        /// <summary>
        /// Metadata stays empty (blank text, zero price), whereas Unity IAP fills it from the
        /// store.
        /// </summary>
        public string localizedPriceString { get; internal set; } = "";
        public string localizedTitle { get; internal set; } = "";
        public string localizedDescription { get; internal set; } = "";
        public string isoCurrencyCode { get; internal set; } = "";
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; metadata = new ProductMetadata(); }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        /// <summary>
        /// Always true here, whereas Unity IAP reports what the store offers.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public bool hasReceipt { get { return UnityPurchasing.TestPaidProductIds.Contains(definition.id); } }
        public string receipt { get { return hasReceipt ? "test-receipt:" + definition.id : null; } }
        public string transactionID { get { return hasReceipt ? "test-transaction:" + definition.id : null; } }
    }

    public class ProductCollection
    {
        readonly Product[] products;

        internal ProductCollection(Product[] products) { this.products = products; }

        public Product[] all { get { return products; } }

        public Product WithID(string id) { return Array.Find(products, p => p.definition.id == id); }

        public Product WithStoreSpecificID(string id) { return Array.Find(products, p => p.definition.storeSpecificId == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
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

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        /// <summary>
        /// The modules are ignored, whereas Unity IAP uses them to choose the store.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public HashSet<ProductDefinition> products { get; } = new HashSet<ProductDefinition>();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Test hook: ids of the products a test declares paid. Empty unless a test fills it.</summary>
        public static readonly HashSet<string> TestPaidProductIds = new HashSet<string>();

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            List<Product> list = new List<Product>();
            foreach (ProductDefinition d in builder.products) list.Add(new Product(d));
            Store store = new Store(listener, new ProductCollection(list.ToArray()));
            // OnInitialized is called synchronously inside Initialize and OnInitializeFailed
            // never, whereas Unity IAP answers later and may report a failure.
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;

            internal Store(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                // ProcessPurchase's return value is ignored, so a Pending result is not kept for
                // later confirmation.
                if (product != null && TestPaidProductIds.Contains(product.definition.id)) listener.ProcessPurchase(new PurchaseEventArgs(product));
                else listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
            }

            public void InitiatePurchase(string productId) { InitiatePurchase(products.WithID(productId)); }

            /// <summary>
            /// Does nothing here; Unity IAP would finish the pending transaction with the store.
            /// </summary>
            public void ConfirmPendingPurchase(Product product) { }

            public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

            /// <summary>Restores the products a test declared paid, then reports success.</summary>
            public void RestoreTransactions(Action<bool> callback)
            {
                foreach (Product p in products.all)
                    if (p.hasReceipt) listener.ProcessPurchase(new PurchaseEventArgs(p));
                callback(true);
            }
        }
    }
}
