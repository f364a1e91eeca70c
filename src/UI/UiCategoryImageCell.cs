/*
 * A list cell for an Images entry that fetches the image URL through ThumbnailsController and
 * shows the texture once it loads. It falls back to a placeholder when the URL is empty or no
 * texture comes back. Tapping passes the displayed texture to OnImageSelected.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using WOK.Controllers;
using WOK.Data;

namespace WOK.UI
{
    public class UiCategoryImageCell : MonoBehaviour, IListCell
    {
        private Images itemData;
        
        [Header("UI")]
        [SerializeField] private Image mainImage;
        [SerializeField] private GameObject placeholder;

        public Action<Texture2D> OnImageSelected;

        public void Init(object data)
        {
            itemData = (Images)data;
            // Both objects start active, so the placeholder is showing while the image loads.
            placeholder.SetActive(true);
            mainImage.gameObject.SetActive(true);
            if(!string.IsNullOrEmpty(itemData.ImageUrl))
            {
                ThumbnailsController.Instance.GetThumbnailImage(itemData.ImageUrl, (image) =>
                {
                    if (image != null)
                    {
                        // The sprite spans the entire texture, with its pivot at the bottom-left
                        // corner, and only then is the placeholder hidden.
                        var sprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), Vector2.zero);

                        mainImage.sprite = sprite;
                        mainImage.gameObject.SetActive(true);
                        placeholder.SetActive(false);
                    }
                    else
                    {
                        // A null result hides the image so that no earlier sprite remains visible.
                        mainImage.gameObject.SetActive(false);
                        placeholder.SetActive(true);
                    }
                });
            }
            else
            {
                // With no URL, no request is made and only the placeholder is shown.
                mainImage.gameObject.SetActive(false);
                placeholder.SetActive(true);
            }
        }

        public Type GetDataType()
        {
            return typeof(Images);
        }

        public void SelectImageTapped()
        {
            // Passes the texture behind the Image's current sprite.
            OnImageSelected?.Invoke((Texture2D)mainImage.mainTexture);
        }
    }
}
