/*
 * Screen that confirms the sign-up code and then logs the new user in automatically. Code entry
 * works through a hidden input that is spread across the boxes, Next is enabled once every box is
 * filled, and resend unlocks when the UIOTPTimer countdown ends. Once the server accepts the code,
 * an alert appears, and its button starts a login chain: credentials are set, the player logs in,
 * subscription status is fetched and all bricks are loaded, in that order. The outcome picks the
 * main, purchase or login view.
 */
using System;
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
    public class VerifySignupOTPView : UIView
    {
        [Header("Classes")]
        public UIOTPTimer OTPTimer;
        public GameRegistrationController GameRegistrationController;
        public GameRegistrationModel GameRegistrationModel;
        //forceLogin classes
        public PlayerController PlayerController;
        public BricksController BricksController;
        public PurchaseController PurchaseController;

        [Header("UI")]
        [SerializeField] TMP_Text emailText;
        [SerializeField] TMP_Text timerText;
        [SerializeField] TMP_Text errorIndicatorText;
        [SerializeField] TMP_InputField hiddenOtpInputFiled;
        [SerializeField] List<TMP_InputField> otpInputs; // Assign 6 TMP_InputFields in the inspector
        [SerializeField] Button resendButton;
        [SerializeField] TMP_Text resendButtonText;
        [SerializeField] Button nextButton;

        [Header("Segues")]
        [SerializeField] UISegue segueToLoginView;
        [SerializeField] UISegue segueToSignupView;
        [SerializeField] UISegue segueToMainView;
        [SerializeField] UISegue segueToPurchaseView;

        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);
            // Shows the full duration before the first tick, then subscribes and starts the
            // countdown.
            UpdateTimerText(Constant.OTPTimer);
            OTPTimer.OnTimerUpdate += UpdateTimerText;
            otpInputs.ForEach(x => x.onValueChanged.AddListener(a => ValidateOTPInputs()));
            hiddenOtpInputFiled.onValueChanged.AddListener(OnHiddenOtpChanged);
            emailText.text = "<color=#483840>we've sent you the verification code to </color><color=#CA387D>" + GameRegistrationController.Email + "</color>";
            OTPTimer.Init();
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            // RemoveAllListeners clears the handlers added in code before Reset runs, so clearing
            // the fields does not call back into them.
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
            // Next is enabled only when no box is blank; an empty list passes All.
            var allFilled = otpInputs.All(input => !string.IsNullOrWhiteSpace(input.text));
            nextButton.interactable = allFilled;
        }

        void UpdateTimerText(int timer)
        {
            if (timer > 0)
            {
                // Integer division and remainder turn 90 into 1 and 30, shown as 01:30.
                int minutes = Mathf.FloorToInt(timer / 60);
                int seconds = Mathf.FloorToInt(timer % 60);
                timerText.text = string.Format("{0:00}:{1:00}", minutes, seconds);
            }
            else
            {
                // A count of zero or below shows 00:00 and unlocks resend.
                timerText.text = "00:00";
                resendButton.interactable = true;
                resendButtonText.alpha = 1;
            }
        }

        public void ResendButtonTapped()
        {
            hiddenOtpInputFiled.text = string.Empty;
            otpInputs.ForEach(x => x.text = string.Empty);
            resendButton.interactable = false;
            resendButtonText.alpha = 0.5f;
            // The loading view covers the request and both callbacks hide it. Success shows the
            // message and restarts the countdown; failure shows the error and unlocks resend at
            // once.
            LoadingView.Instance.Show();
            GameRegistrationController.ResendOTP(message => {
                LoadingView.Instance.Hide();
                LogErrorMessage(message);
                OTPTimer.Init();
            }, error =>
            {
                LoadingView.Instance.Hide();
                LogErrorMessage(error);
                resendButton.interactable = true;
                resendButtonText.alpha = 1;
            });
        }

        public void NextButtonTapped()
        {
            // The hidden field's text is submitted, not the joined box texts.
            var otp = GetOtp();
            GameRegistrationController.SetOTP(otp);
            LoadingView.Instance.Show();
            // On success the verify callback hands back the email and password that the automatic
            // login uses.
            GameRegistrationController.VarifySignUpOTP((emailAddress, password) =>
            {
                LoadingView.Instance.Hide();
                // Login starts only after the alert's button is pressed, whatever the button's
                // name.
                ModalView.Instance.ShowAlert("Registration Successfull", "User Registered successfully", new string[] { "OK" }, buttonName =>
                {
                    LoadingView.Instance.Show();
                    // The key is deleted before login, so the check below picks the main view only
                    // if the login chain stores PurchaseView as 1 again; otherwise the purchase
                    // view opens.
                    PlayerPrefs.DeleteKey(Constant.PurchaseView);
                    EmailLogin(emailAddress, password, () =>
                    {
                        LoadingView.Instance.Hide();
                        if(PlayerPrefs.HasKey(Constant.PurchaseView) && PlayerPrefs.GetInt(Constant.PurchaseView) == 1)
                            segueToMainView.Perform();
                        else
                            segueToPurchaseView.Perform();
                    }, error=> {
                        // Any failure in the login chain is only logged, and the user is sent to
                        // the login view instead of seeing the error here.
                        Debug.Log(error);
                        LoadingView.Instance.Hide();
                        segueToLoginView.Perform();
                    });
                }, null);
            }, error =>
            {
                LoadingView.Instance.Hide();
                // A rejected code keeps the user on this screen with the error shown.
                LogErrorMessage(error);
            });
        }

        /// <summary>
        /// Runs the login steps strictly in sequence through nested callbacks. OnSuccess is handed
        /// on to LoadAllBricksData, the last step, and a failure at any step reaches OnFailed.
        /// </summary>
        void EmailLogin(string emailAddress, string password, Action OnSuccess, Action<string> OnFailed)
        {
            PlayerController.SetUserEmail(emailAddress);
            PlayerController.SetUserPassword(password);
            PlayerController.LoginUser(() =>
            {
                PurchaseController.GetSubscriptionStatus(()=> {//will check the status
                    BricksController.LoadAllBricksData(OnSuccess, OnFailed);
                }, error=> {
                    OnFailed?.Invoke(error);
                });
            }, error =>
            {
                // Only a failed login removes the stored login type, email and password keys
                // before reporting the error; failures in the later steps leave them in place.
                PlayerPrefs.DeleteKey(Constant.LoginType);
                PlayerPrefs.DeleteKey(Constant.Email);
                PlayerPrefs.DeleteKey(Constant.Password);
                OnFailed?.Invoke(error);
            });
        }

        void OnHiddenOtpChanged(string value)
        {
            for (int i = 0; i < otpInputs.Count; i++)
            {
                // Each box gets the character at its own index, or an empty text once the value
                // runs out, so an empty value blanks every box.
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
            // Back returns to the sign-up view.
            segueToSignupView.Perform();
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
            resendButton.interactable = false;
            resendButtonText.alpha = 0.5f;
            nextButton.interactable = false;
            // The hidden field is cleared last; listeners are already removed when this runs from
            // ViewDisappeared, so the boxes are not changed again.
            hiddenOtpInputFiled.text = string.Empty;
        }
    }
}
