/*
 * Drives the step where the player types the emailed code that confirms account deletion. A hidden
 * input field holds the full code and is mirrored one character per visible box, while a countdown
 * from UIOTPTimer keeps the resend button disabled until it reaches zero. Confirm sends the hidden
 * field's text to PlayerController and then requests deletion, moving to the deleted-account view
 * on success. All listeners are attached in ViewWillAppear and removed in ViewWillDissappear,
 * which also calls Reset so the next visit starts with blank boxes, both buttons disabled and the
 * timer reset.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UIToolkit.UI;
using WOK.Controllers;
using WOK.Data;
using WOK.Models;
using System;

namespace WOK.UI
{
  public class DeleteAccountOtpView : BaseView
  {
    #region Classes

    [Header(Constant.CLASSES)]
    [SerializeField]
    private UIOTPTimer OTPTimer;
    public PlayerController PlayerController;
    public PlayerModel PlayerModel;

    #endregion

    #region UI

    [Header(Constant.UI)]
    [SerializeField]
    private TMP_Text timerText;
    [SerializeField]
    private TMP_Text errorIndicatorText;
    [SerializeField]
    private TMP_InputField hiddenOtpInputFiled;
    [SerializeField]
    private List<TMP_InputField> otpInputs;
    [SerializeField]
    private Button resendButton;
    [SerializeField]
    private TMP_Text resendButtonText;
    [SerializeField]
    private Button confirmButton;

    #endregion

    #region Segues

    [Header(Constant.SEGUES)]
    [SerializeField]
    private UISegue segueToDeleteAccountView;
    [SerializeField]
    private UISegue segueToAccountDeletedView;

    #endregion

    #region ViewEvents

    private Menu.MenuType StateName => Menu.MenuType.MYPROFILE;

    public override void ViewWillAppear(UIView sourceView = null)
    {
      base.ViewWillAppear(sourceView);

      // Shows the full countdown before the timer starts, so the label is not blank for the first
      // tick.
      UpdateTimerText(Constant.OTPTimer);

      OTPTimer.OnTimerUpdate += UpdateTimerText;
      // Each lambda captures its own box x, so ending an edit trims that box and clears the error
      // text.
      otpInputs.ForEach(x => x.onEndEdit.AddListener(a => SetOTPNumber(x)));
      // Any box change re-checks all boxes, including changes made by OnHiddenOtpChanged.
      otpInputs.ForEach(x => x.onValueChanged.AddListener(a => ValidateOTPInputs()));
      hiddenOtpInputFiled.onValueChanged.AddListener(OnHiddenOtpChanged);

      // Init runs after the OnTimerUpdate subscription so no tick is missed.
      OTPTimer.Init();

      currentMenu = StateName;
    }
    public override void ViewWillDissappear()
    {
      base.ViewWillDissappear();

      OTPTimer.OnTimerUpdate -= UpdateTimerText;
      otpInputs.ForEach(x => x.onEndEdit.RemoveAllListeners());
      otpInputs.ForEach(x => x.onValueChanged.RemoveAllListeners());
      hiddenOtpInputFiled.onValueChanged.RemoveAllListeners();

      Reset();
    }
    private void SetOTPNumber(TMP_InputField otpField)
    {
      otpField.text = otpField.text.Trim();
      LogErrorMessage(Constant.BLANK);
    }
    private void ValidateOTPInputs()
    {
      var isvalidated = otpInputs.All(input => !string.IsNullOrWhiteSpace(input.text));
      confirmButton.interactable = isvalidated;
    }
    /// <summary>
    /// Formats whole seconds as mm:ss; for example 125 gives 2 minutes and 5 seconds, shown as
    /// "02:05". At zero or below it shows "00:00" and turns resend back on, undoing what Reset and
    /// ResendButtonTapped turned off.
    /// </summary>
    private void UpdateTimerText(int timer)
    {
      if (timer > 0)
      {
        int minutes = Mathf.FloorToInt(timer / 60);
        int seconds = Mathf.FloorToInt(timer % 60);
        timerText.text = string.Format("{0:00}:{1:00}", minutes, seconds);
      }
      else
      {
        timerText.text = "00:00";
        resendButton.interactable = true;
        resendButtonText.alpha = 1;
      }
    }
    #endregion

    #region ButtonEvents

    public void ConfrimButtonTapped()
    {
      // The code is read from the hidden field, not from the boxes, and is stored on the
      // controller before DeleteAccount is called.
      var otp = GetOtp();
      PlayerController.SetOTP(otp);

      LoadingView.Instance.Show();
      PlayerController.DeleteAccount(
      OnSuccess: () =>
      {
        LoadingView.Instance.Hide();
        segueToAccountDeletedView.Perform();
      },
      OnFailed: (error) =>
      {
        LoadingView.Instance.Hide();
        // On failure the player stays here with the server's message shown and can try again.
        LogErrorMessage(error);
      });

    }
    public void CancelButtonTapped()
    {
      segueToDeleteAccountView.Perform();
    }
    /// <summary>
    /// Clears the entered code and disables resend until the timer runs out again; the timer
    /// restarts only if the resend succeeds, and a failed resend can be tried again at once.
    /// </summary>
    public void ResendButtonTapped()
    {
      hiddenOtpInputFiled.text = string.Empty;
      otpInputs.ForEach(x => x.text = string.Empty);

      resendButton.interactable = false;
      resendButtonText.alpha = 0.5f;

      PlayerController.ResendOTP(
          OnSuccess: (message) =>
           {
             LogErrorMessage(message);
             OTPTimer.Init();
           },
          OnFailed: (error) =>
           {
             LogErrorMessage(error);
             resendButton.interactable = true;
             resendButtonText.alpha = 1;
           });
    }
    /// <summary>
    /// Copies the typed code into the boxes by position. With six boxes and the value "123", boxes
    /// 0 to 2 get "1", "2" and "3" and boxes 3 to 5 are cleared; characters past the last box are
    /// dropped.
    /// </summary>
    private void OnHiddenOtpChanged(string value)
    {
      for (int i = 0; i < otpInputs.Count; i++)
      {
        otpInputs[i].text = i < value.Length ? value[i].ToString() : "";
      }
    }
    private string GetOtp()
    {
      return hiddenOtpInputFiled.text;
    }
    /// <summary>
    /// Joins the boxes in list order, but returns an empty string as soon as any box is blank or
    /// whitespace, so a partial code is never returned.
    /// </summary>
    private string GetFullOTP()
    {
      string otp = string.Empty;

      for (int i = 0; i < otpInputs.Count; i++)
      {
        var input = otpInputs[i];

        if (string.IsNullOrWhiteSpace(input.text))
          return string.Empty;

        otp += input.text;
      }
      return otp;
    }
    public void BackButtonTapped()
    {
      segueToDeleteAccountView.Perform();
    }
    #endregion

    #region UtilityFunctions
    private void LogErrorMessage(string message)
    {
      errorIndicatorText.text = message;
    }
    /// <summary>
    /// Resend and confirm start disabled; the timer reaching zero enables resend, and filling every
    /// box enables confirm.
    /// </summary>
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
    #endregion
  }
}
