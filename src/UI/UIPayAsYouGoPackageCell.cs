/*
 * Renders one pay-as-you-go package in a list. Init casts the data object to
 * PayAsYouGoPackageData, and SetupUI picks a colour theme from PackColor, fills the texts and
 * resets the cell to an unselected, inactive look. A tap on the purchase toggle reaches
 * ToggleButtonTapped, which reads the Toggle's current value and reports it, with the product id
 * and the cell, through OnToggleSet. The list's owner then drives the selected and active looks
 * through SetState and SetPayAsYouGoState.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WOK.Data;
using WOK.Controllers;

namespace WOK.UI
{
    public class UIPayAsYouGoPackageCell : MonoBehaviour, IListCell
    {
        /// <summary>
        /// Assigned by Init and null until then; SetupUI and ToggleButtonTapped dereference it, so
        /// Init must run before any tap is handled.
        /// </summary>
        private PayAsYouGoPackageData itemData = null;

        // UI
        [Header("UI")]

        [SerializeField]
        private TMP_Text title;

        [SerializeField]
        private TMP_Text subtitleText;

        [SerializeField]
        private TMP_Text messageText;

        [SerializeField]
        private TMP_Text pingAmountText;

        [SerializeField]
        private TMP_Text pingQuantityText;

        [SerializeField]
        private TMP_Text pingText;

        /// <summary>
        /// Holds the "Save N%" label, which is shown only while discountObject is active.
        /// </summary>
        [SerializeField]
        private TMP_Text discounText;

		[SerializeField] 
		private UIPurchaseToggleButton purchaseToggle;

		// UI State Objects
		[Header("UI State Objects")]

        [SerializeField]
        private Image TopBackground;

        [SerializeField]
        private Image pingAmountBackground;

        [SerializeField]
        private Sprite defaultSprite;

		[SerializeField]
		private Sprite pinkSprite;

		[SerializeField]
		private Sprite yellowSprite;

		[SerializeField]
		private Sprite turquoiseSprite;

		[SerializeField]
		private Sprite pinkAmountBgSprite;

		[SerializeField]
		private Sprite yellowAmountBgSprite;

		[SerializeField]
		private Sprite turquoiseAmountBgSprite;

        [SerializeField]
        private GameObject activeState;

        [SerializeField]
        private GameObject discountObject;

        [SerializeField]
        private GameObject selectedBg;

        [SerializeField]
        private Button cancelButton;

        [SerializeField]
        private Toggle toggleButton;

		/// <summary>
		/// Only ToggleButtonTapped writes this, so a later SetState call that changes the Toggle
		/// leaves it holding the value from the last tap.
		/// </summary>
		public bool IsOn = false;

		/// <summary>
		/// Called on each purchase-toggle tap with the toggle's value, the package's ProductId and
		/// this cell.
		/// </summary>
		public Action<bool, string, UIPayAsYouGoPackageCell> OnToggleSet;

		/// <summary>
		/// The cast throws if data is not a PayAsYouGoPackageData; GetDataType reports the type
		/// this cell expects.
		/// </summary>
		public void Init(object data)
        {
            itemData = (PayAsYouGoPackageData)data;
            SetupUI();
        }

        void SetupUI()
        {
            // Each setup starts unselected, whatever state a reused cell was left in.
            selectedBg.SetActive(false);

            // Apply theme first so other elements can change it if needed.
            ApplyTheme(itemData.PackColor);

            title.text = itemData.PackageType;
            subtitleText.text = itemData.Name;
            messageText.text = itemData.Description;
            
			// Two decimals are always shown: a Price of 4.5 becomes "£4.50".
			pingAmountText.text = string.Format("£{0:F2}", itemData.Price);
            
            // Singular only for exactly one: 1 gives "1 Ping", while 0 and 3 give "0 Pings" and "3
            // Pings".
            string brickLabel = itemData.BrickQty == 1 ? "Ping" : "Pings";
			pingQuantityText.text = string.Format("{0} {1}", itemData.BrickQty, brickLabel);
            
			// The text is set even for a zero percentage; the next visibility check hides it in
			// that case.
			discounText.text = string.Format("Save {0}%", itemData.DiscountPercentage);

            pingText.text = itemData.Promotional;

            // A DiscountPercentage of 0 or less hides the whole discount badge.
            discountObject?.SetActive(itemData.DiscountPercentage > 0);

			// False shows the purchase toggle and hides the active marker and cancel button; the
			// toggle is also cleared so the cell never opens selected.
			SetPayAsYouGoState(false);
			toggleButton.isOn = false;

			// Connects taps on the purchase toggle object to ToggleButtonTapped, which then reads
			// the Toggle's value.
			purchaseToggle.OnToggleTapped += ToggleButtonTapped;
        }
        
        public Type GetDataType()
        {
            return typeof(PayAsYouGoPackageData);
        }

		/// <summary>
		/// True shows the active marker and cancel button and hides the purchase toggle; false does
		/// the reverse.
		/// </summary>
		public void SetPayAsYouGoState(bool isActive)
		{
			activeState?.SetActive(isActive);
			cancelButton?.gameObject.SetActive(isActive);
			toggleButton?.gameObject.SetActive(!isActive);
		}

        /// <summary>
        /// Sets the Toggle and the selected background together but does not update IsOn or raise
        /// OnToggleSet itself.
        /// </summary>
        public void SetState(bool isOn)
        {
            toggleButton.isOn = isOn;
			selectedBg.SetActive(isOn);
		}

		public void ToggleButtonTapped() 
		{
			// Read after the tap, so IsOn is whatever value the Toggle holds at that moment.
			IsOn = toggleButton.isOn;
			OnToggleSet?.Invoke(IsOn, itemData.ProductId, this);
		}

		private void ApplyTheme(string packColor)
		{
		    // Without a top background no theme is applied at all, so the text colours keep their
		    // prefab values too.
		    if (TopBackground == null)
		    {
		        return;
		    }

            switch (packColor)
		    {
                case "theme_top_pick":
                    ApplyThemeTopPick();
                    break;
                case "theme_solo_kickoff":
                    ApplyThemeSoloKickoff();
                    break;
                case "theme_best_value":
                    ApplyThemeBestValue();
                    break;
                // An unknown or null PackColor falls back to the top-pick theme.
                default:
                    ApplyThemeTopPick();
                    break;
		    }        
		}

        /// <summary>
        /// Sets the pink sprites, gives the subtitle and price the title colour and the quantity
        /// and message the other colour; pingAmountBackground is not null-checked, so it must be
        /// assigned whenever TopBackground is.
        /// </summary>
        private void ApplyThemeTopPick()
        {
            TopBackground.sprite = pinkSprite;
            pingAmountBackground.sprite = pinkAmountBgSprite;

            if (subtitleText != null)
            {
                subtitleText.color = Constant.TopPickTitleColor;
            }
            
            if (pingAmountText != null)
            {
                pingAmountText.color = Constant.TopPickTitleColor;
            }
            
            if (pingQuantityText != null)
            {
                pingQuantityText.color = Constant.TopPickOtherColor;
            }

            if(messageText != null)
            {
                messageText.color = Constant.TopPickOtherColor;
            }
        }

        private void ApplyThemeSoloKickoff()
        {
            TopBackground.sprite = yellowSprite;
            pingAmountBackground.sprite = yellowAmountBgSprite;
            
            if (subtitleText != null)
            {
                subtitleText.color = Constant.SoloKickoffTitleColor;
            }
            
            if (pingAmountText != null)
            {
                pingAmountText.color = Constant.SoloKickoffTitleColor;
            }
            
            if (pingQuantityText != null)
            {
                pingQuantityText.color = Constant.SoloKickoffOtherColor;
            }

            if(messageText != null)
            {
                messageText.color = Constant.SoloKickoffOtherColor;
            }
        }

        private void ApplyThemeBestValue()
        {
            TopBackground.sprite = turquoiseSprite;
            pingAmountBackground.sprite = turquoiseAmountBgSprite;

            if (subtitleText != null)
            {
                subtitleText.color = Constant.BestValueTitleColor;
            }
            
            if (pingAmountText != null)
            {
                pingAmountText.color = Constant.BestValueTitleColor;
            }
            
            if (pingQuantityText != null)
            {
                pingQuantityText.color = Constant.BestValueOtherColor;
            }

            if(messageText != null)
            {
                messageText.color = Constant.BestValueOtherColor;
            }
        }
    }
}
