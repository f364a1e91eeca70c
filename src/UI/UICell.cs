using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.EventSystems;
using Firebase.Auth;
using WOK.Controllers;
using WOK.Data;

namespace WOK.UI {

    /// <summary>
    /// UI representation of cell.
    /// </summary>
    public class UICell : FancyGridViewCell<BrickData, Context> {
        /// <summary>
        /// UI view of the quarange image.
        /// </summary>
        #region UI Variables
        [Header ("UI")]
        [SerializeField] Image pingWallImage = null;
        [SerializeField] Image pingHighlightImage = null;
        [SerializeField] Button button = null;
        [SerializeField] CanvasGroup canvasGroup = null;

        BrickData itemData;
        bool isImageLoading;
        Tween pingTween;
        private Canvas canvasObject;

        #endregion

        #region Animation Variables
        private Sequence giftboxSequence;
        #endregion

        /// <summary>
        /// The click listener is added here rather than in UpdateContent, so reused cells don't
        /// stack a new handler for every item they show.
        /// </summary>
        public override void Initialize () {
            pingWallImage.gameObject.SetActive (false);
            button.onClick.AddListener (OnButtonTapped);
        }

        /// <summary>
        /// Quarantine is checked before privacy, so a reported private entry always shows the
        /// reported alert. A public entry opens only when IsDefaultBrick is not 1.
        /// </summary>
        void OnButtonTapped () {
            if (itemData.IsQuarantined) {
                ModalView.Instance.ShowAlert ("Ping", "This is a reported Ping", new string[] { "OK" }, null, Constant.ReportedPingImageURL);
                return;
            }
            if (itemData.IsPrivate) {
                if (itemData.CanViewContent) {
                    Context.OnCellClicked?.Invoke (Index, itemData.Id, itemData.Code);
                } else {
                    ModalView.Instance.ShowAlert ("Ping", "This is a private Ping", new string[] { "OK" }, null, Constant.PrivatePingImageURL);
                }
            } else if (itemData.IsDefaultBrick != 1) {
                Context.OnCellClicked?.Invoke (Index, itemData.Id, itemData.Code);
            }
        }

        /// <summary>
        /// The image is hidden first so a reused cell doesn't show the previous item's sprite until
        /// the new thumbnail arrives. A reveal still running for the previous item is brought to
        /// its end without its callbacks: it no longer scales the cell and its canvas goes at once,
        /// but it reports nothing, since the wall's refresh would clear the new content's filter.
        /// </summary>
        public override void UpdateContent (BrickData itemData) {
            pingWallImage.gameObject.SetActive (false);
            if (this.itemData != itemData && giftboxSequence.IsActive ()) {
                giftboxSequence.Complete ();
                DestroyImmediate (canvasObject);
            }
            this.itemData = itemData;
            HighlightContent ();
            LoadImage ();
        }

        //Load image
        void LoadImage () {
            // Picks the URL with the same order as OnButtonTapped: reported, then private, then
            // the entry's own image.
            string imageUrl;
            if (itemData.IsQuarantined) {
                imageUrl = Constant.ReportedPingImageURL;

            } else if (itemData.IsPrivate) {
                if (itemData.CanViewContent)
                    imageUrl = itemData.Image;
                else
                    imageUrl = Constant.PrivatePingImageURL;
            } else {
                imageUrl = itemData.Image;
            }

            // With a null or empty URL nothing is requested and the image stays hidden.
            if (!string.IsNullOrEmpty (imageUrl)) {
                isImageLoading = true;
                // The callback may run after the cell has moved on to another item; it applies only
                // while the item it was asked for is still shown.
                var item = itemData;
                ThumbnailsController.Instance.GetThumbnailImage (imageUrl, (image) => {
                    if (image != null && item == itemData) {
                        Sprite sprite = Sprite.Create (image, new Rect (0, 0, image.width, image.height), Vector2.zero);
                        pingWallImage.sprite = sprite;
                        if (itemData.BrickAnimation) {
                            RevealGift ();
                        } else {
                            pingWallImage.gameObject.SetActive (true);
                        }
                    }
                });
            }
        }

