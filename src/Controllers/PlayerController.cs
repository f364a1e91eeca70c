using UnityEngine;
using WOK.Data;
using WOK.Models;

namespace WOK.Controllers
{
    // Controlls the PlayerModel
    public class PlayerController : MonoBehaviour
    {
        /// <summary>
        /// This must be assigned before any member is used. Every property and method reads through
        /// it, so a missing reference throws a NullReferenceException.
        /// </summary>
        public PlayerModel PlayerModel;

        /// <summary>
        /// These properties hold no copy and read the model on each access, so they show its
        /// current values.
        /// </summary>
        public string Name => PlayerModel.Name;

        public string Email => PlayerModel.Email;

        public string Password => PlayerModel.Password;

        public string PhoneNumber => PlayerModel.PhoneNumber;

        public string Id => PlayerModel.Id;

        public int NotificationState => PlayerModel.NotificationState;

        // To login the user
        public void LoginUser(System.Action OnSuccess, System.Action<string> OnFailed)
        {
            PlayerModel.LoginUser(OnSuccess, OnFailed);
        }

        // To update profile
        public void UpdateProfile(UserData cachedUser, System.Action<bool> OnSuccess, System.Action<string> OnFailed)
        {
            // This controller keeps no state of its own, so cachedUser goes to the model as given.
            PlayerModel.UpdateProfile(cachedUser, OnSuccess, OnFailed);
        }

        // Send OTP to player's email for update profile
        public void UpdateProfileSendOTP(System.Action OnSuccess, System.Action<string> OnFailed)
        {
            PlayerModel.UpdateProfileSendOTP(OnSuccess, OnFailed);
        }

        // ReSend OTP to player's email for update profile
        public void UpdateProfileResendOTP(System.Action<string> OnSuccess, System.Action<string> OnFailed)
        {
            // Unlike UpdateProfileSendOTP, this success callback takes a string, so callers must
            // pass an Action<string>.
            PlayerModel.UpdateProfileResendOTP(OnSuccess, OnFailed);
        }

        // To Change Password
        public void ChangePassword(UserData cachedUser, System.Action OnSuccess, System.Action<string> OnFailed)
        {
            PlayerModel.ChangePassword(cachedUser, OnSuccess, OnFailed);
        }

        // Send OTP to player's email for deleting account
        public void DeleteAccountSendOTP(System.Action OnSuccess, System.Action<string> OnFailed)
        {
            PlayerModel.DeleteAccountSendOTP(OnSuccess, OnFailed);
        }

        // To Delete the Account
        public void DeleteAccount(System.Action OnSuccess, System.Action<string> OnFailed)
        {
            PlayerModel.DeleteAccount(OnSuccess, OnFailed);
        }

        // Send again OTP to player's email
        public void ResendOTP(System.Action<string> OnSuccess, System.Action<string> OnFailed)
        {
            // This success callback takes a string, as in UpdateProfileResendOTP.
            PlayerModel.ResendOTP(OnSuccess, OnFailed);
        }

        // to get profile
        public void GetProfile(System.Action OnSuccess, System.Action<string> OnFailed)
        {
            PlayerModel.GetProfile(OnSuccess, OnFailed);
        }

        // Logsout the player
        public void LogoutUser(System.Action<string> OnSuccess, System.Action<string> OnFailed)
        {
            // This success callback takes a string, unlike the login methods.
            PlayerModel.LogoutUser(OnSuccess, OnFailed);
        }

        // To Get User Data
        public void GetUserData(System.Action<UserData> OnSuccess)
        {
            // There is no failure callback here, so callers get no signal through this method if
            // the data cannot be produced.
            PlayerModel.GetUserData(OnSuccess);
        }

        // To Set User Email
        public void SetUserEmail(string email)
        {
            PlayerModel.SetUserEmail(email);
        }

        // To Set User Password
        public void SetUserPassword(string password)
        {
            PlayerModel.SetUserPassword(password);
        }

        // To Choose User Profile Image
        public void ChooseProfileImage(bool isPictureTakeFromCamera, System.Action<Sprite> OnChooseProfileImage)
        {
            PlayerModel.ChooseProfileImage(isPictureTakeFromCamera, OnChooseProfileImage);
        }

        // To set OTP
        public void SetOTP(string otp)
        {
            PlayerModel.SetOTP(otp);
        }

        // Apple Login
        public void AppleLogin(System.Action OnSuccess, System.Action<string> OnFailed)
        {
            PlayerModel.AppleLogin(OnSuccess, OnFailed);
        }

        // Google Login
        public void GoogleLogin(System.Action OnSuccess, System.Action<string> OnFailed)
        {
            PlayerModel.GoogleLogin(OnSuccess, OnFailed);
        }
    }

}
