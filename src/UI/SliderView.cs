/*
 * Holds a side menu as a static singleton view. Start hides it and wires the menu's tap event,
 * Init stores a callback and shows the view, and each menu tap is forwarded as a MenuType to that
 * callback.
 */
using System;
using UIToolkit.UI;
using UnityEngine;
using static WOK.Data.Menu;

namespace WOK.UI
{
    public class SliderView : UIView
    {
        public static SliderView Instance;

        [Header("Classes")]
        [SerializeField] private UISideMenu uiSideMenu;

        public Action<MenuType> OnMenuUpdateEvent;

        public override void Awake()
        {
            Instance = this;
            // Raising the camera depth by two makes this view's camera draw after cameras with
            // lower depth, which keeps the menu on top.
            camera.depth += 2;
        }

        #region Button Functions

        public void Start()
        {
            uiSideMenu.OnSideMenuTapped += OnMenuTapped;

            ViewWillDissappear();
            SetVisible(false);
            ViewDisappeared();
        }

        public void Init(Action<MenuType> OnMenuUpdateEvent)
        {
            this.OnMenuUpdateEvent = OnMenuUpdateEvent;
            uiSideMenu.Init();

            ViewWillAppear();
            SetVisible(true);
            ViewAppeared();
        }

        public void Show()
        {
            uiSideMenu.OpenSideMenuButtonTapped();
        }

        protected void OnMenuTapped(MenuType menuType)
        {
            OnMenuUpdateEvent?.Invoke(menuType);
        }

        public void Hide()
        {
            ViewWillDissappear();
            SetVisible(false);
            ViewDisappeared();
        }

        public void Destroy()
        {
            // This is not a Unity message. It must be called explicitly to detach the handler
            // added in Start.
            uiSideMenu.OnSideMenuTapped -= OnMenuTapped;
        }

        #endregion Button Functions
    }
}
