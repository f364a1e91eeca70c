/*
 * Holds the draft of one outgoing brick while the user fills it in, then has its message moderated
 * and posts it through APIModel. InitSendPing must run first: it builds the SendBrick draft, and
 * every setter, image picker and API call reads or writes that draft, so using them before init or
 * after EndSendPing hits a null draft. Each setter raises OnSendPingDataUpdated; occasion,
 * animation and time zone text is turned into ids or names by BricksModel. A gallery image is
 * stored as it comes, while a file, editor or camera image first passes through a fixed 2:1 crop
 * before it lands on the draft and reaches the OnChoosePingImage callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using SFB;
using TMPro;
using UnityEngine;
using UnityEngine.iOS;
using WOK.Data;

namespace WOK.Models
{
    public class SendBrickModel : MonoBehaviour, IModel
    {
        public System.Action OnInitialized { get; set; }
        public System.Action OnSendPingDataUpdated { get; set; }
        public System.Action<string, SendPingInfo> OnSendPingDataSuccessfully { get; set; }
        public System.Action OnCompleted { get; set; }
        public APIModel APIModel;
        public BricksModel BricksModel;
        public GalleryModel GalleryModel;

        /// <summary>
        /// The brick being composed; null until InitSendPing and again after EndSendPing.
        /// </summary>
        private SendBrick SendPing;
        /// <summary>
        /// The brick record fetched at init; only its Id is copied into the draft.
        /// </summary>
        private Brick SendBrickData;
        
        /// <summary>
        /// Replaced on every ChoosePingImage call, so only the latest caller receives the chosen
        /// sprite.
        /// </summary>
        public System.Action<Sprite> OnChoosePingImage;

        #region Default Functions

        /// <summary>
        /// Completes at once; OnInitFailed is never called.
        /// </summary>
        public void Init(Action<IModel> OnInitCompleted, Action<IModel, string> OnInitFailed)
        {
            OnInitCompleted?.Invoke(this);
        }

        #endregion

        #region API Call

        /// <summary>
        /// Only the draft message is sent. OnFailed receives the server's message when the text is
        /// not allowed, and the transport error otherwise, so a caller cannot tell the two cases
        /// apart.
        /// </summary>
        public void CheckModerateContent(Action OnSuccess, Action<string> OnFailed)
        {
            var param = new APIModel.CheckModerateContentRequest()
            {
                Message = this.SendPing.Message
            };

            this.APIModel.CheckModerateContent(param, delegate(APIModel.CheckModerateContentResponse response)
            {
                if (response.ResponseData.IsAllowed)
                {
                    OnSuccess?.Invoke();
                }
                else
                {
                    OnFailed?.Invoke(response.Message);
                }
            }, delegate(string error)
            {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            });
        }

        /// <summary>
        /// Copies every draft field into the request. The image is encoded twice as JPEG, quality
        /// 100 for the full image and 35 for the thumbnail; with no image the null-conditional
        /// leaves both null instead of throwing.
        /// </summary>
        public void SendBrick(Action<SendPingInfo> OnSuccess, Action<string> OnFailed)
        {
            var param = new APIModel.SendPingRequest()
            {
                Id = this.SendPing.Id,
                FirstName = this.SendPing.FirstName,
                LastName = this.SendPing.LastName,
                Email = this.SendPing.Email,
                DeliveryMethod = this.SendPing.DeliveryMethod,
                PhoneNo = this.SendPing.PhoneNo,
                Message = this.SendPing.Message,
                ScheduleDate = this.SendPing.ScheduleDate,
                TimeZone = this.SendPing.TimeZone,
                CategoryId = this.SendPing.CategoryId,
                AnimationId = this.SendPing.AnimationId,
                ReceiverId = this.SendPing.ReceiverId,
                FullImage = this.SendPing.PingImage?.texture.EncodeToJPG(100),
                ThumbnailImage = this.SendPing.PingImage?.texture.EncodeToJPG(35)
            };

            Debug.Log("Send Ping Request : " + JsonUtility.ToJson(param));

            this.APIModel.SendPing(param, delegate(APIModel.SendPingResponse response)
            {
                Debug.Log("Response: " + response.Message);

                // The ping is sent whether or not the lists then refresh.
                this.BricksModel.UpdateBricksData(() => { OnSuccess?.Invoke(response.ResponseData.sendPingInfo); }, (error) => { OnSuccess?.Invoke(response.ResponseData.sendPingInfo); });
                // This event does not wait for the refresh above, so whether it runs before or
                // after OnSuccess depends on when UpdateBricksData calls back.
                OnSendPingDataSuccessfully?.Invoke(response.Message, response.ResponseData.sendPingInfo);
            }, delegate(string error)
            {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            });
        }

        #endregion

        #region Custom Functions =================================

        #region Setter Functions

        /// <summary>
        /// A new draft is built only when none exists, so a second call with a different id keeps
        /// the old draft until EndSendPing clears it. OnSuccess and then OnInitialized fire in both
        /// cases.
        /// </summary>
        public void InitSendPing(System.Action OnSuccess,string id = "")
        {
            if (this.SendPing == null)
            {
                this.SendBrickData = this.BricksModel.GetSendBrickData(id);
                // The draft's id comes from the fetched brick, not directly from the argument.
                this.SendPing = new SendBrick(this.SendBrickData.Id);
                
            }
            OnSuccess?.Invoke();
            this.OnInitialized?.Invoke();
        }

        public void SetFirstName(string firstName)
        {
            this.SendPing.FirstName = firstName;
            this.OnSendPingDataUpdated?.Invoke();
        }

        public void SetLastName(string lastName)
        {
            this.SendPing.LastName = lastName;
            this.OnSendPingDataUpdated?.Invoke();
        }

        public void SetPhoneNumber(string phoneNumber)
        {
            this.SendPing.PhoneNo = phoneNumber;
            this.OnSendPingDataUpdated?.Invoke();
        }

        public void SetEmailAddress(string email)
        {
            this.SendPing.Email = email;
            this.OnSendPingDataUpdated?.Invoke();
        }

        public void SetDeliveryBy(string delivery)
        {
            this.SendPing.DeliveryMethod = delivery;
            this.OnSendPingDataUpdated?.Invoke();
        }

        public void SetOccasion(string occasion)
        {
            // Stores the id BricksModel maps the displayed occasion name to, not the name itself.
            this.SendPing.CategoryId = this.BricksModel.GetOccasionsId(occasion);
            this.OnSendPingDataUpdated?.Invoke();
        }

        public void SetAnimation(string animation)
        {
            this.SendPing.AnimationId = this.BricksModel.GetAnimationId(animation);
            this.OnSendPingDataUpdated?.Invoke();
        }
        
        /// <summary>
        /// Reverse lookup of the stored animation id back to its display name.
        /// </summary>
        public string GetAnimation()
        {
            return this.BricksModel.GetAnimationName(this.SendPing.AnimationId);
        }

        /// <summary>
        /// The timestamp is stored unchanged; the time zone text is first mapped by BricksModel to
        /// the name the request carries.
        /// </summary>
        public void SetSchedule(long dateTime, string timezone)
        {
            this.SendPing.ScheduleDate = dateTime;
            this.SendPing.TimeZone = this.BricksModel.GetTimeZoneName(timezone);
            this.OnSendPingDataUpdated?.Invoke();
        }

        public void SetPersonalMessage(string message)
        {
            this.SendPing.Message = message;
            this.OnSendPingDataUpdated?.Invoke();
        }

        public void SetReceiverId(string id)
        {
            this.SendPing.ReceiverId = id;
            this.OnSendPingDataUpdated?.Invoke();
        }

        /// <summary>
        /// Clearing the draft lets the next InitSendPing build a fresh one; every other member
        /// needs that re-init first.
        /// </summary>
        public void EndSendPing()
        {
            this.SendPing = null;
            this.OnCompleted?.Invoke();
        }

        #endregion

        #region Image Setter

        /// <summary>
        /// "Gallery" opens GalleryModel; any other value opens a file picker, or in the editor
        /// crops the debugAvatar resource straight away. Only the first picked path is used, and a
        /// cancelled picker leaves the draft and callback untouched.
        /// </summary>
        public void ChoosePingImage(string type, Action<Sprite> OnChoosePingImage = null)
        {
            this.OnChoosePingImage = OnChoosePingImage;

            if (type == "Gallery")
            {
                this.TakePictureFromGallery();
            }
            else
            {
                if (Application.isEditor)
                {
                    this.CropAvatar(Resources.Load<Texture2D>("debugAvatar"));
                    return;
                }
                ExtensionFilter[] extensions = new[] { new SFB.ExtensionFilter("Image Files", "png", "jpg", "jpeg" ) };
                var paths = SFB.StandaloneFileBrowser.OpenFilePanel("Title", "", extensions, false);
                // AbsoluteUri turns the local path into a file URI that WWW can load.
                if (paths.Length > 0) 
                    StartCoroutine(OutputRoutine(new System.Uri(paths[0]).AbsoluteUri));
            }
        }

        /// <summary>
        /// Front camera, image at most 1024 pixels; a null path means the user cancelled and is
        /// ignored.
        /// </summary>
        private void TakePictureFromCamera()
        {
            NativeCamera.TakePicture(delegate(string path)
            {
                if (path != null)
                {
                    this.OnPingPictureSelected(path);
                }
            }, 1024, true, NativeCamera.PreferredCamera.Front);
        }

        private void TakePictureFromPhotos()
        {
            NativeGallery.GetImageFromGallery(delegate (string path)
            {
                if (path != null)
                {
                    this.OnPingPictureSelected(path);
                }
            }, "", "image/*");
        }

        private void TakePictureFromGallery()
        {
            // The gallery image is wrapped whole in a sprite with a bottom-left pivot and skips
            // the crop step.
            this.GalleryModel.OpenGallery((image) =>
            {
                var returnImage = Sprite.Create(image, new Rect(0, 0, image.width, image.height),Vector2.zero);
                this.SendPing.PingImage = returnImage;
                this.OnChoosePingImage?.Invoke(returnImage);
            });
        }

        /// <summary>
        /// Runs as a coroutine on this component, so it stops if the object is deactivated or
        /// destroyed before the load finishes.
        /// </summary>
        private IEnumerator OutputRoutine(string url)
        {
            using (var loader = new WWW(url))
            {
                yield return loader;
                this.CropAvatar(loader.texture);
            }
        }

        /// <summary>
        /// Minimum and maximum aspect ratio are both 2, fixing the selection at twice as wide as
        /// tall. markTextureNonReadable stays false so the cropped texture can still be encoded to
        /// JPEG in SendBrick. A cancelled crop leaves the draft's image as it was.
        /// </summary>
        private void CropAvatar(Texture2D image)
        {
            Debug.Log($"Cropping Image size of: {image.width}:{image.height}");
            ImageCropper.Instance.Show(image, (result, originalImage, croppedImage) =>
            {
                Debug.Log("RESULTS = " + result.ToString());
                if (result)
                {
                    var returnImage = Sprite.Create(croppedImage, new Rect(0, 0, croppedImage.width, croppedImage.height),Vector2.zero);
                    this.SendPing.PingImage = returnImage;
                    this.OnChoosePingImage?.Invoke(returnImage);
                }
            }, new ImageCropper.Settings()
            {
                ovalSelection = false,
                autoZoomEnabled = false,
                imageBackground = Color.clear,
                selectionMinAspectRatio = 2f,
                selectionMaxAspectRatio = 2f,
                markTextureNonReadable = false,
            });
        }

        private void OnPingPictureSelected(string imagePath)
        {
            // Loads at most 1024 pixels on a side before cropping.
            Texture2D texture = NativeCamera.LoadImageAtPath(imagePath, 1024, false, false, false);
            this.CropAvatar(texture);
        }

        #endregion

        #endregion
    }
}
