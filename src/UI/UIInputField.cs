/*
 * Wraps a TMP_InputField with a four-state display that switches an error background, a validation
 * icon and read-only mode. Init sets the text, subscribes the field's end-edit and value-changed
 * events, and applies the starting state. Reset clears the text and removes those listeners, so
 * Init and Reset work as a pair. Value changes are forwarded through OnSetInputFieldText, trimmed
 * unless isTextArea is set, and every SetState call reports the new state through OnUpdateState.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace WOK.UI
{
    public class UIInputField : MonoBehaviour
    {
        public enum State { Normal, Validated, Error, Disabled }

        [SerializeField] private TMP_InputField inputField;
        [SerializeField] private GameObject ErrorInputFieldBg;
        [SerializeField] private GameObject ValidationIcon;

        public Action<string> OnSetInputFieldText;
        public Action<State> OnUpdateState;
        public Action OnCompleteInputFieldText;
        public Action OnEditInputField;
        public bool isTextArea;
        public bool isMandatory;
        private State currentState = State.Normal;

        public bool IsValidated => currentState == State.Validated;
        /// <summary>
        /// True when the field is optional or holds only whitespace, so a field that is not
        /// mandatory always counts as emptied.
        /// </summary>
        public bool IsEmptied => 
            !isMandatory || string.IsNullOrWhiteSpace(inputField.text);

        public void Init(string text = "", State state = State.Normal)
        {
            inputField.text = text;
            // Listeners are added, not replaced, so calling Init twice without Reset fires each
            // callback twice.
            inputField.onEndEdit.AddListener(_ => OnEndEdit());
            inputField.onValueChanged.AddListener(_ => OnValueChanged());
            
            SetState(state);

            // Checked after SetState, which clears readOnly for every state except Disabled, so
            // the grey colour applies only to a disabled start.
            if (inputField.readOnly)
            {
                inputField.targetGraphic.color = inputField.colors.disabledColor;
            }
        }

        public void OnValueChanged()
        {
            if (!isTextArea)
            {
                // When trimming changes the text, this assignment raises onValueChanged again, so
                // OnSetInputFieldText can fire twice with the trimmed text.
                inputField.text = inputField.text.Trim();
            }
            
            OnSetInputFieldText?.Invoke(inputField.text);
        }

        public void OnEndEdit()
        {
            OnCompleteInputFieldText?.Invoke();
        }

        public void SetText(string text, State state, bool isReadOnly = false)
        {
            // Unlike SetState, this changes currentState and readOnly directly, without updating
            // the icon or the error background and without raising OnUpdateState.
            inputField.text = text;

            currentState = state;
            inputField.readOnly = isReadOnly;
        }

        public string GetText()
        {
            return inputField.text;
        }

        public void EditInputFieldButtonTapped()
        {
            // Flips between editable and read-only: a read-only field becomes Normal and an
            // editable one becomes Disabled. SetColor then reads the new readOnly value.
            State newState = inputField.readOnly ? State.Normal : State.Disabled;

            SetState(newState);
            SetColor(inputField.readOnly);
        }

        private void SetColor(bool isReadOnly)
        {
            if (isReadOnly)
            {
                inputField.targetGraphic.color = inputField.colors.disabledColor;
            }
            else
            {
                inputField.targetGraphic.color = inputField.colors.normalColor;
            }
        }

        public void SetState(State state)
        {
            currentState = state;

            switch (state)
            {
                case State.Normal:
                    ApplyNormalState();
                    break;
                case State.Validated:
                    ApplyValidatedState();
                    break;
                case State.Error:
                    ApplyErrorState();
                    break;
                case State.Disabled:
                    ApplyDisabledState();
                    break;
            }

            OnUpdateState?.Invoke(currentState);
        }

        private void ApplyNormalState()
        {
            inputField.readOnly = false;
            ManageErrorField(false);
            ManageValidationIcon(false);
        }

        private void ApplyValidatedState()
        {
            inputField.readOnly = false;
            ManageErrorField(false);
            ManageValidationIcon(true);
        }

        private void ApplyErrorState()
        {
            inputField.readOnly = false;
            ManageErrorField(true);
            ManageValidationIcon(false);
        }

        private void ApplyDisabledState()
        {
            inputField.readOnly = true;
            ManageErrorField(false);
            ManageValidationIcon(false);
        }

        private void ManageErrorField(bool value)
        {
            // The error background is optional; when it is not assigned, this step is skipped.
            if (ErrorInputFieldBg != null)
            {
                ErrorInputFieldBg?.SetActive(value);
            }
        }

        private void ManageValidationIcon(bool value)
        {
            // The validation icon is optional; when it is not assigned, this step is skipped.
            if (ValidationIcon != null)
            {
                ValidationIcon?.SetActive(value);
            }
        }

        public void Reset()
        {
            SetState(UIInputField.State.Normal);
            // The text is cleared while the listeners are still attached, so OnSetInputFieldText
            // receives an empty string before they are removed.
            inputField.text = string.Empty;
            inputField.onEndEdit.RemoveAllListeners();
            inputField.onValueChanged.RemoveAllListeners();
        }
    }
}
