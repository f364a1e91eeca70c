// Stand-in for Unity IAP (UnityEngine.Purchasing, .Security) and Unity Services (Unity.Services.Core, .Environments):
// the members the app calls. Billing is not rebuilt and answers unpaid: the store initializes with the products
// it was given, a purchase always fails (PurchasingUnavailable) and no receipt validates. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    public class InitializationOptions { internal string environmentName; }

    public static class UnityServices
    {
        /// <summary>Nothing to reach: completes at once.</summary>
        public static Task InitializeAsync(InitializationOptions options = null) => Task.CompletedTask;
    }
}

namespace Unity.Services.Core.Environments
{
    public static class EnvironmentsOptionsExtensions
    {
        public static InitializationOptions SetEnvironmentName(this InitializationOptions options, string environmentName)
        {
            options.environmentName = environmentName;
            return options;
        }
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum AppStore { NotSpecified, GooglePlay, AmazonAppStore, MacAppStore, AppleAppStore }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum Result { True, False, Unsupported }

    public class ProductDefinition
    {
        public string id { get; }
        public ProductType type { get; }
        internal ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        /// <summary>No purchase is ever made here, so there is never a receipt.</summary>
        public string receipt => null;
        internal Product(ProductDefinition definition) { this.definition = definition; }
    }

    public class ProductCollection
    {
        readonly Product[] products;
        internal ProductCollection(IEnumerable<Product> products) { this.products = products.ToArray(); }
        public Product[] all => products;
        public Product WithID(string id) => products.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public class PurchaseFailureDescription
    {
        public string productId { get; }
        public PurchaseFailureReason reason { get; }
        public string message { get; }
        public PurchaseFailureDescription(string productId, PurchaseFailureReason reason, string message) { this.productId = productId; this.reason = reason; this.message = message; }
    }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        void OnInitializeFailed(InitializationFailureReason error, string message);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IDetailedStoreListener : IStoreListener
    {
        void OnPurchaseFailed(Product product, PurchaseFailureDescription failureDescription);
    }

    public class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new();
        public static StandardPurchasingModule Instance() => instance;
        /// <summary>The platform's store: Google Play on Android, the App Store on iPhone and macOS players, none elsewhere.</summary>
        public AppStore appStore => Application.platform switch
        {
            RuntimePlatform.Android => AppStore.GooglePlay,
            RuntimePlatform.IPhonePlayer => AppStore.AppleAppStore,
            RuntimePlatform.OSXPlayer => AppStore.MacAppStore,
            _ => AppStore.NotSpecified
        };
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new();
        ConfigurationBuilder() { }
        /// <summary>
        /// The module argument is ignored here, while Unity IAP's builder takes its store
        /// configuration from the module it is given.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new();
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.RemoveAll(p => p.id == id);
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Calls the listener's OnInitialized on the next frame with the builder's products.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, builder.products.Select(d => new Product(d)));
            Player.Post(() => listener.OnInitialized(store, store));
        }
    }

    /// <summary>The store without billing: every purchase fails on the next frame, none is ever processed.</summary>
    sealed class Store : IStoreController, IExtensionProvider
    {
        public const string Unavailable = "Billing isn't available on this device.";
        readonly IStoreListener listener;
        public ProductCollection products { get; }
        public Store(IStoreListener listener, IEnumerable<Product> products) { this.listener = listener; this.products = new ProductCollection(products); }

        public void InitiatePurchase(string productId) => Fail(products.WithID(productId), productId);
        public void InitiatePurchase(Product product) => Fail(product, product?.definition.id);
        void Fail(Product product, string productId)
        {
            Debug.Log($"Purchase of {productId}: {Unavailable}");
            Player.Post(() =>
            {
                if (listener is IDetailedStoreListener detailed)
                    detailed.OnPurchaseFailed(product, new PurchaseFailureDescription(productId, PurchaseFailureReason.PurchasingUnavailable, Unavailable));
                else listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
            });
        }
    }

    public class SubscriptionInfo
    {
        /// <summary>Nothing is ever paid for here: never subscribed.</summary>
        public Result isSubscribed() => Result.False;
    }

    public class SubscriptionManager
    {
        /// <summary>
        /// Both arguments are ignored and no receipt is read, whereas Unity IAP's manager takes the
        /// product's receipt here; every info it hands out answers False to isSubscribed.
        /// </summary>
        public SubscriptionManager(Product product, string introPriceJson) { }
        public SubscriptionInfo getSubscriptionInfo() => new();
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception { public IAPSecurityException(string message) : base(message) { } }

    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    public enum GooglePurchaseState { Purchased, Cancelled, Refunded, Deferred }

    public sealed class GooglePlayReceipt : IPurchaseReceipt
    {
        public string productID { get; }
        public DateTime purchaseDate { get; }
        public string transactionID { get; }
        public GooglePurchaseState purchaseState { get; }
        public string purchaseToken { get; }
        GooglePlayReceipt() { }
    }

    public sealed class AppleInAppPurchaseReceipt : IPurchaseReceipt
    {
        public string productID { get; }
        public DateTime purchaseDate { get; }
        public string transactionID { get; }
        public string originalTransactionIdentifier { get; }
        public DateTime subscriptionExpirationDate { get; }
        public DateTime cancellationDate { get; }
        public int quantity { get; }
        AppleInAppPurchaseReceipt() { }
    }

    // Unity IAP generates these two from the store's licence keys, which are not to be had here: they hold no
    // key, and no receipt validates.
    public static class AppleTangle { public static byte[] Data() => Array.Empty<byte>(); }
    public static class GooglePlayTangle { public static byte[] Data() => Array.Empty<byte>(); }

    public class CrossPlatformValidator
    {
        /// <summary>
        /// All three arguments are ignored, whereas Unity IAP's validator builds its Google Play
        /// and Apple checks from the key and root certificate given here.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }
        /// <summary>No receipt here comes from a store: every one is rejected.</summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt) =>
            throw new IAPSecurityException("Receipt not valid: billing isn't available on this device, so no receipt is genuine.");
    }
}
