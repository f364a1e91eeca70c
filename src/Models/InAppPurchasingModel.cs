/*
 * Sets up Unity In-App Purchasing for the products in ProductsCatalogue and routes store results
 * to caller callbacks. Init reports success at once and then starts Unity Services in the
 * background; the store controller and receipt validator exist only after the store calls
 * OnInitialized. Each Buy call overwrites the shared success, deferred and failure callbacks, so
 * ProcessPurchase and OnPurchaseFailed results reach only the latest caller. Receipts are checked
 * with the cross-platform validator on Google Play and Apple stores and accepted without a check
 * elsewhere.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.Networking;
using WOK.Data;
using System.Collections.Generic;
using System.Collections;
using Unity.Services.Core;
using Unity.Services.Core.Environments;

namespace WOK.Models
{
    public class InAppPurchasingModel : MonoBehaviour, IModel, IDetailedStoreListener
    {
        public Action OnPurchaseStarted;

        /// <summary>
        /// Set by the Buy methods and cleared by Reset; ProcessPurchase passes it the raw receipt
        /// JSON.
        /// </summary>
        public Action<string> OnPurchaseProductCompleted;
        public Action<string> OnPurchaseDeferred;
        public Action OnPurchaseProductCancelled;
        public Action<string> OnPurchaseProductFailed;

        /// <summary>
        /// Environment name given to Unity Services at initialisation.
        /// </summary>
        private string environment = "production";

        public ProductsCatalogue ProductsCatalogue;

        IStoreController m_StoreController;
        CrossPlatformValidator m_Validator;

        public Action OnUnityServiceInitialized;

        /// <summary>
        /// Becomes true in OnInitialized; GetProduct returns null until then.
        /// </summary>
        public bool IsInitialised { get; private set; }

        private Action<IModel> onInitCompleted;
        private Action<IModel, string> onInitFailed;
        #region MODEL SPECIFIC

        /// <summary>
        /// Fails at once without a catalogue. Otherwise completion is reported before the store is
        /// ready, so callers must check IsInitialised before using methods that need the store.
        /// </summary>
        public void Init(Action<IModel> OnInitCompleted, Action<IModel, string> OnInitFailed)
        {
            this.onInitCompleted = OnInitCompleted;
            this.onInitFailed = OnInitFailed;
            if (ProductsCatalogue == null)
            {
                OnInitFailed?.Invoke(this, "Products catalogues is not assigned");
                return;
            }

            onInitCompleted?.Invoke(this);


            InitializeUnityGameServices();
        }

        /// <summary>
        /// async void: exceptions are caught and only logged, so a failure here leaves
        /// IsInitialised false and sends nothing to the caller.
        /// </summary>
        async void InitializeUnityGameServices()
        {
            Debug.Log("InitializeUnityGameServices");
            try
            {
                await UnityServices.InitializeAsync(new InitializationOptions().SetEnvironmentName(environment));

                var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

                foreach (var product in ProductsCatalogue.Products)
                {
                    Debug.Log(product.ProductId);
                    builder.AddProduct(product.ProductId, product.ProductType);
                }

                Debug.Log("UnityPurchasing.Initialize");

                // Initialize returns before the store is ready: OnUnityServiceInitialized fires
                // now, while OnInitialized or OnInitializeFailed arrive later on this listener.
                UnityPurchasing.Initialize(this, builder);
                OnUnityServiceInitialized?.Invoke();
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }

        void IStoreListener.OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            Debug.Log("In-App Purchasing successfully initialized");
            m_StoreController = controller;
            IsInitialised = true;

            List<string> SubscriptionProductIds = new List<string>();

            foreach (var product in ProductsCatalogue.Products)
            {
                if (product.ProductType == ProductType.Subscription)
                {
                    SubscriptionProductIds.Add(product.ProductId);
                }
            }

            // The validator is built only after the controller is stored and IsInitialised is set.
            InitializeValidator();
        }

        /// <summary>
        /// Both failure overloads only log; IsInitialised stays false.
        /// </summary>
        void IStoreListener.OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log($"In-App Purchasing initialize failed: {error}");
        }

        void IStoreListener.OnInitializeFailed(InitializationFailureReason error, string message)
        {
            Debug.Log($"In-App Purchasing initialize failed: {error}");
        }

        /// <summary>
        /// On other stores m_Validator stays null; IsPurchaseValid checks the same store condition
        /// before using it.
        /// </summary>
        void InitializeValidator()
        {
            if (IsCurrentStoreSupportedByValidator())
            {
                var appleTangleData = AppleTangle.Data();
                m_Validator = new CrossPlatformValidator(GooglePlayTangle.Data(), appleTangleData, Application.identifier);
            }
            else
            {
                Debug.Log("In-App Purchasing validator failed");
            }
        }

        bool IsCurrentStoreSupportedByValidator()
        {
            return IsGooglePlayStoreSelected() || IsAppleAppStoreSelected();
        }

        bool IsGooglePlayStoreSelected()
        {
            return StandardPurchasingModule.Instance().appStore == AppStore.GooglePlay;
        }

        /// The Apple App Store is selected if the StandardPurchasingModule.instance.appStore property is set to AppStore.AppleAppStore
        /// or AppStore.MacAppStore.
        bool IsAppleAppStoreSelected()
        {
            var appStore = StandardPurchasingModule.Instance().appStore;
            return appStore == AppStore.MacAppStore || appStore == AppStore.AppleAppStore;
        }
        /// <summary>
        /// Maps a tier name to a product ID through the catalogue and looks that ID up in the
        /// store's product list.
        /// </summary>
        public Product GetProduct(string productTier)
        {
            if (IsInitialised)
            {
                var productId = ProductsCatalogue.GetProductData(productTier).ProductId;
                return m_StoreController.products.WithID(productId);
            }
            return null;
        }

        /// <summary>
        /// The tier string is passed to InitiatePurchase as the product ID, so it must match an ID
        /// registered at initialisation; m_StoreController has to be set by OnInitialized first.
        /// </summary>
        public void BuyPayAsYouGo(string productTier, Action<string> OnSuccess, Action<string> OnFailed)
        {
            OnPurchaseProductCompleted = OnSuccess;
            OnPurchaseProductFailed = OnFailed;

            Debug.Log("Initiate purchase for id: " + productTier);

            var product = productTier;

            m_StoreController.InitiatePurchase(product);

            OnPurchaseStarted?.Invoke();
        }

        /// <summary>
        /// Registers the three callbacks and raises OnPurchaseStarted; results come back through
        /// ProcessPurchase, OnPurchaseFailed or NotifyUserOfOnDeferredSubscriptionChange.
        /// </summary>
        public void BuySubscription(string productTier, Action<string> OnSuccess, Action<string> OnDeferred, Action<string> OnFailed)
        {
            OnPurchaseProductCompleted = OnSuccess;
            OnPurchaseDeferred = OnDeferred;
            OnPurchaseProductFailed = OnFailed;


            Debug.Log("Initiate purchase for id: " + productTier);

            var product = productTier;

            OnPurchaseStarted?.Invoke();
        }

        /// <summary>
        /// Always returns Complete, so the store treats the transaction as finished even when no
        /// completion callback ran.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            Debug.Log("Process Purchase ");

            Debug.Log(JsonConvert.SerializeObject(args));

            var purchasedProduct = args.purchasedProduct;
            if (purchasedProduct != null)
            {
                var receipt = purchasedProduct.receipt;
                Debug.Log("Receipt " + receipt);

                // Reads the Payload field from the receipt JSON.
                var payload = JsonConvert.DeserializeObject<JObject>(receipt).GetValue("Payload");

                // Success needs a non-empty payload and a valid receipt. With an empty payload,
                // IsPurchaseValid is never evaluated, so no failure callback fires either.
                if (!(string.IsNullOrEmpty(payload.ToString()) || !IsPurchaseValid(args.purchasedProduct)))
                {
                    OnPurchaseProductCompleted?.Invoke(receipt);
                }
            }

            return PurchaseProcessingResult.Complete;
        }
        public void OnPurchaseFailed(UnityEngine.Purchasing.Product product, PurchaseFailureReason failureReason)
        {
            Debug.Log("OnPurchaseFailed");
        }

        /// <summary>
        /// Maps each known failure reason to a message constant; any other reason falls back to the
        /// store's own message text.
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureDescription failureDescription)
        {
            Debug.Log("OnPurchaseFailed " + failureDescription.message);

            var message = "";

            if (failureDescription.reason == PurchaseFailureReason.PurchasingUnavailable)
            {
                message = Constant.PURCHASING_UNAVAILABLE;
            }
            else if (failureDescription.reason == PurchaseFailureReason.ExistingPurchasePending)
            {
                message = Constant.EXITING_PURCHASE_PENDING;
            }
            else if (failureDescription.reason == PurchaseFailureReason.ProductUnavailable)
            {
                message = Constant.PRODUCT_UNAVAILABLE;
            }
            else if (failureDescription.reason == PurchaseFailureReason.SignatureInvalid)
            {
                message = Constant.SIGNATURE_INVALID;
            }
            else if (failureDescription.reason == PurchaseFailureReason.UserCancelled)
            {
                message = Constant.USER_CANCELLED;
            }
            else if (failureDescription.reason == PurchaseFailureReason.PaymentDeclined)
            {
                message = Constant.PAYMENT_DECLINED;
            }
            else if (failureDescription.reason == PurchaseFailureReason.DuplicateTransaction)
            {
                message = Constant.DUPLICATE_TRANSACTION;
            }
            else if (failureDescription.reason == PurchaseFailureReason.Unknown)
            {
                message = Constant.UNKNOWN;
            }
            else
            {
                message = failureDescription.message.ToString();
            }

            OnPurchaseProductFailed?.Invoke(message);
        }

        /// <summary>
        /// Clears the completion, failure and deferred callbacks; OnPurchaseStarted is kept.
        /// </summary>
        public void Reset()
        {
            OnPurchaseProductCompleted = null;
            OnPurchaseProductFailed = null;
            OnPurchaseDeferred = null;
        }

        /// <summary>
        /// Passes the product ID of the deferred subscription change to OnPurchaseDeferred.
        /// </summary>
        void NotifyUserOfOnDeferredSubscriptionChange(Product product)
        {
            Debug.Log($"Subscription change to {product.definition.id} is deferred until the next renewal cycle.");
            OnPurchaseDeferred?.Invoke(product.definition.id);
        }

        /// <summary>
        /// Returns true without a check on stores the validator does not support. On supported
        /// stores, a validation exception makes it false after the failure callback gets the
        /// reason; a passing validation logs every receipt.
        /// </summary>
        bool IsPurchaseValid(Product product)
        {
            if (IsCurrentStoreSupportedByValidator())
            {
                try
                {
                    var result = m_Validator.Validate(product.receipt);
                    LogReceipts(result);
                }
                catch (IAPSecurityException reason)
                {
                    Debug.Log($"Invalid receipt: {reason}");
                    OnPurchaseProductFailed?.Invoke($"Invalid receipt: {reason}");
                    return false;
                }
            }

            return true;
        }

        static void LogReceipts(IEnumerable<IPurchaseReceipt> receipts)
        {
            Debug.Log("Receipt is valid. Contents:");
            foreach (IPurchaseReceipt receipt in receipts)
            {
                LogReceipt(receipt);
            }
        }

        /// <summary>
        /// Logs the fields common to all receipts, then adds store-specific fields for Google Play
        /// and Apple receipts.
        /// </summary>
        static void LogReceipt(IPurchaseReceipt receipt)
        {
            Debug.Log($"Product ID: {receipt.productID}\n" +
              $"Purchase Date: {receipt.purchaseDate}\n" +
              $"Transaction ID: {receipt.transactionID}");

            if (receipt is GooglePlayReceipt googleReceipt)
            {
                Debug.Log($"Purchase State: {googleReceipt.purchaseState}\n" +
                  $"Purchase Token: {googleReceipt.purchaseToken}");
            }

            if (receipt is AppleInAppPurchaseReceipt appleReceipt)
            {
                Debug.Log($"Original Transaction ID: {appleReceipt.originalTransactionIdentifier}\n" +
                  $"Subscription Expiration Date: {appleReceipt.subscriptionExpirationDate}\n" +
                  $"Cancellation Date: {appleReceipt.cancellationDate}\n" +
                  $"Quantity: {appleReceipt.quantity}");
            }
        }

        /// <summary>
        /// Walks the subscription products in catalogue order and returns the first whose receipt
        /// reports isSubscribed as True. If none does, it returns the last product looked up, or
        /// null when the catalogue has no subscriptions.
        /// </summary>
        Product IsAnyProductSubscribed()
        {
            var products = ProductsCatalogue.Products.FindAll(x => x.ProductType == ProductType.Subscription);
            Product subscribedProduct = null;
            for (int i = 0; i < products.Count; i++)
            {
                subscribedProduct = m_StoreController.products.WithID(products[i].ProductId);
                if (subscribedProduct.receipt != null)
                {
                    // No intro-price JSON is supplied, so the second argument is null.
                    SubscriptionManager p = new SubscriptionManager(subscribedProduct, null);

                    // The SubscriptionInfo contains all of the information about the subscription.
                    // Find out more: https://docs.unity3d.com/Packages/com.unity.purchasing@2.0/manual/UnityIAPSubscriptionProducts.html
                    SubscriptionInfo info = p.getSubscriptionInfo();
                    if (info.isSubscribed() == Result.True)
                    {
                        return subscribedProduct;
                    }
                }
            }

            return subscribedProduct;
        }
        #endregion

    }
}
