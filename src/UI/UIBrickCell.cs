/*
 * Fills one list cell from a BrickData item: texts, reaction counts, occasion icon, a privacy
 * toggle and an asynchronously loaded thumbnail. Its button handlers raise events carrying the
 * brick's Id so the owner of the cell can act on it. ResetCell blanks the texts and picture so the
 * cell can be reused.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WOK.Controllers;
using WOK.Data;

namespace WOK.UI
{
    public class UIBrickCell : MonoBehaviour, IListCell
    {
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

        [SerializeField] private UIReactionPopup uiReactionPopup;

        [Header("Buttons")]
        [SerializeField] private GameObject viewOnWallButton;
        [SerializeField] private GameObject reportButton;
        [SerializeField] private GameObject likeEmojiButton;
        [SerializeField] private GameObject cheerEmojiButton;
        [SerializeField] private GameObject loveEmojiButton;

        private BrickData itemData;

        public Action<string> OnViewOnWallClicked;
        public Action<string> OnReportClicked;
        public Action<string> OnLikeClicked;
        public Action<string> OnCheerClicked;
        public Action<string> OnLoveClicked;
        public Action<bool> OnVisibilityToggleChanged;

        public void Init(
            object data
        )
        {
            // Convert and store the incoming data as BrickData
            itemData = (BrickData)data;

            // Set the Brick ID text with formatted HTML
            brickIdText.text = "<color=#CA387D>Ping </color><color=#717171>#" + itemData.Code + "</color>";

            // Set the sender's name
            sendByNameText.text = itemData.SenderName;

            // Set the recipient's name
            sendToNameText.text = itemData.ReceiverName;

            // Set the occasion description
            ocassionText.text = itemData.Occasion;
            // Rich-text tags make the label bold and sized ahead of the message.
            messageText.text = "<b><size=36>Message :</size></b> " + itemData.Message;

            // Likes, cheers and loves map onto the like, smiley and love count texts respectively.
            likeCountText.text = itemData.TotalLikes.ToString();
            smileyCountText.text = itemData.TotalCheers.ToString();
            loveCountText.text = itemData.TotalLoves.ToString();

            // Set the occasion image/icon
            occasionPic.sprite = itemData.OccasionImage;

            // The toggle reflects IsPrivate and is shown only to the brick's owner.
            isApprovedToggle.isOn = itemData.IsPrivate;
            isApprovedToggle.gameObject.SetActive(itemData.IsOwner);

            // Request the thumbnail image and update if available
            ThumbnailsController.Instance.GetThumbnailImage(
                itemData.Image,
                (Texture2D image) =>
                {
                    // The thumbnail may arrive after Init returns. A null texture falls back to
                    // the default picture.
                    if (image != null)
                    {
                        // The sprite covers the whole texture, with its pivot at the bottom-left
                        // corner.
                        Sprite brickSprite = Sprite.Create(
                            image,
                            new Rect(0f, 0f, image.width, image.height),
                            Vector2.zero
                        );
                        brickPic.sprite = brickSprite;
                    }
                    else
                    {
                        brickPic.sprite = defaultbrickPic;
                    }
                }
            );

            // The five action buttons are shown only for approved bricks.
            bool isActive = itemData.IsApproved;
            viewOnWallButton.SetActive(isActive);
            reportButton.SetActive(isActive);
            likeEmojiButton.SetActive(isActive);
            loveEmojiButton.SetActive(isActive);
            cheerEmojiButton.SetActive(isActive);

            uiReactionPopup.Init();
        }

        public Type GetDataType()
        {
            return typeof(BrickData);
        }

        #region Button Functions

        public void ViewOnWallButtonTapped()
        {
            OnViewOnWallClicked?.Invoke(itemData.Id);
        }

        public void ReportButtonTapped()
        {
            OnReportClicked?.Invoke(itemData.Id);
        }

        public void LikeButtonTapped()
        {
            OnLikeClicked?.Invoke(itemData.Id);
        }

        public void CheerButtonTapped()
        {
            OnCheerClicked?.Invoke(itemData.Id);
        }

        public void LoveButtonTapped()
        {
            OnLoveClicked?.Invoke(itemData.Id);
        }

        public void VisibilityToggleChanged()
        {
            // This passes the toggle's current value, which Init sets from IsPrivate.
            OnVisibilityToggleChanged.Invoke(isApprovedToggle.isOn);
        }

        #endregion Button Functions

        /// <summary>
        /// Only the texts and the brick picture are cleared. The occasion icon, toggle and buttons
        /// keep their values until the next Init sets them.
        /// </summary>
        public void ResetCell()
        {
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
    }
}
