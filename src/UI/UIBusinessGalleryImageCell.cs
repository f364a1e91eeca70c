/*
 * A list cell that loads a BusinessGalleryData image through ThumbnailsController and switches
 * between that image and a placeholder. Tapping passes the shown texture to OnImageSelected. Init
 * shows the placeholder first and hides it only once a non-null texture arrives. An empty URL or a
 * null texture leaves just the placeholder visible.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using WOK.Controllers;
using WOK.Data;

namespace WOK.UI
{
    public class UIBusinessGalleryImageCell : MonoBehaviour, IListCell
    {
        private BusinessGalleryData itemData;
        
        [Header("UI")]
        [SerializeField] private Image mainImage;
        [SerializeField] private GameObject placeholder;

        public Action<Texture2D> OnImageSelected;
        
        public void Init(object data)
        {
            itemData = (BusinessGalleryData)data;
            // Both objects start active, so the placeholder is showing while the thumbnail loads.
            placeholder.SetActive(true);
            mainImage.gameObject.SetActive(true);
            if(!string.IsNullOrEmpty(itemData.ImageUrl))
            {
                ThumbnailsController.Instance.GetThumbnailImage(itemData.ImageUrl, (image) =>
                {
                    if (image != null)
                    {
                        // The sprite spans the entire texture, with its pivot at the bottom-left
                        // corner.
                        var sprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), Vector2.zero);

                        mainImage.sprite = sprite;
                        mainImage.gameObject.SetActive(true);
                        placeholder.SetActive(false);
                    }
                    else
                    {
                        // A failed load hides the image so that no stale sprite from earlier use
                        // shows through.
                        mainImage.gameObject.SetActive(false);
                        placeholder.SetActive(true);
                    }
                });
            }
            else
            {
                mainImage.gameObject.SetActive(false);
                placeholder.SetActive(true);
            }
        }

        public Type GetDataType()
        {
            return typeof(BusinessGalleryData);
        }

        public void SelectImageTapped()
        {
            // Passes the texture behind the Image's current sprite.
            OnImageSelected?.Invoke((Texture2D)mainImage.mainTexture);
        }
    }
}
