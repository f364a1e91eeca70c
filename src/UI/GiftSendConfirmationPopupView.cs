/*
 * Confirmation popup shown after a ping is sent. Start registers a handler on the send model that
 * stores the result message and ping info, and both buttons then act on that stored info. Sending
 * another ping restarts the send flow only while an owned ping is available. Closing ends the
 * flow, and when the ping was sent to oneself and is not scheduled it first offers to open the
 * ping on the wall.
 */
using UnityEngine;
using TMPro;
using UIToolkit.UI;
using WOK.Controllers;
using WOK.Models;
using WOK.Data;

namespace WOK.UI
{
	public class GiftSendConfirmationPopupView : BaseView
	{
        [Header("Classes")]
        public SendBrickController  SendBrickController;
        public SendBrickModel       SendBrickModel;
        public BricksController     BricksController;

        [Header("UI")]
        [SerializeField] TMP_Text messageText = default;

        SendPingInfo pingInfo = default;
        Menu.MenuType StateName => Menu.MenuType.SENDGIFT;

        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);

            currentMenu = StateName;
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
        }

        public void Start()
        {
            // A plain assignment, so this replaces any handler the model already holds rather than
            // adding to it.
            this.SendBrickModel.OnSendPingDataSuccessfully = SendPingDataSuccessfully;
        }

        void SendPingDataSuccessfully(string message, SendPingInfo pingInfo)
        {
            this.messageText.text = message;
            this.pingInfo = pingInfo;
        }

        public void SendAnotherPingButtonTapped()
        {
            if (this.SendBrickController.IsOwnedPingAvailable)
            {
                this.SendBrickController.EndSendPing();
                // Ends the finished send before starting a fresh one with no preset values.
                SendBrickController.Instance.InitSendPing(null, "");
                this.segueToSendPingView.Perform();
            }
            else
            {
                ModalView.Instance.ShowAlert("No Pings", "No Pings available", new string[] { "OK" }, (buttonName) =>
                {
                });
            }   
        }

        public void CloseButtonTapped()
        {
            this.SendBrickController.EndSendPing();
            // Only an unscheduled ping sent to oneself can be opened right away; every other case
            // goes straight back to the main view.
            if (pingInfo.IsSelf && !pingInfo.Brick.IsScheduled) 
            {
                ModalView.Instance.ShowAlert("Open Ping", "Do you want to open this ping on wall?", new string[] { "YES", "NO" }, (buttonName) =>
                {
                    if (buttonName == "YES")
                    {
                        // The segue waits until the open request completes.
                        this.BricksController.InitOpenBrick(this.pingInfo.Brick.Id,()=> 
                        { 
                            this.segueToMainView.Perform();
                        });
                    }
                    else
                    {
                        this.segueToMainView.Perform();
                    }
                });
            }
            else
            {
                this.segueToMainView.Perform();
            }
        }
    }
}
