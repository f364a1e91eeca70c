/*
 * Form for setting a new password during a reset, with a password field and a confirmation field.
 * Typed values go to the GameRegistrationController, which holds the password the confirmation is
 * compared with and later performs the reset. Submit is enabled whenever both fields have text;
 * the format and match checks run only when it is tapped. Handlers are attached in ViewWillAppear
 * and removed in ViewDisappeared, which also resets the fields.
 */
using UIToolkit.UI;
using UnityEngine;
using UnityEngine.UI;
using WOK.Controllers;
using WOK.Models;
using TMPro;

namespace WOK.UI
{
   public class ChangePasswordView : UIView
   {
      [Header("Classes")]
      public GameRegistrationController GameRegistrationController;
      public GameRegistrationModel GameRegistrationModel;
      public PasswordVisibilityToggle PasswordToggle;
      public PasswordVisibilityToggle ConfirmPasswordToggle;
      public ScreenHeightController screenHeightController;

      [Header("UI")]
      [SerializeField] private UIInputField passwordInputField;
      [SerializeField] private UIInputField confirmPasswordInputField;
      [SerializeField] private TMP_Text errorIndicatorText;
      [SerializeField] private Button submitButton;
      [SerializeField] private GameObject passwordTooltip;

      [Header("Segues")]
      [SerializeField] private UISegue segueToChangePasswordSuccessView;

      public override void ViewWillAppear(UIView sourceView = null)
      {
         base.ViewWillAppear(sourceView);

         PasswordToggle.RefreshPasswordState();
         ConfirmPasswordToggle.RefreshPasswordState();

         passwordInputField.OnSetInputFieldText += SetPassword;
         passwordInputField.OnCompleteInputFieldText += CompleteSetPassword;

         confirmPasswordInputField.OnSetInputFieldText += SetConfirmPassword;

         // The model's user-data event also refreshes the submit button, alongside the field
         // handlers.
         GameRegistrationModel.OnUserDataUpdated += OnUserDataUpdated;

         passwordInputField.Init("");
         confirmPasswordInputField.Init("");

         passwordTooltip.SetActive(false);

         // Runs once so the button state matches the fields that Init just emptied.
         OnUserDataUpdated();

         screenHeightController.Init();
      }

      public override void ViewDisappeared()
      {
         base.ViewDisappeared();

         passwordInputField.OnSetInputFieldText -= SetPassword;
         passwordInputField.OnCompleteInputFieldText -= CompleteSetPassword;

         confirmPasswordInputField.OnSetInputFieldText -= SetConfirmPassword;

         GameRegistrationModel.OnUserDataUpdated -= OnUserDataUpdated;

         Reset();

         screenHeightController.UnSubscribe();
      }

      private void SetPassword(string text)
      {
         LogErrorMessage(Constant.BLANK);

         passwordTooltip.SetActive(true);

         // Empty or blank text is an error and text passing IsValidPassword is validated. Anything
         // else stays Normal, so the user can keep typing without seeing an error.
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

         // The controller's copy is updated on every keystroke, valid or not, because
         // SetConfirmPassword reads it back through GameRegistrationController.Password.
         GameRegistrationController.SetUserPassword(text);

         // Validate confirm password as well
         var confirmPasswordInput = confirmPasswordInputField.GetComponent<TMP_InputField>().text;

         // Re-checks a non-empty confirmation so a later edit of the password updates its match
         // state.
         if (!string.IsNullOrEmpty(confirmPasswordInput))
         {
            SetConfirmPassword(confirmPasswordInput);
         }
      }

      private void CompleteSetPassword()
      {
         passwordTooltip.SetActive(false);
      }

      /// <summary>
      /// Marks the confirmation validated only when it equals the controller's password; a mismatch
      /// stays Normal until Submit turns it into an error.
      /// </summary>
      private void SetConfirmPassword(string text)
      {
         LogErrorMessage(Constant.BLANK);

         if (string.IsNullOrWhiteSpace(text))
         {
            LogErrorMessage(Constant.CHECK_EMPTY_FIELD_PASSWORD);
            confirmPasswordInputField.SetState(UIInputField.State.Error);
         }
         else if (Utilities.AreValuesMatching(GameRegistrationController.Password, text))
         {
            confirmPasswordInputField.SetState(UIInputField.State.Validated);
         }
         else
         {
            confirmPasswordInputField.SetState(UIInputField.State.Normal);
         }

         OnUserDataUpdated();
      }

      /// <summary>
      /// Unlike the profile popup, only emptiness gates the button here.
      /// </summary>
      private void OnUserDataUpdated()
      {
         var anyEmpty = passwordInputField.IsEmptied || confirmPasswordInputField.IsEmptied;

         submitButton.interactable = !anyEmpty;
      }

      /// <summary>
      /// The password format is checked before the match, so at most one message shows and only the
      /// first failing field turns Error.
      /// </summary>
      private bool IsUserDataValidated()
      {
         if (!passwordInputField.IsValidated)
         {
            LogErrorMessage(Constant.CHECK_INVALID_PASSWORD_FORMAT);
            passwordInputField.SetState(UIInputField.State.Error);
            return false;
         }

         if (!confirmPasswordInputField.IsValidated)
         {
            LogErrorMessage(Constant.MATCH_PASSWORD);
            confirmPasswordInputField.SetState(UIInputField.State.Error);
            return false;
         }

         return true;
      }

      public void SubmitButtonTapped()
      {
         if (IsUserDataValidated())
         {
            LoadingView.Instance.Show();

            // The reset takes no password argument; it relies on the password already handed to
            // the controller by SetPassword.
            GameRegistrationController.ResetPassword(() =>
            {
               LoadingView.Instance.Hide();

               segueToChangePasswordSuccessView.Perform();
            }, error =>
            {
               LoadingView.Instance.Hide();
               // On failure the form stays open and shows the error with a leading asterisk.
               LogErrorMessage("*" + error);
            });
         }
      }

      private void LogErrorMessage(string message)
      {
         errorIndicatorText.text = message;
      }

      public void Reset()
      {
         passwordInputField.Reset();
         confirmPasswordInputField.Reset();

         errorIndicatorText.text = string.Empty;
      }
   }
}
