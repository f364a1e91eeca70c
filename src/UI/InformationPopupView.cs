/*
 * A popup whose only action, the OK button, performs its dismiss segue.
 */
using UnityEngine;
using UIToolkit.UI;

namespace WOK.UI
{
	public class InformationPopupView : UIView
	{
        [Header("Segue")]
        [SerializeField] UISegue segueToDismissView = default;

        public void OKButtonTapped()
        {
            this.segueToDismissView.Perform();
        }
	}
}
