/*
 * Holds the signed-in player's UserData and runs the account operations against APIModel: email
 * login, Apple and Google social login, profile fetch and update, password change, OTP resends,
 * account deletion and logout. Each operation builds a request from User or a caller-supplied
 * UserData and calls APIModel with success and failure callbacks. On success it replaces or
 * patches User, writes login fields to PlayerPrefs, then calls the caller's callback. Profile
 * updates that need an OTP take two steps: UpdateProfile parks the pending data in cachedUser,
 * then SetOTP and UpdateProfileSendOTP finish it. Profile pictures download in coroutines, so
 * User.ProfileImage can still be unset when a success callback runs.
 */
using System;
using System.Collections;
using UnityEngine;
using WOK.Data;

namespace WOK.Models
{
	public class PlayerModel : MonoBehaviour, IModel
	{
		public APIModel APIModel;
		public AppleLoginDispatcher AppleLoginDispatcher;
		public GoogleLoginDispatcher GoogleLoginDispatcher;
		/// <summary>
		/// Login replaces this instance outright, GetProfile patches it field by field, and
		/// ResetUser swaps in a fresh empty one.
		/// </summary>
		public UserData User;
		public PushNotificationModel PushNotificationModel;
		/// <summary>
		/// Raised by the three setters and by GetProfile, just before its success callback.
		/// </summary>
		public Action OnUserDataUpdated;
		public Action<Sprite> OnChooseProfileImage;

		/// <summary>
		/// Pending profile edit, set only when UpdateProfile learns an OTP was sent.
		/// UpdateProfileSendOTP and UpdateProfileResendOTP dereference it, so they need that step
		/// first. It is cleared after a successful send or a direct update.
		/// </summary>
		private UserData cachedUser;

		/// <summary>
		/// Fallback sprite used whenever the account has no picture URL.
		/// </summary>
		public Sprite defaultPlayer;

		/// <summary>
		/// These read through whatever instance User holds at the moment, so after ResetUser they
		/// return the empty instance's values.
		/// </summary>
		public string Name			{ get { return User.Name; } }
		public string Email			{ get { return User.Email; } }
		public string Password		{ get { return User.Password; } }
		public string PhoneNumber		{ get { return User.PhoneNumber; } }
		public string Id		{ get { return User.Id; } }
		public int NotificationState { get { return User.IsNotificationEnabled; } }

		/// <summary>
		/// Creates an empty user and reports completion at once; this method never calls
		/// OnInitFailed.
		/// </summary>
		public void Init(Action<IModel> OnInitCompleted, Action<IModel, string> OnInitFailed)
		{
			User = new UserData ();

			if (OnInitCompleted != null) {
				OnInitCompleted (this);
			}
		}

		public void LoginUser(Action OnSuccess, Action<string> OnFailed)
		{
			// Email and password come from User, so SetUserEmail and SetUserPassword must run
			// first; the role is fixed.
			APIModel.LoginUserRequest requestData = new APIModel.LoginUserRequest () {
				Email = User.Email,
				Password = User.Password,
				FirebaseToken = this.PushNotificationModel.FirebaseToken,
				DeviceId = SystemInfo.deviceUniqueIdentifier,
				Platform = Constant.Platform,
				Role = "INDIVIDUAL"
			};

			this.APIModel.LoginUser (requestData, (APIModel.LoginUserResponse response) =>
			{
				// The response user replaces User, and the sent password is copied onto it so
				// later calls that read User.Password, such as ChangePassword and GetProfile,
				// still have it.
				this.User = response.ResponseData.User;
				this.User.Password = requestData.Password;

				if(!string.IsNullOrEmpty(this.User.ProfilePicture))
				{
					// The download finishes after OnSuccess has already fired; until then
					// ProfileImage keeps whatever the response carried. A zero pivot anchors the
					// sprite at its bottom-left corner.
					this.StartCoroutine(ExtenssionMethods.GetRemoteTexture(this.User.ProfilePicture,(Texture2D image)=>
					{
						Sprite profileSprite = Sprite.Create(image,new Rect(0f,0f,image.width,image.height),Vector2.zero);
						this.User.ProfileImage = profileSprite;
					}));
				}
				else
				{
					this.User.ProfileImage = defaultPlayer;
				}

				// Persists the login type and the credentials, and ResetUser deletes the same
				// keys.
				PlayerPrefs.SetInt(Constant.LoginType,(int)LoginType.Type.Email);
				PlayerPrefs.SetString (Constant.Email, User.Email);
				PlayerPrefs.SetString (Constant.Password, User.Password);
				PlayerPrefs.SetString (Constant.Name, User.Name);

				OnSuccess?.Invoke ();
			}, (string error) =>
			{
				// A failed login clears both the in-memory user and the stored login keys.
				this.ResetUser();

				OnFailed?.Invoke (error);
			});
		}

