/*
 * Subscribes to Firebase Messaging's static token and message events while the component exists,
 * keeps the latest token in FirebaseToken and passes each non-empty data payload to whatever
 * handler is set in OnDataMessageReceived.
 */
using System;
using System.Collections.Generic;
using Firebase.Messaging;
using UnityEngine;

namespace WOK.Models
{
    /// <summary>
    /// Keeps the Firebase Messaging token (sent at login) and hands on the data of each message
    /// received.
    /// </summary>
    public class PushNotificationModel : MonoBehaviour
    {
        /// <summary>
        /// Empty until the first TokenReceived event; each later token replaces it.
        /// </summary>
        public string FirebaseToken = "";

        public Action<IDictionary<string, string>> OnDataMessageReceived;

        private void Awake()
        {
            FirebaseMessaging.TokenReceived += OnTokenReceived;
            FirebaseMessaging.MessageReceived += OnMessageReceived;
        }

        /// <summary>
        /// The events are static, so without unsubscribing a destroyed component would still
        /// receive them.
        /// </summary>
        private void OnDestroy()
        {
            FirebaseMessaging.TokenReceived -= OnTokenReceived;
            FirebaseMessaging.MessageReceived -= OnMessageReceived;
        }

        private void OnTokenReceived(object sender, TokenReceivedEventArgs token)
        {
            FirebaseToken = token.Token;
        }

        private void OnMessageReceived(object sender, MessageReceivedEventArgs message)
        {
            // Messages with no data, or with an empty data dictionary, raise nothing.
            if (message.Message.Data != null && message.Message.Data.Count > 0)
            {
                // When no handler is set, the data is dropped.
                OnDataMessageReceived?.Invoke(message.Message.Data);
            }
        }
    }
}
