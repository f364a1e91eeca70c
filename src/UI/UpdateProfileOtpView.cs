/*
 * Screen for entering the one-time code that confirms a profile update. The whole code is typed
 * into a hidden input, and its text is spread one character per visible box; the boxes only decide
 * whether confirm is enabled, while the hidden text is what gets submitted. A UIOTPTimer countdown
 * updates the timer label and unlocks resend when it reaches zero. Listeners are attached in
 * ViewWillAppear and removed in ViewWillDissappear before Reset clears the fields, so each
 * appearance starts with one set of handlers and empty inputs.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UIToolkit.UI;
using UnityEngine;
using UnityEngine.UI;
using WOK.Controllers;
using static WOK.Data.Menu;
using WOK.Models;

namespace WOK.UI
{
    public class UpdateProfileOtpView : BaseView
    {
        [Header("Classes")]
        [SerializeField] UIOTPTimer OTPTimer;
        public PlayerController PlayerController;
        public PlayerModel PlayerModel;

        [Header("UI")]
        [SerializeField] TMP_Text timerText;
        [SerializeField] TMP_Text errorIndicatorText;
        [SerializeField] TMP_InputField hiddenOtpInputFiled;
        [SerializeField] List<TMP_InputField> otpInputs; // Assign 6 TMP_InputFields in the inspector
        [SerializeField] Button resendButton;
        [SerializeField] TMP_Text resendButtonText;
        [SerializeField] Button confirmButton;

        /// <summary>
        /// Always MYPROFILE; it is assigned to currentMenu when the view appears.
        /// </summary>
        MenuType StateName
        {
            get
            {
                return MenuType.MYPROFILE;
            }
        }

        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            // Shows the full duration before the first timer tick arrives; the subscription comes
            // next, and OTPTimer.Init then starts the count.
            UpdateTimerText(Constant.OTPTimer);
            OTPTimer.OnTimerUpdate += UpdateTimerText;
            // Each box trims its own text when editing ends, and every change to any box re-checks
            // all of the boxes.
            otpInputs.ForEach(x => x.onEndEdit.AddListener(a => SetOTPNumber(x)));
            otpInputs.ForEach(x => x.onValueChanged.AddListener(a => ValidateOTPInputs()));
            hiddenOtpInputFiled.onValueChanged.AddListener(OnHiddenOtpChanged);
            OTPTimer.Init();
            currentMenu = StateName;
        }

        public override void ViewWillDissappear()
        {
            base.ViewWillDissappear();
            OTPTimer.OnTimerUpdate -= UpdateTimerText;
            // RemoveAllListeners drops every listener added in code, so the next appearance starts
            // from none. Removing them before Reset also stops the clearing in Reset from calling
            // back into these handlers.
            otpInputs.ForEach(x => x.onEndEdit.RemoveAllListeners());
            otpInputs.ForEach(x => x.onValueChanged.RemoveAllListeners());
            hiddenOtpInputFiled.onValueChanged.RemoveAllListeners();
            Reset();
        }

        void SetOTPNumber(TMP_InputField otpField)
        {
            otpField.text = otpField.text.Trim();
            LogErrorMessage(Constant.BLANK);
        }

        void ValidateOTPInputs()
        {
            // Confirm is enabled only when every box holds a non-blank text; an empty box list
            // counts as all filled.
            var allFilled = otpInputs.All(input => !string.IsNullOrWhiteSpace(input.text));
            confirmButton.interactable = allFilled;
        }

        void UpdateTimerText(int timer)
        {
            if (timer > 0)
            {
                // Integer division and remainder split the seconds, so 125 gives 2 and 5, which is
                // shown as 02:05.
                int minutes = Mathf.FloorToInt(timer / 60);
                int seconds = Mathf.FloorToInt(timer % 60);
                timerText.text = string.Format("{0:00}:{1:00}", minutes, seconds);
            }
            else
            {
                // Zero or negative time shows 00:00 and unlocks resend, which Reset and
                // ResendButtonTapped otherwise keep locked.
                timerText.text = "00:00";
                resendButton.interactable = true;
                resendButtonText.alpha = 1;
            }
        }

        public void ConfrimButtonTapped()
        {
            // The hidden field's text is what gets sent, not the joined texts of the boxes.
            var otp = GetOtp();
            PlayerController.SetOTP(otp);
            LoadingView.Instance.Show();
            // Both callbacks hide the loading view. On success the view returns to My Profile; on
            // failure it stays open and shows the error.
            PlayerController.UpdateProfileSendOTP(()=> {
                LoadingView.Instance.Hide();
                segueToMyProfileView.Perform();
            }, error =>
            {
                LoadingView.Instance.Hide();
                LogErrorMessage(error);
            });
        }

        public void CancelButtonTapped()
        {
            segueToMyProfileView.Perform();
        }

        /// <summary>
        /// Inputs are cleared and resend locked before the request; the timer restarts only when
        /// the resend succeeds, and a failed resend unlocks it again.
        /// </summary>
        public void ResendButtonTapped()
        {
            hiddenOtpInputFiled.text = string.Empty;
            otpInputs.ForEach(x => x.text = string.Empty);
            resendButton.interactable = false;
            resendButtonText.alpha = 0.5f;
            // The success message is also written into the error label.
            PlayerController.UpdateProfileResendOTP( message => {
                LogErrorMessage(message);
                OTPTimer.Init();
            }, error =>
            {
                LogErrorMessage(error);
                resendButton.interactable = true;
                resendButtonText.alpha = 1;
            });
        }

        void OnHiddenOtpChanged(string value)
        {
            for (int i = 0; i < otpInputs.Count; i++)
            {
                // With 6 boxes, the value 1234 fills boxes 0 to 3 and blanks boxes 4 and 5; any
                // characters beyond the number of boxes are dropped.
                otpInputs[i].text = i < value.Length ? value[i].ToString() : "";
            }
        }

        string GetOtp()
        {
           return hiddenOtpInputFiled.text;
        }

        string GetFullOTP()
        {
            var otp = string.Empty;
            for (int i = 0; i < otpInputs.Count; i++)
            {
                if (string.IsNullOrWhiteSpace(otpInputs[i].text))
                    return string.Empty;
                otp += otpInputs[i].text;
            }

            return otp;
        }

        public void BackButtonTapped()
        {
            segueToMyProfileView.Perform();
        }

        void LogErrorMessage(string message)
        {
            errorIndicatorText.text = message; 
        }

        public void Reset()
        {
            OTPTimer.Reset();
            errorIndicatorText.text = string.Empty;
            otpInputs.ForEach(x => x.text = string.Empty);
            hiddenOtpInputFiled.text = string.Empty;
            resendButton.interactable = false;
            resendButtonText.alpha = 0.5f;
            confirmButton.interactable = false;
        }
    }
}