		public void UpdateProfile(UserData cachedUser, Action<bool> OnSuccess, Action<string> OnFailed)
		{
			// With no new image the current one is re-uploaded, because the update request needs a
			// URL. If neither exists, UploadProfilePic fails with CHECK_PROFILE_PIC and the update
			// never reaches the server.
			if(cachedUser.ProfileImage == null)
				cachedUser.ProfileImage = this.User.ProfileImage;

			this.UploadProfilePic (cachedUser.ProfileImage, (profilePicUrl) => {
				
				APIModel.UpdateProfileRequest requestData = new APIModel.UpdateProfileRequest () {
					Email = cachedUser.Email,
					FullName = cachedUser.Name,
					ProfileUrl = profilePicUrl,
					PhoneNumber = cachedUser.PhoneNumber,
					Password = cachedUser.Password,
				};

				this.APIModel.UpdateProfile (requestData, (APIModel.UpdateProfileResponse response) =>
				{
					Debug.Log("Response: " + response.Message);

					// If an OTP was sent, nothing is applied yet: the edit is kept for
					// UpdateProfileSendOTP and OnSuccess gets true. Otherwise the password is
					// applied locally and the profile is refetched before OnSuccess gets false.
					if (response.ResponseData.Profile.OTPSent)
					{
						this.cachedUser = cachedUser;
						cachedUser.ProfilePicture = profilePicUrl;

						OnSuccess?.Invoke (response.ResponseData.Profile.OTPSent);
					}else
					{
						this.User.Password = cachedUser.Password;
						this.cachedUser = null;

						this.GetProfile (() =>
						{
							OnSuccess?.Invoke (response.ResponseData.Profile.OTPSent);
						}, (string error) =>
						{
							OnFailed?.Invoke (error);
						});
					}
				}, (string error) =>
				{
					Debug.LogError (error);
					OnFailed?.Invoke (error);
				});
			}, OnFailed);
		}

		public void UpdateProfileSendOTP(Action OnSuccess, Action<string> OnFailed)
		{
			// Takes the OTP from User (set by SetOTP) and the pending fields from cachedUser; the
			// pending password is not part of this request.
			APIModel.UpdateProfileSendOTPRequest requestData = new APIModel.UpdateProfileSendOTPRequest () {
				Email = this.cachedUser.Email,
				FullName = this.cachedUser.Name,
				ProfileUrl = this.cachedUser.ProfilePicture,
				OTP = this.User.OTP,
				PhoneNumber = this.cachedUser.PhoneNumber,
			};

			this.APIModel.UpdateProfileSendOTP (requestData, (APIModel.UpdateProfileSendOTPResponse response) =>
			{
				Debug.Log("Response: " + response.Message);

				// Cleared only on success, so after a failure the pending edit stays available for
				// a retry or a resend.
				this.cachedUser = null;

				this.GetProfile (OnSuccess, OnFailed);
				
			}, (string error) =>
				{
					Debug.LogError (error);

					OnFailed?.Invoke (error);
				});
		}

