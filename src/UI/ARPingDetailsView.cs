/*
 * Fills a detail panel for one brick whenever BricksModel raises OnLoadedBrickDetails, and lets
 * the viewer react to it, change its visibility or go back to the AR list. Awake finds the
 * controller and model, Start subscribes DisplayBrick and then deactivates the panel, and
 * OnDestroy removes the subscription. DisplayBrick stores the shown brick in a field that every
 * button handler reads later, so those handlers depend on at least one details load having
 * arrived. Each action first makes the brick the controller's selected brick through
 * SetSelectedBrick, then sends its request and covers the screen with the loading view until the
 * request succeeds or fails.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WOK.Controllers;
using WOK.Data;
using WOK.Models;

namespace WOK.UI
{
    public class ARPingDetailsView: MonoBehaviour
    {
        [Header("Classes")]
        public BricksController BricksController;
        public BricksModel BricksModel;
        [Header("UI")] 
        [SerializeField] private TMP_Text brickIdText;
        [SerializeField] private TMP_Text sendByNameText;
        [SerializeField] private TMP_Text sendToNameText;
        [SerializeField] private TMP_Text ocassionText;
        [SerializeField] private TMP_Text messageText;
        [SerializeField] private TMP_Text likeCountText;
        [SerializeField] private TMP_Text smileyCountText;
        [SerializeField] private TMP_Text loveCountText;
        [SerializeField] private Image brickPic;
        [SerializeField] private Sprite defaultbrickPic;
        [SerializeField] private Image occasionPic;
        [SerializeField] private Toggle isApprovedToggle;
        [SerializeField] private Button likeEmojiButton;
        [SerializeField] private Button cheerEmojiButton;
        [SerializeField] private Button loveEmojiButton;
        [SerializeField] private GameObject ARViewObject;
        /// <summary>
        /// Brick currently on screen. The reaction and visibility handlers send its Id, and the
        /// occasion icon callback compares against it to tell whether a newer brick has replaced
        /// it.
        /// </summary>
        private BrickData brick;

        public void Awake()
        {
            BricksController = FindFirstObjectByType<BricksController>();
            BricksModel = FindFirstObjectByType<BricksModel>();
        }

        /// <summary>
        /// The subscription is made before deactivating, and C# events still reach an inactive
        /// object, so detail loads are applied while the panel is hidden and the data is already in
        /// place when it is shown.
        /// </summary>
        public void Start()
        {
            BricksModel.OnLoadedBrickDetails += DisplayBrick;
            this.gameObject.SetActive(false);
        }

        public void OnEnable()
        {
           
        }

        /// <summary>
        /// Only the first element of the list is shown, so an empty list throws here.
        /// </summary>
        private void DisplayBrick(List<BrickData> pingsDetails, bool pageReset)
        {
            this.brick = pingsDetails[0];
            
            // The occasion icon is stored on the brick it was asked for when the thumbnail arrives,
            // and shown if that brick is still the one displayed.
            var item = brick;
            ThumbnailsController.Instance.GetThumbnailImage(brick.IconUrl, (Texture2D image) =>
            {
                Sprite sprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), Vector2.zero);
                item.OccasionImage = sprite;
                if (item == brick)
                    occasionPic.sprite = sprite;
            });
            
            

            brickIdText.text = "<color=#CA387D>Ping </color><color=#717171>#" + brick.Code + "</color>";
            sendByNameText.text = brick.SenderName;
            sendToNameText.text = brick.ReceiverName;
            ocassionText.text = brick.Occasion;
            

            messageText.text = "<b><size=36>Message :</size></b> " + brick.Message;
            
            likeCountText.text = brick.TotalLikes.ToString();
            smileyCountText.text = brick.TotalCheers.ToString();
            loveCountText.text = brick.TotalLoves.ToString();

            // Uses whatever sprite the brick holds at this moment; the icon callback above sets it
            // when it arrives later.
            occasionPic.sprite = brick.OccasionImage;
            
            // The toggle shows IsPrivate and is visible only to the brick's owner, so only owners
            // can reach OnSetBrickVisibilityStatus through it.
            isApprovedToggle.isOn = brick.IsPrivate;
            isApprovedToggle.gameObject.SetActive(brick.IsOwner);
            
            // The main picture changes only when a texture comes back. On null, the previous
            // sprite stays, or the default one that Reset restored.
            ThumbnailsController.Instance.GetThumbnailImage(brick.Image, (Texture2D image) =>
            {
                if (image != null)
                {
                    Sprite sprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), Vector2.zero);
                    brickPic.sprite = sprite;
                }
              
            });
            
            // Reaction buttons appear only when IsApproved is true, so reactions can be sent only
            // for approved bricks.
            bool isApproved = brick.IsApproved;
            likeEmojiButton.gameObject.SetActive(isApproved);
            loveEmojiButton.gameObject.SetActive(isApproved);
            cheerEmojiButton.gameObject.SetActive(isApproved);
        }


        /// <summary>
        /// Like the other two reaction handlers, this needs brick to have been set by DisplayBrick,
        /// because its Id is read before any call. The reaction is sent only if the selection
        /// returns data, and PingReaction.HEART is cast to int for the controller.
        /// </summary>
        public void OnLoveButtonClick()
        {  
            BricksController.SetSelectedBrick(brick.Id, (BrickData brickData) =>
            {
                Debug.Log(brickData);
                if (brickData != null)
                {
                    LoadingView.Instance.Show();
                    
                    BricksController.SendBrickReaction((int)PingReaction.HEART, () =>
                    {
                        LoadingView.Instance.Hide();
                    },(string error) =>
                    {
                        LoadingView.Instance.Hide();
                    });
  
                }
                else
                {
                    Debug.Log("Selected Brick Data is null");
                }
            });
        }

        /// <summary>
        /// Same flow as the heart reaction, sending PingReaction.LIKE.
        /// </summary>
        public void OnLikeButtonClick()
        {  
           
            
            BricksController.SetSelectedBrick(brick.Id, (BrickData brickData) =>
            {
                Debug.Log(brickData);
                if (brickData != null)
                {
                    LoadingView.Instance.Show();
                    
                    BricksController.SendBrickReaction((int)PingReaction.LIKE, () =>
                    {
                        LoadingView.Instance.Hide();
                    },(string error) =>
                    {
                        LoadingView.Instance.Hide();
                    });
  
                }
                else
                {
                    Debug.Log("Selected Brick Data is null");
                }
            });
        }
        
        /// <summary>
        /// Same flow again with PingReaction.CHEER. This reaction's count is the one written to
        /// smileyCountText.
        /// </summary>
        public void OnCheerButtonClick()
        {  
            BricksController.SetSelectedBrick(brick.Id, (BrickData brickData) =>
            {
                Debug.Log(brickData);
                if (brickData != null)
                {
                    LoadingView.Instance.Show();
                    
                    BricksController.SendBrickReaction((int)PingReaction.CHEER, () =>
                    {
                        LoadingView.Instance.Hide();
                    },(string error) =>
                    {
                        LoadingView.Instance.Hide();
                    });
  
                }
                else
                {
                    Debug.Log("Selected Brick Data is null");
                }
            });
        }

        /// <summary>
        /// Sends the toggle's current isOn as the new visibility once the brick is selected. The
        /// brickData from that selection is kept so the toggle can be restored if the update fails.
        /// </summary>
        public void OnSetBrickVisibilityStatus()
        {
            BricksController.SetSelectedBrick(brick.Id, (BrickData brickData) =>
            {
                LoadingView.Instance.Show();

                BricksController.UpdateBrickVisibilityStatus(isApprovedToggle.isOn, message =>
                {
                    LoadingView.Instance.Hide();
                }, error =>
                {
                    LoadingView.Instance.Hide();
                    // The brick keeps its visibility, so the toggle shows it again without sending
                    // another update. Alerts are held back in AR.
                    isApprovedToggle.SetIsOnWithoutNotify(brickData.IsPrivate);
                });
            });
        }
        
        /// <summary>
        /// Clears the controller's selection, wipes the panel, and only then swaps back to the AR
        /// list object.
        /// </summary>
        public void BackButtonTapped()
        {
            BricksController.CompleteSelectBrick();
            
            Reset();
            
            this.gameObject.SetActive(false);
            ARViewObject.gameObject.SetActive(true);
        }

        /// <summary>
        /// Restoring defaultbrickPic keeps the next brick from showing the previous picture before
        /// its own thumbnail arrives. The occasion icon and the toggle are not touched here.
        /// </summary>
        public void Reset()
        {
            brickIdText.text = string.Empty;
            brickIdText.text = string.Empty;
            sendByNameText.text = string.Empty;
            sendToNameText.text = string.Empty;
            ocassionText.text = string.Empty;
            messageText.text = string.Empty;
            likeCountText.text = string.Empty;
            smileyCountText.text = string.Empty;
            loveCountText.text = string.Empty;
            brickPic.sprite = defaultbrickPic;
        }

        /// <summary>
        /// Without this, the model would keep calling DisplayBrick on a destroyed view.
        /// </summary>
        public void OnDestroy()
        {
            BricksModel.OnLoadedBrickDetails -= DisplayBrick;
        }
    }
}
