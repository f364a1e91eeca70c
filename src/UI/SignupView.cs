/*
 * Drives a sign-up form. Each input field reports its text to a setter, which marks the field
 * Error, Validated or Normal, shows a message when the field is empty and forwards the value to
 * GameRegistrationController. Handlers are attached in ViewWillAppear and detached in
 * ViewDisappeared, which also clears the form, so the two must stay paired. OnUserDataUpdated
 * enables the signup button once every field has text and both toggles are on. Full validity is
 * checked only when the button is tapped. A successful registration segues to the verification
 * view, and a failure writes the error into the shared error text.
 */
using System.Collections.Generic;
using TMPro;
using UIToolkit.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using WOK.Controllers;
using WOK.Data;
using WOK.Models;

namespace WOK.UI
{
    public class SignupView : UIView
    {
        /// <summary>
        /// These are scene references. The controller stores every entered value and performs the
        /// sign-up, the model's OnUserDataUpdated event re-checks the button, and
        /// screenHeightController is started on appear and unsubscribed on disappear.
        /// </summary>
        [Header("Classes")]
        public GameRegistrationController GameRegistrationController;
        public GameRegistrationModel GameRegistrationModel;
        public ScreenHeightController screenHeightController;

        [Header("UI")]
        [SerializeField] private UIInputField fullNameInputField;
        [SerializeField] private UIInputField emailInputField;
        [SerializeField] private UIInputField passwordInputField;
        [SerializeField] private UIInputField confirmpasswordInputField;
        [SerializeField] private UIInputField phoneNumberInputField;
        [SerializeField] private TMP_Dropdown countryCodesDropdown;
        [SerializeField] private Image userProfilePic;
        [SerializeField] private Toggle agreeToggle;
        [SerializeField] private Toggle AgeVerificationToggle;
        /// <summary>
        /// Every message shares this one text. Each setter blanks it first, so only the most recent
        /// message is shown.
        /// </summary>
        [SerializeField] private TMP_Text errorIndicatorText;
        [SerializeField] private Button signupButton;
        [SerializeField] private Sprite defaultProfilePic;
        [SerializeField] private GameObject passwordTooltip;

        [Header("Segues")]
        [SerializeField] private UISegue segueToLoginView;
        [SerializeField] private UISegue segueToVarifySignupView;

        #region View Functions

        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);

            fullNameInputField.OnSetInputFieldText += SetFullName;
            emailInputField.OnSetInputFieldText += SetEmailAddress;
            phoneNumberInputField.OnSetInputFieldText += SetPhoneNumber;
            passwordInputField.OnSetInputFieldText += SetPassword;
            passwordInputField.OnCompleteInputFieldText += CompleteSetPassword;
            confirmpasswordInputField.OnSetInputFieldText += SetConfirmPassword;

            // Anonymous delegates can't be removed one by one, which is why ViewDisappeared strips
            // these three events with RemoveAllListeners. Both toggles share one handler because
            // the button needs both to be on.
            agreeToggle.onValueChanged.AddListener(delegate { SetAgreeTermsAndCondition(); });
            AgeVerificationToggle.onValueChanged.AddListener(delegate { SetAgreeTermsAndCondition(); });
            countryCodesDropdown.onValueChanged.AddListener(delegate { SetCountryCode(); });

            GameRegistrationModel.OnUserDataUpdated += OnUserDataUpdated;

            // Fields start empty in Normal state each time the view appears, matching the Reset
            // done on disappear.
            fullNameInputField.Init(string.Empty, UIInputField.State.Normal);
            emailInputField.Init(string.Empty, UIInputField.State.Normal);
            phoneNumberInputField.Init(string.Empty, UIInputField.State.Normal);
            passwordInputField.Init(string.Empty, UIInputField.State.Normal);
            confirmpasswordInputField.Init(string.Empty, UIInputField.State.Normal);