		public void UpdateProfileResendOTP(Action<string> OnSuccess, Action<string> OnFailed)
		{
			Debug.Log (this.User.Email + " RESEND BUTTON");
			// The resend goes to the pending edit's email, while the log line prints the current
			// account email.
			APIModel.UpdateProfileResendOTPRequest requestData = new APIModel.UpdateProfileResendOTPRequest () {
				Email = this.cachedUser.Email,
			};

			this.APIModel.UpdateProfileResendOTP (requestData, (APIModel.UpdateProfileResendOTPResponse response) =>
			{
				Debug.Log("Response: " + response.Message);

				OnSuccess?.Invoke (response.Message);

			}, (string error) =>
				{
					Debug.LogError (error);

					OnFailed?.Invoke (error);
				});
		}

		public void GetProfile(Action OnSuccess, Action<string> OnFailed)
		{
			// Copies selected fields into the existing User instead of replacing it, so the
			// locally held Password and OTP survive the refresh.
			this.APIModel.GetProfile ((APIModel.GetProfileResponse response) =>
			{
				 UserData user = response.ResponseData.User;

				this.User.Email = user.Email;
				this.User.Name = user.Name;
				this.User.PhoneNumber = user.PhoneNumber;
				this.User.ProfilePicture = user.ProfilePicture;
				this.User.IsNotificationEnabled = user.IsNotificationEnabled;

				if(!string.IsNullOrEmpty(this.User.ProfilePicture))
				{
					this.StartCoroutine(ExtenssionMethods.GetRemoteTexture(this.User.ProfilePicture,(Texture2D image)=>
					{
						Sprite profileSprite = Sprite.Create(image,new Rect(0f,0f,image.width,image.height),Vector2.zero);
						this.User.ProfileImage = profileSprite;
					}));
				}
				else
				{
					this.User.ProfileImage = defaultPlayer;
				}

				// Re-saves email and password so PlayerPrefs match the refreshed user, including a
				// password just changed locally.
				PlayerPrefs.SetString (Constant.Email, User.Email);
				PlayerPrefs.SetString (Constant.Password, User.Password);

				this.OnUserDataUpdated?.Invoke ();

				OnSuccess?.Invoke ();
			}, (string error) =>
				{
					Debug.LogError (error);

					OnFailed?.Invoke (error);
				});
		}

		public void ChangePassword(UserData cachedUser,Action OnSuccess, Action<string> OnFailed)
		{
			// The current password is whatever User holds from login or the last change; the new
			// one comes from the caller's UserData.
			APIModel.ChangePasswordRequest requestData = new APIModel.ChangePasswordRequest () {
				CurrentPassword = this.User.Password,
				NewPassword = cachedUser.Password,
			};

			this.APIModel.ChangePassword (requestData, (APIModel.ChangePasswordResponse response) =>
				{
					// Set before GetProfile so that its PlayerPrefs write stores the new password.
					this.User.Password = cachedUser.Password;

					this.GetProfile (OnSuccess, OnFailed);

				}, (string error) =>
					{
						Debug.LogError (error);

						OnFailed?.Invoke (error);
					});
		}

		public void DeleteAccountSendOTP(Action OnSuccess, Action<string> OnFailed)
		{
			// The request has no fields; the server presumably identifies the account itself, so
			// the user's OTP is then supplied through SetOTP before DeleteAccount.
			APIModel.DeleteAccountSendOTPRequest requestData = new APIModel.DeleteAccountSendOTPRequest ();

			this.APIModel.DeleteAccountSendOTP (requestData, (APIModel.DeleteAccountSendOTPResponse response) =>
				{
					Debug.Log("Response: " + response.Message);

					OnSuccess?.Invoke ();

				}, (string error) =>
					{
						Debug.LogError (error);

						OnFailed?.Invoke (error);
					});
		}

