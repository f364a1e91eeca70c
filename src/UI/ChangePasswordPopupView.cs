/*
 * Popup where a signed-in player changes their password by entering the current one, a new one and
 * a confirmation. Each field's text event re-runs that field's check and sets its state.
 * OnCachedUserDataUpdated then enables Save only when no field is empty and the current password
 * matched. The new password is kept in cachedUser, which ViewWillAppear creates and Reset clears,
 * and the confirmation is compared against it. Save runs a final ordered check before sending
 * cachedUser to the PlayerController.
 */
using TMPro;
using UIToolkit.UI;
using UnityEngine;
using UnityEngine.UI;
using WOK.Controllers;
using WOK.Data;
using WOK.Models;

namespace WOK.UI
{
   public class ChangePasswordPopupView : UIView
   {
      [Header("Classes")]
      public PlayerController PlayerController;
      public PlayerModel PlayerModel;
      public PasswordVisibilityToggle CurrentPasswordToggle;
      public PasswordVisibilityToggle NewPasswordToggle;
      public PasswordVisibilityToggle ConfirmPasswordToggle;
      public ScreenHeightController screenHeightController;

      [Header("UI")]
      [SerializeField] private UIInputField currentPasswordInputField;
      [SerializeField] private UIInputField newPasswordInputField;
      [SerializeField] private UIInputField confirmPasswordInputField;
      [SerializeField] private TMP_Text errorIndicatorText;
      [SerializeField] private Button SaveButton;
      [SerializeField] private GameObject passwordTooltip;

      [Header("Segues")]
      [SerializeField] private UISegue segueToMyProfileView;
      [SerializeField] private UISegue segueToPasswordUpdatedPopupView;

      /// <summary>
      /// Holds the typed new password: SetConfirmPassword compares against it and ChangePassword
      /// receives it.
      /// </summary>
      private UserData cachedUser;

      public override void ViewWillAppear(UIView sourceView = null)
      {
         base.ViewWillAppear(sourceView);

         CurrentPasswordToggle.RefreshPasswordState();
         NewPasswordToggle.RefreshPasswordState();
         ConfirmPasswordToggle.RefreshPasswordState();

         // Handlers are attached before Init empties the fields, and ViewWillDissappear detaches
         // them before Reset.
         currentPasswordInputField.OnSetInputFieldText += SetCurrentPassword;
         newPasswordInputField.OnSetInputFieldText += SetNewPassword;

         newPasswordInputField.OnCompleteInputFieldText += CompleteSetPassword;

         confirmPasswordInputField.OnSetInputFieldText += SetConfirmPassword;

         currentPasswordInputField.Init("");
         newPasswordInputField.Init("");
         confirmPasswordInputField.Init("");

         // A fresh UserData is made each time the popup opens, since Reset sets this field to null
         // on leaving.
         cachedUser = new UserData();

         OnCachedUserDataUpdated();

         passwordTooltip.SetActive(false);

         screenHeightController.Init();
      }

      public override void ViewWillDissappear()
      {
         base.ViewWillDissappear();

         currentPasswordInputField.OnSetInputFieldText -= SetCurrentPassword;
         newPasswordInputField.OnSetInputFieldText -= SetNewPassword;

         newPasswordInputField.OnCompleteInputFieldText -= CompleteSetPassword;

         confirmPasswordInputField.OnSetInputFieldText -= SetConfirmPassword;

         Reset();

         screenHeightController.UnSubscribe();
      }

      /// <summary>
      /// The current password is validated only when it matches the PlayerController's stored
      /// password; a non-empty mismatch stays Normal rather than Error.
      /// </summary>
      private void SetCurrentPassword(string text)
      {
         if (string.IsNullOrWhiteSpace(text))
         {
            LogErrorMessage(Constant.CHECK_EMPTY_FIELD_PASSWORD);
            currentPasswordInputField.SetState(UIInputField.State.Error);
         }
         else if (Utilities.AreValuesMatching(text, PlayerController.Password))
         {
            currentPasswordInputField.SetState(UIInputField.State.Validated);
         }
         else
         {
            currentPasswordInputField.SetState(UIInputField.State.Normal);
         }

         OnCachedUserDataUpdated();
      }