            // The dropdown is filled from the success callback. On error only a log line is
            // written and the dropdown keeps whatever options it has, which after a disappearance
            // is none.
            CountryCodeExtenstion.PopulateCountryCodes(
                countryCodes =>
                {
                    PopulateCountryCodes(countryCodes);
                },
                error =>
                {
                    Debug.Log("Country Codes not Loaded");
                }
            );

            passwordTooltip.SetActive(false);
            // The controller is prepared before SetCountryCode and OnUserDataUpdated send values
            // to it or read the fields. The caption then holds a code, and the button state is
            // computed from the freshly emptied fields.
            GameRegistrationController.RegistrationInit();
            SetCountryCode();
            OnUserDataUpdated();
            screenHeightController.Init();
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();

            // Unsubscribe events
            fullNameInputField.OnSetInputFieldText -= SetFullName;
            emailInputField.OnSetInputFieldText -= SetEmailAddress;
            phoneNumberInputField.OnSetInputFieldText -= SetPhoneNumber;
            passwordInputField.OnSetInputFieldText -= SetPassword;
            passwordInputField.OnCompleteInputFieldText -= CompleteSetPassword;
            confirmpasswordInputField.OnSetInputFieldText -= SetConfirmPassword;

            agreeToggle.onValueChanged.RemoveAllListeners();
            AgeVerificationToggle.onValueChanged.RemoveAllListeners();
            countryCodesDropdown.onValueChanged.RemoveAllListeners();

            GameRegistrationModel.OnUserDataUpdated -= OnUserDataUpdated;

