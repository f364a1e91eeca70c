using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WOK.Data;

namespace WOK.UI
{
    /// <summary>
    /// Notification list cell whose colours and background reflect read or unread.
    /// </summary>
    public class UINotificationCell : MonoBehaviour, IListCell
    {
        private NotificationData itemData;

        [Header("UI References")]
        [SerializeField] private TMP_Text titleText;
        [SerializeField] private TMP_Text messageText;
        [SerializeField] private TMP_Text notificationTimeText;
        [SerializeField] private Button closeButton;
        [SerializeField] private GameObject UnreadReadBackground;
        
        private bool isRead;

        public event Action<NotificationData> OnNotificationRead;
        public event Action<NotificationData> OnNotificationDelete;

        /// <summary>
        /// Initializes the notification cell with data and sets up UI elements.
        /// </summary>
        public void Init(object data)
        {
            itemData = (NotificationData)data;

            titleText.text = itemData.Title;
            messageText.text = itemData.Description;
            notificationTimeText.text = "";

            // Status 1 means read; any other value shows unread.
            SetReadState(itemData.Status == 1);
        }

        /// <summary>
        /// Marks the notification as read.
        /// </summary>
        public void ReadNotificationButtonTapped()
        {
            // Only raises the event; the cell's look changes when SetReadState is called.
            OnNotificationRead?.Invoke(itemData);
        }

        /// <summary>
        /// Triggers the delete action for the notification.
        /// </summary>
        public void DeleteNotificationButtonTapped()
        {
            OnNotificationDelete?.Invoke(itemData);
        }

        /// <summary>
        /// Updates the UI and styling based on whether the notification is read or unread.
        /// </summary>
        /// <param name="read">Indicates whether the notification is read.</param>
        public void SetReadState(bool read)
        {
            isRead = read;

            if (isRead)
            {
                // Read state uses separate title, message and time colours; unread uses one colour
                // for all.
                titleText.color = Constant.ReadTitleColor;
                messageText.color = Constant.ReadMessageColor;
                notificationTimeText.color = Constant.ReadTimeColor;
                closeButton.image.color = Constant.ReadMessageColor;
                UnreadReadBackground.SetActive(false);
            }
            else
            {
                titleText.color = Constant.UnreadTextColor;
                messageText.color = Constant.UnreadTextColor;
                notificationTimeText.color = Constant.UnreadTextColor;
                closeButton.image.color = Constant.UnreadTextColor;
                UnreadReadBackground.SetActive(true);
            }
        }

        public Type GetDataType()
        {
            return typeof(NotificationData);
        }
    }
}
