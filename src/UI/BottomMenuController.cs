/*
 * Turns bottom-menu button taps into static events, so listeners can react without holding a
 * reference to the menu object. Each tap handler raises exactly one event, and a tap with no
 * subscribers does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace WOK.UI
{
    public class BottomMenuController : MonoBehaviour
    {
        /// <summary>
        /// Because these events are static, handlers stay attached across menu instances until each
        /// subscriber removes itself.
        /// </summary>
        public static event Action OnMyProfileButtonTapped;
        public static event Action OnSendGiftButtonTapped;
        public static event Action OnMyBricksButtonTapped;
        public static event Action OnFindBrickButtonTapped;
        public static event Action OnSettingsButtonTapped;

        public void MyProfileButtonTapped()
        {
            OnMyProfileButtonTapped?.Invoke();
        }

        public void SendGiftButtonTapped()
        {
            OnSendGiftButtonTapped?.Invoke();
        }

        public void MyBricksButtonTapped()
        {
            OnMyBricksButtonTapped?.Invoke();
        }

        public void FindBrickButtonTapped()
        {
            OnFindBrickButtonTapped?.Invoke();
        }

        public void SettingsButtonTapped()
        {
            OnSettingsButtonTapped?.Invoke();
        }

    }
}
