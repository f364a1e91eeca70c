/*
 * Shows one brick's details as a cell in a fancy grid view and passes its button actions to the
 * shared context. The grid calls Initialize to wire the buttons and UpdateContent whenever the
 * cell is handed a brick. The button listeners read itemData only when clicked, so they act on
 * whichever brick is shown at that moment. DisplayItem fills the texts, fetches the occasion icon
 * and the brick image through ThumbnailsController, and shows or hides controls by ownership and
 * approval. UpdatePosition shifts the cell along z according to its place in the scroll.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using WOK.Controllers;
using WOK.Data;

namespace WOK.UI
{
    public class UIBrickDetailsCell : FancyGridViewCell<BrickData, BrickDetailsContext>
    {
        /// <summary>
        /// Brick currently shown. UpdateContent replaces it, every button listener reads it, and
        /// the image callbacks compare against it to detect that the cell was reused.
        /// </summary>
        private BrickData itemData;

        [Header("UI")]
        [SerializeField]
        private TMP_Text brickIdText;
        [SerializeField]
        private TMP_Text sendByNameText;
        [SerializeField]
        private TMP_Text sendToNameText;
        [SerializeField]
        private TMP_Text ocassionText;
        [SerializeField]
        private TMP_Text messageText;
        [SerializeField]
        private TMP_Text likeCountText;
        [SerializeField]
        private TMP_Text smileyCountText;
        [SerializeField]
        private TMP_Text loveCountText;
        [SerializeField]
        private Image brickPic;
        /// <summary>
        /// Placeholder shown while the brick image loads and whenever its fetch returns no image.
        /// </summary>
        [SerializeField]
        private Sprite defaultbrickPic;
        [SerializeField]
        private Image occasionPic;
        [SerializeField]
        private Toggle isApprovedToggle;
        [SerializeField]
        private ScrollRect messageScrollRect;
        [SerializeField]
        private UIReactionPopup uiReactionPopup;

        [Header("Buttons")]
        [SerializeField]
        private Button viewOnWallButton;
        [SerializeField]
        private Button reportButton;
        [SerializeField]
        private Button likeEmojiButton;
        [SerializeField]
        private Button cheerEmojiButton;
        [SerializeField]
        private Button loveEmojiButton;
        [SerializeField]
        private Button shareButton;

        /// <summary>
        /// Listeners are added here rather than in UpdateContent, which runs for every item and
        /// would stack a duplicate listener on each call.
        /// </summary>
        public override void Initialize()
        {
            // Setup button click events
            viewOnWallButton.onClick.AddListener(() => Context.OnViewOnWallClicked?.Invoke(itemData.Id));
            reportButton.onClick.AddListener(() => Context.OnReportClicked?.Invoke(itemData.Id));
            likeEmojiButton.onClick.AddListener(() => Context.OnLikeClicked?.Invoke(itemData.Id));
            cheerEmojiButton.onClick.AddListener(() => Context.OnCheerClicked?.Invoke(itemData.Id));
            loveEmojiButton.onClick.AddListener(() => Context.OnLoveClicked?.Invoke(itemData.Id));
            shareButton.onClick.AddListener(() => 
            {
                // The share link is the deep-link base with the brick's code as the pingcode query
                // parameter. It is copied to the system clipboard before the alert confirms it.
                var url = $"{Constant.DeepLinkURL}?pingcode={itemData.Code}";
                Debug.Log(url);
                GUIUtility.systemCopyBuffer = url;
                ModalView.Instance.ShowAlert("URL copied", "The sharing URL is now copied in your clipboard", new string[] { "Ok" });
            });
        }

        public override void UpdateContent(BrickData itemData)
        {
            // Resetting first keeps the previous brick's picture from showing while the new one
            // loads.
            brickPic.sprite = defaultbrickPic;
            this.itemData = itemData;

            DisplayItem();
        }

        private void DisplayItem()
        {
            // The callbacks below may run after the cell has moved on to another item: each stores
            // on the item it was asked for and shows its picture only while that item is shown.
            var item = itemData;
            ThumbnailsController.Instance.GetThumbnailImage(itemData.IconUrl, (image) =>
            {
                if (image == null)
                    return;
                // The sprite spans the whole texture with its pivot at the bottom-left corner.
                // Caching it on the item lets a later display of that brick show the icon at once
                // through OccasionImage.
                Sprite imageSprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), Vector2.zero);
                item.OccasionImage = imageSprite;
                if (item == itemData)
                    occasionPic.sprite = imageSprite;
            });

            brickIdText.text = $"<color=#CA387D>Ping </color><color=#717171>#{itemData.Code}</color>";
            sendByNameText.text = itemData.SenderName;
            sendToNameText.text = itemData.ReceiverName;
            ocassionText.text = itemData.Occasion;
            messageText.text = $"<b><size=20>Message :</size></b> {itemData.Message}";
            likeCountText.text = itemData.TotalLikes.ToString();
            smileyCountText.text = itemData.TotalCheers.ToString();
            loveCountText.text = itemData.TotalLoves.ToString();
            // The icon callback above also sets this when it runs later.
            occasionPic.sprite = itemData.OccasionImage;
            // The toggle shows the private flag and, like the share button, appears only for the
            // brick's owner.
            isApprovedToggle.isOn = itemData.IsPrivate;
            isApprovedToggle.gameObject.SetActive(itemData.IsOwner);
            shareButton.gameObject.SetActive(itemData.IsOwner);

            ThumbnailsController.Instance.GetThumbnailImage(itemData.Image, (image) =>
            {
                // Unlike the icon, the brick image is not cached, so a late result for an earlier
                // item is simply dropped.
                if (item != itemData)
                    return;
                if (image != null)
                {
                    Sprite imageSprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), Vector2.zero);
                    brickPic.sprite = imageSprite;
                }
                else
                    brickPic.sprite = defaultbrickPic;
            });

            // Unapproved bricks hide viewing on the wall, reporting and all three reactions.
            var isApprovedValue = itemData.IsApproved;
            viewOnWallButton.gameObject.SetActive(isApprovedValue);
            reportButton.gameObject.SetActive(isApprovedValue);
            likeEmojiButton.gameObject.SetActive(isApprovedValue);
            loveEmojiButton.gameObject.SetActive(isApprovedValue);
            cheerEmojiButton.gameObject.SetActive(isApprovedValue);

            // Resets the message scroll so a reused cell does not keep the previous brick's scroll
            // offset.
            messageScrollRect.verticalScrollbar.value = 1f;

            uiReactionPopup.Init();
        }

        /// <summary>
        /// Sends the brick's id with the toggle's current state, so the toggle must already hold
        /// the new value when this runs.
        /// </summary>
        public void OnSetBrickVisibilityStatus()
        {
            Context.OnVisibilityToggleChanged?.Invoke(itemData.Id, isApprovedToggle.isOn);
        }

        // Scroll Position Animation =======================

        protected override void UpdatePosition(float normalizedPosition, float localPosition)
        {
            base.UpdatePosition(normalizedPosition, localPosition);

            // sin(normalizedPosition·π) is 0 at both ends and 1 in the middle, scaled to at most
            // 260. At 0.5 the cell moves 260 units toward negative z, at 0.25 about 184, and at 0
            // or 1 not at all. The x-axis vector only carries the value into the z offset, which
            // is added after the base update.
            var offsetX = Mathf.Sin(normalizedPosition * Mathf.PI * 1) * 65f * 4;
            var offsetPosition = Vector3.right * offsetX;
            transform.localPosition += new Vector3(0, 0, -offsetPosition.x);
        }   
    }
}
