/*
 * Profile screen that shows the signed-in user's data in disabled input fields, lets email-login
 * users edit it, and saves the edits through PlayerController.UpdateProfile. OnUserDataUpdated
 * loads the user and builds cachedUser, an editable copy. Each field handler writes into
 * cachedUser and then calls OnCachedDataUpdated to recompute whether Save is interactable. Saving
 * re-checks all fields in IsUserDataValidated, then either opens the OTP view or confirms and
 * returns to the main view. The login type stored in PlayerPrefs decides which controls show and
 * which fields count. Subscriptions made on appear are undone on disappear.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UIToolkit.UI;
using UnityEngine;
using UnityEngine.UI;
using WOK.Controllers;
using WOK.Data;
using WOK.Models;

namespace WOK.UI
{
    public class MyProfileView : BaseView
    {
        [Header("Classes")]
        public PlayerController PlayerController = null;
        public PlayerModel PlayerModel;
        public PasswordVisibilityToggle PasswordVisibilityToggle;
        public ScreenHeightController screenHeightController;

        [Header("UI")]
        [SerializeField] private UIInputField fullNameInputField = null;
        [SerializeField] private UIInputField emailInputField = null;
        [SerializeField] private UIInputField passwordInputField = null;
        [SerializeField] private UIInputField phoneNumberInputField = null;
        [SerializeField] private TMP_Dropdown countryCodesDropdown = null;
        [SerializeField] private Image userProfilePic = null;
        [SerializeField] private Button saveButton = null;
        [SerializeField] private TMP_Text errorIndicatorText = null;
        [SerializeField] private Sprite defaultProfilePic = null;
        [SerializeField] private Image profilePicEditPic;
        [SerializeField] private Button profilePicButton;
        [SerializeField] private Button fullNameEditButton;
        [SerializeField] private Button emailEditButton;
        [SerializeField] private Button phoneNumberEditButton;
        [SerializeField] private GameObject passwordTooltip;

        [Header("Segues")]
        [SerializeField] private UISegue segueToDeleteAccountView = null;
        [SerializeField] private UISegue segueToChangePasswordPopupView = null;
        [SerializeField] private UISegue segueToUpdateProfileOtpView = null;
        [SerializeField] private UISegue segueToPasswordUpdatedPopupView = null;
        [SerializeField] private UISegue segueToLoginView = null;

        /// <summary>
        /// Dropdown index of the country code from the user's stored phone number. It is -1 until a
        /// number is loaded and again after disappearing. A dropdown value that differs from it
        /// counts as a country change in OnCachedDataUpdated.
        /// </summary>
        private int countryDefaultValue = -1;

        /// <summary>
        /// Edited copy of the user that is sent on save. It is null until GetUserData calls back
        /// and after Reset, and every field handler writes into it.
        /// </summary>
        private UserData cachedUser;

        private bool IsAnyPopupOpen => segueToChangePasswordPopupView.targetView.IsVisible || segueToPasswordUpdatedPopupView.targetView.IsVisible;

        private Menu.MenuType StateName => Menu.MenuType.MYPROFILE;

        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            PasswordVisibilityToggle.RefreshPasswordState();
            fullNameInputField.OnSetInputFieldText += SetFullName;
            emailInputField.OnSetInputFieldText += SetEmailAddress;
            phoneNumberInputField.OnSetInputFieldText += SetPhoneNumber;
            passwordInputField.OnSetInputFieldText += SetNewPassword;
            phoneNumberInputField.OnUpdateState += UpdatePhoneNumberState;
            PlayerModel.OnUserDataUpdated += OnUserDataUpdated;
            CountryCodeExtenstion.PopulateCountryCodes(
                (countryCodes) => { PopulateCountryCodes(countryCodes); },
                (error) => { Debug.Log("Country Codes not Loaded"); }
            );
            SetCountryCode();
            OnUserDataUpdated();
            countryCodesDropdown.onValueChanged.AddListener((a) => {
                SetCountryCode();
            });

            // Every editing control is shown and enabled only for email logins. For other login
            // types the profile is read-only and Save is hidden. A missing key reads as 0.
            int loginType = PlayerPrefs.GetInt(Constant.LoginType);
            passwordInputField.gameObject.SetActive(loginType == (int)LoginType.Type.Email);
            emailEditButton.gameObject.SetActive(loginType == (int)LoginType.Type.Email);
            phoneNumberEditButton.gameObject.SetActive(loginType == (int)LoginType.Type.Email);
            profilePicEditPic.gameObject.SetActive(loginType == (int)LoginType.Type.Email);
            fullNameEditButton.gameObject.SetActive(loginType == (int)LoginType.Type.Email);
            profilePicButton.interactable = loginType == (int)LoginType.Type.Email;
            fullNameEditButton.interactable = loginType == (int)LoginType.Type.Email;
            emailEditButton.interactable = loginType == (int)LoginType.Type.Email;
            phoneNumberEditButton.interactable = loginType == (int)LoginType.Type.Email;
            phoneNumberInputField.gameObject.SetActive(loginType == (int)LoginType.Type.Email);
            saveButton.gameObject.SetActive(loginType == (int)LoginType.Type.Email);
            passwordTooltip.SetActive(false);
            screenHeightController.Init();
            currentMenu = StateName;
        }

        public override void ViewWillDissappear()
        {
            base.ViewWillDissappear();
            fullNameInputField.OnSetInputFieldText -= SetFullName;
            emailInputField.OnSetInputFieldText -= SetEmailAddress;
            phoneNumberInputField.OnSetInputFieldText -= SetPhoneNumber;
            passwordInputField.OnSetInputFieldText -= SetNewPassword;
            phoneNumberInputField.OnUpdateState -= UpdatePhoneNumberState;
            PlayerModel.OnUserDataUpdated -= OnUserDataUpdated;
            countryCodesDropdown.onValueChanged.RemoveAllListeners();
            // Clearing the options and restoring countryDefaultValue to -1 makes the next
            // appearance rebuild the dropdown and compare against a freshly loaded country.
            countryCodesDropdown.ClearOptions();
            countryDefaultValue = -1;
            Reset();
            screenHeightController.UnSubscribe();
        }

        private void PopulateCountryCodes(List<CountryCode> countryCodes)
        {
            List<TMP_Dropdown.OptionData> data = new List<TMP_Dropdown.OptionData>();
            foreach(CountryCode code in countryCodes)
            {
                // Each option reads as the name followed by the dialing code in parentheses.
                // SetCountryCode replaces the collapsed caption with the code alone.
                data.Add(new TMP_Dropdown.OptionData(code.Name + " (" + code.DialingCode + ")"));
            }
            countryCodesDropdown.options = data;
        }

        private void UpdatePhoneNumberState(UIInputField.State state)
        {
            // The country dropdown is editable only while the phone field is in Normal state. It
            // is locked while the number shows as validated, errored or disabled.
            if (state == UIInputField.State.Normal)
            {
                countryCodesDropdown.interactable = true;
            }
            else
            {
                countryCodesDropdown.interactable = false;
            }
        }

        private void SetFullName(string text)
        {
            // Clears any earlier message first, so only the current field's problem is shown.
            // Whitespace-only input counts as empty. Text that is non-empty but fails the name
            // check stays Normal, not Error, and the text is stored either way;
            // IsUserDataValidated enforces validity at save time.
            LogErrorMessage(Constant.BLANK);
            if (string.IsNullOrWhiteSpace(text))
            {
                LogErrorMessage(Constant.CHECK_EMPTY_FIELD_FULLNAME);
                fullNameInputField.SetState(UIInputField.State.Error);
            }
            else
            {
                if (Utilities.IsValidUserName(text))
                {
                    fullNameInputField.SetState(UIInputField.State.Validated);
                }
                else
                {
                    fullNameInputField.SetState(UIInputField.State.Normal);
                }
            }
            cachedUser.Name = text;
            OnCachedDataUpdated();
        }

        private void SetEmailAddress(string text)
        {
            LogErrorMessage(Constant.BLANK);
            if (string.IsNullOrWhiteSpace(text))
            {
                LogErrorMessage(Constant.CHECK_EMPTY_FIELD_EMAIL);
                emailInputField.SetState(UIInputField.State.Error);
            }
            else
            {
                if (Utilities.IsValidEmail(text))
                {
                    emailInputField.SetState(UIInputField.State.Validated);
                }
                else
                {
                    emailInputField.SetState(UIInputField.State.Normal);
                }
            }
            // Same pattern as SetFullName: the text is stored as typed, and validity only affects
            // the field state and the Save button.
            cachedUser.Email = text;
            OnCachedDataUpdated();
        }

        private void SetPhoneNumber(string text)
        {
            LogErrorMessage(Constant.BLANK);
            if (string.IsNullOrWhiteSpace(text))
            {
                LogErrorMessage(Constant.CHECK_EMPTY_FIELD_PHONENUMBER);
                phoneNumberInputField.SetState(UIInputField.State.Error);
            }
            else
            {
                if (Utilities.IsValidPhoneNumber(text))
                {
                    phoneNumberInputField.SetState(UIInputField.State.Validated);
                }
                else
                {
                    phoneNumberInputField.SetState(UIInputField.State.Normal);
                }
            }
            // The stored number is the dropdown caption, which SetCountryCode sets to the code for
            // the selected index, followed directly by the typed digits with no separator.
            cachedUser.PhoneNumber = countryCodesDropdown.captionText.text + text;
            OnCachedDataUpdated();
        }

        private void SetCountryCode()
        {
            // The caption is replaced so the collapsed dropdown shows only the code.
            // SetPhoneNumber and the line below use this caption as the phone prefix.
            countryCodesDropdown.captionText.text = CountryCodeExtenstion.GetCountryCode(countryCodesDropdown.value);
            // A validated number is rebuilt with the new prefix so the cached phone follows the
            // country choice. An unvalidated number picks up the prefix on its next edit.
            if (phoneNumberInputField.IsValidated)
            {
                cachedUser.PhoneNumber = countryCodesDropdown.captionText.text + phoneNumberInputField.GetText();
                OnCachedDataUpdated();
            }
            // A selection that differs from the loaded country enables Save through
            // isCountryCodeSelected, even if the number is untouched.
            if (countryDefaultValue != countryCodesDropdown.value)
            {
                OnCachedDataUpdated();
            }
        }

        private void SetNewPassword(string text)
        {
            LogErrorMessage(Constant.BLANK);
            // The rules tooltip stays visible while the password is empty or fails the check, and
            // hides only once it passes.
            passwordTooltip.SetActive(true);
            if (string.IsNullOrWhiteSpace(text))
            {
                LogErrorMessage(Constant.CHECK_EMPTY_FIELD_PASSWORD);
                passwordInputField.SetState(UIInputField.State.Error);
            }
            else
            {
                if (Utilities.IsValidPassword(text))
                {
                    passwordTooltip.SetActive(false);
                    passwordInputField.SetState(UIInputField.State.Validated);
                }
                else
                {
                    passwordInputField.SetState(UIInputField.State.Normal);
                }
            }
            cachedUser.Password = text;
            OnCachedDataUpdated();
        }

        private void OnUserDataUpdated()
        {
            PlayerController.GetUserData(
                (userData) =>
                {
                    int loginType = PlayerPrefs.GetInt(Constant.LoginType);
                    fullNameInputField.Init(userData.Name, UIInputField.State.Disabled);
                    emailInputField.Init(userData.Email, UIInputField.State.Disabled);
                    // The split result is read as [0] the country code and [1] the local number.
                    // The code is turned into a dropdown index.
                    if (!string.IsNullOrEmpty(userData.PhoneNumber))
                    {
                        string[] phoneNumber = CountryCodeExtenstion.SplitPhoneNumber(userData.PhoneNumber);
                        phoneNumberInputField.Init(phoneNumber[1], UIInputField.State.Disabled);
                        countryCodesDropdown.value = CountryCodeExtenstion.GetCountryIndex(phoneNumber[0]);
                        // Recorded before the explicit SetCountryCode call below, so that call
                        // sees no country change for the stored number.
                        countryDefaultValue = countryCodesDropdown.value;
                        SetCountryCode();
                    }
                    else if (loginType == (int)LoginType.Type.Email)
                    {
                        phoneNumberInputField.Init(userData.PhoneNumber, UIInputField.State.Disabled);
                    }
                    passwordInputField.Init(userData.Password, UIInputField.State.Disabled);
                    userProfilePic.sprite = userData.ProfileImage;
                    // ProfileImage is not copied, so it stays null until a picture is chosen in
                    // ProfileButtonTapped. In the Save check, that term therefore means a newly
                    // picked picture.
                    cachedUser = new UserData();
                    cachedUser.Name = userData.Name;
                    cachedUser.Email = userData.Email;
                    cachedUser.PhoneNumber = userData.PhoneNumber;
                    cachedUser.Password = userData.Password;
                    OnCachedDataUpdated();
                }
            );
        }

        private void OnCachedDataUpdated()
        {
            int loginType = PlayerPrefs.GetInt(Constant.LoginType);
            // For non-email logins these three terms are forced true, so the whole expression is
            // true; the button is hidden for those logins anyway. For email logins, Save is
            // enabled when any field is non-empty and validated, the country differs from the
            // loaded one, or a new picture was chosen. For example, a valid new name alone is
            // enough.
            bool isPhoneNumberValidated = loginType == (int)LoginType.Type.Email ? (!phoneNumberInputField.IsEmptied && phoneNumberInputField.IsValidated) : true;
            bool isCountryCodeSelected = loginType == (int)LoginType.Type.Email ? (countryDefaultValue != countryCodesDropdown.value) : true;
            bool isPasswordValidated = loginType == (int)LoginType.Type.Email ? (!passwordInputField.IsEmptied && passwordInputField.IsValidated) : true;
            bool isSaveButtonInteractable = (!fullNameInputField.IsEmptied && fullNameInputField.IsValidated) ||
                                            (!emailInputField.IsEmptied && emailInputField.IsValidated) ||
                                            isPhoneNumberValidated ||
                                            isCountryCodeSelected ||
                                            isPasswordValidated ||
                                            cachedUser.ProfileImage != null;
            saveButton.interactable = isSaveButtonInteractable;
        }

        private bool IsUserDataValidated()
        {
            int loginType = PlayerPrefs.GetInt(Constant.LoginType);
            fullNameInputField.OnValueChanged();
            emailInputField.OnValueChanged();
            if (loginType == (int)LoginType.Type.Email)
            {
                phoneNumberInputField.OnValueChanged();
            }
            if (loginType == (int)LoginType.Type.Email)
            {
                passwordInputField.OnValueChanged();
            }

            // Checks run in order (name, email, phone, password) and stop at the first failure, so
            // only one message and one Error state appear. Phone and password are checked only for
            // email logins.
            if (!fullNameInputField.IsValidated)
            {
                LogErrorMessage(Constant.CHECK_EMPTY_FIELD_FULLNAME);
                fullNameInputField.SetState(UIInputField.State.Error);
                return false;
            }

            if (!emailInputField.IsValidated)
            {
                LogErrorMessage(Constant.CHECK_INVALID_EMAIL_FORMAT);
                emailInputField.SetState(UIInputField.State.Error);
                return false;
            }

            if (loginType == (int)LoginType.Type.Email && !phoneNumberInputField.IsValidated)
            {
                LogErrorMessage(Constant.CHECK_INVALID_PHONENUMBER_FORMAT);
                phoneNumberInputField.SetState(UIInputField.State.Error);
                return false;
            }

            if (loginType == (int)LoginType.Type.Email && !passwordInputField.IsValidated)
            {
                LogErrorMessage(Constant.CHECK_INVALID_PASSWORD_FORMAT);
                passwordInputField.SetState(UIInputField.State.Error);
                return false;
            }
            return true;
        }

        public void BackButtonTapped()
        {
            segueToMainView.Perform();
        }

        public void SaveButtonTappaed()
        {
            if (IsUserDataValidated())
            {
                LoadingView.Instance.Show();
                PlayerController.UpdateProfile(
                    cachedUser,
                    (isOTPSent) =>
                    {
                        LoadingView.Instance.Hide();
                        // When isOTPSent is true the OTP view takes over. Otherwise an alert
                        // confirms the update, and dismissing it returns to the main view.
                        if (isOTPSent)
                        {
                            segueToUpdateProfileOtpView.Perform();
                        }
                        else
                        {
                            ModalView.Instance.ShowAlert(
                                "Profile Updated", "Your profile updated",
                                new string[] { "Ok" },
                                (buttonName) =>
                                {
                                    BackButtonTapped();
                                }
                            );
                        }
                    },
                    (error) =>
                    {
                        LoadingView.Instance.Hide();
                        // Failures are shown on screen in the error label, prefixed with an
                        // asterisk.
                        LogErrorMessage("*" + error);
                    }
                );
            }
        }

        public void ProfileButtonTapped()
        {
            PlayerController.ChooseProfileImage(
                false,
                (profilePic) =>
                {
                    // The chosen sprite goes into the cached copy sent on save and into the
                    // on-screen preview.
                    cachedUser.ProfileImage = profilePic;
                    userProfilePic.sprite = profilePic;
                    OnCachedDataUpdated();
                }
            );
        }

        public void DeleteAccountButtonTapped()
        {
            segueToDeleteAccountView.Perform();
        }

        public void LogoutButtonTapped()
        {
            ModalView.Instance.ShowAlert("Logout User", "Are you sure you want to logout?", new string[] { "YES", "NO" }, (buttonName) =>
            {
                // Compared against the button label, so this string must match the label text
                // exactly.
                if (buttonName == "YES")
                {
                    LoadingView.Instance.Show();
                    PlayerController.LogoutUser((message) =>
                    {
                        ModalView.Instance.ShowAlert("Logout User", message, new string[] { "Ok" }, (a) =>
                        {
                            // The loading overlay stays up until the user dismisses the result
                            // alert; then the view goes to login. On failure the error is only
                            // logged and the user stays here.
                            LoadingView.Instance.Hide();
                            segueToLoginView.Perform();
                        });
                    }, (error) =>
                    {
                        LoadingView.Instance.Hide();
                        Debug.LogError("*" + error);
                    });
                }
            });
        }

        private void LogErrorMessage(string message)
        {
            // Writes to the on-screen error label, not to the Unity log.
            errorIndicatorText.text = message;
        }

        private void Reset()
        {
            // Returns the view to a blank state for the next appearance. cachedUser stays null
            // until OnUserDataUpdated builds it again.
            fullNameInputField.Reset();
            emailInputField.Reset();
            phoneNumberInputField.Reset();
            passwordInputField.Reset();
            errorIndicatorText.text = string.Empty;
            userProfilePic.sprite = defaultProfilePic;
            cachedUser = null;
        }

    }
}
