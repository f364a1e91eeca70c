/*
 * Confirms a subscription cancellation. Continue calls PurchaseController behind a loading overlay
 * and, on success, goes to the canceled screen; Back returns to the purchase view.
 */
using UIToolkit.UI;
using UnityEngine;
using WOK.Controllers;
using WOK.Models;

namespace WOK.UI
{
    public class SubscriptionCancelView : UIView
    {
        [Header("Classes")]
        public PurchaseController PurchaseController;
        public PurchaseModel PurchaseModel;

        [Header("Segues")]
        [SerializeField] private UISegue segueToPurchaseView;
        [SerializeField] private UISegue segueToSubscriptionCanceledView;
        #region Button Functions

        public void ContinueButtonTapped()
        {
            LoadingView.Instance.Show();
            PurchaseController.CancelSubscriptionPlan(
                () =>
                {
                    LoadingView.Instance.Hide();
                    segueToSubscriptionCanceledView.Perform();
                },
                (error) =>
                {
                    // On failure the overlay is hidden and the user stays on this screen with no
                    // message shown.
                    LoadingView.Instance.Hide();
                }
            );
        }

        public void OpenSubscriptionSettings()
        {
            // This only writes a log line; no settings page is opened.
            Debug.Log("Subscription settings not supported on this platform.");
        }

        public void BackButtonTapped()
        {
            segueToPurchaseView.Perform();
        }

        #endregion Button Functions
    }
}
