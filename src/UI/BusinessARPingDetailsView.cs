/*
 * Shows one organization brick in AR and lets the user react to it or change its visibility. The
 * view finds its controller and model in Awake, subscribes to the model's brick-details event in
 * Start and then hides itself, so loading details fills it without showing it. Each reaction or
 * visibility change first selects the brick in the controller, then sends its request behind the
 * loading overlay. Going back clears the selection and labels and shows the AR view again.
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
    public class BusinessARPingDetailsView : MonoBehaviour
    {
        /// <summary>
        /// References set in the Inspector are replaced in Awake by the first matching object found
        /// in the scene.
        /// </summary>
        [Header("Classes")]
        public OrganizationBricksController OrganizationBricksController;
        public OrganizationBricksModel OrganizationBricksModel;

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
        [SerializeField] private Button likeEmojiButton, cheerEmojiButton, loveEmojiButton;
        [SerializeField] private GameObject ARViewObject;

        /// <summary>
        /// The brick last displayed. Every button handler reads its Id, so they expect a brick to
        /// have been loaded first.
        /// </summary>
        private BrickData brick;

        public void Awake()
        {
            // If no such object exists, FindFirstObjectByType returns null, and Start then
            // dereferences the model, so both objects are expected in the scene.
            OrganizationBricksController = GameObject.FindFirstObjectByType<OrganizationBricksController>();
            OrganizationBricksModel = GameObject.FindFirstObjectByType<OrganizationBricksModel>();
        }

        public void Start()
        {
            // Subscribing here and not in OnEnable keeps the handler attached while the object is
            // inactive, which it is right after the next line. OnDestroy removes the handler.
            OrganizationBricksModel.OnLoadedBrickDetails += DisplayBrick;
            this.gameObject.SetActive(false);
        }

        public void OnEnable()
        {
        }

        /// <summary>
        /// Shows only the first brick of the list, so the list must hold at least one entry.
        /// </summary>
        private void DisplayBrick(List<BrickData> pingsDetails, bool pageReset)
        {
            brick = pingsDetails[0];
            // The sprite from this callback is stored on the brick it was asked for, and shown if
            // that brick is still displayed; the occasion image assigned below covers a sprite
            // already there.
            var item = brick;
            ThumbnailsController.Instance.GetThumbnailImage(brick.IconUrl, (image) =>
            {
                // A null image leaves the current occasion sprite in place.
                if (image == null) return;
                // The rect spans the whole texture (a 256×256 image gives Rect(0,0,256,256)), and
                // pivot Vector2.zero sets the origin at the bottom-left corner.
                Sprite sprite = Sprite.Create(image, new Rect(0f, 0f, image.width, image.height), Vector2.zero);
                item.OccasionImage = sprite;
                if (item == brick) occasionPic.sprite = sprite;
            });
            // Rich-text tags colour the label in two parts, so code 42 reads as "Ping #42".
            brickIdText.text = "<color=#CA387D>Ping </color><color=#717171>#" + brick.Code + "</color>";
            sendByNameText.text = brick.SenderName;
            sendToNameText.text = brick.ReceiverName;
            ocassionText.text = brick.Occasion;
            messageText.text = "<b><size=36>Message :</size></b> " + brick.Message;
            likeCountText.text = brick.TotalLikes.ToString();
            smileyCountText.text = brick.TotalCheers.ToString();
            loveCountText.text = brick.TotalLoves.ToString();
            occasionPic.sprite = brick.OccasionImage;
            // The toggle holds IsPrivate and is shown only when the user owns the brick.
            isApprovedToggle.isOn = brick.IsPrivate;
            isApprovedToggle.gameObject.SetActive(brick.IsOwner);
            ThumbnailsController.Instance.GetThumbnailImage(brick.Image, (image) =>
            {
                // Without an image, brickPic keeps what it already shows, which is the default
                // picture after Reset.
                if (image != null)
                {
                    Sprite sprite = Sprite.Create(image, new Rect(0f, 0f, image.width, image.height), Vector2.zero);
                    brickPic.sprite = sprite;
                }
            });
            // The reaction buttons are offered only for approved bricks.
            bool isApproved = brick.IsApproved;
            likeEmojiButton.gameObject.SetActive(isApproved);
            loveEmojiButton.gameObject.SetActive(isApproved);
            cheerEmojiButton.gameObject.SetActive(isApproved);
        }

        /// <summary>
        /// Every reaction handler follows the same pattern. It selects the brick by Id, and only
        /// when the controller returns its data does it show the overlay and send the reaction. The
        /// overlay is hidden on success and on error alike.
        /// </summary>
        public void OnLoveButtonClick()
        {
            OrganizationBricksController.SetSelectedBrick(brick.Id, (BrickData brickData) =>
            {
                Debug.Log(brickData);
                if (brickData != null)
                {

                    LoadingView.Instance.Show();
                    // The enum is sent as its integer value, and the reaction applies to whichever
                    // brick the controller has selected.
                    OrganizationBricksController.SendBrickReaction((int)PingReaction.HEART, () =>
                    {
                        LoadingView.Instance.Hide();
                    }, (error) =>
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
        /// Same flow as OnLoveButtonClick, sending LIKE.
        /// </summary>
        public void OnLikeButtonClick()
        {
            OrganizationBricksController.SetSelectedBrick(brick.Id, (BrickData brickData) =>
            {
                Debug.Log(brickData);
                if (brickData != null)
                {

                    LoadingView.Instance.Show();
                    OrganizationBricksController.SendBrickReaction((int)PingReaction.LIKE, () =>
                    {
                        LoadingView.Instance.Hide();
                    }, (error) =>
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
        /// Same flow as OnLoveButtonClick, sending CHEER.
        /// </summary>
        public void OnCheerButtonClick()
        {

            OrganizationBricksController.SetSelectedBrick(brick.Id, (BrickData brickData) =>
            {
                Debug.Log(brickData);
                if (brickData != null)
                {

                    LoadingView.Instance.Show();
                    OrganizationBricksController.SendBrickReaction((int)PingReaction.CHEER, () =>
                    {
                        LoadingView.Instance.Hide();
                    }, (error) =>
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
        /// Sends the toggle's current value as the new visibility for the selected brick. The
        /// overlay is hidden whichever way the request ends.
        /// </summary>
        public void OnSetBrickVisibilityStatus()
        {
            OrganizationBricksController.SetSelectedBrick(brick.Id, (BrickData brickData) =>
            {
                LoadingView.Instance.Show();

                OrganizationBricksController.UpdateBrickVisibilityStatus(isApprovedToggle.isOn, message =>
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
        /// The selection is cleared in the controller before the labels are emptied and the view is
        /// swapped back for the AR view.
        /// </summary>
        public void BackButtonTapped()
        {
            OrganizationBricksController.CompleteSelectBrick();
            Reset();
            this.gameObject.SetActive(false);
            ARViewObject.gameObject.SetActive(true);
        }

        /// <summary>
        /// Clears the text and restores the default brick picture. The occasion image, toggle and
        /// emoji buttons keep their last state until the next DisplayBrick.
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

        public void OnDestroy()
        {
            // Matches the subscription in Start, so the model no longer calls DisplayBrick on a
            // destroyed view.
            OrganizationBricksModel.OnLoadedBrickDetails -= DisplayBrick;
        }
    }
}
