/*
 * Forwards every pointer click on this object to OnToggleTapped, which package cells subscribe to.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace WOK.UI
{
    public class UIPurchaseToggleButton : MonoBehaviour, IPointerClickHandler
    {
        public Action OnToggleTapped;

        public void OnPointerClick(PointerEventData eventData)
        {
            OnToggleTapped?.Invoke();
        }
    }
}