		public void DeleteAccount(Action OnSuccess, Action<string> OnFailed)
		{
			// Uses the OTP held on User, normally set by SetOTP after DeleteAccountSendOTP.
			APIModel.DeleteAccountRequest requestData = new APIModel.DeleteAccountRequest () {
				OTP = this.User.OTP,
			};

			this.APIModel.DeleteAccount (requestData, (APIModel.DeleteAccountResponse response) =>
				{
					Debug.Log("Response: " + response.Message);

					// Only a stored Google login type triggers the dispatcher logout; ResetUser
					// then deletes that key.
					if(PlayerPrefs.HasKey(Constant.LoginType) && PlayerPrefs.GetInt(Constant.LoginType) == (int)LoginType.Type.Google)
						this.GoogleLoginDispatcher.Logout();

					this.ResetUser();

					OnSuccess?.Invoke ();

				}, (string error) =>
					{
						Debug.LogError (error);

						OnFailed?.Invoke (error);
					});
		}

		public void ResendOTP(Action<string> OnSuccess, Action<string> OnFailed)
		{
			// Unlike UpdateProfileResendOTP, this targets the account email on User, not a pending
			// edit.
			APIModel.ResendOTPRequest requestData = new APIModel.ResendOTPRequest () {
				Email = this.User.Email,
			};

			this.APIModel.ResendOTP (requestData, (APIModel.ResendOTPResponse response) =>
				{
					Debug.Log("Response: " + response.Message);

					OnSuccess?.Invoke (response.Message);

				}, (string error) =>
					{
						Debug.LogError (error);

						OnFailed?.Invoke (error);
					});
		}

		public void LogoutUser(Action<string> OnSuccess, Action<string> OnFailed)
		{
			APIModel.LogoutUserRequest requestData = new APIModel.LogoutUserRequest ();

			// On success the Google session is signed out when the stored login type is Google,
			// then local user data and keys are wiped.
			this.APIModel.LogoutUser (requestData, (APIModel.LogoutUserResponse response) =>
				{
					Debug.Log("Response: " + response.Message);

					if(PlayerPrefs.HasKey(Constant.LoginType) && PlayerPrefs.GetInt(Constant.LoginType) == (int)LoginType.Type.Google)
						this.GoogleLoginDispatcher.Logout();

					this.ResetUser();

					OnSuccess?.Invoke (response.Message);

				}, (string error) =>
					{
						Debug.LogError (error);

						OnFailed?.Invoke (error);
					});
		}

		public void UploadProfilePic(Sprite profilePic,Action<string> OnSuccess, Action<string> OnFailed)
		{
			// A null sprite fails immediately with CHECK_PROFILE_PIC and makes no network call.
			// Otherwise the sprite's texture is sent as JPG bytes, which needs a readable texture;
			// the cropper settings below keep cropped textures readable.
			if(profilePic != null)
				this.APIModel.UploadProfilePic (profilePic.texture.EncodeToJPG (), (APIModel.UploadProfilePicResponse response) =>
				{
					Debug.Log("Response: " + response.Message);

					OnSuccess?.Invoke (response.ResponseData.Upload.Url);

				}, (string error) =>
					{
						Debug.LogError (error);

						OnFailed?.Invoke (error);
					});
			else
				OnFailed?.Invoke (Constant.CHECK_PROFILE_PIC);
		}

		/// <summary>
		/// Hands out the live User reference, so the caller's changes affect the model.
		/// </summary>
		public void GetUserData(Action<UserData> OnSuccess)
		{
			if(OnSuccess != null)
				OnSuccess (this.User);
		}

		/// <summary>
		/// Each setter changes one field on User in place and then raises OnUserDataUpdated.
		/// </summary>
		public void SetUserEmail(string email)
		{
			User.Email = email;

			OnUserDataUpdated?.Invoke ();
		}

		public void SetUserPassword(string password)
		{
			User.Password = password;

			OnUserDataUpdated?.Invoke ();
		}

		public void SetOTP(string otp)
		{
			User.OTP = otp;

			OnUserDataUpdated?.Invoke ();
		}

