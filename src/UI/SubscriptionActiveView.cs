/*
 * A single-action screen whose Done button segues to the main view.
 */
using UIToolkit.UI;
using UnityEngine;

namespace WOK.UI
{
    public class SubscriptionActiveView : UIView
    {
        [Header("Segues")]
        [SerializeField] private UISegue segueToMainView;

        public void DoneButtonTapped()
        {
            segueToMainView.Perform();
        }
    }
}
