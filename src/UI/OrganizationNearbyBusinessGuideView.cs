/*
 * A single-step guide screen whose Next button moves on to the nearby businesses view.
 */
using UIToolkit.UI;
using UnityEngine;

namespace WOK.UI
{
    public class OrganizationNearbyBusinessGuideView : UIView
    {
        #region Members

        [Header("Segues")]
        [SerializeField] UISegue segueToNearbyBusinessesView;

        #endregion

        #region Actions

        public void NextButtonTapped()
        { 
            segueToNearbyBusinessesView.Perform();
        }

        #endregion
    }
}
