/*
 * Handles the forgot-password step, where the player enters an email address and the code request
 * is sent. Each edit updates the field's validation state and passes the text to
 * GameRegistrationController. The next button follows whether the field is empty, refreshed on the
 * model's OnUserDataUpdated event and once when the view appears. Next sends the request only if
 * the field is in the validated state, then opens the code-verification view. Cleanup runs in
 * ViewDisappeared, which removes both subscriptions, resets the form and unsubscribes the
 * screen-height controller.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UIToolkit.UI;
using WOK.Controllers;
using WOK.Models;

namespace WOK.UI
{
  public class ForgetPasswordView : UIView
  {
    #region Classes
    [Header(Constant.CLASSES)]
    public GameRegistrationController GameRegistrationController;
    public GameRegistrationModel GameRegistrationModel;
    public ScreenHeightController screenHeightController;
    #endregion

    #region UI
    [Header(Constant.UI)]
    [SerializeField]
    private UIInputField emailInputField;
    [SerializeField]
    private TMP_Text errorIndicatorText;
    [SerializeField]
    private Button nextButton;
    #endregion

    #region Segues
    [Header(Constant.SEGUES)]
    [SerializeField]
    private UISegue segueToVerifyOTPView;
    [SerializeField]
    private UISegue segueToLoginView;
    #endregion

    #region ViewEvents
    public override void ViewWillAppear(UIView sourceView = null)
    {
      base.ViewWillAppear(sourceView);

      emailInputField.OnSetInputFieldText += SetEmailAddress;

      GameRegistrationModel.OnUserDataUpdated += OnUserDataUpdated;
      emailInputField.Init(string.Empty, UIInputField.State.Normal);

      // Runs after the subscriptions; OnUserDataUpdated is then called directly so the button
      // matches the field's initial empty text.
      GameRegistrationController.RegistrationInit();

      OnUserDataUpdated();
      screenHeightController.Init();
    }
    public override void ViewDisappeared()
    {
      base.ViewDisappeared();

      emailInputField.OnSetInputFieldText -= SetEmailAddress;
      GameRegistrationModel.OnUserDataUpdated -= OnUserDataUpdated;
      Reset();
      screenHeightController.UnSubscribe();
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
      // The text is stored on the controller even when it is empty or malformed; validity is
      // checked again at tap time.
      GameRegistrationController.SetUserEmail(text);
    }
    private void OnUserDataUpdated()
    {
      var hasEmail = !emailInputField.IsEmptied;
      nextButton.interactable = hasEmail;
    }
    /// <summary>
    /// Relies on the Validated state set by SetEmailAddress. For example, "abc" enables Next
    /// because the field is not empty, but tapping it shows the invalid-format message and sends no
    /// request.
    /// </summary>
    private bool IsUserDataValidated()
    {
      if (!emailInputField.IsValidated)
      {
        LogErrorMessage(Constant.CHECK_INVALID_EMAIL_FORMAT);
        emailInputField.SetState(UIInputField.State.Error);
        return false;
      }
      return true;
    }
    #endregion

    #region ButtonEvents
    public void NextButtonTapped()
    {
      if (IsUserDataValidated())
      {
        LoadingView.Instance.Show();
        GameRegistrationController.ForgotPassword(
                    OnSuccess: () =>
          {
            LoadingView.Instance.Hide();
            segueToVerifyOTPView.Perform();
          },
                    OnFailed: (error) =>
                    {
                      LoadingView.Instance.Hide();
                      // Server errors are shown with a leading "*" in the error label.
                      LogErrorMessage("*" + error);
                    }
                );
      }
    }

    public void BackButtonTapped()
    {
      segueToLoginView.Perform();
    }
    #endregion

    #region UtilityFunctions
    private void LogErrorMessage(string message)
    {
      errorIndicatorText.text = message;
    }

    private void Reset()
    {
      emailInputField.Reset();
      errorIndicatorText.text = string.Empty;
      nextButton.interactable = false;
    }
    #endregion
  }
}
