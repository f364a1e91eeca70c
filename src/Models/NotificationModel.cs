/*
 * Keeps a cached list of notifications fetched through APIModel and hands that cache to
 * OnLoadedNotifications on request. Read, delete and push-setting calls go to the server, and
 * their results are passed back through success and failure callbacks. The model also listens for
 * push data messages and asks BricksModel to refresh when a gift arrives.
 */
using System.Collections.Generic;
using UnityEngine;
using WOK.Data;

namespace WOK.Models
{
    public class NotificationModel : MonoBehaviour, IModel
    {
        public APIModel APIModel;
        public PushNotificationModel PushNotificationModel;
        public BricksModel BricksModel;

        public System.Action<List<NotificationData>> OnLoadedNotifications;

        private List<NotificationData> Notifications = new List<NotificationData>();

        public void Init(System.Action<IModel> OnInitCompleted, System.Action<IModel, string> OnInitFailed)
        {
            // Init makes no request and reports completion at once; this subscription is what lets
            // gift messages reach OnDataMessageReceived.
            PushNotificationModel.OnDataMessageReceived += OnDataMessageReceived;

            OnInitCompleted?.Invoke(this);
        }

        public void OnDataMessageReceived(System.Collections.Generic.IDictionary<string, string> data)
        {
            // ContainsKey guards the indexer, which would throw KeyNotFoundException for a message
            // with no type key; messages of any other type are ignored.
            if (data.ContainsKey("type") && data["type"] == "GIFT_RECEIVED")
            {
                // Both callbacks are null, so the refresh runs without reporting back to this
                // model.
                BricksModel.UpdateBricksData(null, null);
            }
        }

        public void GetNotifications(System.Action OnSuccess, System.Action<string> OnFailed)
        {
            APIModel.GetNotifications((response) =>
            {
                // A null list in the response leaves the previous cache in place, and OnSuccess is
                // still invoked.
                if (response.ResponseData.Notifications != null)
                {
                    Notifications = response.ResponseData.Notifications;
                }

                OnSuccess?.Invoke();
            },
            (error) =>
            {
                OnFailed?.Invoke(error);
            });
        }

        public void PopulateNotifications()
        {
            // Replays the cache without a request; before the first successful fetch this is the
            // empty list created with the model.
            OnLoadedNotifications?.Invoke(Notifications);
        }

        public void ReadNotification(string id, System.Action OnSuccess, System.Action<string> OnFailed)
        {
            APIModel.ReadNotificationRequest request = new APIModel.ReadNotificationRequest
            {
                Id = id
            };

            // On success the list is fetched again so it reflects the read state.
            APIModel.ReadNotification(request, (response) =>
            {
                // The caller's callbacks go to the refetch, so OnSuccess fires only after the new
                // list is cached, and a failed refetch reaches OnFailed even though the read
                // itself succeeded.
                GetNotifications(OnSuccess, OnFailed);
            },
            (error) =>
            {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            });
        }

        public void DeleteNotification(string id, System.Action OnSuccess, System.Action<string> OnFailed)
        {
            APIModel.DeleteNotificationRequest request = new APIModel.DeleteNotificationRequest
            {
                Id = id
            };

            // Success refetches the list.
            APIModel.DeleteNotification(request, (response) =>
            {
                GetNotifications(OnSuccess, OnFailed);
            },
            (error) =>
            {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            });
        }

        public void ManageNotification(bool isActive, System.Action OnSuccess, System.Action<string> OnFailed)
        {
            // The request carries the setting as an integer: true becomes 1 and false becomes 0.
            APIModel.ManagePushNotificationRequest request = new APIModel.ManagePushNotificationRequest
            {
                NotificationEnabled = isActive ? 1 : 0
            };

            APIModel.ManagePushNotification(request, (response) =>
            {
                OnSuccess?.Invoke();
            },
            (error) =>
            {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            });
        }
    }
}
