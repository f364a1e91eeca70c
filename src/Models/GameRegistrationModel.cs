/*
 * Holds the account data a user enters during registration or password recovery and turns it into
 * server requests through APIModel. The Set methods write single fields into the shared User
 * object and raise OnUserDataUpdated, and the request methods later read those same fields, so
 * User must be non-null; RegistrationInit gives it a fresh empty UserData. Sign-up has two stages:
 * an optional profile image upload returns a URL, which is then placed in the sign-up request.
 * Profile images come from a file panel, or in the editor from a bundled texture, and go through a
 * square cropper before being stored on User.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using System.Collections;
using System.IO;
using WOK.Data;
using System.Linq;
using UnityEngine.Networking;
using UnityEngine.AddressableAssets;
using WOK.Animation;
using UnityEngine.ResourceManagement.AsyncOperations;
using Google;
using Firebase.Auth;
using Firebase.Messaging;
using Firebase.Extensions;

namespace WOK.Models
{
    public class GameRegistrationModel : MonoBehaviour, IModel
    {
        public APIModel APIModel;
        /// <summary>
        /// Shared state for every method here: each request method reads from it and each Set
        /// method writes into it; RegistrationInit replaces it, discarding anything entered
        /// earlier.
        /// </summary>
        public UserData User;

        /// <summary>
        /// Raised with no argument after any Set method changes a field, so listeners must read the
        /// values they need back from User.
        /// </summary>
        public Action OnUserDataUpdated;
        /// <summary>
        /// Holds the callback from the latest ChooseProfileImage call; CropAvatar invokes it only
        /// when a crop is confirmed.
        /// </summary>
        public Action<Sprite> OnChooseProfileImage;
        #region MODEL SPECIFIC

        public string Email => User.Email;

        public string Password => User.Password;

        /// <summary>
        /// Needs no setup, so it reports completion synchronously.
        /// </summary>
        public void Init(Action<IModel> OnInitCompleted, Action<IModel, string> OnInitFailed)
        {
            OnInitCompleted?.Invoke(this);
        }

        public void RegistrationInit()
        {
            User = new UserData();
        }

        /// <summary>
        /// The sign-up request is built only inside the upload's success callback. If the upload
        /// fails, sign-up is skipped and OnFailed receives the upload error. With no image,
        /// ProfileUrl is an empty string. The role is always sent as INDIVIDUAL.
        /// </summary>
        public void SignUpUser(Action OnSuccess, Action<string> OnFailed)
        {
            UploadProfilePic((profilePicUrl) =>
            {
                APIModel.SignUpUserRequest request = new APIModel.SignUpUserRequest()
                {
                    Email = User.Email,
                    FullName = User.Name,
                    Password = User.Password,
                    PhoneNumber = User.PhoneNumber,
                    ProfileUrl = profilePicUrl,
                    Role = "INDIVIDUAL"
                };

                APIModel.SignUpUser(request, (response) =>
                {
                    Debug.Log("Response: " + response.Message);
                    OnSuccess?.Invoke();
                }, (error) =>
                {
                    Debug.LogError(error);
                    OnFailed?.Invoke(error);
                });
            }, OnFailed);
        }

        /// <summary>
        /// With an image, the sprite's whole texture is encoded as JPEG and the URL returned by the
        /// server goes to OnSuccess. With none, it succeeds at once with an empty string, so
        /// SignUpUser can go on. EncodeToJPG needs a readable texture, which the cropper settings
        /// below keep readable.
        /// </summary>
        public void UploadProfilePic(Action<string> OnSuccess, Action<string> OnFailed)
        {
            if (User.ProfileImage != null)
            {
                APIModel.UploadProfilePic(User.ProfileImage.texture.EncodeToJPG(), (response) =>
                {
                    Debug.Log("Response: " + response.Message);
                    OnSuccess?.Invoke(response.ResponseData.Upload.Url);
                }, (error) =>
                {
                    Debug.LogError(error);
                    OnFailed?.Invoke(error);
                });
            }
            else
            {
                OnSuccess?.Invoke(string.Empty);
            }
        }

        /// <summary>
        /// Sends User.Email and User.OTP, and on success hands the stored email and password back
        /// to the caller instead of the response data.
        /// </summary>
        public void VarifySignUpOTP(Action<string, string> OnSuccess, Action<string> OnFailed)
        {
            APIModel.VarifyOTPRequest request = new APIModel.VarifyOTPRequest()
            {
                Email = User.Email,
                OTP = User.OTP,
            };

            APIModel.VarifyOTP(request, (response) =>
            {
                Debug.Log("Response: " + response.Message);
                OnSuccess?.Invoke(User.Email, User.Password);
            }, (error) =>
            {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            });
        }


        /// <summary>
        /// Only the email is needed; the server's message is passed straight through to OnSuccess.
        /// </summary>
        public void ResendOTP(Action<string> OnSuccess, Action<string> OnFailed)
        {
            APIModel.ResendOTPRequest request = new APIModel.ResendOTPRequest()
            {
                Email = User.Email
            };

            APIModel.ResendOTP(request, (response) =>
            {
                Debug.Log("Response: " + response.Message);
                OnSuccess?.Invoke(response.Message);
            }, (error) =>
            {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            });
        }

        /// <summary>
        /// The recovery steps read User.Email here, User.OTP in VarifyForgotPasswordOTP, and
        /// User.OTP plus User.Password in ResetPassword, so the matching Set methods must have run
        /// before each call.
        /// </summary>
        public void ForgotPassword(Action OnSuccess, Action<string> OnFailed)
        {
            APIModel.ForgotPasswordRequest request = new APIModel.ForgotPasswordRequest()
            {
                Email = User.Email,
            };

            APIModel.ForgotPassword(request, (response) =>
            {
                Debug.Log("Response: " + response.Message);
                OnSuccess?.Invoke();
            }, (error) =>
            {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            });
        }

        public void VarifyForgotPasswordOTP(Action OnSuccess, Action<string> OnFailed)
        {
            APIModel.VarifyResetOTPRequest request = new APIModel.VarifyResetOTPRequest()
            {
                Email = User.Email,
                OTP = User.OTP,
            };

            APIModel.VarifyResetOTP(request, (response) =>
            {
                Debug.Log("Response: " + response.Message);
                OnSuccess?.Invoke();
            }, (error) =>
            {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            });
        }

        /// <summary>
        /// User.Password is sent as the new password, so SetUserPassword must hold the new value.
        /// The OTP used for verification is sent again with it.
        /// </summary>
        public void ResetPassword(Action OnSuccess, Action<string> OnFailed)
        {
            APIModel.ResetPasswordRequest request = new APIModel.ResetPasswordRequest()
            {
                Email = User.Email,
                OTP = User.OTP,
                NewPassword = User.Password,
            };

            APIModel.ResetPassword(request, (response) =>
            {
                Debug.Log("Response: " + response.Message);
                OnSuccess?.Invoke();
            }, (error) =>
            {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            });
        }
        #endregion

        #region PROFILE IMAGE SELECTION

        /// <summary>
        /// Pick image from a file browser; in the editor a debug avatar is used
        /// </summary>
        public void ChooseProfileImage(bool isPictureTakeFromCamera = false, Action<Sprite> OnChooseProfileImage = null)
        {
            // Stored on the field so the crop callback, which runs later, can reach it; passing
            // null clears any earlier callback.
            this.OnChooseProfileImage = OnChooseProfileImage;
            // In the editor the file panel is skipped and the Resources texture named debugAvatar
            // goes straight to the cropper.
            if (Application.isEditor)
            {
                CropAvatar(Resources.Load<Texture2D>("debugAvatar"));
                return;
            }

            var extensions = new[] {
                new SFB.ExtensionFilter("Image Files", "png", "jpg", "jpeg" ),
            };
            // Single-selection panel; an empty result means nothing was chosen, and then no crop
            // happens and the callback never fires.
            var paths = SFB.StandaloneFileBrowser.OpenFilePanel("Title", "", extensions, false);
            if (paths.Length != 0)
            {
                // The local path becomes an absolute file URI so the WWW loader in OutputRoutine
                // can read it.
                StartCoroutine(OutputRoutine(new System.Uri(paths[0]).AbsoluteUri));
            }
        }

        /// <summary>
        /// A null path means no photo was taken and is ignored; otherwise the file is loaded and
        /// cropped through OnProfilePictureSelected.
        /// </summary>
        private void TakePictureFromCamera()
        {
            NativeCamera.TakePicture((path) =>
            {
                if (path != null)
                {
                    OnProfilePictureSelected(path);
                }
            }, 1024, true, NativeCamera.PreferredCamera.Front);
        }

        private void TakePictureFromGallery()
        {
            // Same flow as the camera path: a null path is ignored, any other path is loaded and
            // cropped.
            NativeGallery.GetImageFromGallery((path) =>
            {
                if (path != null)
                {
                    OnProfilePictureSelected(path);
                }
            }, "", "image/*");
        }

        /// <summary>
        /// Waits for the download to finish before cropping; the loader is disposed only after
        /// CropAvatar has received its texture.
        /// </summary>
        private IEnumerator OutputRoutine(string url)
        {
            using (var loader = new WWW(url))
            {
                yield return loader;
                CropAvatar(loader.texture);
            }
        }

        /// <summary>
        /// Minimum and maximum aspect ratio are both 1, so the selection, and therefore the stored
        /// image, is always square.
        /// </summary>
        private void CropAvatar(Texture2D image)
        {
            Debug.Log(string.Format("Cropping Image size of: {0}:{1}", image.width, image.height));
            ImageCropper.Instance.Show(image, (bool result, Texture originalImage, Texture2D croppedImage) =>
            {
                // the acquired values are in the arguments;
                // originalImage = Texture2D object representing the original image
                // croppedImage = Texture2D object representing the cropped image
                // result = flag indicating whether the image was actually cropped or the
                // user has pressed the Cancel button
                Debug.Log("RESULTS = " + result.ToString());
                // On cancel, User.ProfileImage stays unchanged and OnChooseProfileImage is not
                // invoked.
                if (result)
                {
                    // The sprite rect covers the whole cropped texture with its pivot at the
                    // bottom-left (Vector2.zero); for example, a 512x512 crop gives a rect of
                    // 0,0,512,512.
                    var tempSprite = Sprite.Create(croppedImage, new Rect(0, 0, croppedImage.width, croppedImage.height), Vector2.zero);
                    User.ProfileImage = tempSprite;
                    OnChooseProfileImage?.Invoke(tempSprite);
                }
            },
            new ImageCropper.Settings()
            {
                ovalSelection = false,
                autoZoomEnabled = false,
                imageBackground = Color.clear,
                selectionMinAspectRatio = 1f,
                selectionMaxAspectRatio = 1f,
                markTextureNonReadable = false,
            }, null);
        }

        /// <summary>
        /// Loads the picked file with a size limit of 1024 and sends it to the same cropper as the
        /// file panel path.
        /// </summary>
        private void OnProfilePictureSelected(string imagePath)
        {
            // Create Texture from selected image
            Texture2D texture = NativeCamera.LoadImageAtPath(imagePath, 1024, false, false, false);
            CropAvatar(texture);
        }
        #endregion

        #region DATA COLLECTOR
        /// <summary>
        /// Each setter overwrites one field on User and then raises OnUserDataUpdated; none checks
        /// its input.
        /// </summary>
        public void SetUserName(string name)
        {
            User.Name = name;
            OnUserDataUpdated?.Invoke();
        }

        public void SetUserEmail(string email)
        {
            User.Email = email;
            OnUserDataUpdated?.Invoke();
        }

        public void SetUserPassword(string password)
        {
            User.Password = password;
            OnUserDataUpdated?.Invoke();
        }

        public void SetPhoneNumber(string phoneNumber)
        {
            User.PhoneNumber = phoneNumber;
            OnUserDataUpdated?.Invoke();
        }

        /// <summary>
        /// A sprite set here skips the cropper, and UploadProfilePic still encodes its whole
        /// texture, not just the sprite rect.
        /// </summary>
        public void SetProfilePic(Sprite profilePic)
        {
            User.ProfileImage = profilePic;
            OnUserDataUpdated?.Invoke();
        }

        public void SetOTP(string otp)
        {
            User.OTP = otp;
            OnUserDataUpdated?.Invoke();
        }

        #endregion
    }
}
