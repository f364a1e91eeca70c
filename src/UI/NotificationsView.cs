/*
 * Shows the user's notification list with an empty-state message, and lets the user mark or delete
 * single notifications or all of them. On appear the view subscribes PopulateNotifications to the
 * model's OnLoadedNotifications event and then asks the controller to fetch; the subscription is
 * dropped on disappear. Each read or delete goes through the controller under the loading overlay.
 * On success it calls the controller's PopulateNotifications to refresh, and failures only hide
 * the overlay.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UIToolkit.UI;
using UnityEngine;
using UnityEngine.UI;
using WOK.Controllers;
using WOK.Data;
using static WOK.Data.Menu;
using WOK.Models;

namespace WOK.UI
{
    public class NotificationsView : BaseView
    {
        #region Constants

        private MenuType StateName => MenuType.NOTIFICATION;

        #endregion

        #region Members

        [Header("Classes")]
        public NotificationController NotificationController;
        public NotificationModel NotificationModel;

        [Header("UI")]
        [SerializeField] UIList notificationList;
        [SerializeField] TMP_Text notificationText;
        [SerializeField] Button ReadAllButton;
        [SerializeField] Button ClearAllButton;

        #endregion
        
        #region UIView Overrides
        
        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);

            // Subscribed before the fetch starts, so an OnLoadedNotifications raised from the
            // success callback already reaches this view.
            NotificationModel.OnLoadedNotifications += PopulateNotifications;
            
            NotificationController.GetNotifications(() => {
                NotificationController.PopulateNotifications();
                
            }, (string error) =>
            {
                // A failed fetch is only logged, and this view leaves the list as it was.
                Debug.Log(error);
            });

            currentMenu = StateName;
        }
        
        public override void ViewWillDissappear()
        {
            base.ViewWillDissappear();

            NotificationModel.OnLoadedNotifications -= PopulateNotifications;
        }

        /// <summary>
        /// Rebuilds the list from the loaded notifications and toggles the empty state. With 0
        /// items only the text shows; with 3 items the text hides and both bulk buttons show.
        /// </summary>
        private void PopulateNotifications(List<NotificationData> notifications)
        {
            notificationText.gameObject.SetActive(notifications.Count <= 0);
            ReadAllButton.gameObject.SetActive(notifications.Count > 0);
            ClearAllButton.gameObject.SetActive(notifications.Count > 0);
            
            // The list takes an ArrayList, so the typed list is copied into one.
            notificationList.Populate(
                new ArrayList(notifications),
                false
            );
            
            // Each cell created by Populate forwards its read and delete taps to this view's
            // handlers.
            for(int i = 0; i < notificationList.Cells.Count; i++)
            {
                var notification = notificationList.Cells[i].GetComponent<UINotificationCell>();
                notification.OnNotificationRead += ReadNotification;
                notification.OnNotificationDelete += DeleteNotification;
            }
        }

        /// <summary>
        /// Marks one notification read by its Id. The loading overlay is hidden on both outcomes,
        /// and on success the list is refreshed through the controller.
        /// </summary>
        private void ReadNotification(NotificationData itemData)
        {
            LoadingView.Instance.Show();
            
            NotificationController.ReadNotification(itemData.Id, () => {
                LoadingView.Instance.Hide();
                NotificationController.PopulateNotifications();
                
            }, (string error) =>
            {
                LoadingView.Instance.Hide();
            });
        }
        
        /// <summary>
        /// Same flow as ReadNotification, but deletes the notification by its Id.
        /// </summary>
        private void DeleteNotification(NotificationData itemData)
        {
            LoadingView.Instance.Show();
            
            NotificationController.DeleteNotification(itemData.Id, () => {
                LoadingView.Instance.Hide();
                NotificationController.PopulateNotifications();
                
            }, (string error) =>
            {
                LoadingView.Instance.Hide();
            });
        }
        
        #endregion

        #region Actions

        public void BackButtonTapped()
        {
            segueToMainView.Perform();
        }
        
        /// <summary>
        /// Calls ReadNotification with string.Empty as the id, then hides the overlay and refreshes
        /// exactly like the single-item flow.
        /// </summary>
        public void ReadAllButtonTapped()
        {
            LoadingView.Instance.Show();
            
            NotificationController.ReadNotification(string.Empty, () => {
                LoadingView.Instance.Hide();
                NotificationController.PopulateNotifications();
                
            }, (string error) =>
            {
                LoadingView.Instance.Hide();
            });
        }

        /// <summary>
        /// Calls DeleteNotification with string.Empty as the id, then hides the overlay and
        /// refreshes exactly like the single-item flow.
        /// </summary>
        public void ClearAllButtonTapped()
        {
            LoadingView.Instance.Show();
            
            NotificationController.DeleteNotification(string.Empty, () => {
                LoadingView.Instance.Hide();
                NotificationController.PopulateNotifications();
                
            }, (string error) =>
            {
                LoadingView.Instance.Hide();
            });
        }
        
        public void Reset()
        {
        }

        #endregion
    }
}
