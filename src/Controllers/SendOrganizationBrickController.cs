/*
 * A front for composing an organization brick that forwards every call to
 * SendOrganizationBrickModel, and it is reachable through a static Instance set in Start. Unlike
 * the single-recipient sender, it keeps a receiver list. AddToReceiverList and SetReceiverId take
 * no receiver data, so they work from values the Set methods stored in the model.
 * RemoveToReceiverList takes the ReceiverData entry to drop.
 */
using System;
using UnityEngine;
using WOK.Data;
using WOK.Models;

namespace WOK.Controllers
{
    public class SendOrganizationBrickController : MonoBehaviour
    {
        /// <summary>
        /// Null until Start runs; if several of these components exist, the last one to start is
        /// kept.
        /// </summary>
        public static SendOrganizationBrickController Instance;

        public SendOrganizationBrickModel SendOrganizationBrickModel;

        /// <summary>
        /// Read from the model on each access, so it reflects additions and removals straight away.
        /// </summary>
        public bool IsReceiversExists => SendOrganizationBrickModel.IsReceiversExists;

        public void Start()
        {
            Instance = this;
        }

        public void CheckModerateContent(Action OnSuccess, Action<string> OnFailed)
        {
            SendOrganizationBrickModel.CheckModerateContent(OnSuccess, OnFailed);
        }

        public void SendBrick(Action OnSuccess, Action<string> OnFailed)
        {
            SendOrganizationBrickModel.SendBrick(OnSuccess, OnFailed);
        }

        /// <summary>
        /// Here id comes first and is required, unlike SendBrickController.InitSendPing.
        /// </summary>
        public void InitSendPing(string id, Action OnSuccess)
        {
            SendOrganizationBrickModel.InitSendPing(id, OnSuccess);
        }

        public void SetFirstName(string firstName)
        {
            SendOrganizationBrickModel.SetFirstName(firstName);
        }

        public void SetLastName(string lastName)
        {
            SendOrganizationBrickModel.SetLastName(lastName);
        }

        public void SetEmailAddress(string email)
        {
            SendOrganizationBrickModel.SetEmailAddress(email);
        }

        public void SetOccasion(string occasion)
        {
            SendOrganizationBrickModel.SetOccasion(occasion);
        }

        public void SetAnimation(string animation)
        {
            SendOrganizationBrickModel.SetAnimation(animation);
        }

        public string GetAnimation()
        {
            return SendOrganizationBrickModel.GetAnimation();
        }

        public void SetPersonalMessage(string message)
        {
            SendOrganizationBrickModel.SetPersonalMessage(message);
        }

        public void ChoosePingImage(string type, Action<Sprite> OnChoosePingImage)
        {
            SendOrganizationBrickModel.ChoosePingImage(type, OnChoosePingImage);
        }

        /// <summary>
        /// Can fail through OnFailed; what gets added is the state currently held in the model.
        /// </summary>
        public void AddToReceiverList(Action OnSuccess, Action<string> OnFailed)
        {
            SendOrganizationBrickModel.AddToReceiverList(OnSuccess, OnFailed);
        }

        /// <summary>
        /// Removes one entry with no callback, so it returns as soon as the model is done.
        /// </summary>
        public void RemoveToReceiverList(ReceiverData receiverData)
        {
            SendOrganizationBrickModel.RemoveToReceiverList(receiverData);
        }

        /// <summary>
        /// Despite its name it takes only a success callback, with no id.
        /// </summary>
        public void SetReceiverId(Action OnSuccess)
        {
            SendOrganizationBrickModel.SetReceiverId(OnSuccess);
        }

        public void EndSendPing()
        {
            SendOrganizationBrickModel.EndSendPing();
        }
    }
}
