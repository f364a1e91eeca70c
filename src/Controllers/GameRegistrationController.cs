/*
 * A MonoBehaviour front for sign-up, OTP checks and password recovery, in which every method and
 * both properties forward straight to the GameRegistrationModel in the field. The class keeps no
 * state of its own. Sign-up, OTP and password calls take only callbacks, so the values they act on
 * live in the model, and the Set methods here are how callers put values there.
 */
using System;
using UnityEngine;
using WOK.Models;

namespace WOK.Controllers
{
    public class GameRegistrationController : MonoBehaviour
    {
        /// <summary>
        /// Must be assigned, for example in the Inspector, before any member is used, because every
        /// member dereferences it with no null check.
        /// </summary>
        public GameRegistrationModel GameRegistrationModel;

        /// <summary>
        /// Email and Password are computed on every read, not cached, so they always show what the
        /// model holds at that moment.
        /// </summary>
        public string Email => GameRegistrationModel.Email;
        public string Password => GameRegistrationModel.Password;

        public void RegistrationInit()
        {
            GameRegistrationModel.RegistrationInit();
        }

        public void SignUpUser(Action OnSuccess, Action<string> OnFailed)
        {
            GameRegistrationModel.SignUpUser(OnSuccess, OnFailed);
        }

        /// <summary>
        /// The success callback gets two strings from the model, and their meaning is decided
        /// there; failure gets one string.
        /// </summary>
        public void VarifySignUpOTP(Action<string, string> OnSuccess, Action<string> OnFailed)
        {
            GameRegistrationModel.VarifySignUpOTP(OnSuccess, OnFailed);
        }

        public void ResendOTP(Action<string> OnSuccess, Action<string> OnFailed)
        {
            GameRegistrationModel.ResendOTP(OnSuccess, OnFailed);
        }

        public void ForgotPassword(Action OnSuccess, Action<string> OnFailed)
        {
            GameRegistrationModel.ForgotPassword(OnSuccess, OnFailed);
        }

        public void VarifyForgotPasswordOTP(Action OnSuccess, Action<string> OnFailed)
        {
            GameRegistrationModel.VarifyForgotPasswordOTP(OnSuccess, OnFailed);
        }

        public void ResetPassword(Action OnSuccess, Action<string> OnFailed)
        {
            GameRegistrationModel.ResetPassword(OnSuccess, OnFailed);
        }

        public void SetUserName(string name)
        {
            GameRegistrationModel.SetUserName(name);
        }

        public void SetPhoneNumber(string phoneNumber)
        {
            GameRegistrationModel.SetPhoneNumber(phoneNumber);
        }

        public void SetUserEmail(string email)
        {
            GameRegistrationModel.SetUserEmail(email);
        }

        public void SetUserPassword(string password)
        {
            GameRegistrationModel.SetUserPassword(password);
        }

        public void SetProfilePic(Sprite profilePic)
        {
            GameRegistrationModel.SetProfilePic(profilePic);
        }

        public void SetOTP(string otp)
        {
            GameRegistrationModel.SetOTP(otp);
        }

        #region MOBILE_NATIVE

        /// <summary>
        /// The flag and the callback go to the model unchanged, and the chosen Sprite comes back
        /// through OnChooseProfileImage rather than as a return value.
        /// </summary>
        public void ChooseProfileImage(bool isPictureTakeFromCamera, Action<Sprite> OnChooseProfileImage)
        {
            GameRegistrationModel.ChooseProfileImage(isPictureTakeFromCamera, OnChooseProfileImage);
        }

        #endregion
    }
}
