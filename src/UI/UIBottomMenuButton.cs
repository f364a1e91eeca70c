/*
 * Represents one bottom-menu entry. It shows selection through an active object plus title colour
 * and weight, and reports its own MenuType on any pointer click.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using static WOK.Data.Menu;

namespace WOK.UI
{
    public class UIBottomMenuButton : MonoBehaviour, IPointerClickHandler
    {
        public MenuType bottomType;

        [SerializeField] private GameObject activeObject;
        [SerializeField] private TMP_Text titleText;

        public Action<MenuType> OnBottomMenuTapped;

        public void Init(MenuType defaultSelectedMenu)
        {
            // A button counts as selected when its type equals the menu's default.
            bool isSelected = defaultSelectedMenu == bottomType;
            SetState(isSelected);
        }

        /// <summary>
        /// Sets the state of the button based on whether it's selected or not.
        /// </summary>
        /// <param name="isSelected">True if the button is selected, otherwise false.</param>
        public void SetState(bool isSelected)
        {
            activeObject.SetActive(isSelected);

            if (isSelected)
            {
                titleText.color = Constant.Selected;
                titleText.fontStyle = FontStyles.Bold;
            }
            else
            {
                titleText.color = Constant.Normal;
                titleText.fontStyle = FontStyles.Normal;
            }
        }

        /// <summary>
        /// A click only reports the type. The highlight changes only when Init or SetState is
        /// called.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            OnBottomMenuTapped?.Invoke(bottomType);
        }
    }
}