        //Highlight the content
        void HighlightContent () {
            // With a filter on, highlighted cells stay at alpha 1 and the rest drop to 0.1. With
            // no filter, every cell is at 1.
            canvasGroup.alpha = Context.IsFilterApplied ? (itemData.IsHighlighted ? 1f : 0.1f) : 1f;
            pingHighlightImage.gameObject.SetActive (itemData.IsHighlighted);
            // Stops the previous pulse so a reused cell doesn't keep looping an old highlight.
            if (pingTween != null)
                pingTween.Kill ();

            if (itemData.IsHighlighted) {
                if (itemData.BrickAnimation) {
                    pingWallImage.gameObject.SetActive(true);
                    // A zero duration sets alpha to 0 at once, so RevealGift's fade to 1 is what
                    // makes it visible.
                    pingWallImage.DOFade (0, 0);
                }
                pingHighlightImage.DOFade (1f, 0.1f);
                // Loops forever (-1), fading back and forth toward 0.1 over 0.5 s. It is stopped
                // in HighlightContent or KillTween.
                pingTween = pingHighlightImage.DOFade (0.1f, 0.5f).SetLoops (-1, LoopType.Yoyo);
            }
        }

        protected override void  UpdatePosition (float normalizedPosition, float localPosition) {

            base.UpdatePosition (normalizedPosition, localPosition);

            // Sine of position times pi times 260: 0 at both ends and 260 at 0.5. For example,
            // 0.25 gives about 184.
            var offsetX = Mathf.Sin (normalizedPosition * Mathf.PI * 1.0f) * 65 * 4;

            // Adjusts the position on the Z axis while moving the position of the item
            var offsetPosition = Vector3.right * offsetX;
            // Only Z is shifted, by minus the offset. X and Y stay where the base class put them.
            transform.localPosition += new Vector3 (0, 0, -offsetPosition.x);

        }
        #region Animation Methods
        void RevealGift () {

            // Cleared first so a later reload of this item doesn't replay the reveal.
            itemData.BrickAnimation = false;
            
            // A temporary canvas with override sorting draws the doubled cell above its
            // neighbours. It is destroyed at the end.
            canvasObject = gameObject.AddComponent<Canvas>();
            canvasObject.overrideSorting = true;
            canvasObject.sortingOrder = 1;

            // Timeline: wait 0.2 s, scale to 2x in 0.25 s, hold 3 s, fade the image in over 1 s,
            // hold 1.5 s, stop the pulse, then scale back in 0.5 s. That is 6.45 s in all.
            giftboxSequence = DOTween.Sequence();
            giftboxSequence.AppendInterval(0.2f);
            giftboxSequence.Append(transform.DOScale(Vector3.one * 2f, 0.25f).SetEase(Ease.Linear));
            giftboxSequence.AppendInterval(3f);
            giftboxSequence.Append(pingWallImage.DOFade(1f,1f).SetEase(Ease.Linear));
            giftboxSequence.AppendInterval(1.5f);
            giftboxSequence.AppendCallback(() => { 
                KillTween();
            });
            giftboxSequence.Append (transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.Linear));
            giftboxSequence.AppendCallback(() =>
            {
                canvasObject.overrideSorting = false;
                canvasObject.sortingOrder = 0;
                // At once, so a reveal that follows in the same frame can add its own canvas.
                DestroyImmediate(canvasObject);
                Context.OnCellAnimationCompleted?.Invoke(Index, itemData.Id);
            });
        }
        #endregion
        /// <summary>
        /// Besides stopping the loop, this sets the highlight alpha to 0 at once.
        /// </summary>
        void KillTween () {
            if (pingTween != null) {
                pingTween.Kill ();
                pingHighlightImage.DOFade (0, 0);
            }
        }

    }
}
