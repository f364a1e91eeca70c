/*
 * Reports clicks on this object with its configured bottomType through OnSideMenuTapped, which
 * UISideMenu assigns in its Init; Init and SetState do nothing.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WOK.Data;

namespace WOK.UI
{
    public class UISideMenuButton : MonoBehaviour, IPointerClickHandler
    {
        public Menu.MenuType bottomType;
        public Action<Menu.MenuType> OnSideMenuTapped;

        public void Init()
        {
        }

        public void SetState(bool isSelected)
        {
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            OnSideMenuTapped?.Invoke(bottomType);
        }
    }
}
