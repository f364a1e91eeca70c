/*
 * A pass-through screen that segues to the main view as soon as it starts to appear.
 */
using UIToolkit.UI;
using UnityEngine;

namespace WOK.UI
{
    public class SubscriptionCanceledView: UIView
    {
        [Header("Segues")]
        [SerializeField] private UISegue segueToMainView;
        

        #region View Functions
        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            // Appearing triggers the Done action at once, so the view is left immediately.
            DoneButtonTapped();
        }
        #endregion View Functions
        #region Button Functions

        public void DoneButtonTapped()
        {
            segueToMainView.Perform();
        }

        #endregion Button Functions
    }
}
