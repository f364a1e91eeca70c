/*
 * Makes a fixed set of toggle buttons act as a radio group. When one is switched on, every other
 * button is set off and the new one is recorded as active; when the active one is switched off,
 * the record is cleared. Init must run before the group reacts to anything. Reset turns everything
 * off and then drops the subscriptions, so Init is needed again afterwards.
 */
using UnityEngine;

namespace WOK.UI
{
    public class UIToggleGroupManager : MonoBehaviour
    {
        [SerializeField] private UIToggleButton[] toggleButtons;

        private UIToggleButton activeToggle;

        public void Init()
        {
            subscribeAllToggle();
        }

        void subscribeAllToggle()
        {
            foreach (var t in toggleButtons)
                t.OnToggleChanged += HandleToggleChanged;
        }

        /// <summary>
        /// activeToggle is cleared here directly instead of relying on any change event that
        /// SetState might raise.
        /// </summary>
        public void SetAllOff()
        {
            foreach (var t in toggleButtons)
                t.SetState(UIToggleButton.State.Off);

            activeToggle = null;
        }

        private void HandleToggleChanged(UIToggleButton toggle, bool isOn)
        {
            if (isOn)
            {
                foreach (var t in toggleButtons)
                {
                    if (t != toggle)
                        t.SetState(UIToggleButton.State.Off);
                }

                activeToggle = toggle;
            }
            else
            {
                // Only an off event from the recorded active toggle clears the record; an off
                // event from any other button leaves it in place.
                if (activeToggle == toggle)
                    activeToggle = null;
            }
        }

        void UnsubscribeAllToggle()
        {
            foreach (var t in toggleButtons)
                t.OnToggleChanged -= HandleToggleChanged;
        }

        public void Reset()
        {
            SetAllOff();
            UnsubscribeAllToggle();
        }
    }
}
