/*
 * Confirmation screen after a ping report; Done ends the brick selection through
 * CompleteSelectBrick and then segues to the main view.
 */
using UIToolkit.UI;
using UnityEngine;
using WOK.Controllers;

namespace WOK.UI
{
    public class PingReportSuccessView : UIView
    {
        #region Classes
        [Header("Classes")]
        public BricksController BricksController;
        #endregion
        
        #region Segues
        [Header("Segues")]
        [SerializeField] private UISegue segueToMainView;
        #endregion

        public void DoneButtonTapped()
        {
            BricksController.CompleteSelectBrick();
            segueToMainView.Perform();
        }
    }
    
}
