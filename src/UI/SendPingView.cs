/*
 * Runs the form for sending a ping. It wires the recipient fields, dropdowns and toggles to
 * SendBrickController, passes each edit on to it, and enables the preview and send buttons only
 * when the form is complete. Wiring is added in RegisterActions when SendBrickModel raises
 * OnInitialized, and removed in DeregisterActions when it raises OnCompleted, which also resets
 * the form and hides the view. Each field handler shows the field's state and an inline error,
 * then forwards the raw text. OnSendPingDataUpdated recomputes whether the buttons are enabled,
 * while IsUserDataValidated does the stricter check that runs before content moderation and
 * sending. The two recipient toggles switch between a form prefilled from PlayerController with a
 * direct send button, and an empty form that needs a preview and a confirmation tick.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UIToolkit.UI;
using UnityEngine;
using UnityEngine.UI;
using WOK.Controllers;
using WOK.Data;
using WOK.Models;

namespace WOK.UI
{
    /// <summary>
    /// Relies on BaseView for currentMenu, OnMenuChanged, segueToMainView and the appear, disappear
    /// and visibility calls used below.
    /// </summary>
    public class SendPingView : BaseView
    {
        [Header("Classes")]
        public SendBrickController SendBrickController;
        /// <summary>
        /// Used only for its events: OnInitialized and OnCompleted bound the form's lifetime, and
        /// OnSendPingDataUpdated asks for a recheck of the buttons.
        /// </summary>
        public SendBrickModel SendBrickModel;
        public BricksController BricksController;
        public PlayerController PlayerController;

        [Header("UI")]
        [SerializeField] ScrollRect scrollView;
        [SerializeField] UIInputField firstNameInputField;
        [SerializeField] UIInputField lastNameInputField;
        [SerializeField] UIInputField phoneNumberInputField;
        [SerializeField] UIInputField emailInputField;
        [SerializeField] UIInputField personalMessageInputField;
        [SerializeField] TMP_Text personalMessageCounter;
        [SerializeField] TMP_Text scheduleDateTimeText;
        [SerializeField] TMP_Dropdown deliveryByDropdown;
        [SerializeField] TMP_Dropdown occasionDropdown;
        [SerializeField] TMP_Dropdown animationDropdown;
        [SerializeField] TMP_Dropdown countryCodesDropdown;
        [SerializeField] Toggle sendToMySelfToggle;
        [SerializeField] GameObject sendToMySelfActiveObject;
        [SerializeField] Toggle giftToSomeOneToggle;
        [SerializeField] GameObject giftToSomeOneActiveObject;
        [SerializeField] Toggle scheduleToggle;
        [SerializeField] Toggle sendNowToggle;
        [SerializeField] Toggle SendPingConfirmationToggle;
        [SerializeField] CanvasGroup scheduleCanvasGroup;
        [SerializeField] CanvasGroup SendPingConfirmationCanvasGroup;
        [SerializeField] Button previewButton;
        [SerializeField] TMP_Text previewButtonText;
        [SerializeField] Button sendButton;
        [SerializeField] Image pingImage;
        [SerializeField] TMP_Text errorIndicatorText;
        [SerializeField] TMP_Text sendToMySelfText;
        [SerializeField] TMP_Text giftToSomeOneText;

        [Header("Segues")]
        [SerializeField] UISegue segueToBrickAnimationView;
        [SerializeField] UISegue segueToGiftSendConfirmationPopupView;

        /// <summary>
        /// Assigned to currentMenu each time the view appears.
        /// </summary>
        Data.Menu.MenuType StateName => Data.Menu.MenuType.SENDGIFT;
        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            // Subscribed on every appearance and removed in ViewDisappeared, so showing and hiding
            // the view repeatedly does not stack handlers.
            SendBrickModel.OnSendPingDataUpdated += OnSendPingDataUpdated;
            // Any menu change while this view is up ends the send-ping session through
            // OnMenuChanged.
            base.OnMenuChanged += OnMenuChanged;
            currentMenu = StateName;
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            SendBrickModel.OnSendPingDataUpdated -= OnSendPingDataUpdated;
            base.OnMenuChanged -= OnMenuChanged;
        }

        /// <summary>
        /// Start and OnDestroy pair these subscriptions, so the form is built and torn down once
        /// per model initialize and complete cycle for as long as this object exists.
        /// </summary>
        private void Start()
        {
            SendBrickModel.OnInitialized += RegisterActions;
            SendBrickModel.OnCompleted += DeregisterActions;
        }

        void RegisterActions()
        {
            // UI
            firstNameInputField.OnSetInputFieldText += SetFirstName;
            lastNameInputField.OnSetInputFieldText += SetLastName;
            phoneNumberInputField.OnSetInputFieldText += SetPhoneNumber;
            emailInputField.OnSetInputFieldText += SetEmailAddress;
            personalMessageInputField.OnSetInputFieldText += SetPersonalMessage;

            // The lambdas ignore the new index and let each setter read the dropdown itself.
            // DeregisterActions removes them with RemoveAllListeners, which also drops any other
            // listener on these dropdowns.
            deliveryByDropdown.onValueChanged.AddListener((a) => SetDeliveryBy());
            occasionDropdown.onValueChanged.AddListener((a) => SetOccasion());
            animationDropdown.onValueChanged.AddListener((a) => SetAnimation());
            countryCodesDropdown.onValueChanged.AddListener((a) => SetCountryCode());

            // The confirmation tick takes part in the button check in gift mode, so toggling it
            // must recompute the buttons.
            SendPingConfirmationToggle.onValueChanged.AddListener((a) => OnSendPingDataUpdated());

            // Starts every text field empty, so the button check sees them as emptied until the
            // user types.
            firstNameInputField.Init("");
            lastNameInputField.Init("");
            phoneNumberInputField.Init("");
            emailInputField.Init("");
            personalMessageInputField.Init("");

            // The dropdown options are replaced whenever these callbacks run; the list order
            // becomes the option index that SetOccasion and SetAnimation read back.
            BricksController.PopulateOccasions((occasions) =>
            {
                PopulateOccasions(occasions);
            });
            BricksController.PopulateAnimations((animations) =>
            {
                PopulateAnimations(animations);
            });
            CountryCodeExtenstion.PopulateCountryCodes((countryCodes) =>
            {
                PopulateCountryCodes(countryCodes);
            },
            (error) =>
            {
                // On failure the error is only logged, and the country dropdown keeps whatever
                // options it already had.
                Debug.Log("Country Codes not Loaded");
            });

            // Sets the defaults (send now, confirmation unticked, gift to someone) and calls the
            // tap handlers directly. Assigning isOn a value it already has raises no change event,
            // so this is what applies their side effects.
            sendNowToggle.isOn = true;
            SendPingConfirmationToggle.isOn = false;
            SendNowToggleTapped();
            giftToSomeOneToggle.isOn = true;
            SendToOtherToggleTapped();
            // Pushes the current dropdown selections into the controller, then computes the
            // initial button state.
            SetOccasion();
            SetAnimation();
            SetCountryCode();
            OnSendPingDataUpdated();
        }

        /// <summary>
        /// Undoes RegisterActions. Clearing the options lets the next RegisterActions repopulate
        /// them from scratch. The view is then walked through its disappear sequence, and
        /// ViewDisappeared also drops the per-appearance subscriptions.
        /// </summary>
        void DeregisterActions()
        {
            firstNameInputField.OnSetInputFieldText -= SetFirstName;
            lastNameInputField.OnSetInputFieldText -= SetLastName;
            phoneNumberInputField.OnSetInputFieldText -= SetPhoneNumber;
            emailInputField.OnSetInputFieldText -= SetEmailAddress;
            personalMessageInputField.OnSetInputFieldText -= SetPersonalMessage;

            deliveryByDropdown.onValueChanged.RemoveAllListeners();
            occasionDropdown.onValueChanged.RemoveAllListeners();
            animationDropdown.onValueChanged.RemoveAllListeners();
            countryCodesDropdown.onValueChanged.RemoveAllListeners();
            SendPingConfirmationToggle.onValueChanged.RemoveAllListeners();

            occasionDropdown.ClearOptions();
            animationDropdown.ClearOptions();
            countryCodesDropdown.ClearOptions();

            Reset();
            ViewWillDissappear();
            SetVisible(false);
            ViewDisappeared();
        }

        void OnMenuChanged(Data.Menu.MenuType currentMenu)
        {
            // The menu argument is ignored; every change ends the session.
            SendBrickController.EndSendPing();
        }

        void PopulateOccasions(List<Occasion> occasions)
        {
            var _options = new List<TMP_Dropdown.OptionData>();
            foreach (var item in occasions)
            {
                // Occasion options carry both the name and the icon, and the label text is what
                // SetOccasion stores.
                _options.Add(new TMP_Dropdown.OptionData(item.Name, item.IconImage, Color.white));
            }
            occasionDropdown.options = _options;
        }
        void PopulateAnimations(List<Animations> animations)
        {
            var _options = new List<TMP_Dropdown.OptionData>();
            foreach (var item in animations)
            {
                _options.Add(new TMP_Dropdown.OptionData(item.Name));
            }
            animationDropdown.options = _options;
        }

        void PopulateCountryCodes(List<CountryCode> countryCodes)
        {
            var _options = new List<TMP_Dropdown.OptionData>();
            foreach (var item in countryCodes)
            {
                // The list entry reads like "Name (DialingCode)"; SetCountryCode later replaces
                // the caption with only the code.
                _options.Add(new TMP_Dropdown.OptionData($"{item.Name} ({item.DialingCode})"));
            }
            countryCodesDropdown.options = _options;
        }
        /// <summary>
        /// Every field handler follows this pattern. It clears the error line first. Blank or
        /// whitespace input shows the field's empty message and the Error state, input that passes
        /// the validator shows Validated, and anything else falls back to Normal with no message.
        /// The text is forwarded to the controller in every case, valid or not.
        /// </summary>
        void SetFirstName(string text)
        {
            LogErrorMessage(Constant.BLANK);
            if (string.IsNullOrWhiteSpace(text))
            {
                LogErrorMessage(Constant.CHECK_EMPTY_FIELD_FIRSTNAME);
                firstNameInputField.SetState(UIInputField.State.Error);
            }
            else if (Utilities.IsValidFirstName(text))
            {
                firstNameInputField.SetState(UIInputField.State.Validated);
            }
            else
            {
                firstNameInputField.SetState(UIInputField.State.Normal);
            }

            SendBrickController.SetFirstName(text);
        }
        void SetLastName(string text)
        {
            LogErrorMessage(Constant.BLANK);
            if (string.IsNullOrWhiteSpace(text))
            {
                LogErrorMessage(Constant.CHECK_EMPTY_FIELD_LASTNAME);
                lastNameInputField.SetState(UIInputField.State.Error);
            }
            else if (Utilities.IsValidLastName(text))
            {
                lastNameInputField.SetState(UIInputField.State.Validated);
            }
            else
            {
                lastNameInputField.SetState(UIInputField.State.Normal);
            }

            SendBrickController.SetLastName(text);
        }
        void SetPhoneNumber(string text)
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
            // The stored number is the caption of the country dropdown plus the typed digits.
            // SetCountryCode sets that caption to the dialing code, so code and number are
            // concatenated with no separator.
            SendBrickController.SetPhoneNumber(countryCodesDropdown.captionText.text + text);
        }

        void SetEmailAddress(string text)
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
            SendBrickController.SetEmailAddress(text);
        }

        /// <summary>
        /// The message has no format check: any non-blank text counts as Validated.
        /// </summary>
        void SetPersonalMessage(string text)
        {
            LogErrorMessage(Constant.BLANK);
            if (string.IsNullOrWhiteSpace(text))
            {
                LogErrorMessage(Constant.CHECK_EMPTY_FIELD_SEND_MESSAGE);
                personalMessageInputField.SetState(UIInputField.State.Error);
            }
            else
            {
                personalMessageInputField.SetState(UIInputField.State.Validated);
            }
            // Shows the length against 200, so "Hello" gives "5/200"; nothing here limits the
            // length.
            personalMessageCounter.text = $"{text.Length}/200";
            SendBrickController.SetPersonalMessage(text);
        }

        void SetDeliveryBy()
        {
            // Stores the option index as a string, so the second entry is sent as "1".
            SendBrickController.SetDeliveryBy(deliveryByDropdown.value.ToString());
        }

        void SetOccasion()
        {
            // The stored value is the option label, not an index.
            var occasion = occasionDropdown.options[occasionDropdown.value].text;
            SendBrickController.SetOccasion(occasion);
        }

        void SetAnimation()
        {
            // Uses the option label as the key for the animation tag lookup and for the value the
            // controller stores.
            var animationName = animationDropdown.options[animationDropdown.value].text;
            var animationTag = BricksController.GetBrickAnimationTag(animationName);
            // Without an animation there is nothing to preview, so the button reads "Send Ping"
            // and the preview flow asks for confirmation instead of opening the animation view.
            previewButtonText.text = animationTag == "no_animation" ? "Send Ping" : "View Animation";
            SendBrickController.SetAnimation(animationName);
        }

        void SetCountryCode()
        {
            // Replaces the dropdown caption with the code for the chosen index; the longer "Name
            // (code)" label stays visible only in the open list.
            countryCodesDropdown.captionText.text = CountryCodeExtenstion.GetCountryCode(countryCodesDropdown.value);
            // Resends the phone number only if it is currently validated, so a country change
            // updates the stored prefix of a valid number.
            if (phoneNumberInputField.IsValidated)
            {
                SendBrickController.SetPhoneNumber(countryCodesDropdown.captionText.text + phoneNumberInputField.GetText());
            }
        }

        /// <summary>
        /// Enables the buttons only when all five text fields are non-empty and a ping image is
        /// shown. In gift mode the confirmation tick is also required. Only emptiness is checked
        /// here; formats are checked later by IsUserDataValidated.
        /// </summary>
        void OnSendPingDataUpdated()
        {
            var _is_validated = !firstNameInputField.IsEmptied &&
                                !lastNameInputField.IsEmptied &&
                                !phoneNumberInputField.IsEmptied &&
                                !emailInputField.IsEmptied &&
                                !personalMessageInputField.IsEmptied &&
                                pingImage.gameObject.activeSelf;
            if (giftToSomeOneToggle.isOn)
            {
                _is_validated = _is_validated && SendPingConfirmationToggle.isOn;
            }
            previewButton.interactable = _is_validated;
            sendButton.interactable = _is_validated;
        }

        /// <summary>
        /// Checks the fields in a fixed order and stops at the first failure, setting that field's
        /// message and Error state before returning false, so only one error is shown at a time.
        /// </summary>
        bool IsUserDataValidated()
        {
            if (!firstNameInputField.IsValidated)
            {
                LogErrorMessage(Constant.CHECK_FIRSTNAME_MIN_MAX_LENGTH);
                firstNameInputField.SetState(UIInputField.State.Error);
                return false;
            }
            if (!lastNameInputField.IsValidated)
            {
                LogErrorMessage(Constant.CHECK_LASTNAME_MIN_MAX_LENGTH);
                lastNameInputField.SetState(UIInputField.State.Error);
                return false;
            }
            if (!emailInputField.IsValidated)
            {
                LogErrorMessage(Constant.CHECK_INVALID_EMAIL_FORMAT);
                emailInputField.SetState(UIInputField.State.Error);
                return false;
            }
            // In gift mode the recipient email may not equal the player's own email. The
            // comparison is exact and case-sensitive.
            if (giftToSomeOneToggle.isOn && emailInputField.GetText() == PlayerController.Email)
            {
                LogErrorMessage(Constant.CHECK_USEREMAIL_AS_SENDEREMAIL_FORMAT);
                emailInputField.SetState(UIInputField.State.Error);
                return false;
            }
            if (!phoneNumberInputField.IsValidated)
            {
                LogErrorMessage(Constant.CHECK_INVALID_PHONE_NUMBER);
                phoneNumberInputField.SetState(UIInputField.State.Error);
                return false;
            }
            if (!personalMessageInputField.IsValidated)
            {
                LogErrorMessage(Constant.CHECK_EMPTY_FIELD_SEND_MESSAGE);
                personalMessageInputField.SetState(UIInputField.State.Error);
                return false;
            }
            // The image has no field state, so only the message is shown.
            if (!pingImage.gameObject.activeSelf)
            {
                LogErrorMessage(Constant.CHECK_EMPTY_FIELD_PING_IMAGE);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Validates, then sends the content to moderation. On approval the receiver is set to the
        /// player's own Id in self mode or to an empty string otherwise. Animations without a tag
        /// open a YES/NO prompt that sends on YES; all others go to the animation view.
        /// </summary>
        public void PreviewButtonTapped()
        {
            if (IsUserDataValidated())
            {
                LoadingView.Instance.Show();
                SendBrickController.CheckModerateContent(() =>
                {
                    LoadingView.Instance.Hide();
                    SendBrickController.SetReceiverId(sendToMySelfToggle.isOn ? PlayerController.Id : string.Empty);
                    var animationName = animationDropdown.options[animationDropdown.value].text;
                    var animationTag = BricksController.GetBrickAnimationTag(animationName);
                    if (animationTag == "no_animation")
                    {
                        string[] _buttons = { "YES", "NO" };
                        ModalView.Instance.ShowAlert("Send Ping", "Would you like to send this Ping?", _buttons, (buttonName) =>
                        {
                            if (buttonName == "YES")
                            {
                                SendButtonTapped();
                            }
                        });
                        // Stops here so the animation segue below does not also run.
                        return;
                        
                    }
                    segueToBrickAnimationView.Perform();
                }, (error) =>
                {
                    // A moderation failure shows the returned error and flags the personal message
                    // as the field at fault.
                    LoadingView.Instance.Hide();
                    ModalView.Instance.ShowAlert("Error", error, new string[] { "OK" }, null);
                    LogErrorMessage(Constant.CHECK_SEND_PING_DESCRIPTION);
                    personalMessageInputField.SetState(UIInputField.State.Error);
                });
            }
        }

        /// <summary>
        /// Same validation and moderation as the preview, but it sends right away. On success it
        /// ends the session and opens the new brick by its Id, moving to the main view only after
        /// that finishes.
        /// </summary>
        public void SendPingButtonTapped()
        {
            if (IsUserDataValidated())
            {
                LoadingView.Instance.Show();
                SendBrickController.CheckModerateContent(() =>
                {
                    SendBrickController.SetReceiverId(sendToMySelfToggle.isOn ? PlayerController.Id : string.Empty);
                    SendBrickController.SendBrick((pingInfo) =>
                    {
                        LoadingView.Instance.Hide();
                        SendBrickController.EndSendPing();
                        BricksController.InitOpenBrick(pingInfo.Brick.Id, () =>
                        {
                            segueToMainView.Perform();
                        });
                        
                    }, (error) =>
                    {
                        // A send failure only hides the loading view; no error is shown.
                        LoadingView.Instance.Hide();
                    });
                }, (error) =>
                {
                    LoadingView.Instance.Hide();
                    ModalView.Instance.ShowAlert("Error", error, new string[] { "OK" }, null);
                    LogErrorMessage(Constant.CHECK_SEND_PING_DESCRIPTION);
                    personalMessageInputField.SetState(UIInputField.State.Error);
                });
            }
        }

        public void ChoosePingImageButtonTapped()
        {
            string[] _buttons = { "Photos", "Gallery", "Cancel" };
            // Photos and Gallery both pass the button name to the controller and handle the result
            // the same way; Cancel does nothing.
            ModalView.Instance.ShowAlert("Upload Ping Picture", "Upload from your library or choose from our fabulous Ping Designs.", _buttons, (buttonName) =>
            {
                if (buttonName == "Photos")
                    SendBrickController.ChoosePingImage(buttonName, (profilePic) =>
                    {
                        pingImage.sprite = profilePic;
                        // Showing the image is what both button checks treat as an image being
                        // present.
                        pingImage.gameObject.SetActive(true);
                        OnSendPingDataUpdated();
                    });
                else if (buttonName == "Gallery")
                    SendBrickController.ChoosePingImage(buttonName, (profilePic) =>
                    {
                        pingImage.sprite = profilePic;
                        pingImage.gameObject.SetActive(true);
                        OnSendPingDataUpdated();
                    });
            });
        }

        #region TOGGLE METHODS
        public void SendNowToggleTapped()
        {
            // Acts only when switched on, and keeps the two schedule toggles mutually exclusive.
            if (sendNowToggle.isOn == true)
            {
                scheduleToggle.isOn = false;
                scheduleCanvasGroup.interactable = false;

                scheduleDateTimeText.text = DateTime.Now.ToString();
                // Zero and an empty timezone clear any scheduled time in the controller.
                SendBrickController.SetSchedule(0, string.Empty);
                // Refreshes the shown time every second, starting one second from now.
                // ScheduleToggleTapped and Reset stop it with CancelInvoke.
                InvokeRepeating("DisplayCurrentDateAndTime", 1f, 1.0f);
            }
        }

        public void ScheduleToggleTapped()
        {
            if (scheduleToggle.isOn == true)
            {
                sendNowToggle.isOn = false;
                scheduleCanvasGroup.interactable = true;

                scheduleDateTimeText.text = DateTime.Now.ToString();
                // Stops the clock so the text can hold the time chosen in the picker.
                CancelInvoke("DisplayCurrentDateAndTime");
            }
        }

        void DisplayCurrentDateAndTime()
        {
            scheduleDateTimeText.text = DateTime.Now.ToString();
        }

        /// <summary>
        /// Unticks the confirmation and dims its group to 70 percent. Self mode uses this, and the
        /// button check ignores the tick there.
        /// </summary>
        public void DisableSendPingConfirmationCanvasGroup()
        {
            SendPingConfirmationToggle.isOn = false;
            SendPingConfirmationCanvasGroup.interactable = false;
            SendPingConfirmationCanvasGroup.alpha = 0.7f;
        }

        /// <summary>
        /// Gift mode re-enables the group but still unticks it, so the sender has to confirm again
        /// after each switch.
        /// </summary>
        public void EnableSendPingConfirmationCanvasGroup()
        {
            SendPingConfirmationToggle.isOn = false;
            SendPingConfirmationCanvasGroup.interactable = true;
            SendPingConfirmationCanvasGroup.alpha = 1.0f;
        }

        public void OpenDateAndTimePicker()
        {
            // The picked time is shown and stored as a timestamp from ConvertIntoTimeStamp,
            // together with the timezone the picker returns.
            DateTimePickerPopupView.Instance.ShowAlert((dateTime, timezone) =>
            {
                scheduleDateTimeText.text = dateTime.ToString();
                SendBrickController.SetSchedule(Utilities.ConvertIntoTimeStamp(dateTime), timezone);
            });
        }

        /// <summary>
        /// Self mode prefills the recipient from the player's profile, swaps the preview button for
        /// the direct send button, forces send now, and locks scheduling.
        /// </summary>
        public void SendToMySelfToggleTapped()
        {
            if (sendToMySelfToggle.isOn == true)
            {
                giftToSomeOneToggle.isOn = false;
                giftToSomeOneActiveObject.SetActive(false);
                sendToMySelfActiveObject.SetActive(true);

                emailInputField.SetText(PlayerController.Email, UIInputField.State.Validated);

                var _name = PlayerController.Name;
                if (!string.IsNullOrEmpty(_name))
                {
                    // Splits on single spaces, so "Ann Lee Smith" fills "Ann" and "Lee". A
                    // one-word name leaves the last name field as it was.
                    var _names = _name.Split(' ');
                    firstNameInputField.SetText(_names[0], UIInputField.State.Validated);
                    if(_names.Length > 1)
                    {
                        lastNameInputField.SetText(_names[1], UIInputField.State.Validated);
                    }
                }
                var _phoneNumber = PlayerController.PhoneNumber;
                if (!string.IsNullOrEmpty(_phoneNumber))
                {
                    // Element 0 of the split is treated as the country code and element 1 as the
                    // local number.
                    var _split_phone = CountryCodeExtenstion.SplitPhoneNumber(_phoneNumber);
                    phoneNumberInputField.SetText(_split_phone[1], UIInputField.State.Validated);
                    // A change of value raises the dropdown's change event, which runs
                    // SetCountryCode while the listeners are registered.
                    countryCodesDropdown.value = CountryCodeExtenstion.GetCountryIndex(_split_phone[0]);
                }
                previewButton.gameObject.SetActive(false);
                sendButton.gameObject.SetActive(true);
                scheduleToggle.interactable = false;
                sendNowToggle.interactable = false;
                scheduleCanvasGroup.interactable = false;
                sendNowToggle.isOn = true;
                SendNowToggleTapped();
                DisableSendPingConfirmationCanvasGroup();

                UpdateToggleColors(true);
            }
        }

        /// <summary>
        /// Gift mode clears the recipient fields but leaves the message and image, resets the
        /// country to the first entry, shows the preview button and reopens scheduling.
        /// </summary>
        public void SendToOtherToggleTapped()
        {
            if (giftToSomeOneToggle.isOn == true)
            {
                sendToMySelfToggle.isOn = false;
                sendToMySelfActiveObject.SetActive(false);
                giftToSomeOneActiveObject.SetActive(true);

                emailInputField.SetText(string.Empty, UIInputField.State.Normal, false);
                firstNameInputField.SetText(string.Empty, UIInputField.State.Normal, false);
                lastNameInputField.SetText(string.Empty, UIInputField.State.Normal, false);
                phoneNumberInputField.SetText(string.Empty, UIInputField.State.Normal, false);

                emailInputField.SetState(UIInputField.State.Normal);
                firstNameInputField.SetState(UIInputField.State.Normal);
                lastNameInputField.SetState(UIInputField.State.Normal);
                phoneNumberInputField.SetState(UIInputField.State.Normal);
                countryCodesDropdown.value = 0;

                UpdateToggleColors(false);

                previewButton.gameObject.SetActive(true);
                sendButton.gameObject.SetActive(false);
                scheduleToggle.interactable = true;
                sendNowToggle.interactable = true;
                scheduleCanvasGroup.interactable = true;
                EnableSendPingConfirmationCanvasGroup();
                sendNowToggle.isOn = true;
                SendNowToggleTapped();
                // Clears any error left from the previous mode.
                LogErrorMessage(string.Empty);
            }
        }

        /// <summary>
        /// The selected side gets the selected color and bold text, and the other side gets the
        /// reverse.
        /// </summary>
        void UpdateToggleColors(bool isSelfSelected)
        {
            sendToMySelfText.color = isSelfSelected ? Constant.SelectedToggleTextColor : Constant.UnselectedToggleTextColor;
            giftToSomeOneText.color = isSelfSelected ? Constant.UnselectedToggleTextColor : Constant.SelectedToggleTextColor;
            sendToMySelfText.fontStyle = isSelfSelected ? FontStyles.Bold : FontStyles.Normal;
            giftToSomeOneText.fontStyle = isSelfSelected ? FontStyles.Normal : FontStyles.Bold;
        }

        /// <summary>
        /// Sends with the data the controller already holds and does no validation of its own. It
        /// is reached from the self-mode send button or from YES in the preview prompt. Success
        /// opens the confirmation popup; failure only hides the loading view.
        /// </summary>
        public void SendButtonTapped()
        {
            LoadingView.Instance.Show();
            SendBrickController.SendBrick((pingInfo) =>
            {
                LoadingView.Instance.Hide();
                segueToGiftSendConfirmationPopupView.Perform();
            }, (error) =>
            {
                LoadingView.Instance.Hide();
            });
        }

        #endregion TOGGLE METHODS
        public void BackButtonTapped()
        {
            // Ends the session before leaving, so the model can complete and DeregisterActions
            // resets the form.
            SendBrickController.EndSendPing();
            segueToMainView.Perform();
        }

        public void TermsAndConditionsButtonTapped()
        {
            Application.OpenURL(Constant.TermsAndConditionsURL);
        }

        void LogErrorMessage(string message)
        {
            errorIndicatorText.text = message;
        }
        void ResetScrollView()
        {
            // Forces a layout pass first so the scroll position applies to current content; y = 1
            // is the top.
            Canvas.ForceUpdateCanvases();
            scrollView.normalizedPosition = new Vector2(0, 1);
        }

        /// <summary>
        /// Restores the defaults. It runs from DeregisterActions after the dropdown listeners are
        /// removed, so setting the values to 0 here sends nothing to the controller. CancelInvoke
        /// stops the clock.
        /// </summary>
        void Reset()
        {
            ResetScrollView();
            // UI
            firstNameInputField.Reset();
            lastNameInputField.Reset();
            phoneNumberInputField.Reset();
            emailInputField.Reset();
            personalMessageInputField.Reset();
            errorIndicatorText.text = string.Empty;
            deliveryByDropdown.value = 0;
            occasionDropdown.value = 0;
            animationDropdown.value = 0;
            countryCodesDropdown.value = 0;
            pingImage.gameObject.SetActive(false);
            previewButton.interactable = false;
            sendButton.interactable = false;
            personalMessageCounter.text = "0/200";
            CancelInvoke();
        }

        void OnDestroy()
        {
            // Pairs with Start so a destroyed view is no longer called by the model.
            SendBrickModel.OnInitialized -= RegisterActions;
            SendBrickModel.OnCompleted -= DeregisterActions;
        }
    }
}
