/*
 * Confirmation screen after a report; its Done button ends the controller's brick selection and
 * then returns to the main view.
 */
using UIToolkit.UI;
using UnityEngine;
using WOK.Controllers;

namespace WOK.UI
{
    public class OrganizationPingReportSuccessView : UIView
    {
        #region Members

        [Header("Classes")]
        public OrganizationBricksController OrganizationBricksController;

        [Header("Segues")]
        [SerializeField] UISegue segueToMainView;

        #endregion

        #region Actions

        public void DoneButtonTapped()
        {
            OrganizationBricksController.CompleteSelectBrick();
            segueToMainView.Perform();
        }

        #endregion
    }
}
