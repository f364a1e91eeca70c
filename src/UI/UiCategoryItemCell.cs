/*
 * A list cell that shows an Occasion's name and default image and, when its button is tapped,
 * passes that Occasion to the OnCategorySelected callback if one is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using WOK.Data;
using UIToolkit.UI;
using TMPro;

namespace WOK.UI
{
	public class UiCategoryItemCell : MonoBehaviour, IListCell
	{
		private Occasion itemData;

		[Header("UI")]
		[SerializeField] private Image categoryIcon;
		[SerializeField] private TMP_Text categoryNameText;
		[SerializeField] private Button selectCategoryButton;

		public Action<Occasion> OnCategorySelected;

		public void Init(object data)
		{
			// Init expects an Occasion, the type GetDataType reports; the cast throws for any
			// other non-null type.
			itemData = (Occasion)data;

			categoryNameText.text = itemData.Name;
			categoryIcon.sprite = itemData.DefaultImage;

			selectCategoryButton.onClick.AddListener(OnCategoryTapped);
		}

		public Type GetDataType()
		{
			return typeof(Occasion);
		}

		public void OnCategoryTapped()
		{
			OnCategorySelected?.Invoke(itemData);
		}


		private void OnDestroy()
		{
			selectCategoryButton.onClick.RemoveAllListeners();
		}
	}
}
