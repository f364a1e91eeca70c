/*
 * Relays the header's back, notification and side-menu button presses to the matching Action
 * fields; a press does nothing when no handler is subscribed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace WOK.UI
{
    public class UIHeader : MonoBehaviour
    {
        public Action OnBackButtonTapped;
        public Action OnNotificationButtonTapped;    
        public Action OnSideMenuButtonTapped;    

        public void BackButtonTapped()
        {
            OnBackButtonTapped?.Invoke();
        }

        public void NotificationButtonTapped()
        {
            OnNotificationButtonTapped?.Invoke();
        }

        public void SideMenuButtonTapped()
        {
            OnSideMenuButtonTapped?.Invoke();
        }
    }
}
