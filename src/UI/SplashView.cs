/*
 * Runs the launch sequence once models report they are initialized. A two-second progress bar
 * fills, a settings call may show an update alert, and stored preferences then choose the next
 * screen. A user who has not finished the guide goes to the guide view. Otherwise saved login
 * details are replayed, then subscription status and all brick data are loaded before moving to
 * the main view. Any failure along that chain lands on the login view, and failed automatic logins
 * remove stored login preferences so they are not replayed again.
 */
using System.Collections;
using UIToolkit.UI;
using UnityEngine;
using UnityEngine.UI;
using WOK.Controllers;
using WOK.Data;
using WOK.Models;

namespace WOK.UI
{
    public class SplashView : UIView
    {
        [Header("Classes")]
        public ModelsInitializer ModelsInitializer;
        public PlayerController PlayerController;
        public BricksController BricksController;
        public PurchaseController PurchaseController;
        public SettingsController SettingsController;

        [Header("UI")]
        [SerializeField] private Slider loadingSlider;

        [Header("Segues")]
        [SerializeField] private UISegue segueToGuideView;
        [SerializeField] private UISegue segueToLoginView;
        [SerializeField] private UISegue segueToMainView;

        private float duration = 2f;

        #region View Functions

        public override void ViewWillAppear(UIView sourceView = null)
        {
            base.ViewWillAppear(sourceView);

            // The handler is subscribed only while the view is appearing. ViewWillDissappear
            // detaches it and zeroes the slider.
            ModelsInitializer.OnModelsInitializationComplete += OnInitComplete;
        }

        public override void ViewWillDissappear()
        {
            base.ViewWillDissappear();

            ModelsInitializer.OnModelsInitializationComplete -= OnInitComplete;

            loadingSlider.value = 0;
        }

        private void OnInitComplete()
        {
            // Multi-touch is turned off and the window is set to the display's current resolution
            // before the loading animation starts.
            Input.multiTouchEnabled = false;
            Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, FullScreenMode.MaximizedWindow);
            StartCoroutine(HandleLoading(() =>
            {
                SettingsController.GetSettings(
                    (versionGate) =>
                    {
                        // A null result means there is no update notice, so the flow continues
                        // straight on.
                        if (versionGate == null)
                        {
                            CheckGuideView();
                            return;
                        }

                        string message = versionGate.ForceUpdate
                            ? versionGate.ForceMessage
                            : versionGate.Message;

                        // Only a forced update holds the app here; after a notice either button
                        // goes on.
                        ModalView.Instance.ShowAlert(
                            "App Update",
                            message,
                            versionGate.ForceUpdate ? new[] { "Update" } : new[] { "Update", "Later" },
                            (buttonName) =>
                            {
                                // Update opens the store URL. For a non-forced notice the flow
                                // then continues as well, so the store opens while the app moves
                                // on.
                                if (buttonName == "Update")
                                {
                                    Application.OpenURL(versionGate.StoreUrl);
                                }
                                if (!versionGate.ForceUpdate)
                                {
                                    CheckGuideView();
                                }
                            });
                    },
                    (error) =>
                    {
                        // Continue app flow if version check fails
                        CheckGuideView();
                    });
            }));
        }

        private void CheckGuideView()
        {
            // Guide completion is read as the integer 1 under Constant.GuideView. Any other value,
            // or a missing key, sends the user to the guide.
            if (PlayerPrefs.HasKey(Constant.GuideView) &&
               PlayerPrefs.GetInt(Constant.GuideView) == 1)
            {
                CheckAutoLogin(() =>
                {
                    // On Login success, Try getting the user's subscription status
                    PurchaseController.GetSubscriptionStatus(() =>
                    {
                        // A failed load leaves the splash for LoginView, where the user logs in
                        // again.
                        BricksController.LoadAllBricksData(
                            () => segueToMainView.Perform(),
                            (error) => { Debug.Log(error); segueToLoginView.Perform(); }
                        );
                    },
                    (error) => { Debug.Log(error); segueToLoginView.Perform(); });
                }, () =>
                {
                    segueToLoginView.Perform();
                });

                return;
            }

            segueToGuideView.Perform();
        }

