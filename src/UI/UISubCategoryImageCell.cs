/*
 * Shows a SubCategory's name and thumbnail, loading the image through ThumbnailsController by its
 * DefaultImage key, with a placeholder covering missing or failed images. Tapping the cell passes
 * the sub-category to OnSubCategorySelected.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WOK.Controllers;
using WOK.Data;

namespace WOK.UI
{
    public class UISubCategoryImageCell : MonoBehaviour, IListCell
    {
        SubCategory itemData;

        [Header("UI")]
        [SerializeField]
        private TMP_Text categoryNameTxt;
        [SerializeField]
        private Image mainImage;
        [SerializeField]
        private GameObject placeholder;

		public Action<SubCategory> OnSubCategorySelected;

        public void Init(object data)
        {
            itemData = (SubCategory)data;
            // Both are shown while the thumbnail loads, so the placeholder sits behind until an
            // image arrives.
            placeholder.SetActive(true);
            mainImage.gameObject.SetActive(true);
            categoryNameTxt.text = itemData.Name;
            if (!string.IsNullOrEmpty(itemData.DefaultImage))
            {
                ThumbnailsController.Instance.GetThumbnailImage(itemData.DefaultImage, (image) =>
                {
                    // A null image from the loader leaves only the placeholder visible.
                    if (image != null)
                    {
                        // The sprite spans the whole texture, with its pivot at the bottom-left
                        // corner.
                        var spriteImage = Sprite.Create(image, new Rect(0, 0, image.width, image.height), Vector2.zero);
                        mainImage.sprite = spriteImage;
                        mainImage.gameObject.SetActive(true);
                        placeholder.SetActive(false);
                    }
                    else
                    {
                        mainImage.gameObject.SetActive(false);
                        placeholder.SetActive(true);
                    }
                });
            }
            else
            {
                // With no image key, no load is attempted and only the placeholder is shown.
                mainImage.gameObject.SetActive(false);
                placeholder.SetActive(true);
            }
        }

        public Type GetDataType()
        {
            return typeof(SubCategory);
        }

        public void SelectSubCategoryTapped()
        {
            OnSubCategorySelected?.Invoke(itemData);
        }
    }
}
