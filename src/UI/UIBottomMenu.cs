/*
 * Sets up a row of bottom menu buttons, highlighting the one matching defaultSelectedMenu, and
 * relays their taps as a single MenuType event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static WOK.Data.Menu;

namespace WOK.UI
{
    public class UIBottomMenu : MonoBehaviour
    {
        public List<UIBottomMenuButton> BottomMenuButtons;
        public MenuType defaultSelectedMenu;
        public Action<MenuType> OnBottomMenuTapped;

        public void Init()
        {
            for (int i = 0; i < BottomMenuButtons.Count; i++)
            {
                BottomMenuButtons[i].Init(defaultSelectedMenu);
                // This uses assignment rather than +=, so calling Init again replaces the callback
                // instead of stacking it.
                BottomMenuButtons[i].OnBottomMenuTapped = ButtonBottomMenuTapped;
            }
        }

        public void ButtonBottomMenuTapped(MenuType bottomType)
        {
            OnBottomMenuTapped?.Invoke(bottomType);
        }
    }
}
