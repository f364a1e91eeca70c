/*
 * Plays the chosen send animation and, when it ends, asks whether to send the ping: YES sends it
 * and opens the confirmation popup, and NO goes back to the send ping view. While visible, it
 * listens for the send model's completion, which hides this view, and for menu navigation, which
 * ends the send flow. It marks SENDGIFT as the current menu, so tapping Send Gift again from here
 * is ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using WOK.Controllers;
using WOK.Models;

namespace WOK.UI
{
    public class BrickAnimationView : BaseView
    {
        [Header("Classes")]
        public SendBrickController SendBrickController;
        public SendBrickModel SendBrickModel;
        public GameObject animationTxtObject;
        [Header ("Segues")]
        [SerializeField] private UIToolkit.UI.UISegue segueToGiftSendConfirmationPopupView;

        private bool IsAnyPopupOpen => segueToGiftSendConfirmationPopupView.targetView.IsVisible;
        private Data.Menu.MenuType StateName => Data.Menu.MenuType.SENDGIFT;

        public override void ViewWillAppear(UIToolkit.UI.UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            SendBrickModel.OnCompleted += OnSendBrickCompleted ;
            // base. is needed because this class's OnMenuChanged method hides the inherited
            // delegate field of the same name.
            base.OnMenuChanged += OnMenuChanged;

            AnimationView.Instance.ShowAnimation(SendBrickController.GetAnimation(), () =>
            {
                ModalView.Instance.ShowAlert("Send Ping", "Would you like to send this Ping?", new string[] { "YES", "NO" },
                (string buttonName) =>
                {
                    if (buttonName == "YES")
                    {
                        SendButtonTapped();
                    }
                    else if(buttonName == "NO")
                    {
                        segueToSendPingView.Perform();
                    }
                    
                }, null);
            });
            // Set after the animation starts, so BaseView's same-menu check treats SENDGIFT as
            // current while this view is up.
            currentMenu = StateName;
        }

        public override void ViewWillDissappear()
        {
            base.ViewWillDissappear();

            SendBrickModel.OnCompleted -= OnSendBrickCompleted ;
            base.OnMenuChanged -= OnMenuChanged;
            
            AnimationView.Instance.Hide(0.0f);
        }
        
        /// <summary>
        /// Runs the disappear steps directly, which also unsubscribes this handler from OnCompleted
        /// before the view is hidden.
        /// </summary>
        private void OnSendBrickCompleted()
        {
            ViewWillDissappear();
            SetVisible(false);
            ViewDisappeared();
        }
        
        /// <summary>
        /// The passed menu is ignored; any menu change that performs a segue ends the send ping
        /// flow.
        /// </summary>
        private void OnMenuChanged(Data.Menu.MenuType currentMenu)
        {
            SendBrickController.EndSendPing();
        }

        /// <summary>
        /// The loading view is hidden on both paths, and only success opens the confirmation popup.
        /// </summary>
        public void SendButtonTapped() 
        {
            LoadingView.Instance.Show();

            SendBrickController.SendBrick((pingInfo) =>
            {
                LoadingView.Instance.Hide();
                segueToGiftSendConfirmationPopupView.Perform();
            },(error) =>
            {
                LoadingView.Instance.Hide();
            });
        }

        public void BackButtonTapped() 
        {
            segueToSendPingView.Perform();
        }
    }
}