		/// <summary>
		/// Overwrites the stored callback, even with null, and the cropper invokes it later. In the
		/// editor a bundled debugAvatar texture stands in for a picked file. Elsewhere a
		/// single-file image panel opens, and cancelling it leaves the callback uncalled.
		/// </summary>
		public void ChooseProfileImage(bool isPictureTakeFromCamera = false,Action<Sprite> OnChooseProfileImage = null)
		{
			this.OnChooseProfileImage = OnChooseProfileImage;
			
			if (Application.isEditor)
			{
				CropAvatar(Resources.Load<Texture2D>("debugAvatar"));
			} else
			{
				var extensions = new [] {
					new SFB.ExtensionFilter("Image Files", "png", "jpg", "jpeg" ),
				};

				var paths = SFB.StandaloneFileBrowser.OpenFilePanel("Title", "", extensions, false);

				if (paths.Length > 0)
				{
					// The chosen path becomes a file URI so WWW can load it.
					StartCoroutine(OutputRoutine(new System.Uri(paths[0]).AbsoluteUri));
				}	
			}
		}

		private void TakePictureFromCamera()
		{
			// A null path is ignored; otherwise the image goes through OnProfilePictureSelected to
			// the cropper.
			NativeCamera.TakePicture((string path) =>
			{
				if (path != null)
					OnProfilePictureSelected(path);
			}, 1024, true, NativeCamera.PreferredCamera.Front);
		}

		private void TakePictureFromGallery()
		{
			// Same route as the camera: a non-null path is loaded and cropped.
			NativeGallery.GetImageFromGallery((string path) =>
			{
				if (path != null)
					OnProfilePictureSelected(path);
			}, "", "image/*");
		}

		private IEnumerator OutputRoutine(string url)
		{
			using (var loader = new WWW(url))
			{
				// Waits until the download completes; the using block disposes the loader only
				// after CropAvatar has read its texture.
				yield return loader;

				CropAvatar(loader.texture);
			}
		}

		private void CropAvatar(Texture2D image)
		{
			Debug.Log(string.Format("Cropping Image size of: {0}:{1}", image.width, image.height));
			// Minimum and maximum aspect ratios of 1 force a square selection. A false result,
			// such as a cancelled crop, produces no sprite and no callback.
			ImageCropper.Instance.Show(image, 
				(result, originalImage, croppedImage) => 
				{
					Debug.Log("RESULTS = " + result);
					
					if(result)
					{
						Sprite sprite = Sprite.Create(croppedImage,new Rect(0,0, croppedImage.width, croppedImage.height),Vector2.zero);
						OnChooseProfileImage?.Invoke(sprite);
					}
				}, 

				new ImageCropper.Settings()
				{
					ovalSelection = false,
					autoZoomEnabled = false,
					imageBackground = Color.clear,
					selectionMinAspectRatio = 1,
					selectionMaxAspectRatio = 1,
					markTextureNonReadable = false
				}, 

				null);
		}

		private void OnProfilePictureSelected(string imagePath)
		{
			// Loads the file capped at 1024 pixels on a side, matching the camera request size.
			Texture2D file = NativeCamera.LoadImageAtPath (imagePath, 1024, false, false, false);
			CropAvatar (file);
		}

		/// <summary>
		/// Replaces User with an empty instance and deletes the five login keys, which covers both
		/// email and social sign-ins.
		/// </summary>
		private void ResetUser()
		{
			this.User = null;
			this.User = new UserData ();

			PlayerPrefs.DeleteKey(Constant.LoginType);
			PlayerPrefs.DeleteKey (Constant.Email);
			PlayerPrefs.DeleteKey (Constant.Password);
			PlayerPrefs.DeleteKey (Constant.SOCIALID);
			PlayerPrefs.DeleteKey (Constant.Name);
		}

