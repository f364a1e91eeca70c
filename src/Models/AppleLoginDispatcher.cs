/*
 * Signs a user in with Apple and returns a user id, email and display name through callbacks. Init
 * only reports completion. The Apple auth manager is created by the first AppleLogin call, and
 * Update ticks it every frame once it exists. AppleLogin first looks in PlayerPrefs for a stored
 * Apple login. If one exists, it asks Apple for the credential state; when that state is still
 * authorized, it returns the cached id, email and name without showing the sign-in sheet. Any
 * other state, an error, or no stored login leads to a full Sign in with Apple request.
 */
using System;
using AppleAuth;
using AppleAuth.Enums;
using AppleAuth.Extensions;
using AppleAuth.Interfaces;
using AppleAuth.Native;
using UnityEngine;
using WOK.Data;

namespace WOK.Models
{
    public class AppleLoginDispatcher : MonoBehaviour, IModel
    {
        /// <summary>
        /// Null until InitAppleAuth runs on a supported platform, so AttemptAppleLogin and
        /// CheckCredentialStatusForUserId must only be reached after that.
        /// </summary>
        private IAppleAuthManager authManager;
        private bool isInitialized = false;

        /// <summary>
        /// Completes at once without touching Apple auth, and OnInitFailed is not called here; the
        /// manager is set up later by AppleLogin.
        /// </summary>
        public void Init(Action<IModel> OnInitCompleted, Action<IModel, String> OnInitFailed)
        {
            OnInitCompleted?.Invoke(this);
        }

        private void InitAppleAuth(Action OnSuccess)
        {
            Debug.Log("Apple Dispatcher -> InitAppleAuth " + AppleAuthManager.IsCurrentPlatformSupported);

            // On an unsupported platform nothing is created and OnSuccess is not called, so a
            // pending AppleLogin then receives neither of its callbacks.
            if (AppleAuthManager.IsCurrentPlatformSupported)
            {
                var deserializer = new PayloadDeserializer();
                this.authManager = new AppleAuthManager(deserializer);
                this.isInitialized = true; 

                OnSuccess?.Invoke(); 
            }
        }

        /// <summary>
        /// Ticks the manager every frame once it exists; before initialization the null check skips
        /// it.
        /// </summary>
        private void Update()
        {
            if (this.authManager != null) this.authManager.Update();            
        }

        public void AppleLogin(Action<string, string, string> OnSuccess, Action<String> OnFailed)
        {
            if (isInitialized)
            {
                // A quick login is possible only when the saved login type is Apple and a social
                // id is stored; that id is checked with Apple before the cached profile is reused.
                if (PlayerPrefs.HasKey(Constant.LoginType) && PlayerPrefs.GetInt(Constant.LoginType) == (int)LoginType.Type.Apple && PlayerPrefs.HasKey(Constant.SOCIALID))
                {
                    this.CheckCredentialStatusForUserId(
                        PlayerPrefs.GetString(Constant.SOCIALID),
                        // success
                        (state) =>
                        {
                            // Authorized reuses the cached profile; Revoked, NotFound or any other
                            // state falls back to the sign-in sheet.
                            if (state == CredentialState.Authorized)
                            {
                                this.AttemptQuickLogin(OnSuccess, OnFailed);
                                return;
                            }
                            else
                            {
                                this.AttemptAppleLogin(OnSuccess, OnFailed);
                                return;
                            }
                        },
                        // error
                        (error) =>
                        {
                            // A failed state query also falls back to full sign-in instead of
                            // failing the whole login.
                            this.AttemptAppleLogin(OnSuccess, OnFailed);
                            return;
                        });
                }
                else
                {
                    this.AttemptAppleLogin(OnSuccess, OnFailed);
                    return;
                }
            }
            else
            {
                // First call: initialize, then re-enter AppleLogin, which now takes the
                // initialized branch.
                this.InitAppleAuth(() =>
                {
                    this.AppleLogin(OnSuccess, OnFailed);
                    return;
                });                
            }             
        }

