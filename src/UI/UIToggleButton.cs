/*
 * Wraps a Unity Toggle in an On/Off state and reports each change through OnToggleChanged along
 * with the wrapper itself. Init subscribes to the Toggle and then applies the starting state.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;
using WOK.Controllers;
using WOK.Data;

namespace WOK.UI
{
    public class UIToggleButton : MonoBehaviour
    {
        // UI
		[SerializeField]
		private Toggle toggle;

        // Delegate Actions
        public Action<UIToggleButton, bool> OnToggleChanged;
        /// <summary>
        /// Off by default, so IsOn is false until a state is set.
        /// </summary>
        private State currentState;
        public bool IsOn { get { return currentState == State.On; } }

        public void Init(State state = State.Off)
        {
			// Every value change of the Toggle, including ones SetState causes, is routed to
			// OnValueChanged.
			toggle.onValueChanged.AddListener((value) =>
			{
				OnValueChanged();
			});

			// If the state differs from the Toggle's current value, setting isOn fires
			// onValueChanged, so OnToggleChanged is raised during Init as well.
			SetState(state);
        }

        public void OnValueChanged()
        {
			// SetState writes back the value the Toggle already holds, so no second change event
			// fires and there is no loop.
			SetState(toggle.isOn ? State.On : State.Off);
			OnToggleChanged?.Invoke(this, IsOn);
        }

        public void SetState(State state)
        {
            currentState = state;

            if (state == State.On)
            {
                ApplyOnState();
            }
            else if (state == State.Off)
            {
                ApplyOffState();
            }
        }

        private void ApplyOnState()
        {
			toggle.isOn = true;
        }

        private void ApplyOffState()
        {
			toggle.isOn = false;
        }

        /// <summary>
        /// Off is 0 and On is 1, and Init defaults to Off.
        /// </summary>
        public enum State
        {
			Off = 0,
            On = 1,
        }
    }
}
