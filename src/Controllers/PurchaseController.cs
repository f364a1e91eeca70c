/*
 * A MonoBehaviour front for pay-as-you-go packages, subscriptions and business codes, which
 * forwards every call to the assigned PurchaseModel. Its three properties read the model on each
 * access. Buy and change calls take no product id, so what they act on is state the model already
 * holds, and SetPayAsYouGoPackage and SetSubscriptionPackage are how a product id reaches the
 * model. Subscription purchase and change report an upgrade and a downgrade through separate
 * success callbacks.
 */
using System;
using UnityEngine;
using WOK.Data;
using WOK.Models;

namespace WOK.Controllers
{
    public class PurchaseController : MonoBehaviour
    {
        /// <summary>
        /// Must be assigned before use; no member checks it for null.
        /// </summary>
        public PurchaseModel PurchaseModel;

        public string BusinessCode => PurchaseModel.BusinessCode;
        /// <summary>
        /// GetSubscriptionStatusData is a property despite its Get prefix, and it is not the same
        /// member as the GetSubscriptionStatus request method.
        /// </summary>
        public SubscriptionStatusData GetSubscriptionStatusData => PurchaseModel.GetSubscriptionStatusData;
        public PayAsYouGoPackageData LastPurchasePackage => PurchaseModel.LastPurchasePackage;

        public void GetPayAsYouGoPackages(Action OnSuccess, Action<string> OnFailed)
        {
            PurchaseModel.GetPayAsYouGoPackages(OnSuccess, OnFailed);
        }

        public void GetSubscriptionPackages(Action OnSuccess, Action<string> OnFailed)
        {
            PurchaseModel.GetSubscriptionPackages(OnSuccess, OnFailed);
        }

        public void BuyPayAsYouGo(Action OnSuccess, Action<string> OnFailed)
        {
            PurchaseModel.BuyPayAsYouGo(OnSuccess, OnFailed);
        }

        /// <summary>
        /// The model picks which success callback runs, OnSuccess or OnDowngradeSuccess, and
        /// isTrial is passed through unchanged.
        /// </summary>
        public void BuySubscription(bool isTrial, Action OnSuccess, Action OnDowngradeSuccess, Action<string> OnFailed)
        {
            PurchaseModel.BuySubscription(isTrial, OnSuccess, OnDowngradeSuccess, OnFailed);
        }

        public void ActiveSubscription(Action OnSuccess, Action<string> OnFailed)
        {
            PurchaseModel.ActiveSubscription(OnSuccess, OnFailed);
        }

        public void ChangeSubscription(Action OnSuccess, Action OnDowngradeSuccess, Action<string> OnFailed)
        {
            PurchaseModel.ChangeSubscription(OnSuccess, OnDowngradeSuccess, OnFailed);
        }

        public void CancelSubscriptionPlan(Action OnSuccess, Action<string> OnFailed)
        {
            PurchaseModel.CancelSubscriptionPlan(OnSuccess, OnFailed);
        }

        public void GetSubscriptionStatus(Action OnSuccess, Action<string> OnFailed)
        {
            PurchaseModel.GetSubscriptionStatus(OnSuccess, OnFailed);
        }

        public void SetPayAsYouGoPackage(string productId)
        {
            PurchaseModel.SetPayAsYouGoPackage(productId);
        }

        public void SetSubscriptionPackage(string productId)
        {
            PurchaseModel.SetSubscriptionPackage(productId);
        }

        /// <summary>
        /// Validation is asynchronous through callbacks, and BusinessCode above reads the model's
        /// current value.
        /// </summary>
        public void ValidateBusinessCode(string code, Action OnSuccess, Action<string> OnFailed)
        {
            PurchaseModel.ValidateBusinessCode(code, OnSuccess, OnFailed);
        }

        public void DeleteBusinessCode()
        {
            PurchaseModel.DeleteBusinessCode();
        }

        /// <summary>
        /// Unity also sends a Reset message to MonoBehaviours in the editor, when the component is
        /// first added or reset from the Inspector, so that action also runs PurchaseModel.Reset.
        /// </summary>
        public void Reset()
        {
            PurchaseModel.Reset();
        }
    }
}
