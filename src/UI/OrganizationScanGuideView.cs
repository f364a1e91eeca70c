/*
 * A guide screen whose Next button opens the scan gateway view.
 */
using UIToolkit.UI;
using UnityEngine;
using WOK.Controllers;

namespace WOK.UI
{
    public class OrganizationScanGuideView : UIView
    {
        #region Members

        [Header("Segues")]
        [SerializeField] UISegue segueToScanGatewayView;

        #endregion

        #region Actions

        public void NextButtonTapped()
        { 
            segueToScanGatewayView.Perform();
        }
        #endregion
    }
}
