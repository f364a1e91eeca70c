/*
 * Confirms a changed password and sends the user to the login view when Done is tapped.
 */
using UIToolkit.UI;
using UnityEngine;

namespace WOK.UI
{
   public class ChangePasswordSuccessView : UIView
   {
      [Header("Segues")]
      [SerializeField] private UISegue segueToLoginView;

      public void DoneButtonTapped()
      {
         segueToLoginView.Perform();
      }
   }
}
