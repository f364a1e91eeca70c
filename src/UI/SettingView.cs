/*
 * Settings screen that sends its buttons to other views or to external pages, and handles logout.
 * Logout asks for confirmation, then shows the loading view while PlayerController.LogoutUser
 * runs. On success it shows the returned message and goes to the login view once that alert is
 * dismissed; on failure it hides the loading view and logs the error.
 */
using UIToolkit.UI;
using UnityEngine;
using UnityEngine.UI;
using WOK.Controllers;
using WOK.Models;

namespace WOK.UI
{
    public class SettingView : BaseView
    {
        [Header("Classes")]
        public PlayerController PlayerController;
        public PlayerModel PlayerModel;

        [Header("Segues")]
        [SerializeField] UISegue segueToDeleteAccountView;
        [SerializeField] UISegue segueToLoginView;

        /// <summary>
        /// Assigned to currentMenu each time the view appears.
        /// </summary>
        Data.Menu.MenuType StateName => Data.Menu.MenuType.SETTINGS;

        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            currentMenu = StateName;
        }

        public override void ViewWillDissappear()
        {
            base.ViewWillDissappear();
        }

        public void PurchasesButtonTapped()
        {
            // GoToPurchaseView and segueToManageNotificationsView are inherited from BaseView.
            GoToPurchaseView();
        }

        public void PushNotificationsButtonTapped()
        {
            segueToManageNotificationsView.Perform();
        }

        public void TermsAndConditionsButtonTapped()
        {
            Application.OpenURL(Constant.TermsAndConditionsURL);
        }
        
        public void PrivacyPolicyButtonTapped()
        {
            Application.OpenURL(Constant.PrivacyPolicyURL);
        }

        public void DeleteMyAccountButtonTapped()
        {
            segueToDeleteAccountView.Perform();
        }

        public void LogoutButtonTapped()
        {
            string[] _buttons = { "YES", "NO" };
            ModalView.Instance.ShowAlert("Logout User", "Are you sure you want to logout?", _buttons, (buttonName) =>
            {
                if (buttonName == "YES")
                {
                    LoadingView.Instance.Show();
                    PlayerController.LogoutUser((message) =>
                    {
                        string[] _buttons = { "Ok" };
                        ModalView.Instance.ShowAlert("Logout User", message, _buttons, (a) => 
                        {
                            // The loading view stays up until the user dismisses the message
                            // alert.
                            LoadingView.Instance.Hide();
                            segueToLoginView.Perform();
                        });
                    }, (error) =>
                    {
                        LoadingView.Instance.Hide();
                        // The failure is only logged; the user stays on this screen with no alert.
                        Debug.LogError($"*{error}");
                    });
                }
            });
        }

        public void BackButtonTapped()
        {
            segueToMainView.Perform();
        }
    }
}
