/*
 * Renders one subscription package and how it relates to the user's current subscription. Init
 * only stores the SubscriptionPackageData; the UI is built when SetSubscriptionStatus supplies the
 * status, so both must be called, in that order, before the cell is shown or tapped. SetupUI fills
 * the texts and theme, then SetSubscriptionState decides whether this package is the current one,
 * with a cancel or activate button, or a selectable one with a purchase toggle. A selectable
 * package is dimmed and locked when the user's matching subscription is marked IsUpgrade 1. Taps
 * are reported through OnToggleSet, OnCancelSubscription and OnActiveSubscription.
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
    public class UISubscriptionPackageCell : MonoBehaviour, IListCell
    {
        private SubscriptionPackageData itemData = null;
        /// <summary>
        /// Assigned by SetSubscriptionStatus; SetupUI and SetSubscriptionState dereference it, and
        /// its Subscription as well when IsSubscribed is true.
        /// </summary>
        private SubscriptionStatusData subscriptionStatusData = null;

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
        private Button activeButton;

        [SerializeField]
        private Toggle toggleButton;

        [SerializeField]
        private CanvasGroup canvasGroup;

		/// <summary>
		/// Only ToggleButtonTapped writes this; SetState changes the Toggle without touching it.
		/// </summary>
		public bool IsOn = false;

		public Action<bool, string, UISubscriptionPackageCell> OnToggleSet;
		public Action<string> OnCancelSubscription;
		public Action<string> OnActiveSubscription;

		/// <summary>
		/// Only stores the data; nothing is drawn until SetSubscriptionStatus runs.
		/// </summary>
		public void Init(object data)
        {
            itemData = (SubscriptionPackageData)data;
        }

        public void SetSubscriptionStatus(SubscriptionStatusData subscriptionStatusData)
        {
            // Stored before SetupUI so that SetSubscriptionState can read it.
            this.subscriptionStatusData = subscriptionStatusData;
            SetupUI();
        }

        void SetupUI()
        {
            selectedBg.SetActive(false);

            // Apply theme first so other elements can change it if needed.
            ApplyTheme(itemData.PackColor);

            title.text = itemData.PackageType;
            subtitleText.text = itemData.Name;
            messageText.text = itemData.Description;
            
            // Two decimals are always shown: a Price of 9.99 gives "£9.99", and 10 gives "£10.00".
            string amountValue = string.Format("£{0:F2}", itemData.Price);
			pingAmountText.text = amountValue;

            // An IsUnlimited of 1 replaces the count entirely; any other value shows the count,
            // e.g. 5 gives "5 Pings" and 1 gives "1 Ping".
            if (itemData.IsUnlimited == 1)
            {
                pingQuantityText.text = "Unlimited Pings";
            }
            else
            {
                string brickLabel = itemData.BrickQty == 1 ? "Ping" : "Pings";
			    pingQuantityText.text = string.Format("{0} {1}", itemData.BrickQty, brickLabel);
            }            
            
            string amountBg = string.Format("Save {0}%", itemData.DiscountPercentage);
			discounText.text = amountBg;

            pingText.text = itemData.Promotional;

            // A zero or negative percentage hides the discount badge.
            discountObject?.SetActive(itemData.DiscountPercentage > 0);

            // Reset to fully enabled first, because SetSubscriptionState may dim the cell and a
            // reused cell must not keep an earlier dimming.
            canvasGroup.interactable = true;
            canvasGroup.alpha = 1f;
            // Active only when the status says subscribed and its Subscription's Id equals this
            // package's Id; because && short-circuits, Subscription is read only when subscribed.
            SetSubscriptionState(Convert.ToBoolean(subscriptionStatusData.IsSubscribed) && itemData.Id == subscriptionStatusData.Subscription.Id);

			toggleButton.isOn = false;

			purchaseToggle.OnToggleTapped += ToggleButtonTapped;
        }
        
        public Type GetDataType()
        {
            return typeof(SubscriptionPackageData);
        }

		/// <summary>
		/// An active package shows the activate button when Status is "trial" and the cancel button
		/// for any other Status; an inactive one shows the purchase toggle instead.
		/// </summary>
		public void SetSubscriptionState(bool isActive)
		{
			activeState?.SetActive(isActive);
			cancelButton?.gameObject.SetActive(isActive && subscriptionStatusData.Status != "trial");
			activeButton?.gameObject.SetActive(isActive && subscriptionStatusData.Status == "trial");
			toggleButton?.gameObject.SetActive(!isActive);

            if (subscriptionStatusData.UserSubscriptions != null)
            {
                // Takes the first user subscription whose UniqueKey equals this package's
                // ProductId; without a match the cell stays enabled.
                var subscription = subscriptionStatusData.UserSubscriptions.Find((x) => {
                    return x.UniqueKey == itemData.ProductId;
                });

                if (subscription != null && !isActive)
                {
                    // Inside this branch isActive is false, so the result is just IsUpgrade != 1:
                    // IsUpgrade 1 gives a locked cell at 0.8 alpha with the toggle hidden, and
                    // IsUpgrade 0 leaves it enabled at full alpha.
                    bool isEnabled = !isActive && subscription.IsUpgrade == 1 ? false : true;
                    canvasGroup.interactable = isEnabled;
                    canvasGroup.alpha = isEnabled == false ? 0.8f : 1f;
                    toggleButton?.gameObject.SetActive(isEnabled);
                }
            }
		}

        public void SetState(bool isOn)
        {
            // Sets the Toggle and the selected background together without raising OnToggleSet.
            toggleButton.isOn = isOn;
			selectedBg.SetActive(isOn);
		}

		public void ToggleButtonTapped() 
		{
			IsOn = toggleButton.isOn;
			OnToggleSet?.Invoke(IsOn, itemData.ProductId, this);
		}

		public void CancelButtonTapped()
		{
			// Both the cancel and the activate handlers pass ProductId, not Id.
			OnCancelSubscription?.Invoke(itemData.ProductId);
		}

		public void ActiveButtonTapped()
		{
			OnActiveSubscription?.Invoke(itemData.ProductId);
		}

		private void ApplyTheme(string packageType)
		{
		    // Without a top background no theme is applied, and the text colours keep their prefab
		    // values.
		    if (TopBackground == null)
		    {
		        return;
		    }

            switch (packageType)
		    {
                case "theme_ping_plus":
                    ApplyThemePingPlus();
                    break;
                case "theme_ping_lite":
                    ApplyThemePingLite();
                    break;
                case "theme_ping_pro":
                    ApplyThemePingPro();
                    break;
                // An unknown or null key falls back to the lite theme.
                default:
                    ApplyThemePingLite();
                    break;
		    }        
		}

        /// <summary>
        /// Applies the pink sprites with the title colour on subtitle and price;
        /// pingAmountBackground is not null-checked, so it must be assigned whenever TopBackground
        /// is.
        /// </summary>
        private void ApplyThemePingPlus()
        {
            TopBackground.sprite = pinkSprite;
            pingAmountBackground.sprite = pinkAmountBgSprite;

            if (subtitleText != null)
            {
                subtitleText.color = Constant.PingPlusTitleColor;
            }
            
            if (pingAmountText != null)
            {
                pingAmountText.color = Constant.PingPlusTitleColor;
            }
            
            if (pingQuantityText != null)
            {
                pingQuantityText.color = Constant.PingPlusOtherColor;
            }

            if(messageText != null)
            {
                messageText.color = Constant.PingPlusOtherColor;
            }
        }

        /// <summary>
        /// Applies the yellow sprites; the quantity and message use the lite black colour rather
        /// than the title colour.
        /// </summary>
        private void ApplyThemePingLite()
        {
            TopBackground.sprite = yellowSprite;
            pingAmountBackground.sprite = yellowAmountBgSprite;
            
            if (subtitleText != null)
            {
                subtitleText.color = Constant.PingLiteTitleColor;
            }
            
            if (pingAmountText != null)
            {
                pingAmountText.color = Constant.PingLiteTitleColor;
            }
            
            if (pingQuantityText != null)
            {
                pingQuantityText.color = Constant.PingLiteBlackColor;
            }

            if(messageText != null)
            {
                messageText.color = Constant.PingLiteBlackColor;
            }
        }

        private void ApplyThemePingPro()
        {
            TopBackground.sprite = turquoiseSprite;
            pingAmountBackground.sprite = turquoiseAmountBgSprite;

            if (subtitleText != null)
            {
                subtitleText.color = Constant.PingProTitleColor;
            }
            
            if (pingAmountText != null)
            {
                pingAmountText.color = Constant.PingProTitleColor;
            }
            
            if (pingQuantityText != null)
            {
                pingQuantityText.color = Constant.PingProBlackColor;
            }

            if(messageText != null)
            {
                messageText.color = Constant.PingProBlackColor;
            }
        }
    }
}
