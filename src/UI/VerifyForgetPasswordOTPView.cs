/*
 * Screen that checks the one-time code sent for a forgotten password before moving on to change
 * it. A hidden input holds the whole code and spreads it across the boxes, the boxes enable Next
 * once all of them are filled, and a UIOTPTimer countdown unlocks resend at zero. Next passes the
 * hidden text to GameRegistrationController and, once it is verified, segues to the
 * change-password view. Handlers are attached in ViewWillAppear and removed in ViewDisappeared,
 * just before Reset empties the fields.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UIToolkit.UI;
using UnityEngine;
using UnityEngine.UI;
using WOK.Controllers;
using WOK.Models;

namespace WOK.UI
{
    public class VerifyForgetPasswordOTPView : UIView
    {
        [Header("Classes")]
        public UIOTPTimer OTPTimer;
        public GameRegistrationController GameRegistrationController;
        public GameRegistrationModel GameRegistrationModel;

        [Header("UI")]
        [SerializeField] TMP_Text emailText;
        [SerializeField] TMP_Text timerText;
        [SerializeField] TMP_Text errorIndicatorText;
        [SerializeField] List<TMP_InputField> otpInputs; // Assign 6 TMP_InputFields in the inspector
        [SerializeField] TMP_InputField hiddenOtpInputFiled;
        [SerializeField] Button resendButton;
        [SerializeField] TMP_Text resendButtonText;
        [SerializeField] Button nextButton;

        [Header("Segues")]
        [SerializeField] UISegue segueToChangePasswordView;
        [SerializeField] UISegue segueToForgetPasswordView;

        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            // Shows the full duration before the first tick; after this the subscription keeps the
            // label current.
            UpdateTimerText(Constant.OTPTimer);
            OTPTimer.OnTimerUpdate += UpdateTimerText;
            // The end-of-edit listener trims each box, and the change listener re-checks whether
            // all boxes are filled.
            otpInputs.ForEach(x => x.onEndEdit.AddListener(a => SetOTPNumber(x)));
            otpInputs.ForEach(x => x.onValueChanged.AddListener(a => ValidateOTPInputs()));
            hiddenOtpInputFiled.onValueChanged.AddListener(OnHiddenOtpChanged);
            // The email comes from GameRegistrationController and is wrapped in rich-text color
            // tags for the label.
            emailText.text = "<color=#483840>we've sent you the verification code to </color><color=#CA387D>" + GameRegistrationController.Email + "</color>";
            OTPTimer.Init();
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            // Listeners are removed before Reset, so clearing the fields in Reset does not trigger
            // OnHiddenOtpChanged or ValidateOTPInputs; Reset disables Next directly instead.
            OTPTimer.OnTimerUpdate -= UpdateTimerText;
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
            // Next is enabled only when no box is blank; for an empty list, All returns true.
            var allFilled = otpInputs.All(input => !string.IsNullOrWhiteSpace(input.text));
            nextButton.interactable = allFilled;
        }

        void UpdateTimerText(int timer)
        {
            if (timer > 0)
            {
                // Minutes and seconds come from integer division and remainder, so 59 shows as
                // 00:59 and 60 as 01:00.
                int minutes = Mathf.FloorToInt(timer / 60);
                int seconds = Mathf.FloorToInt(timer % 60);
                timerText.text = string.Format("{0:00}:{1:00}", minutes, seconds);
            }
            else
            {
                // Resend becomes available only once the countdown reaches zero or goes below it.
                timerText.text = "00:00";
                resendButton.interactable = true;
                resendButtonText.alpha = 1;
            }
        }

        /// <summary>
        /// The timer is restarted only when the resend succeeds; after an error, resend can be
        /// tried again at once.
        /// </summary>
        public void ResendButtonTapped()
        {
            // While the view is showing, clearing the hidden field also blanks the boxes through
            // OnHiddenOtpChanged; the next line then clears them again directly.
            hiddenOtpInputFiled.text = string.Empty;
            otpInputs.ForEach(x => x.text = string.Empty);
            resendButton.interactable = false;
            resendButtonText.alpha = 0.5f;
            GameRegistrationController.ResendOTP(message => {
                LogErrorMessage(message);
                OTPTimer.Init();
            }, error =>
            {
                LogErrorMessage(error);
                resendButton.interactable = true;
                resendButtonText.alpha = 1;
            });
        }

        public void NextButtonTapped()
        {
            // The hidden field's text is submitted, not the box contents.
            var otp = GetOtp();
            GameRegistrationController.SetOTP(otp);
            LoadingView.Instance.Show();
            // Both outcomes hide the loading view. Success moves on to change the password;
            // failure stays here with the error shown.
            GameRegistrationController.VarifyForgotPasswordOTP(() => {
                LoadingView.Instance.Hide();
                segueToChangePasswordView.Perform();
            }, error =>
            {
                LoadingView.Instance.Hide();
                LogErrorMessage(error);
            });
        }

        string GetFullOTP()
        {
            var otp = string.Empty;
            for (int i = 0;i < otpInputs.Count;i++)
            {
                if(string.IsNullOrWhiteSpace(otpInputs[i].text))
                    return string.Empty;
                otp += otpInputs[i].text;
            }

            return otp;
        }

        public void BackButtonTapped()
        {
            // Back returns to the forget-password view and not to any earlier screen.
            segueToForgetPasswordView.Perform();
        }

        void LogErrorMessage(string message)
        {
            errorIndicatorText.text = message; 
        }

        void OnHiddenOtpChanged(string value)
        {
            for (int i = 0; i < otpInputs.Count; i++)
            {
                // With 6 boxes and the value 12, boxes 0 and 1 get 1 and 2 and the rest are
                // blanked; any extra characters are ignored.
                otpInputs[i].text = i < value.Length ? value[i].ToString() : "";
            }
        }

        string GetOtp()
        {
            return hiddenOtpInputFiled.text;
        }

        public void Reset()
        {
            OTPTimer.Reset();
            errorIndicatorText.text = string.Empty;
            otpInputs.ForEach(x => x.text = string.Empty);
            hiddenOtpInputFiled.text = string.Empty;
            resendButton.interactable = false;
            resendButtonText.alpha = 0.5f;
            nextButton.interactable = false;
        }
    }
}
