/*
 * Email and password sign-in screen with Google and Apple alternatives. Each field's text-change
 * event feeds a setter that checks the text, sets the field's state and passes the value to the
 * player controller. The model's update event enables the login button only when both fields hold
 * text. Every kind of sign-in runs three requests in a chain: login, subscription status, then all
 * bricks data, each starting only after the one before succeeds. The loading overlay covers the
 * chain, and any failure hides it and shows the error.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UIToolkit.UI;
using WOK.Controllers;
using WOK.Data;
using WOK.Models;

namespace WOK.UI
{
	public class LoginView : UIView
	{
        [Header("Classes")]
        public PlayerController     PlayerController;
        public PlayerModel          PlayerModel;
        public BricksController     BricksController;
        public PurchaseController   PurchaseController;

        public PasswordVisibilityToggle   PasswordVisibilityToggle;

        [Header("UI")]
        [SerializeField] UIInputField emailInputField    = default;
        [SerializeField] UIInputField passwordInputField = default;
        [SerializeField] Toggle       rememberMeToggle   = default;
        [SerializeField] TMP_Text     errorIndicatorText = default;
        [SerializeField] Button       loginButton        = default;

        [SerializeField] Button       appleLoginButton        = default;
        [SerializeField] Button       googleLoginButton  = default;

        [Header("Segues")]
        [SerializeField] UISegue segueToSignupView = default;
        [SerializeField] UISegue segueToForgetPasswordView = default;
        [SerializeField] UISegue segueToMainView = default;
        [SerializeField] UISegue segueToPurchaseView = default;

        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);

            this.PasswordVisibilityToggle.RefreshPasswordState();

            // These handlers are removed again in ViewDisappeared, which also resets the form.
            this.emailInputField.OnSetInputFieldText += SetEmailAddress;
            this.passwordInputField.OnSetInputFieldText += SetPassword;
            this.PlayerModel.OnUserDataUpdated += OnUserDataUpdated;
            this.emailInputField.Init("", UIInputField.State.Normal);
            this.passwordInputField.Init("", UIInputField.State.Normal);

            // The Apple button shows only on the iPhone player; the null-conditional lets the view
            // work with no Apple button assigned.
            this.appleLoginButton?.gameObject.SetActive(Application.platform == RuntimePlatform.IPhonePlayer);

            // Sets the login button's starting state from the fields now, instead of waiting for
            // the first update event.
            this.OnUserDataUpdated();
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();

            this.emailInputField.OnSetInputFieldText -= SetEmailAddress;
            this.passwordInputField.OnSetInputFieldText -= SetPassword;
            this.PlayerModel.OnUserDataUpdated -= OnUserDataUpdated;

            this.Reset();
        }

        void SetEmailAddress(string text)
        {
            // Clears the previous message first, so only the result of this check remains.
            this.LogErrorMessage(Constant.BLANK);

            // For example, an all-space entry counts as empty: the field goes to Error with the
            // empty-email message, yet the text is still passed to the controller below.
            if (string.IsNullOrWhiteSpace(text))
            {
                this.LogErrorMessage(Constant.CHECK_EMPTY_FIELD_EMAIL);
                this.emailInputField.SetState(UIInputField.State.Error);
            }
            else 
            { 
                if(Utilities.IsValidEmail(text))
                {
                    this.emailInputField.SetState(UIInputField.State.Validated);
                }
                else
                {
                    // Text that is not empty but fails the format check stays Normal here; the
                    // format error appears only when login is tapped.
                    this.emailInputField.SetState(UIInputField.State.Normal);
                }               
            }

            this.PlayerController.SetUserEmail(text);
        }

        void SetPassword(string text)
        {
            this.LogErrorMessage(Constant.BLANK);

            if (string.IsNullOrWhiteSpace(text))
            {
                this.LogErrorMessage(Constant.CHECK_EMPTY_FIELD_PASSWORD);
                this.passwordInputField.SetState(UIInputField.State.Error);
            }
            else
            {
                // Any non-blank password counts as validated at this stage; no other rule is
                // checked before login.
                this.passwordInputField.SetState(UIInputField.State.Validated);
            }

            this.PlayerController.SetUserPassword(text);
        }

        void OnUserDataUpdated()
        {
            // The button needs both fields to be non-empty; their validity is checked only on tap.
            var interactable = !this.emailInputField.IsEmptied && !this.passwordInputField.IsEmptied;
            this.loginButton.interactable = interactable;
        }

        bool IsUserDataValidated()
        {
            // Email is checked first, so when both fields fail only the email error shows.
            if (!this.emailInputField.IsValidated)
            {
                this.LogErrorMessage(Constant.CHECK_INVALID_EMAIL_FORMAT);
                this.emailInputField.SetState(UIInputField.State.Error);
                return false;
            }
            else if (!this.passwordInputField.IsValidated)
            {
                this.LogErrorMessage(Constant.CHECK_INCORRECT_PASSWORD);
                this.passwordInputField.SetState(UIInputField.State.Error);
                return false;
            }
            return true;
        }

        public void LoginButtonTapped()
        {
            if (this.IsUserDataValidated()) 
            {
                LoadingView.Instance.Show();
                // Each step's failure callback hides the overlay and prints the error with a
                // leading asterisk.
                this.PlayerController.LoginUser(() => {
                    this.PurchaseController.GetSubscriptionStatus(()=> { 
                    this.BricksController.LoadAllBricksData(() => {
                        LoadingView.Instance.Hide();
                        // The main view is reached only when the PurchaseView preference exists
                        // and equals 1; a missing key or any other value leads to the purchase
                        // view.
                        if (PlayerPrefs.HasKey(Constant.PurchaseView) && PlayerPrefs.GetInt(Constant.PurchaseView) == 1)
                        {
                            this.segueToMainView.Perform();
                        }
                        else
                        {
                            this.segueToPurchaseView.Perform();
                        }
                    }, (error) => {
                        LoadingView.Instance.Hide();
                        this.LogErrorMessage($"*{error}");
                    });                    
                    }, (error) => {
                        LoadingView.Instance.Hide();
                        this.LogErrorMessage($"*{error}");
                    });
                }, (error) => {
                    // Only a failed email login resets and clears both fields; the Google and
                    // Apple paths leave the form as it is.
                    this.Reset();
                    this.emailInputField.Init("", UIInputField.State.Normal);
                    this.passwordInputField.Init("", UIInputField.State.Normal);
                    LoadingView.Instance.Hide();
                    this.LogErrorMessage($"*{error}");
                });
            }
        }

        public void SignupButtonTapped()
        {
            this.segueToSignupView.Perform();
        }

        public void ForgetPasswordButtonTapped()
        {
            this.segueToForgetPasswordView.Perform();
        }

        public void GoogleLoginButtonTapped()
		{
            LoadingView.Instance.Show();
            // Same chain as LoginButtonTapped with Google sign-in as the first step, and it needs
            // no field validation.
            this.PlayerController.GoogleLogin(() => {
                this.PurchaseController.GetSubscriptionStatus(()=> { 
                this.BricksController.LoadAllBricksData(() => {
                    LoadingView.Instance.Hide();
                    if (PlayerPrefs.HasKey(Constant.PurchaseView) && PlayerPrefs.GetInt(Constant.PurchaseView) == 1)
                    {
                        this.segueToMainView.Perform();
                    }
                    else
                    {
                        this.segueToPurchaseView.Perform();
                    }
                }, (error) => {
                    LoadingView.Instance.Hide();
                    this.LogErrorMessage($"*{error}");
                });                    
                }, (error) => {
                    LoadingView.Instance.Hide();
                    this.LogErrorMessage($"*{error}");
                });
            }, (error) => {
                LoadingView.Instance.Hide();
                this.LogErrorMessage($"*{error}");
            });
		}

		public void AppleLoginButtonTapped()
		{
            LoadingView.Instance.Show();
            // Same chain with Apple sign-in as the first step.
            this.PlayerController.AppleLogin(() => {
                this.PurchaseController.GetSubscriptionStatus(()=> { 
                this.BricksController.LoadAllBricksData(() => {
                    LoadingView.Instance.Hide();
                    if (PlayerPrefs.HasKey(Constant.PurchaseView) && PlayerPrefs.GetInt(Constant.PurchaseView) == 1)
                    {
                        this.segueToMainView.Perform();
                    }
                    else
                    {
                        this.segueToPurchaseView.Perform();
                    }
                }, (error) => {
                    LoadingView.Instance.Hide();
                    this.LogErrorMessage($"*{error}");
                });                    
                }, (error) => {
                    LoadingView.Instance.Hide();
                    this.LogErrorMessage($"*{error}");
                });
            }, (error) => {
                LoadingView.Instance.Hide();
                this.LogErrorMessage($"*{error}");
            });
        }

        public void ShowPasswordButonTapped(bool value)
        {
            
        }

		void LogErrorMessage(string message)
		{
            this.errorIndicatorText.text = message;
        }

        void ClearError()
		{
            this.errorIndicatorText.text = string.Empty;
		}

		void Reset()
		{
            // Resets both fields, clears the error text, unticks remember-me and disables login,
            // so the next appearance starts from an empty form.
            this.emailInputField.Reset();
            this.passwordInputField.Reset();
            this.LogErrorMessage(Constant.BLANK);
            this.rememberMeToggle.isOn = false;
            this.loginButton.interactable = false;
        }
	}
}
