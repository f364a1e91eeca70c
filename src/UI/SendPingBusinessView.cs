/*
 * Form for sending a ping to one or more receivers once a scanned label has been set up. On
 * appearing, it decides where back goes, subscribes to model, menu, input and dropdown events,
 * clears the fields, fills both dropdowns and pushes the current selections to
 * SendOrganizationBrickController. On disappearing, it undoes each subscription, clears the
 * dropdowns and resets the form, so the two handlers must stay paired. Each field edit is
 * validated, shown through the field state and the shared error text, and forwarded to the
 * controller. Sending checks the form, adds any typed receiver, then runs moderation, receiver id
 * and send in turn behind the loading view.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UIToolkit.UI;
using WOK.Controllers;
using WOK.Models;
using WOK.Data;



namespace WOK.UI
{
    public class SendPingBusinessView : BaseView
    {
        // Classes
        [Header("Classes")]
        public SendOrganizationBrickController SendOrganizationBrickController;
        public SendOrganizationBrickModel SendOrganizationBrickModel;
        public OrganizationBricksController OrganizationBricksController;
        public BricksController BricksController;
        public PlayerController PlayerController;
        
        // UI
        [Header("UI")]
        [SerializeField] private ScrollRect scrollView;
        [SerializeField] private VerticalLayoutGroup layoutGroup;
        [SerializeField] private UIList receiversList;
        [SerializeField] private UIInputField firstNameInputField;
        [SerializeField] private UIInputField lastNameInputField;
        [SerializeField] private UIInputField emailInputField;
        [SerializeField] private UIInputField personalMessageInputField;
        [SerializeField] private TMP_Dropdown occasionDropdown;
        [SerializeField] private TMP_Dropdown animationDropdown;
        [SerializeField] private TMP_Text personalMessageCounter;
        [SerializeField] private TMP_Text errorIndicatorText;
        [SerializeField] private Button sendButton;
        [SerializeField] private CanvasGroup tagSomeoneButton;
        [SerializeField] private Image pingImage;

        // Segues
        [SerializeField] private UISegue segueToPreviousView;



        private Menu.MenuType StateName
        {
            get { return Menu.MenuType.SCAN; }
        }

        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);

            // Only when arriving from OrganizationMainView does back return there; any other
            // source points it at the main view. A null sourceView throws at this
            // check.
            if (sourceView.name == "OrganizationMainView")
            {
                segueToPreviousView.targetView = sourceView;
            }
            else
            {
                segueToPreviousView.targetView = segueToMainView.targetView;
            }

            // Subscribe to events            
            SendOrganizationBrickModel.OnSendPingDataUpdated += OnSendPingDataUpdated;
            SendOrganizationBrickModel.OnUpdateReceiverList += OnPopulateReceiversData;
            // Any menu change ends the send-ping session on the controller through OnMenuChanged.
            base.OnMenuChanged += OnMenuChanged;

            // Subscribe to UIInputFields events
            firstNameInputField.OnSetInputFieldText += SetFirstName;
            lastNameInputField.OnSetInputFieldText += SetLastName;
            emailInputField.OnSetInputFieldText += SetEmailAddress;
            personalMessageInputField.OnSetInputFieldText += SetPersonalMessage;

            // Subscribe to TMP_Dropdown events
            occasionDropdown.onValueChanged.AddListener((a) => SetOccasion());
            // The listeners ignore the new index and reread the dropdowns themselves.
            // RemoveAllListeners on disappear keeps them from piling up across appearances.
            animationDropdown.onValueChanged.AddListener((a) => SetAnimation());

            // Initialization
            firstNameInputField.Init(string.Empty, UIInputField.State.Normal);
            lastNameInputField.Init(string.Empty, UIInputField.State.Normal);
            emailInputField.Init(string.Empty, UIInputField.State.Normal);
            personalMessageInputField.Init(string.Empty, UIInputField.State.Normal);

            // SetOccasion and SetAnimation below read options[value], so they expect these
            // callbacks to have filled the dropdowns by then.
            OrganizationBricksController.PopulateOccasions((occasions) => { PopulateOccasions(occasions); });
            BricksController.PopulateAnimations((animations) => { PopulateAnimations(animations); });

            SetOccasion();
            SetAnimation();

            currentMenu = StateName;
        }

        public override void ViewWillDissappear()
        {
            base.ViewWillDissappear();

            // Unsubscribe events
            SendOrganizationBrickModel.OnSendPingDataUpdated -= OnSendPingDataUpdated;
            SendOrganizationBrickModel.OnUpdateReceiverList -= OnPopulateReceiversData;
            base.OnMenuChanged -= OnMenuChanged;

            // Unsubscribe to UIInputFields events
            firstNameInputField.OnSetInputFieldText -= SetFirstName;
            lastNameInputField.OnSetInputFieldText -= SetLastName;
            emailInputField.OnSetInputFieldText -= SetEmailAddress;
            personalMessageInputField.OnSetInputFieldText -= SetPersonalMessage;

            // Unsubscribe to TMP_Dropdown events
            occasionDropdown.onValueChanged.RemoveAllListeners();
            animationDropdown.onValueChanged.RemoveAllListeners();

            occasionDropdown.ClearOptions();
            animationDropdown.ClearOptions();

            Reset();
        }

        /// <summary>
        /// Rebuilds the receiver cells from the model's list and wires each cell's delete event to
        /// the controller. ResetScrollView runs 0.25 s later through Invoke by method name, so
        /// renaming that method breaks the call without a compile error.
        /// </summary>
        private void OnPopulateReceiversData(List<ReceiverData> receivers)
        {
            receiversList.Populate(new System.Collections.ArrayList(receivers), false);

            for (int i = 0; i < receiversList.Cells.Count; i++)
            {
                receiversList.Cells[i].GetComponent<UIReceiverCell>().OnDeleteReceiverEvent += OnDeleteReceiverEvent;
            }

            Invoke("ResetScrollView", 0.25f);
        }

        private void PopulateOccasions(List<Occasion> occasions)
        {
            List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();

            foreach (Occasion occasion in occasions)
            {
                // Each occasion becomes an option with its icon and a white tint. Assigning the
                // new list replaces any earlier options rather than appending to them.
                options.Add(new TMP_Dropdown.OptionData(occasion.Name, occasion.IconImage, Color.white));
            }

            occasionDropdown.options = options;
        }

        private void PopulateAnimations(List<Animations> animations)
        {
            List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();

            foreach (Animations animation in animations)
            {
                // Animations carry only their name into the dropdown, and SetAnimation later sends
                // that name.
                options.Add(new TMP_Dropdown.OptionData(animation.Name));
            }

            animationDropdown.options = options;
        }

        /// <summary>
        /// The error text is cleared first, so only the latest edit's error shows. Blank or
        /// whitespace-only text is an error. Otherwise the field becomes Validated when Utilities
        /// accepts the name and Normal when it does not, so a non-blank invalid name shows no error
        /// until sending. The raw text is forwarded in every case.
        /// </summary>
        private void SetFirstName(string text)
        {
            LogErrorMessage(Constant.BLANK);

            if (string.IsNullOrWhiteSpace(text))
            {
                LogErrorMessage(Constant.CHECK_EMPTY_FIELD_FIRSTNAME);

                firstNameInputField.SetState(UIInputField.State.Error);
            }
            else
            {
                if (Utilities.IsValidFirstName(text))
                {
                    firstNameInputField.SetState(UIInputField.State.Validated);
                }
                else
                {
                    firstNameInputField.SetState(UIInputField.State.Normal);
                }
            }

            SendOrganizationBrickController.SetFirstName(text);
        }

        /// <summary>
        /// Follows the same pattern as SetFirstName, using the last-name check and message.
        /// </summary>
        private void SetLastName(string text)
        {
            LogErrorMessage(Constant.BLANK);

            if (string.IsNullOrWhiteSpace(text))
            {
                LogErrorMessage(Constant.CHECK_EMPTY_FIELD_LASTNAME);

                lastNameInputField.SetState(UIInputField.State.Error);
            }
            else
            {
                if (Utilities.IsValidLastName(text))
                {
                    lastNameInputField.SetState(UIInputField.State.Validated);
                }
                else
                {
                    lastNameInputField.SetState(UIInputField.State.Normal);
                }
            }

            SendOrganizationBrickController.SetLastName(text);
        }

        /// <summary>
        /// Follows the same pattern as SetFirstName, using the email check and message.
        /// </summary>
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

            SendOrganizationBrickController.SetEmailAddress(text);
        }

        /// <summary>
        /// Any non-blank message is Validated with no further check. The counter shows the raw
        /// length over 200; for example "hi there" gives 8/200. The counter only displays the
        /// length and enforces no limit here.
        /// </summary>
        private void SetPersonalMessage(string text)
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

            personalMessageCounter.text = string.Format("{0}/200", text.Length);

            SendOrganizationBrickController.SetPersonalMessage(text);
        }

        /// <summary>
        /// Reads the label of the selected option, so it needs a non-empty options list. The text
        /// is sent to the controller, not the index.
        /// </summary>
        private void SetOccasion()
        {
            string occasion = occasionDropdown.options[occasionDropdown.value].text;

            SendOrganizationBrickController.SetOccasion(occasion);
        }

        private void SetAnimation()
        {
            string animationType = animationDropdown.options[animationDropdown.value].text;

            BricksController.GetBrickAnimationTag(animationType);

            SendOrganizationBrickController.SetAnimation(animationType);
        }

        public void ChoosePingImageButtonTapped()
        {
            // Photos and Gallery take the same path and pass the button name through; Cancel does
            // nothing. A chosen image is shown, and its active state is what OnSendPingDataUpdated
            // and IsUserDataValidated treat as "image chosen".
            ModalView.Instance.ShowAlert("Upload Ping Picture", "Upload from your library or choose from our fabulous Ping Designs.", new[] { "Photos", "Gallery", "Cancel" },
            alertButtonDelegate: (buttonName) =>
            {
                if (buttonName == "Photos")
                {
                    SendOrganizationBrickController.ChoosePingImage(buttonName, (profilePic) =>
                    {
                        pingImage.sprite = profilePic;
                        pingImage.gameObject.SetActive(true);

                        OnSendPingDataUpdated();
                    });
                }
                else if (buttonName == "Gallery")
                {
                    SendOrganizationBrickController.ChoosePingImage(buttonName, (profilePic) =>
                    {
                        pingImage.sprite = profilePic;
                        pingImage.gameObject.SetActive(true);

                        OnSendPingDataUpdated();
                    });
                }
            });
        }

        /// <summary>
        /// Adds the typed receiver with an empty follow-up; AddToReceiverList still clears the
        /// fields on success.
        /// </summary>
        public void TagSomeoneButtonTapped()
        {
            AddToReceiverList(OnSuccess: () =>
            {
            });
        }

        private void OnDeleteReceiverEvent(ReceiverData item)
        {
            SendOrganizationBrickController.RemoveToReceiverList(item);
        }

        /// <summary>
        /// Send is enabled when a receiver exists, either already listed or fully typed, and the
        /// message is non-empty and an image is chosen. Tag-someone is enabled at full opacity only
        /// when first name, last name and email are all Validated; otherwise it is dimmed to half.
        /// </summary>
        private void OnSendPingDataUpdated()
        {
            bool IsInputFieldsCheck = (SendOrganizationBrickController.IsReceiversExists || (!firstNameInputField.IsEmptied && !lastNameInputField.IsEmptied && !emailInputField.IsEmptied)) &&
                                    !personalMessageInputField.IsEmptied && pingImage.gameObject.activeSelf;

            bool IsInputFieldsValid = firstNameInputField.IsValidated && lastNameInputField.IsValidated && emailInputField.IsValidated;

            sendButton.interactable = IsInputFieldsCheck;

            tagSomeoneButton.interactable = IsInputFieldsValid;
            tagSomeoneButton.alpha = IsInputFieldsValid ? 1 : 0.5f;
        }

        /// <summary>
        /// Fields are checked in a fixed order, stopping at the first problem with its message and
        /// error state. With receivers listed, a partly typed receiver fails on its first empty
        /// field, while all-empty fields pass. Without receivers, only non-empty fields that are
        /// not Validated fail, so all-empty passes here too. After that, the message must be
        /// Validated and an image chosen.
        /// </summary>
        private bool IsUserDataValidated()
        {
            if (SendOrganizationBrickController.IsReceiversExists)
            {
                if (!firstNameInputField.IsEmptied || !lastNameInputField.IsEmptied || !emailInputField.IsEmptied)
                {
                    if (firstNameInputField.IsEmptied)
                    {
                        LogErrorMessage(Constant.CHECK_EMPTY_FIELD_FIRSTNAME);

                        firstNameInputField.SetState(UIInputField.State.Error);
                        return false;
                    }
                    else if (lastNameInputField.IsEmptied)
                    {
                        LogErrorMessage(Constant.CHECK_EMPTY_FIELD_LASTNAME);

                        lastNameInputField.SetState(UIInputField.State.Error);
                        return false;
                    }
                    else if (emailInputField.IsEmptied)
                    {
                        LogErrorMessage(Constant.CHECK_EMPTY_FIELD_EMAIL);

                        emailInputField.SetState(UIInputField.State.Error);
                        return false;
                    }
                }
            }
            else
            {
                if (!firstNameInputField.IsEmptied && !firstNameInputField.IsValidated)
                {
                    LogErrorMessage(Constant.CHECK_FIRSTNAME_MIN_MAX_LENGTH);

                    firstNameInputField.SetState(UIInputField.State.Error);
                    return false;
                }
                else if (!lastNameInputField.IsEmptied && !lastNameInputField.IsValidated)
                {
                    LogErrorMessage(Constant.CHECK_LASTNAME_MIN_MAX_LENGTH);

                    lastNameInputField.SetState(UIInputField.State.Error);
                    return false;
                }
                else if (!emailInputField.IsEmptied && !emailInputField.IsValidated)
                {
                    LogErrorMessage(Constant.CHECK_INVALID_EMAIL_FORMAT);

                    emailInputField.SetState(UIInputField.State.Error);
                    return false;
                }                
            }

            if (!personalMessageInputField.IsValidated)
            {
                LogErrorMessage(Constant.CHECK_EMPTY_FIELD_SEND_MESSAGE);

                personalMessageInputField.SetState(UIInputField.State.Error);
                return false;
            }
            else if (!pingImage.gameObject.activeSelf)
            {
                LogErrorMessage(Constant.CHECK_EMPTY_FIELD_PING_IMAGE);
                return false;
            }

            return true;
        }

        public void SendPingButtonTapped()
        {
            if (IsUserDataValidated())
            {                
                // A fully typed receiver is added to the list first, and the ping is sent only
                // from that add's success callback. If the add fails, its alert shows and nothing
                // is sent.
                if (!firstNameInputField.IsEmptied && !lastNameInputField.IsEmptied && !emailInputField.IsEmptied)
                {
                    AddToReceiverList(OnSuccess: () =>
                    {
                        SendPing();
                    });
                }
                else
                {
                    SendPing();
                }
            }
        }

        /// <summary>
        /// On success, the three receiver fields are emptied, set back to Normal and the error text
        /// cleared before OnSuccess runs. On failure, only an alert is shown and the typed values
        /// stay.
        /// </summary>
        private void AddToReceiverList(System.Action OnSuccess)
        {
            SendOrganizationBrickController.AddToReceiverList(() =>
            {
                firstNameInputField.SetText(string.Empty, UIInputField.State.Normal, false);
                lastNameInputField.SetText(string.Empty, UIInputField.State.Normal, false);
                emailInputField.SetText(string.Empty, UIInputField.State.Normal, false);

                firstNameInputField.SetState(UIInputField.State.Normal);
                lastNameInputField.SetState(UIInputField.State.Normal);
                emailInputField.SetState(UIInputField.State.Normal);

                LogErrorMessage(string.Empty);

                OnSuccess?.Invoke();
            },
            (error) =>
            {
                ModalView.Instance.ShowAlert("Error", error, new[] { "OK" });
            });
        }

        /// <summary>
        /// Moderation, receiver id and sending run strictly in sequence, each started from the
        /// previous success callback. A send success, or a send error once its alert is dismissed,
        /// ends the session and goes back. A moderation failure keeps the user on the form with the
        /// message field marked, so the text can be edited and sent again.
        /// </summary>
        private void SendPing()
        {
            LoadingView.Instance.Show();
            
            SendOrganizationBrickController.CheckModerateContent(() =>
            {
                SendOrganizationBrickController.SetReceiverId(() =>
                {
                    SendOrganizationBrickController.SendBrick(() =>
                    {
                        LoadingView.Instance.Hide();

                        SendOrganizationBrickController.EndSendPing();

                        segueToPreviousView.Perform();
                    },
                    (error) =>
                    {
                        LoadingView.Instance.Hide();

                        ModalView.Instance.ShowAlert("Error", error, new[] { "OK" },
                        (buttonName) =>
                        {
                            SendOrganizationBrickController.EndSendPing();

                            segueToPreviousView.Perform();
                        });
                    });
                });
            }, (error) =>
            {
                LoadingView.Instance.Hide();

                ModalView.Instance.ShowAlert("Error", error, new[] { "OK" });
                LogErrorMessage(Constant.CHECK_SEND_PING_DESCRIPTION);
                personalMessageInputField.SetState(UIInputField.State.Error);
            });
        }

        private void OnMenuChanged(Menu.MenuType currentMenu)
        {
            SendOrganizationBrickController.EndSendPing();
        }

        private void LogErrorMessage(string message)
        {
            errorIndicatorText.text = message;
        }

        /// <summary>
        /// Forces the layout and canvases to update before setting normalizedPosition, so the
        /// position applies to the new content height. The value (0, 1) is the top.
        /// </summary>
        private void ResetScrollView()
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(layoutGroup.transform as RectTransform);

            Canvas.ForceUpdateCanvases();
            scrollView.normalizedPosition = new Vector2(0f, 1f);
        }
        
        public void BackButtonTapped()
        {
            segueToPreviousView.Perform();
        }

        /// <summary>
        /// Empties every field and the receiver list and hides the ping image, which counts as no
        /// image chosen. It also restores the counter to 0/200 and clears the error text, so the
        /// next appearance starts from an empty form.
        /// </summary>
        private void Reset()
        {
            ResetScrollView();

            firstNameInputField.Reset();
            lastNameInputField.Reset();
            emailInputField.Reset();
            personalMessageInputField.Reset();
            receiversList.Clear();
            pingImage.gameObject.SetActive(false);

            personalMessageCounter.text = "0/200";
            errorIndicatorText.text = string.Empty;
        }
    }
}
