/*
 * Records under Constant.GuideView in PlayerPrefs that the guide was continued past, then moves to
 * the login view.
 */
using UnityEngine;
using UnityEngine.UI;
using UIToolkit.UI;
using WOK.Controllers;
using WOK.Data;

namespace WOK.UI
{
	public class GuideView : UIView
	{
        [Header("Segues")]
        [SerializeField] UISegue segueToLoginView = default;

		public void ContinueButtonTapped()
		{
            PlayerPrefs.SetInt(Constant.GuideView, 1);
			this.segueToLoginView.Perform();
		}
	}
}
