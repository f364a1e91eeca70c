/*
 * Composes one brick for several organization receivers. InitSendPing always starts a fresh draft
 * and empties the receiver list; the setters fill name, email, message, occasion and animation;
 * AddToReceiverList copies the draft's current name and email into a new receiver; SetReceiverId
 * writes the list as JSON into the draft's ReceiverId; and SendBrick posts it. The required order
 * is therefore init, add each receiver, set the receiver id, then send, because SendBrick reads
 * only the JSON snapshot. Occasion ids come from OrganizationBricksModel and animation ids from
 * BricksModel. Image selection follows the same gallery, file and crop path as the single-brick
 * model, with the gallery scoped to the draft's id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using SFB;
using TMPro;
using UnityEngine;
using UnityEngine.iOS;
using UnityEngine.UI;
using WOK.Data;
using Action = System.Action;

namespace WOK.Models
{
    public class SendOrganizationBrickModel : MonoBehaviour, IModel
    {
        public System.Action OnInitialized { get; set; }
        public System.Action<List<ReceiverData>> OnUpdateReceiverList { get; set; }
        public System.Action OnSendPingDataUpdated { get; set; }
        public System.Action<string, SendPingInfo> OnSendPingDataSuccessfully { get; set; }
        public System.Action OnCompleted { get; set; }
        public APIModel APIModel;
        public OrganizationBricksModel OrganizationBricksModel;
        public BricksModel BricksModel;
        public GalleryModel GalleryModel;
        
        /// <summary>
        /// The brick being composed; null before InitSendPing and after EndSendPing.
        /// </summary>
        private SendBrick SendPing;
        /// <summary>
        /// Kept unique by email address; emptied by InitSendPing, but not by EndSendPing.
        /// </summary>
        private List<ReceiverData> Receivers = new List<ReceiverData>();

        public System.Action<Sprite> OnChoosePingImage;

        /// <summary>
        /// True once at least one receiver has been added.
        /// </summary>
        public bool IsReceiversExists
        {
            get { return this.Receivers.Count > 0; }
        }

        #region Default Functions

        public void Init(Action<IModel> OnInitCompleted, Action<IModel, string> OnInitFailed)
        {
            OnInitCompleted?.Invoke(this);
        }

        #endregion

        #region API Calls

        /// <summary>
        /// Checks only the draft message; a disallowed message and a transport error both reach
        /// OnFailed.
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
        /// Sends the label id, the receiver JSON, the message, category, animation and a quality
        /// 100 JPEG. Draft name, email and schedule are not part of this request, and the response
        /// content is ignored.
        /// </summary>
        public void SendBrick(Action OnSuccess, Action<string> OnFailed)
        {
            var param = new APIModel.SendOrganizationPingRequest()
            {
                LableId = this.SendPing.Id,
                Recipients = this.SendPing.ReceiverId,
                Message = this.SendPing.Message,
                CategoryId = this.SendPing.CategoryId,
                AnimationId = this.SendPing.AnimationId,
                FullImage = this.SendPing.PingImage?.texture.EncodeToJPG(100)
            };

            Debug.Log("Send Ping Request : " + JsonUtility.ToJson(param));

            this.APIModel.SendOrganizationPing(param, delegate(APIModel.SendOrganizationPingResponse response)
            {
                OnSuccess?.Invoke();
            }, delegate(string error)
            {
                Debug.LogError(error);
                OnFailed?.Invoke(error);
            });
        }

        #endregion

        #region Custom Functions

        #region Setter Functions

        /// <summary>
        /// Unlike the single-brick model, this always replaces the draft and uses the given id
        /// directly as its id.
        /// </summary>
        public void InitSendPing(string id, System.Action OnSuccess)
        {
            this.Receivers.Clear();
            this.SendPing = new SendBrick(id);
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

        public void SetEmailAddress(string email)
        {
            this.SendPing.Email = email;
            this.OnSendPingDataUpdated?.Invoke();
        }

        public void SetOccasion(string occasion)
        {
            this.SendPing.CategoryId = this.OrganizationBricksModel.GetOccasionsId(occasion);
            this.OnSendPingDataUpdated?.Invoke();
        }

        public void SetAnimation(string animation)
        {
            this.SendPing.AnimationId = this.BricksModel.GetAnimationId(animation);
            this.OnSendPingDataUpdated?.Invoke();
        }

        public string GetAnimation()
        {
            return this.BricksModel.GetAnimationName(this.SendPing.AnimationId);
        }

        public void SetPersonalMessage(string message)
        {
            this.SendPing.Message = message;
            this.OnSendPingDataUpdated?.Invoke();
        }

        public void AddToReceiverList(Action OnSuccess, Action<string> OnFailed)
        {
            if (this.Receivers.Exists(x => x.EmailAddress == this.SendPing.Email))
            {
                OnFailed?.Invoke("You can not use same email address");
            }
            else
            {
                var receiver = new ReceiverData();
                receiver.FirstName = this.SendPing.FirstName;
                receiver.LastName = this.SendPing.LastName;
                receiver.EmailAddress = this.SendPing.Email;
                this.Receivers.Add(receiver);
                
                // Listeners receive the live list rather than a copy.
                this.OnUpdateReceiverList?.Invoke(this.Receivers);
                OnSuccess?.Invoke();
            }
        }

        /// <summary>
        /// Matches by email rather than by reference, so any object with the same address removes
        /// the stored entry. The update event fires even when nothing was removed.
        /// </summary>
        public void RemoveToReceiverList(ReceiverData receiverData)
        {
            var receiver = this.Receivers.Find(x => x.EmailAddress == receiverData.EmailAddress);
            if (receiver != null)
            {
                this.Receivers.Remove(receiver);
            }

            this.OnUpdateReceiverList?.Invoke(this.Receivers);
        }

        /// <summary>
        /// Takes a snapshot: an empty list becomes "[]", and later list changes are not reflected
        /// until this is called again.
        /// </summary>
        public void SetReceiverId(Action OnSuccess)
        {
            var json = JsonConvert.SerializeObject(this.Receivers);
            this.SendPing.ReceiverId = json;
            OnSuccess?.Invoke();
        }
        
        public void EndSendPing()
        {
            this.SendPing = null;
            this.OnCompleted?.Invoke();
        }

        #endregion

        #region Image Setter

        /// <summary>
        /// "Gallery" opens the organization gallery; otherwise the editor crops debugAvatar, and
        /// builds open a file picker whose first path is loaded and cropped.
        /// </summary>
        public void ChoosePingImage(string type, System.Action<UnityEngine.Sprite> OnChoosePingImage = null)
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
                var paths = StandaloneFileBrowser.OpenFilePanel("Title", "", new[] { new ExtensionFilter("Image Files", "png", "jpg", "jpeg") }, false);
                if (paths.Length > 0)
                    StartCoroutine(OutputRoutine(new System.Uri(paths[0]).AbsoluteUri));
            }
        }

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
            // The gallery is opened for the draft's id, so the draft must exist before this runs.
            this.GalleryModel.OpenOrganizationGallery(this.SendPing.Id,(image) =>
            {
                var returnImage = Sprite.Create(image, new Rect(0, 0, image.width, image.height),Vector2.zero);
                this.SendPing.PingImage = returnImage;
                this.OnChoosePingImage?.Invoke(returnImage);
            });
        }
        
        private System.Collections.IEnumerator OutputRoutine(string url)
        {
            // Stops with the component if the object is deactivated or destroyed before loading
            // ends.
            using (var loader = new WWW(url))
            {
                yield return loader;
                this.CropAvatar(loader.texture);
            }
        }

        /// <summary>
        /// Fixed 2:1 selection; the result stays readable so SendBrick can encode it. Cancelling
        /// leaves the current image unchanged.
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