      private void SetNewPassword(string text)
      {
         // Clears any earlier message so a stale error does not linger while the user types.
         LogErrorMessage(Constant.BLANK);

         // The tooltip shows while typing and hides once the text passes IsValidPassword or input
         // completes.
         passwordTooltip.SetActive(true);

         if (string.IsNullOrWhiteSpace(text))
         {
            LogErrorMessage(Constant.CHECK_EMPTY_FIELD_PASSWORD);
            newPasswordInputField.SetState(UIInputField.State.Error);
         }

         else if (Utilities.IsValidPassword(text))
         {
            passwordTooltip.SetActive(false);
            newPasswordInputField.SetState(UIInputField.State.Validated);
         }
         else
         {
            newPasswordInputField.SetState(UIInputField.State.Normal);
         }

         // Stored even when invalid, so the confirmation is always compared with what is currently
         // typed.
         cachedUser.Password = text;

         OnCachedUserDataUpdated();

         // Validate confirm password as well
         var confirmPasswordInput = confirmPasswordInputField.GetComponent<TMP_InputField>().text;

         // Re-checking a non-empty confirmation keeps its state right when the new password
         // changes later. For example, typing abc in both fields and then adding d to the new one
         // turns the confirmation back to Normal.
         if (!string.IsNullOrEmpty(confirmPasswordInput))
         {
            SetConfirmPassword(confirmPasswordInput);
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
            LogErrorMessage(Constant.CHECK_EMPTY_FIELD_PASSWORD);
            confirmPasswordInputField.SetState(UIInputField.State.Error);
         }
         else if (Utilities.AreValuesMatching(cachedUser.Password, text))
         {
            confirmPasswordInputField.SetState(UIInputField.State.Validated);
         }
         else
         {
            confirmPasswordInputField.SetState(UIInputField.State.Normal);
         }

         OnCachedUserDataUpdated();
      }

      private void OnCachedUserDataUpdated()
      {
         // Save needs all three fields non-empty and the current password validated. The formats
         // of the new password and confirmation are checked only later, in IsUserDataValidated.
         var anyEmpty = currentPasswordInputField.IsEmptied || newPasswordInputField.IsEmptied || confirmPasswordInputField.IsEmptied;

         SaveButton.interactable = !anyEmpty && currentPasswordInputField.IsValidated;
      }

      /// <summary>
      /// Checks the current password, then the new one, then the confirmation, then whether new
      /// equals current. It stops at the first failure, so only one message shows and only that
      /// field turns Error.
      /// </summary>
      private bool IsUserDataValidated()
      {
         if (!currentPasswordInputField.IsValidated)
         {
            LogErrorMessage(Constant.CHECK_INCORRECT_PASSWORD);
            currentPasswordInputField.SetState(UIInputField.State.Error);
            return false;
         }

         if (!newPasswordInputField.IsValidated)
         {
            LogErrorMessage(Constant.CHECK_INVALID_PASSWORD_FORMAT);
            newPasswordInputField.SetState(UIInputField.State.Error);
            return false;
         }

         if (!confirmPasswordInputField.IsValidated)
         {
            LogErrorMessage(Constant.CHECK_INVALID_PASSWORD_FORMAT);
            confirmPasswordInputField.SetState(UIInputField.State.Error);
            return false;
         }

         // Even when every field passes, a new password equal to the current one fails, and both
         // new fields are flagged.
         if (currentPasswordInputField.GetText() == newPasswordInputField.GetText())
         {
            LogErrorMessage(Constant.CHECK_CURRENT_NEW_PASSWORD_SAME);
            newPasswordInputField.SetState(UIInputField.State.Error);
            confirmPasswordInputField.SetState(UIInputField.State.Error);
            return false;

         }
         return true;
      }

      public void PasswordSaveButtonTapped()
      {
         if (IsUserDataValidated())
         {
            Debug.Log("PasswordSaveBUttonTapped");

            LoadingView.Instance.Show();

            // On success the next popup opens before this one hides. On failure the server's error
            // is shown with a leading asterisk and the popup stays open.
            PlayerController.ChangePassword(cachedUser, () =>
            {
               LoadingView.Instance.Hide();

               segueToPasswordUpdatedPopupView.Perform();
               Hide();
            }, error =>
            {
               LoadingView.Instance.Hide();
               LogErrorMessage("*" + error);
            });
         }
      }

      public void CloseButtonTapped()
      {
         segueToMyProfileView.Perform();
      }
      /// <summary>
      /// Calls the disappear hooks around hiding, so ViewWillDissappear unsubscribes the handlers
      /// and resets the fields.
      /// </summary>
      private void Hide()
      {
         ViewWillDissappear();
         SetVisible(false);
         ViewDisappeared();
      }

      private void LogErrorMessage(string message)
      {
         errorIndicatorText.text = message;
      }

      private void Reset()
      {
         currentPasswordInputField.Reset();
         newPasswordInputField.Reset();
         confirmPasswordInputField.Reset();

         errorIndicatorText.text = string.Empty;

         cachedUser = null;
      }
   }
}