		public void AppleLogin(Action OnSuccess, Action<string> OnFailed)
		{
			// Runs in two stages: the dispatcher supplies id, email and name, then the backend
			// social login is called with SocialType 2. No password is kept, and the social id is
			// persisted instead.
			AppleLoginDispatcher.AppleLogin(
				(string socialId,string email, string name) =>
				{
					APIModel.SocialLoginRequest requestData = new APIModel.SocialLoginRequest () {
						SocialId = socialId,
						SocialType = 2,
						Email = email,
						Name = name,
						FirebaseToken = this.PushNotificationModel.FirebaseToken,
						DeviceId = SystemInfo.deviceUniqueIdentifier,
						Platform = Constant.Platform,
					};

					this.APIModel.SocialLogin (requestData, (APIModel.SocialLoginResponse response) =>
					{
						this.User = response.ResponseData.User;

						if(!string.IsNullOrEmpty(this.User.ProfilePicture))
						{
							this.StartCoroutine(ExtenssionMethods.GetRemoteTexture(this.User.ProfilePicture,(Texture2D image)=>
							{
								Sprite profileSprite = Sprite.Create(image,new Rect(0f,0f,image.width,image.height),Vector2.zero);
								this.User.ProfileImage = profileSprite;
							}));
						}
						else
						{
							this.User.ProfileImage = defaultPlayer;
						}

						PlayerPrefs.SetInt(Constant.LoginType,(int)LoginType.Type.Apple);
						PlayerPrefs.SetString (Constant.Email, User.Email);
						PlayerPrefs.SetString (Constant.SOCIALID, socialId);
						PlayerPrefs.SetString (Constant.Name, User.Name);

						OnSuccess?.Invoke ();
					}, (string error) =>
					{
						// Unlike LoginUser, a failed social login leaves User and PlayerPrefs
						// untouched.
						OnFailed?.Invoke (error);
					});

				},
				(string error) =>
				{
					OnFailed?.Invoke (error);
				});
		}

		public void GoogleLogin(Action OnSuccess, Action<string> OnFailed)
		{
			// Same flow as AppleLogin but with SocialType 1, and it uses the picture URL returned
			// by the dispatcher rather than the server's.
			this.GoogleLoginDispatcher.GoogleLogin(
				(string socialId,string email, string profilePicUrl, string name) =>
				{
					APIModel.SocialLoginRequest requestData = new APIModel.SocialLoginRequest () {
						SocialId = socialId,
						SocialType = 1,
						Email = email,
						Name = name,
						FirebaseToken = this.PushNotificationModel.FirebaseToken,
						DeviceId = SystemInfo.deviceUniqueIdentifier,
						Platform = Constant.Platform,
					};

					this.APIModel.SocialLogin (requestData, (APIModel.SocialLoginResponse response) =>
					{
						this.User = response.ResponseData.User;

						if(!string.IsNullOrEmpty(profilePicUrl))
						{
							this.StartCoroutine(ExtenssionMethods.GetRemoteTexture(profilePicUrl,(Texture2D image)=>
							{
								Sprite profileSprite = Sprite.Create(image,new Rect(0f,0f,image.width,image.height),Vector2.zero);
								// ProfilePicture is written only once the download succeeds, so
								// until then User keeps the server's value.
								this.User.ProfilePicture = profilePicUrl;
								this.User.ProfileImage = profileSprite;
							}));
							
						}
						else
						{
							this.User.ProfileImage = defaultPlayer;
						}

						PlayerPrefs.SetInt(Constant.LoginType,(int)LoginType.Type.Google);
						PlayerPrefs.SetString (Constant.Email, User.Email);
						PlayerPrefs.SetString (Constant.SOCIALID, socialId);
						PlayerPrefs.SetString (Constant.Name, User.Name);

						OnSuccess?.Invoke ();
					}, (string error) =>
					{
						OnFailed?.Invoke (error);
					});

				},
				(string error) =>
				{
					OnFailed?.Invoke (error);
				});
		}
	}
}
