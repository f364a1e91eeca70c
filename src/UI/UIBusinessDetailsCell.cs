/*
 * A list cell that shows one BusinessData entry's name, distance and logo, and reports the entry's
 * Id and LabelId when its button is tapped. Init must run before BusinessButtonTapped, which reads
 * the stored entry.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WOK.Controllers;
using WOK.Data;

namespace WOK.UI
{
    public class UIBusinessDetailsCell : MonoBehaviour, IListCell
    {
        private BusinessData itemData;
        [Header("UI")]
        [SerializeField] private TMP_Text businessNameText;
        [SerializeField] private TMP_Text businessDistanceText;
        [SerializeField] private Image businessLogo;

        public Action<string, string> OnBusinessButtonTapped;
        
        public void Init(object data)
        {
            // The cast throws if the data is not a BusinessData; GetDataType names the type this
            // cell expects.
            itemData = (BusinessData)data;

            businessNameText.text = itemData.Name;
            businessDistanceText.text = itemData.Distance;
            // The logo arrives through a callback, possibly after Init returns. The sprite covers
            // the whole texture, with its pivot at the bottom-left corner.
            ThumbnailsController.Instance.GetThumbnailImage(itemData.Logo, image =>
            {
                var sprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), Vector2.zero);

                businessLogo.sprite = sprite;
            });
        }

        public Type GetDataType()
        {
            return typeof(BusinessData);
        }

        public void BusinessButtonTapped()
        {
            OnBusinessButtonTapped?.Invoke(itemData.Id, itemData.LabelId);
        }
    }
}
