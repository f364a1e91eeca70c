/*
 * A front for composing and sending a brick that forwards the compose steps to SendBrickModel. It
 * also exposes two read-through values from BricksModel and PurchaseModel. A static Instance lets
 * other code reach it without a reference. The compose flow runs through InitSendPing, the Set
 * methods, optional moderation, SendBrick and EndSendPing. SendBrick and CheckModerateContent take
 * only callbacks, so they act on what the Set methods stored in SendBrickModel.
 */
using System;
using UnityEngine;
using WOK.Data;
using WOK.Models;

namespace WOK.Controllers
{
    public class SendBrickController : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Start, so it stays null until that runs; if several of these components
        /// exist, the one whose Start runs last is kept.
        /// </summary>
        public static SendBrickController Instance;

        public SendBrickModel SendBrickModel;
        /// <summary>
        /// BricksModel and PurchaseModel are used only by the two properties below, and all three
        /// model fields must be assigned.
        /// </summary>
        public BricksModel BricksModel;
        public PurchaseModel PurchaseModel;

        public bool IsOwnedPingAvailable => BricksModel.IsOwnedPingAvailable;
        /// <summary>
        /// GetSubscriptionStatusData is a property that reads PurchaseModel each time.
        /// </summary>
        public SubscriptionStatusData GetSubscriptionStatusData => PurchaseModel.GetSubscriptionStatusData;

        public void Start()
        {
            Instance = this;
        }

        public void CheckModerateContent(Action OnSuccess, Action<string> OnFailed)
        {
            SendBrickModel.CheckModerateContent(OnSuccess, OnFailed);
        }

        public void SendBrick(Action<SendPingInfo> OnSuccess, Action<string> OnFailed)
        {
            // On success the model passes back a SendPingInfo rather than a bare signal.
            SendBrickModel.SendBrick(OnSuccess, OnFailed);
        }

        /// <summary>
        /// Both parameters are optional and are passed to the model as they stand.
        /// </summary>
        public void InitSendPing(Action OnSuccess = null, string id = "")
        {
            SendBrickModel.InitSendPing(OnSuccess, id);
        }

        public void SetFirstName(string firstName)
        {
            SendBrickModel.SetFirstName(firstName);
        }

        public void SetLastName(string lastName)
        {
            SendBrickModel.SetLastName(lastName);
        }

        public void SetPhoneNumber(string phoneNumber)
        {
            SendBrickModel.SetPhoneNumber(phoneNumber);
        }

        public void SetEmailAddress(string email)
        {
            SendBrickModel.SetEmailAddress(email);
        }

        public void SetDeliveryBy(string delivery)
        {
            SendBrickModel.SetDeliveryBy(delivery);
        }

        public void SetOccasion(string occasion)
        {
            SendBrickModel.SetOccasion(occasion);
        }

        public void SetAnimation(string animation)
        {
            SendBrickModel.SetAnimation(animation);
        }

        /// <summary>
        /// Returns the model's current value directly instead of through a callback.
        /// </summary>
        public string GetAnimation()
        {
            return SendBrickModel.GetAnimation();
        }

        public void SetSchedule(long dateTime, string timezone)
        {
            SendBrickModel.SetSchedule(dateTime, timezone);
        }

        public void SetPersonalMessage(string message)
        {
            SendBrickModel.SetPersonalMessage(message);
        }

        public void SetReceiverId(string id)
        {
            SendBrickModel.SetReceiverId(id);
        }

        /// <summary>
        /// The type string goes to the model unchanged, and the chosen Sprite comes back through
        /// the callback.
        /// </summary>
        public void ChoosePingImage(string type, Action<Sprite> OnChoosePingImage)
        {
            SendBrickModel.ChoosePingImage(type, OnChoosePingImage);
        }

        public void EndSendPing()
        {
            SendBrickModel.EndSendPing();
        }
    }
}
