/*
 * Base class for screens that share the bottom menu and the slide-out menu, turning menu choices
 * into segues to other views. ViewWillAppear hooks OnMenuTapped into both menus, and
 * ViewWillDissappear unhooks it and hides the slider, so a view reacts to menu taps only while it
 * is showing. The static currentMenu is shared by every subclass; subclasses set it when they
 * appear, and OnMenuTapped ignores a tap on the entry already current. Choosing to send a ping
 * first checks ping ownership and may show a purchase prompt instead of navigating.
 */
using Newtonsoft.Json;
using System;
using UIToolkit.UI;
using UnityEngine;
using WOK.Controllers;
using WOK.Data;
using static WOK.Data.Menu;
using WOK.Models;

namespace WOK.UI
{
    public class BaseView: UIView
    {
        [Header("Classes")]
        [SerializeField] private UIBottomMenu uiBottomMenu;
        
        [Header("Segues")]
        [SerializeField] protected UISegue segueToMyProfileView;
        [SerializeField] protected UISegue segueToMainView;
        [SerializeField] protected UISegue segueToSettingsView;
        [SerializeField] protected UISegue segueToMyPingsView;
        [SerializeField] protected UISegue segueToSendPingView;
        [SerializeField] protected UISegue segueToEventReminderView;
        [SerializeField] protected UISegue segueToNotificationsView;
        [SerializeField] protected UISegue segueToFindBrickView;
        [SerializeField] protected UISegue segueToManageNotificationsView;
        [SerializeField] protected UISegue segueToPurchaseView;
        [SerializeField] protected UISegue segueToScanGatewayView;
        
        /// <summary>
        /// Static, so one value holds for all views. OnMenuTapped reads it but never writes it.
        /// </summary>
        protected static MenuType currentMenu;
        
        /// <summary>
        /// Invoked only after a segue is performed. It carries currentMenu as it stands at that
        /// point, not the tapped menu type.
        /// </summary>
        public Action<MenuType> OnMenuChanged;
        
        /// <summary>
        /// Init runs on every appearance. The subscription is paired with the removal in
        /// ViewWillDissappear so that handlers do not pile up across appearances.
        /// </summary>
        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            
            if (uiBottomMenu != null)
            {
                uiBottomMenu?.Init();
                uiBottomMenu.OnBottomMenuTapped += OnMenuTapped;
            }

            if (SliderView.Instance != null)
            {
                SliderView.Instance.Init(OnMenuTapped);
            }
        }
        
        public override void ViewWillDissappear()
        {
            base.ViewWillDissappear();
            
            if (uiBottomMenu != null)
            {
                uiBottomMenu.OnBottomMenuTapped -= OnMenuTapped;
            }

            if (SliderView.Instance != null)
            {
                SliderView.Instance.Hide();
            }
        }

        /// <summary>
        /// Worked case: tapping SETTINGS while currentMenu is WOK picks segueToSettingsView,
        /// performs it and raises OnMenuChanged, while tapping WOK would return at once.
        /// AREXPERIANCE enables AR without a segue, and any type not listed leaves mainSegue null;
        /// in both cases no segue is performed and OnMenuChanged is not raised.
        /// </summary>
        protected void OnMenuTapped(MenuType menuType)
        {
            if (menuType == currentMenu)
            {
                return;
            }

            UISegue mainSegue = null;
            
            switch (menuType)
            {
                case MenuType.MYPROFILE:
                    mainSegue = segueToMyProfileView;
                    break;
                case MenuType.SENDGIFT:
                    mainSegue = GoToSendPingView();
                    break;
                case MenuType.MYPINGS:
                    mainSegue = segueToMyPingsView;
                    break;
                case MenuType.FINDPING:
                    mainSegue = segueToFindBrickView;
                    break;
                case MenuType.SETTINGS:
                    mainSegue = segueToSettingsView;
                    break;
                case MenuType.EVENTREMINDER:
                    mainSegue = segueToEventReminderView;
                    break;
                case MenuType.AREXPERIANCE:
                    ARButtonTapped();
                    break;
                case MenuType.WOK:
                    mainSegue = segueToMainView;
                    break;
                case MenuType.NOTIFICATION:
                    mainSegue = segueToNotificationsView;
                    break;
                case MenuType.MANAGE_NOTIFICATION:
                    mainSegue = segueToManageNotificationsView;
                    break;
                case MenuType.SCAN:
                    mainSegue = segueToScanGatewayView;
                    break;
            }

            if (mainSegue != null)
            {
                mainSegue.Perform();
                OnMenuChanged?.Invoke(currentMenu);
            }
        }

        /// <summary>
        /// Returns a segue only when an owned ping is available, after starting the send flow with
        /// a null first argument and an empty string. Otherwise it returns null, so OnMenuTapped
        /// does nothing further, and shows a YES/NO alert whose text depends on the subscription
        /// status. A status other than the four checked keeps the default text, and YES opens the
        /// purchase view.
        /// </summary>
        private UISegue GoToSendPingView()
        {
            if (SendBrickController.Instance.IsOwnedPingAvailable)
            {
                SendBrickController.Instance.InitSendPing(null, "");
                return segueToSendPingView;
            }
            else
            {
                SubscriptionStatusData subscriptionStatusData = SendBrickController.Instance.GetSubscriptionStatusData;

                string title = "No Pings";
                string buttonLabel = "You don't have any pings.";

                if (subscriptionStatusData.Status == "trial")
                {
                    buttonLabel = "You've on a trial and you've exhausted the pings provided as part of your trial. Would you like to activate plan now.";
                }
                else if (subscriptionStatusData.Status == "active")
                {
                    buttonLabel = "You don't have any pings. Would you like to top up the pings via a one-time purchase.";
                }
                else if(subscriptionStatusData.Status == "expired")
                {
                    buttonLabel = "You don't have any pings. Would you like to subscribe or buy pings one-off.";
                }
                else if(subscriptionStatusData.Status == "unsubscribed")
                {
                    buttonLabel = "You don't have any pings. Would you like to subscribe or buy pings one-off.";
                }

                ModalView.Instance.ShowAlert(title, buttonLabel, 
                new string[] { "YES", "NO" },
                (string buttonName) =>
                {
                    if (buttonName == "YES")
                    {
                        GoToPurchaseView();
                    }
                    
                }, null);

                return null;
            }
        }

        public void MenuButtonTapped()
        {
            SliderView.Instance.Show();
        }

        public void NotificationButtonTapped()
        {
            OnMenuTapped(MenuType.NOTIFICATION);
        }

        /// <summary>
        /// Unlike the other menu entries, this bypasses segues and hands control to ManageARModel.
        /// </summary>
        public void ARButtonTapped()
        {
            ManageARModel.Instance.EnableAR("AR");
        }

        public void GoToPurchaseView()
        {
            segueToPurchaseView.Perform();
        }
    }
}
