/*
 * Shows one business brick's details as a cell in a fancy grid view and passes its button actions
 * to the business context. The grid calls Initialize to wire the buttons and UpdateContent
 * whenever the cell is handed a brick. The button listeners read itemData when clicked, so they
 * act on the brick shown at that moment. DisplayItem fills the texts, joins the bulk recipients
 * into one line, and loads the icon and brick image through ThumbnailsController. It also shows or
 * hides controls by ownership and approval, while UpdatePosition shifts the cell along z by its
 * scroll place.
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
    public class UIBusinessBrickDetailsCell : FancyGridViewCell<BrickData, BusinessBrickDetailsContext>
    {
        /// <summary>
        /// Brick currently shown. Listeners read it at click time, and the image callbacks compare
        /// against it to ignore results that arrive after the cell was reused.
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
        /// Fallback shown during loading and when the brick image fetch yields nothing.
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
        /// Wiring happens once here, not per item, because UpdateContent runs for every item and
        /// would otherwise add a duplicate listener each time.
        /// </summary>
        public override void Initialize()
        {
            // Setup button click events
            viewOnWallButton.onClick.AddListener(() => Context.OnViewOnWallClicked?.Invoke(itemData.OrganizationId, itemData.Id, itemData.Code));
            reportButton.onClick.AddListener(() => Context.OnReportClicked?.Invoke(itemData.Id));
            likeEmojiButton.onClick.AddListener(() => Context.OnLikeClicked?.Invoke(itemData.Id));
            cheerEmojiButton.onClick.AddListener(() => Context.OnCheerClicked?.Invoke(itemData.Id));
            loveEmojiButton.onClick.AddListener(() => Context.OnLoveClicked?.Invoke(itemData.Id));
            shareButton.onClick.AddListener(() => 
            {
                // The clipboard receives the deep-link base with this brick's code as the pingcode
                // parameter, and the alert then tells the user it was copied.
                var url = $"{Constant.DeepLinkURL}?pingcode={itemData.Code}";
                Debug.Log(url);
                GUIUtility.systemCopyBuffer = url;
                ModalView.Instance.ShowAlert("URL copied", "The sharing URL is now copied in your clipboard", new string[] { "Ok" });
            });
        }

        public override void UpdateContent(BrickData itemData)
        {
            // The placeholder goes in first so the previous brick's picture is never left visible
            // while the new image loads.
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
                // The sprite has a bottom-left pivot over the full texture. It is stored on the
                // requested item even if the cell has moved on, so that brick shows its icon
                // immediately next time.
                Sprite imageSprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), Vector2.zero);
                item.OccasionImage = imageSprite;
                if (item == itemData)
                    occasionPic.sprite = imageSprite;
            });

            brickIdText.text = $"<color=#CA387D>Ping </color><color=#717171>#{itemData.Code}</color>";
            sendByNameText.text = itemData.SenderName;

            var receiverNames = string.Empty;
            // Each recipient adds "First Last," with a trailing comma. Two recipients give "A B,C
            // D,", and an empty list leaves the text empty.
            for (int i = 0; i < itemData.BulkRecipients.Count; i++)
            {
                receiverNames = $"{receiverNames}{itemData.BulkRecipients[i].FirstName} {itemData.BulkRecipients[i].LastName},";
            }

            sendToNameText.text = receiverNames;
            ocassionText.text = itemData.Occasion;
            messageText.text = $"<b><size=20>Message :</size></b> {itemData.Message}";
            likeCountText.text = itemData.TotalLikes.ToString();
            smileyCountText.text = itemData.TotalCheers.ToString();
            loveCountText.text = itemData.TotalLoves.ToString();
            // The icon callback above also sets this when it runs later.
            occasionPic.sprite = itemData.OccasionImage;
            // Only the owner sees the privacy toggle and the share button; the toggle starts at
            // the brick's private flag.
            isApprovedToggle.isOn = itemData.IsPrivate;
            isApprovedToggle.gameObject.SetActive(itemData.IsOwner);
            shareButton.gameObject.SetActive(itemData.IsOwner);

            ThumbnailsController.Instance.GetThumbnailImage(itemData.Image, (image) =>
            {
                // A result for a brick no longer shown is dropped, and the image is not cached on
                // the item.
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

            // Without approval, wall viewing, reporting and the three reaction buttons are hidden.
            var isApprovedValue = itemData.IsApproved;
            viewOnWallButton.gameObject.SetActive(isApprovedValue);
            reportButton.gameObject.SetActive(isApprovedValue);
            likeEmojiButton.gameObject.SetActive(isApprovedValue);
            loveEmojiButton.gameObject.SetActive(isApprovedValue);
            cheerEmojiButton.gameObject.SetActive(isApprovedValue);

            // Scroll is reset so the new message does not open at the old brick's offset.
            messageScrollRect.verticalScrollbar.value = 1f;

            uiReactionPopup.Init();
        }

        /// <summary>
        /// Reports the brick id and the toggle's current on state to the context; the toggle must
        /// already hold the new value.
        /// </summary>
        public void OnSetBrickVisibilityStatus()
        {
            Context.OnVisibilityToggleChanged?.Invoke(itemData.Id, isApprovedToggle.isOn);
        }

        // Scroll Position Animation =======================

        protected override void UpdatePosition(float normalizedPosition, float localPosition)
        {
            base.UpdatePosition(normalizedPosition, localPosition);

            // The sine peaks at the middle of the scroll: normalizedPosition 0.5 gives 260, 0.25
            // about 184, and 0 or 1 give 0. That amount is subtracted from z after the base
            // update, and the x-axis vector serves only as a carrier.
            var offsetX = Mathf.Sin(normalizedPosition * Mathf.PI * 1) * 65f * 4;
            var offsetPosition = Vector3.right * offsetX;
            transform.localPosition += new Vector3(0, 0, -offsetPosition.x);
        }   
    }
}
