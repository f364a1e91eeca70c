/*
 * Signs a user in with Google and exchanges the Google ID token for a Firebase session. Firebase
 * auth and the sign-in configuration are created lazily on the first GoogleLogin call, which then
 * calls itself again. When PlayerPrefs records Google as the last login type, sign-in is silent;
 * otherwise the interactive prompt is shown. On success it downloads the user's photo and then
 * reports the Firebase user id, email, photo URL and display name.
 */
using System;
using Google;
using UnityEngine;
using Firebase.Auth;
using Firebase.Messaging;
using Firebase.Extensions;
using System.Threading.Tasks;
using WOK.Data;

namespace WOK.Models
{
    public class GoogleLoginDispatcher : MonoBehaviour, IModel
    {
        /// <summary>
        /// Used as the web client ID in the sign-in configuration; the ID token requested there is
        /// issued for this client.
        /// </summary>
        public string GoogleAPIKey = "YOUR_GOOGLE_WEB_CLIENT_ID";

        Firebase.Auth.FirebaseAuth auth;
        Firebase.Auth.FirebaseUser user;
        GoogleSignInConfiguration Configuration;

        /// <summary>
        /// Set once by InitFirebaseAuth and never reset.
        /// </summary>
        private bool isInitialized;

        public void Init(Action<IModel> OnInitCompleted, Action<IModel, string> OnInitFailed)
        {
            OnInitCompleted?.Invoke(this);
        }

        /// <summary>
        /// Works only the first time; later calls neither rebuild anything nor invoke OnSuccess.
        /// </summary>
        void InitFirebaseAuth(System.Action OnSuccess)
        {
            if (!isInitialized)
            {
                auth = Firebase.Auth.FirebaseAuth.DefaultInstance;
                Configuration = new GoogleSignInConfiguration
                {
                    RequestIdToken = true,
                    WebClientId = GoogleAPIKey,
                    RequestEmail = true
                };
                isInitialized = true;
                OnSuccess?.Invoke();
            }
        }

        public void GoogleLogin(Action<string, string, string, string> OnSuccess, Action<string> OnFailed)
        {
            if (isInitialized)
            {
                // Reassigns the shared static configuration on every login and forces ID-token and
                // email requests, because the Firebase credential below is built from the ID
                // token.
                GoogleSignIn.Configuration = Configuration;
                GoogleSignIn.Configuration.UseGameSignIn = false;
                GoogleSignIn.Configuration.RequestIdToken = true;
                GoogleSignIn.Configuration.RequestEmail = true;
                Task<GoogleSignInUser> signIn;

                // Silent sign-in reuses the earlier Google account without showing UI.
                if (PlayerPrefs.HasKey(Constant.LoginType) && PlayerPrefs.GetInt(Constant.LoginType) == (int)LoginType.Type.Google)
                    signIn = GoogleSignIn.DefaultInstance.SignInSilently();
                else
                    signIn = GoogleSignIn.DefaultInstance.SignIn();

                // Gets the same cancel, fault or result outcome as the callbacks; nothing in this
                // method waits on it.
                var signInCompleted = new TaskCompletionSource<FirebaseUser>();
                signIn.ContinueWithOnMainThread(task =>
                {
                    if (task.IsCanceled)
                    {
                        signInCompleted.SetCanceled();
                        OnFailed?.Invoke("Sign in with Google failed");
                    }
                    else if (task.IsFaulted)
                    {
                        signInCompleted.SetException(task.Exception);
                        OnFailed?.Invoke("Sign in with Google failed");
                    }
                    else
                    {
                        // Only the ID token is given; the access token argument is null.
                        Credential credential = GoogleAuthProvider.GetCredential(task.Result.IdToken, null);
                        auth.SignInWithCredentialAsync(credential).ContinueWithOnMainThread(authTask => {
                            if (authTask.IsCanceled)
                            {
                                signInCompleted.SetCanceled();
                                OnFailed?.Invoke("Sign in with Google failed");
                            }
                            else if (authTask.IsFaulted)
                            {
                                signInCompleted.SetException(authTask.Exception);
                                OnFailed?.Invoke("Sign in with Google failed");
                                
                            }
                            else
                            {
                                signInCompleted.SetResult(authTask.Result);

                                Debug.Log("Success");
                                user = auth.CurrentUser;
                                // Success is reported only after the photo download finishes; the
                                // downloaded texture is not passed on.
                                StartCoroutine(ExtenssionMethods.GetRemoteTexture(user.PhotoUrl.ToString(), (texture) =>
                                {
                                    OnSuccess?.Invoke(user.UserId, user.Email, user.PhotoUrl.ToString(), user.DisplayName);

                                }));
                            }
                        });
                    }
                });
            }
            else
            {
                // After setup it calls GoogleLogin again, which then takes the initialised branch.
                InitFirebaseAuth(() =>
                {
                    GoogleLogin(OnSuccess, OnFailed);
                });
            }
        }


        /// <summary>
        /// Signs out of Google only; the Firebase session held by auth is not touched.
        /// </summary>
        public void Logout()
        {
            GoogleSignIn.DefaultInstance.SignOut();
        }
    }
}