        private void CheckAutoLogin(System.Action OnSuccess, System.Action OnFailed)
        {
            // The stored login type picks the replay path. An unrecognised value is deleted so it
            // is not tried again.
            if (PlayerPrefs.HasKey(Constant.LoginType))
            {
                int loginType = PlayerPrefs.GetInt(Constant.LoginType);

                switch (loginType)
                {
                    case (int)LoginType.Type.Email:
                        CheckEmailAutoLogin(OnSuccess, OnFailed);
                        break;

                    case (int)LoginType.Type.Google:
                    case (int)LoginType.Type.Apple:
                        CheckSocialLogin(loginType, OnSuccess, OnFailed);
                        break;

                    default:
                        PlayerPrefs.DeleteKey(Constant.LoginType);
                        OnFailed?.Invoke();
                        break;
                }
            }
            else
            {
                OnFailed?.Invoke();
            }
        }

        private void CheckEmailAutoLogin(System.Action OnSuccess, System.Action OnFailed)
        {
            // Both stored values must be non-empty. Otherwise all three login keys are removed and
            // the failure path runs.
            string email = PlayerPrefs.GetString(Constant.Email);
            string password = PlayerPrefs.GetString(Constant.Password);

            if (!string.IsNullOrEmpty(email) &&
                !string.IsNullOrEmpty(password))
            {
                PlayerController.SetUserEmail(email);
                PlayerController.SetUserPassword(password);

                PlayerController.LoginUser(
                    () =>
                    {
                        OnSuccess?.Invoke();
                    },
                    (error) =>
                    {
                        // A rejected login clears the login type, email and password keys, so the
                        // next launch goes to the login view without retrying.
                        PlayerPrefs.DeleteKey(Constant.LoginType);
                        PlayerPrefs.DeleteKey(Constant.Email);
                        PlayerPrefs.DeleteKey(Constant.Password);

                        OnFailed?.Invoke();
                    }
                );
            }
            else
            {
                PlayerPrefs.DeleteKey(Constant.LoginType);
                PlayerPrefs.DeleteKey(Constant.Email);
                PlayerPrefs.DeleteKey(Constant.Password);

                OnFailed?.Invoke();
            }
        }

        private void CheckSocialLogin(
            int type,
            System.Action OnSuccess,
            System.Action OnFailed)
        {
            // Any type other than Google is sent to AppleLogin, and CheckAutoLogin only passes
            // Google or Apple. Failures remove the login type and email keys but not the password
            // key.
            if (type == (int)LoginType.Type.Google)
            {
                PlayerController.GoogleLogin(
                    OnSuccess,
                    (error) =>
                    {
                        PlayerPrefs.DeleteKey(Constant.LoginType);
                        PlayerPrefs.DeleteKey(Constant.Email);
                        Debug.Log(error);
                        OnFailed?.Invoke();
                    }
                );
            }
            else
            {
                PlayerController.AppleLogin(
                    OnSuccess,
                    (error) =>
                    {
                        PlayerPrefs.DeleteKey(Constant.LoginType);
                        PlayerPrefs.DeleteKey(Constant.Email);
                        Debug.Log(error);
                        OnFailed?.Invoke();
                    }
                );
            }
        }

        /// <summary>
        /// With a duration of 2, the slider fills by elapsed frame time, so after 1.5 seconds it
        /// reads 0.75. The last frame can overshoot, hence Clamp01 and the final assignment of 1. A
        /// further 0.1-second pause follows before OnComplete runs, about 2.1 seconds in all.
        /// </summary>
        private IEnumerator HandleLoading(System.Action OnComplete)
        {
            float timer = 0;
            loadingSlider.value = 0;

            while (timer < duration)
            {
                timer += Time.deltaTime;
                loadingSlider.value = Mathf.Clamp01(timer / duration);

                yield return null;
            }

            loadingSlider.value = 1;

            yield return new WaitForSeconds(0.1f);

            OnComplete?.Invoke();
        }

        #endregion View Functions
    }
}
