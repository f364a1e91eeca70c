/*
 * Slides a side panel in and out horizontally while fading a dark overlay, and routes side-menu
 * button taps outward. Start records the panel's scene position as open and one panel width to the
 * left as closed; Init snaps the panel closed and wires up the buttons. Any button tap first
 * closes the menu, then raises OnSideMenuTapped with that button's menu type. isMenuActive holds
 * the target state, so a tap during an animation starts the opposite tween.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using WOK.Controllers;
using WOK.Data;

namespace WOK.UI
{
    public class UISideMenu : MonoBehaviour
    {
        // UI
        [Header("UI")]

        [SerializeField]
        private Image overlay;

        [SerializeField]
        private RectTransform sidePanelRect;

        [SerializeField]
        private float duration = 0.1f;
        public List<UISideMenuButton> SideMenuButtons;

        private bool isMenuActive;
        /// <summary>
        /// Both are zero until Start runs, so Init must come after Start or the panel snaps to x 0.
        /// </summary>
        private float openPosX, closePosX;

        // Delegate Action
        public Action<Menu.MenuType> OnSideMenuTapped;

        private void Start()
        {
            openPosX = sidePanelRect.localPosition.x;
            // Example: an open x of 0 with a 300-unit-wide panel gives a closed x of -300.
            closePosX = sidePanelRect.localPosition.x - sidePanelRect.rect.width;
        }

        public void Init()
        {
            sidePanelRect.localPosition = new Vector3(closePosX, sidePanelRect.localPosition.y, 0);

            // A zero-length fade sets the alpha to 0 at once, and its completion then hides the
            // overlay object.
            overlay.DOFade(0f, 0f).OnComplete(() => {
                overlay.gameObject.SetActive(false);
            });

            for (int i = 0; i < SideMenuButtons.Count; i++)
            {
                SideMenuButtons[i].Init();
                // Each button's single delegate is replaced rather than added to, so calling Init
                // again does not stack handlers.
                SideMenuButtons[i].OnSideMenuTapped = ButtonSideMenuTapped;
            }

            bool isPaymentEnabled = false;

            // The sixth button is always hidden here, and the list needs at least six entries or
            // this index throws.
            SideMenuButtons[5].gameObject.SetActive(isPaymentEnabled);
        }

        public void ButtonSideMenuTapped(Menu.MenuType sideMenuType)
        {
            CloseSideMenuButtonTapped();

            OnSideMenuTapped?.Invoke(sideMenuType);
        }

        /// <summary>
        /// Acts as a toggle: opens when closed and closes when open.
        /// </summary>
        public void OpenSideMenuButtonTapped()
        {
            if (!isMenuActive)
            {
                OpenSideMenu();
            }
            else
            {
                CloseSideMenu();
            }
        }

        public void CloseSideMenuButtonTapped()
        {
            if (isMenuActive)
            {
                CloseSideMenu();
            }
        }

        private void OpenSideMenu()
        {
            isMenuActive = true;

            // OnPlay activates the overlay as the fade-in starts, so the fade is visible from its
            // first frame.
            overlay.DOFade(0.75f, duration).OnPlay(() => {
                overlay.gameObject.SetActive(true);
            });

            sidePanelRect.DOLocalMoveX(openPosX, duration).SetEase(Ease.OutCubic);
        }

        private void CloseSideMenu()
        {
            isMenuActive = false;

            // The overlay object is deactivated only after its fade-out finishes, so it stays
            // visible while fading.
            overlay.DOFade(0f, duration).OnComplete(() => {
                overlay.gameObject.SetActive(false);
            });

            sidePanelRect.DOLocalMoveX(closePosX, duration).SetEase(Ease.InCubic);
        }
    }
}