            // Clearing the options and calling Reset return the form to blank, so the next
            // appearance starts over and repopulates the dropdown.
            countryCodesDropdown.ClearOptions();
            Reset();
            screenHeightController.UnSubscribe();
        }

        #endregion View Functions

        #region Extra Functions

        /// <summary>
        /// Each option reads as the country name followed by its dialing code in parentheses.
        /// Assigning the list replaces any existing options rather than appending to them.
        /// </summary>
        private void PopulateCountryCodes(List<CountryCode> countryCodes)
        {
            List<TMP_Dropdown.OptionData> codes = new List<TMP_Dropdown.OptionData>();
            foreach (CountryCode countryCode in countryCodes)
            {
                codes.Add(new TMP_Dropdown.OptionData($"{countryCode.Name} ({countryCode.DialingCode})"));
            }
            countryCodesDropdown.options = codes;
        }

        /// <summary>
        /// Every field setter follows this shape. It blanks the error text, then sets Error with a
        /// message for empty or whitespace text, Validated when the validator passes, or Normal
        /// with no message otherwise. It then forwards the raw text to the controller even when
        /// that text is invalid.
        /// </summary>
        private void SetFullName(string text)
        {
            LogErrorMessage(Constant.BLANK);
            if (string.IsNullOrWhiteSpace(text))
            {
                LogErrorMessage(Constant.CHECK_EMPTY_FIELD_FULLNAME);
                fullNameInputField.SetState(UIInputField.State.Error);
            }
            else if (Utilities.IsValidUserName(text))
            {
                fullNameInputField.SetState(UIInputField.State.Validated);
            }
            else
            {
                fullNameInputField.SetState(UIInputField.State.Normal);
            }

            GameRegistrationController.SetUserName(text);
        }

        private void SetPhoneNumber(string text)
        {
            LogErrorMessage(Constant.BLANK);
            if (string.IsNullOrWhiteSpace(text))
            {
                LogErrorMessage(Constant.CHECK_EMPTY_FIELD_PHONENUMBER);
                phoneNumberInputField.SetState(UIInputField.State.Error);
            }
            else if (Utilities.IsValidPhoneNumber(text))
            {
                phoneNumberInputField.SetState(UIInputField.State.Validated);
            }
            else
            {
                phoneNumberInputField.SetState(UIInputField.State.Normal);
            }

            // The stored number is the dropdown caption text followed directly by the typed
            // digits, with no separator.
            GameRegistrationController.SetPhoneNumber(countryCodesDropdown.captionText.text + text);
        }

        private void SetEmailAddress(string text)
        {
            LogErrorMessage(Constant.BLANK);
            if (string.IsNullOrWhiteSpace(text))
            {
                LogErrorMessage(Constant.CHECK_EMPTY_FIELD_EMAIL);
                emailInputField.SetState(UIInputField.State.Error);
            }
            else if (Utilities.IsValidEmail(text))
            {
                emailInputField.SetState(UIInputField.State.Validated);
            }
            else
            {
                emailInputField.SetState(UIInputField.State.Normal);
            }

            GameRegistrationController.SetUserEmail(text);
        }

        private void SetPassword(string text)
        {
            LogErrorMessage(Constant.BLANK);
            // The tooltip appears on every edit and stays unless the password passes
            // IsValidPassword. CompleteSetPassword hides it when editing ends.
            passwordTooltip.SetActive(true);
            if (string.IsNullOrWhiteSpace(text))
            {
                LogErrorMessage(Constant.CHECK_EMPTY_FIELD_PASSWORD);
                passwordInputField.SetState(UIInputField.State.Error);
            }
            else if (Utilities.IsValidPassword(text))
            {
                passwordTooltip.SetActive(false);
                passwordInputField.SetState(UIInputField.State.Validated);
            }
            else
            {
                passwordInputField.SetState(UIInputField.State.Normal);
            }

            // The password must reach the controller before the confirm field is re-checked,
            // because SetConfirmPassword compares against GameRegistrationController.Password.
            // Re-checking keeps the match state correct when the password changes after the
            // confirmation was typed.
            GameRegistrationController.SetUserPassword(text);
            string confirmText = confirmpasswordInputField.GetComponent<TMP_InputField>().text;
            if (!string.IsNullOrEmpty(confirmText))
            {
                SetConfirmPassword(confirmText);
            }
        }

        private void CompleteSetPassword()
        {
            passwordTooltip.SetActive(false);
        }

        private void SetConfirmPassword(string text)
        {
            LogErrorMessage(Constant.BLANK);
            if (string.IsNullOrWhiteSpace(text))
            {
                // An empty confirmation reuses the empty-password message.
                LogErrorMessage(Constant.CHECK_EMPTY_FIELD_PASSWORD);
                confirmpasswordInputField.SetState(UIInputField.State.Error);
            }
            else if (Utilities.AreValuesMatching(
                GameRegistrationController.Password,
                text))
            {
                confirmpasswordInputField.SetState(UIInputField.State.Validated);
            }
            else
            {
                confirmpasswordInputField.SetState(UIInputField.State.Normal);
            }

            // The button is refreshed directly here after the match check, which also covers the
            // re-check triggered from SetPassword.
            OnUserDataUpdated();
        }

        private void SetCountryCode()
        {
            // The caption text is overwritten with GetCountryCode for the selected index, so the
            // caption shows that value rather than the option label built in PopulateCountryCodes.
            // SetPhoneNumber then prefixes the number with it.
            countryCodesDropdown.captionText.text = CountryCodeExtenstion.GetCountryCode(countryCodesDropdown.value);
            // Only an already validated number is re-sent with the new prefix. Otherwise the
            // controller gets the new prefix on the next phone edit.
            if (phoneNumberInputField.IsValidated)
            {
                GameRegistrationController.SetPhoneNumber(countryCodesDropdown.captionText.text + phoneNumberInputField.GetText());
            }
        }

        private void SetAgreeTermsAndCondition()
        {
            OnUserDataUpdated();
        }

        private void OnUserDataUpdated()
        {
            // This checks only that the fields are non-empty and both toggles are on; format
            // errors are caught when the button is tapped. For example, an email that fails
            // IsValidEmail still enables the button, and the tap then flags it.
            bool signupDataFilled = !fullNameInputField.IsEmptied
                && !phoneNumberInputField.IsEmptied
                && !emailInputField.IsEmptied
                && !passwordInputField.IsEmptied
                && !confirmpasswordInputField.IsEmptied
                && agreeToggle.isOn
                && AgeVerificationToggle.isOn;
            signupButton.interactable = signupDataFilled;
        }

        private bool IsUserDataValidated()
        {
            // Checks stop at the first failing field in form order, so only one message and one
            // Error state appear per tap. With a bad phone and a bad email, only the phone is
            // flagged. Fields that the setters left in Normal fail here, because only Validated
            // counts.
            if (!fullNameInputField.IsValidated)
            {
                LogErrorMessage(Constant.CHECK_FULLNAME_MIN_MAX_LENGTH);
                fullNameInputField.SetState(UIInputField.State.Error);
                return false;
            }

            if (!phoneNumberInputField.IsValidated)
            {
                LogErrorMessage(Constant.CHECK_INVALID_PHONE_NUMBER);
                phoneNumberInputField.SetState(UIInputField.State.Error);
                return false;
            }

            if (!emailInputField.IsValidated)
            {
                LogErrorMessage(Constant.CHECK_INVALID_EMAIL_FORMAT);
                emailInputField.SetState(UIInputField.State.Error);
                return false;
            }

            if (!passwordInputField.IsValidated)
            {
                LogErrorMessage(Constant.CHECK_INVALID_PASSWORD_FORMAT);
                passwordInputField.SetState(UIInputField.State.Error);
                return false;
            }

            if (!confirmpasswordInputField.IsValidated)
            {
                LogErrorMessage(Constant.MATCH_PASSWORD);
                confirmpasswordInputField.SetState(UIInputField.State.Error);
                return false;
            }

            return true;
        }

        #endregion Extra Functions

        #region Button Functions

        public void SignupButtonTapped()
        {
            if (IsUserDataValidated())
            {
                // The loading overlay is hidden on both outcomes before the view segues or shows
                // the error.
                LoadingView.Instance.Show();

                GameRegistrationController.SignUpUser(() =>
                {
                    LoadingView.Instance.Hide();
                    segueToVarifySignupView.Perform();
                }, (error) =>
                {
                    LoadingView.Instance.Hide();
                    // The error text is shown with an asterisk in front of it.
                    LogErrorMessage("*" + error);
                }
                );
            }
        }

        public void MemberLoginButtonTapped()
        {
            segueToLoginView.Perform();
        }

        public void ProfileButtonTapped()
        {
            // The picked sprite replaces the preview, and Reset restores defaultProfilePic when
            // the view disappears.
            GameRegistrationController.ChooseProfileImage(false, (profilePic) =>
            {
                userProfilePic.sprite = profilePic;
            });
        }

        public void TermsAndConditionsButtonTapped()
        {
            Application.OpenURL(Constant.TermsAndConditionsURL);
        }

        public void PrivacyPolicyButtonTapped()
        {
            Application.OpenURL(Constant.PrivacyPolicyURL);
        }

        #endregion Button Functions

        #region Utilities

        private void LogErrorMessage(string message)
        {
            errorIndicatorText.text = message;
        }

        /// <summary>
        /// This runs after ViewDisappeared has removed the toggle listeners, so switching the
        /// toggles off here does not call SetAgreeTermsAndCondition.
        /// </summary>
        private void Reset()
        {
            fullNameInputField.Reset();
            phoneNumberInputField.Reset();
            emailInputField.Reset();
            passwordInputField.Reset();
            confirmpasswordInputField.Reset();
            errorIndicatorText.text = string.Empty;
            agreeToggle.isOn = false;
            AgeVerificationToggle.isOn = false;
            userProfilePic.sprite = defaultProfilePic;
        }

        #endregion Utilities
    }
}
