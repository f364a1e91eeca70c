/*
 * A view whose return-to-home button runs the segue assigned to segueToLoginView.
 */
using UnityEngine;
using UIToolkit.UI;

namespace WOK.UI
{
	public class AccountDeletedView : UIView
	{
		[SerializeField] UISegue segueToLoginView;

		public void ReturnToHomeButtonTapped()
		{
			segueToLoginView.Perform();
		}
	}
}
