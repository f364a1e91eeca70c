/*
 * Popup shown after a reminder is added, offering to add another or return to the main view. Both
 * buttons first end the current reminder setup on ReminderController. Adding another then starts a
 * fresh setup with null before opening the add-reminder view.
 */
using UnityEngine;
using UIToolkit.UI;
using WOK;
using WOK.Controllers;
using WOK.Data;


namespace WOK.UI
{
    public class ReminderAddedPopupView : UIView
    {
        // Classes
        [Header("Classes")]
        public ReminderController ReminderController;

        // Segues
        [Header("Segues")]
        [SerializeField] private UISegue segueToMainView;
        [SerializeField] private UISegue segueToAddReminderView;



        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
        }

        public override void ViewWillDissappear()
        {
            base.ViewWillDissappear();
        }

        public void AddNewReminderButtonTapped()
        {
            ReminderController.EndSetReminder();
            ReminderController.InitSetReminder(null);

            segueToAddReminderView.Perform();
        }

        public void BackButtonTapped()
        {
            ReminderController.EndSetReminder();

            segueToMainView.Perform();
        }
    }
}
