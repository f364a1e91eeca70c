/*
 * Thanks the user after a pay-as-you-go purchase, wording the message by the quantity in
 * PurchaseController.LastPurchasePackage, and returns to the main view on Done.
 */
using UIToolkit.UI;
using UnityEngine;
using WOK.Controllers;
using WOK.Data;
using UnityEngine.UI;
using TMPro;

namespace WOK.UI
{
    public class PurchaseSuccessfulView : UIView
    {
        #region Classes
        [Header("Classes")]
        public PurchaseController PurchaseController;
        #endregion
        
        #region UI Elements
        [Header("UI")]
        [SerializeField] private TMP_Text pingText;
        #endregion
        
        #region Segues
        [Header("Segues")]
        [SerializeField] private UISegue segueToMainView;
        #endregion

        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            PayAsYouGoPackageData packageData = PurchaseController.LastPurchasePackage;
            // With no last package, the text keeps whatever it already showed.
            if (packageData != null)
            {
                // BrickQty below 2 picks the singular: 1 gives "Your Ping has been added", 3 gives
                // the plural, and 0 also reads as singular.
                string message =packageData.BrickQty < 2 ? "Your Ping has been added to your account." : "Your Pings have been added to your account.";
                pingText.text = message;
            }
        }

        public void DoneButtonTapped()
        {
            segueToMainView.Perform();
        }
    }
    
}
