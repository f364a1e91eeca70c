/*
 * Settings screen with one push-notification toggle. It starts from the player's stored
 * notification state, sends each change to the notification controller and then reloads the
 * profile so that the stored state matches the server.
 */
using UnityEngine;
using UnityEngine.UI;
using UIToolkit.UI;
using WOK.Controllers;
using WOK.Data;

namespace WOK.UI
{
	public class ManagePushNotificationsView : BaseView
	{
        [Header("Classes")]
        public NotificationController NotificationController;
        public PlayerController PlayerController;

        [Header("UI")]
        [SerializeField] UINotificationToggle notificationToggle = default;

        Menu.MenuType StateName => Menu.MenuType.MANAGE_NOTIFICATION;

        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            // A state of 1 shows the toggle on; 0 or any other value shows it off.
            this.notificationToggle.Init(this.PlayerController.NotificationState == 1);
            this.notificationToggle.OnToggleChanged += OnToggleChanged;
            
            currentMenu = StateName;
        }

        public override void ViewWillDissappear()
        {
            base.ViewWillDissappear();
            // Detached when the view starts to disappear, matching the subscription in
            // ViewWillAppear.
            this.notificationToggle.OnToggleChanged -= OnToggleChanged;
        }

        void OnToggleChanged(bool isActive)
        {
            LoadingView.Instance.Show();
            this.NotificationController.ManageNotification(isActive, () =>
            {
                // The profile refresh runs only after the change succeeds; the loader closes on
                // either outcome of either request.
                this.PlayerController.GetProfile(()=> 
                { 
                    LoadingView.Instance.Hide();
                },(error)=> 
                {
                    LoadingView.Instance.Hide();
                    Debug.Log($"*{error}");
                });
            }, (error) => 
            {
                LoadingView.Instance.Hide();
                Debug.Log($"*{error}");
                // The server kept the old setting; Init shows it again without another request.
                this.notificationToggle.Init(!isActive);
            });
        }


        public void BackButtonTapped()
		{
            segueToSettingsView.Perform();
        }
	}
}
