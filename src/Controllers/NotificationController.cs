/*
 * Forwards notification fetching, listing, reading, deleting and the on/off setting to the
 * assigned NotificationModel, passing ids, the flag and callbacks unchanged. Fetching and
 * populating are separate calls, and PopulateNotifications takes no callback.
 */
using System;
using UnityEngine;
using WOK.Models;

namespace WOK.Controllers
{
    public class NotificationController : MonoBehaviour
    {
        /// <summary>
        /// Must be assigned before use; no method checks it for null.
        /// </summary>
        public NotificationModel NotificationModel;

        public void GetNotifications(Action OnSuccess, Action<string> OnFailed)
        {
            NotificationModel.GetNotifications(OnSuccess, OnFailed);
        }

        public void PopulateNotifications()
        {
            NotificationModel.PopulateNotifications();
        }

        public void ReadNotification(string id, Action OnSuccess, Action<string> OnFailed)
        {
            NotificationModel.ReadNotification(id, OnSuccess, OnFailed);
        }

        public void DeleteNotification(string id, Action OnSuccess, Action<string> OnFailed)
        {
            NotificationModel.DeleteNotification(id, OnSuccess, OnFailed);
        }

        /// <summary>
        /// isActive reaches the model as it is, because this class keeps no notification state.
        /// </summary>
        public void ManageNotification(bool isActive, Action OnSuccess, Action<string> OnFailed)
        {
            NotificationModel.ManageNotification(isActive, OnSuccess, OnFailed);
        }
    }
}
