using System;
using UnityEngine;
using WOK.Data;
using WOK.Controllers;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace WOK.UI
{
    /// <summary>
    /// Wall cell that loads its thumbnail lazily, only once its image is visible from the view
    /// camera.
    /// </summary>
    public class UIWallPingCell : MonoBehaviour, IListCell, IPointerClickHandler
    {
        /// <summary>
        /// Cell Data
        /// </summary>
        private BrickData           itemData = null;        // Brick Data
        public Camera viewCamera;

        [Header("UI")]
        [SerializeField] private Image              pingWallImage;          // Floating Image

        // Action
        public Action<string>                  OnPingTapped;

        //flags
        private bool isImageLoading = false;

        /// <summary>
        /// The image stays hidden until a thumbnail arrives, so a reused cell never shows the
        /// previous brick's picture; the new brick's thumbnail is requested when it shows.
        /// </summary>
        public void Init(object data)
        {
            itemData    = (BrickData)data;
            isImageLoading = false;
            pingWallImage.gameObject.SetActive(false);
        }

        /// <summary>
        /// Checked every frame after layout; the loading flag makes sure a visible cell asks for
        /// its thumbnail once.
        /// </summary>
        private void LateUpdate()
        {
            // Init must run before the first LateUpdate, since itemData is read here without a
            // null check.
            if (!string.IsNullOrEmpty(itemData.Image) && pingWallImage.rectTransform.IsVisibleFrom(viewCamera))
            {
                if (!isImageLoading)
                {
                    LoadImage();
                }
            }
        }

        private void LoadImage()
        {
            if (!string.IsNullOrEmpty(itemData.Image))
            {
                // Set before the request and cleared only by Init, so a failed load (null image) is
                // not retried for this brick. A thumbnail arriving after Init gave the cell another
                // brick is dropped.
                isImageLoading = true;
                var item = itemData;
                ThumbnailsController.Instance.GetThumbnailImage(itemData.Image, image =>
                {
                    if (image != null && item == itemData)
                    {
                        // Pivot at the bottom-left corner, covering the full texture; a 256x128
                        // texture gives a 256x128 sprite.
                        var sprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), Vector2.zero);
                        pingWallImage.sprite = sprite;
                        pingWallImage.gameObject.SetActive(true);
                    }
                });
            }
        }

        public Type GetDataType()
        {
            return typeof(BrickData);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Reports the brick id, not the cell, so listeners don't depend on cell reuse.
            OnPingTapped?.Invoke(itemData.Id);
        }
    }
}