        private void AttemptAppleLogin(Action<string, string, string> OnSuccess, Action<String> OnFailed)
        {
            // Asks Apple for both the email and the full name along with the user id.
            var loginArgs = new AppleAuthLoginArgs(LoginOptions.IncludeEmail | LoginOptions.IncludeFullName);

            this.authManager.LoginWithAppleId(
                loginArgs,
                // Success Callback
                (credential) =>
                {
                    var appleIdCredential = credential as IAppleIDCredential;
                    if (appleIdCredential != null)
                    {
                        var name = "";
                        // FullName can be null, and then the name passed on stays an empty string;
                        // otherwise it is formatted in the long style.
                        if (appleIdCredential.FullName != null)
                        {
                            name = appleIdCredential.FullName.ToLocalizedString(PersonNameFormatterStyle.Long, false);
                        }

                        // Callback order is user id, email, name, the same order AttemptQuickLogin
                        // uses.
                        OnSuccess?.Invoke(credential.User, appleIdCredential.Email, name); 
                    }
                },
                // Error Callback
                (error) =>
                {
                    var authorizationErrorCode = error.GetAuthorizationErrorCode();
                    // Every sign-in error reports the same fixed message; the error details are
                    // not passed on.
                    OnFailed?.Invoke("Sign in with Apple failed"); 
                });
        }

        private void AttemptQuickLogin(Action<string, string, string> OnSuccess, Action<String> OnFailed)
        {
            // Unity's GetString returns an empty string for a missing key, so a cache without
            // email or name yields empty values here.
            OnSuccess?.Invoke(PlayerPrefs.GetString(Constant.SOCIALID), PlayerPrefs.GetString(Constant.Email), PlayerPrefs.GetString(Constant.Name));
              
        } 

        private void CheckRevokeCredential()
        {
            // Registers a handler that clears the stored login type, id and email when Apple
            // reports revoked credentials.
            this.authManager.SetCredentialsRevokedCallback(result =>
            {
                Debug.Log("Received revoked callback " + result);
                PlayerPrefs.DeleteKey(Constant.LoginType);
                PlayerPrefs.DeleteKey(Constant.SOCIALID);
                PlayerPrefs.DeleteKey(Constant.Email);

            });
        }

        private void CheckCredentialStatusForUserId(string appleUserId, Action<CredentialState> OnSuccess, Action<String> OnFailed)
        {
            // If there is an apple ID available, we should check the credential state
            this.authManager.GetCredentialState(
                appleUserId,
                // Success Callback
                (state) =>
                {
                    // Revoked and NotFound clear the stored login type, id and email, so the next
                    // AppleLogin skips the quick-login check; Authorized keeps them. The state is
                    // forwarded in every case.
                    switch (state)
                    {
                        case CredentialState.Authorized:                            
                            break;

                        case CredentialState.Revoked:
                            PlayerPrefs.DeleteKey(Constant.LoginType);
                            PlayerPrefs.DeleteKey(Constant.SOCIALID);
                            PlayerPrefs.DeleteKey(Constant.Email);
                            break;

                        case CredentialState.NotFound:
                            PlayerPrefs.DeleteKey(Constant.LoginType);
                            PlayerPrefs.DeleteKey(Constant.SOCIALID);
                            PlayerPrefs.DeleteKey(Constant.Email);
                            break;
                    }

                    OnSuccess?.Invoke(state);
                },
                // Error Callback
                (error) =>
                {
                    var authorizationErrorCode = error.GetAuthorizationErrorCode();
                    Debug.LogWarning("Error while trying to get credential state " + authorizationErrorCode.ToString() + " " + error.ToString());
                    // The failure message carries both the authorization error code and the error
                    // text.
                    OnFailed?.Invoke("Error while trying to get credential state " + authorizationErrorCode.ToString() + " " + error.ToString());
                });
        }

    }
}
