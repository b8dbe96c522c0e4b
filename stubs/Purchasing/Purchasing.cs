// Stands in for Unity IAP (UnityEngine.Purchasing): plain stand-in store that answers UNPAID. Initialize succeeds with
// the products asked for, none offered for sale (no payment method on this device); every InitiatePurchase fails with
// PaymentDeclined. Only a test's own call of StandardPurchasingModule.TestPayNextPurchase() makes the next purchase
// go through, with a receipt that this store made (and the stand-in validator accepts).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        UserCancelled,
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum FakeStoreUIMode
    {
        DeveloperUser
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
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
        void InitiatePurchase(string productId, string payload);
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
        void RegisterPurchaseDeferredListener(Action<Product> callback);
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        internal readonly Dictionary<string, string> storeIds = new Dictionary<string, string>();

        public void Add(string id, string store)
        {
            storeIds[store] = id;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return storeIds.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class StandardPurchasingModule
    {
        static bool payNextPurchase;

        public FakeStoreUIMode useFakeStoreUIMode;

        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }

        // For tests only: the next InitiatePurchase is paid. Nothing else in the program sets this.
        public static void TestPayNextPurchase()
        {
            payNextPurchase = true;
        }

        internal static bool TakePaidPurchase()
        {
            bool paid = payNextPurchase;
            payNextPurchase = false;
            return paid;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        /// <summary>
        /// The module argument is ignored here, and each call gives a new, empty builder.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeId;
            // Only the GooglePlay id is kept, or the plain id when there is none, and the product
            // type is ignored; Unity IAP keeps each store's id for that store.
            if (storeIDs == null || !storeIDs.storeIds.TryGetValue(GooglePlay.Name, out storeId))
                storeId = id;
            products.Add(new ProductDefinition { id = id, storeSpecificId = storeId });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// OnInitialized is called before Initialize returns, and initialization never fails here;
        /// Unity IAP reports the result later through the listener, which may be
        /// OnInitializeFailed.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore store = new StandInStore(listener, builder);
            listener.OnInitialized(store, store);
        }
    }

    internal class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        internal static readonly Dictionary<string, Security.GooglePlayReceipt> IssuedReceipts = new Dictionary<string, Security.GooglePlayReceipt>();

        readonly IStoreListener listener;
        readonly ProductCollection collection = new ProductCollection();
        int transactions;

        internal StandInStore(IStoreListener listener, ConfigurationBuilder builder)
        {
            this.listener = listener;
            collection.all = builder.products.ConvertAll(d => new Product
            {
                definition = d,
                metadata = new ProductMetadata { isoCurrencyCode = string.Empty },
                availableToPurchase = false
            }).ToArray();
        }

        public ProductCollection products
        {
            get { return collection; }
        }

        public void InitiatePurchase(string productId, string payload)
        {
            Product product = Array.Find(collection.all, p => p.definition.id == productId)
                ?? new Product { definition = new ProductDefinition { id = productId, storeSpecificId = productId }, metadata = new ProductMetadata() };
            if (!StandardPurchasingModule.TakePaidPurchase())
            {
                Debug.Log("Purchasing stand-in: purchase of " + productId + " declined (no payment)");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            string transactionId = "STANDIN." + (++transactions) + "." + productId;
            string json = "{\"orderId\":\"" + transactionId + "\",\"packageName\":\"" + Application.bundleIdentifier + "\",\"productId\":\"" + product.definition.storeSpecificId
                + "\",\"purchaseTime\":\"0\",\"purchaseState\":\"0\",\"developerPayload\":" + Quote(payload ?? string.Empty) + ",\"purchaseToken\":\"" + transactionId + "\"}";
            string payloadJson = "{\"json\":" + Quote(json) + ",\"signature\":\"\"}";
            product.transactionID = transactionId;
            product.receipt = "{\"Store\":\"" + GooglePlay.Name + "\",\"TransactionID\":\"" + transactionId + "\",\"Payload\":" + Quote(payloadJson) + "}";
            IssuedReceipts[product.receipt] = new Security.GooglePlayReceipt(product.definition.storeSpecificId, transactionId, DateTime.Now);
            Debug.Log("Purchasing stand-in: test-paid purchase of " + productId);
            listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return (T)(object)this;
        }

        /// <summary>
        /// The callback is never stored or called here; on Apple's store, Unity IAP calls it when a
        /// purchase is deferred and waits for approval.
        /// </summary>
        public void RegisterPurchaseDeferredListener(Action<Product> callback)
        {
        }

        static string Quote(string s)
        {
            return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
    }
}
