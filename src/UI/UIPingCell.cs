/*
 * Shows one Brick (a ping) in one of three layouts chosen by BrickState, which the owner must set
 * before calling Init. Init fills the name, code and date texts and switches the state objects and
 * buttons. Each button handler passes the brick's Id outward through its delegate, with code,
 * label and organization ids added for viewing. Opening is rate-limited by a short cooldown
 * coroutine.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;
using Firebase;
using Firebase.Auth;
using Firebase.Messaging;
using WOK.Data;
using WOK.Controllers;

namespace WOK.UI
{
    public class UIPingCell : MonoBehaviour, IListCell
    {
	    /// <summary>
	    /// Time in seconds during which further open taps are ignored.
	    /// </summary>
	    private readonly float cooldown = 0.5f;
        private Brick itemData = null;

        /// <summary>
        /// Read by Init: GIFTED and RECEIVED get their own texts, and any other value uses the
        /// owned texts, but only OWNED activates ownState, so other values show none of the three
        /// state objects.
        /// </summary>
        public Status BrickState;

        // UI
        [Header("UI")]

#pragma warning disable 0649,0169
        [SerializeField]
        private TMP_Text pingCodeText;

        [SerializeField]
        private TMP_Text pingDateText;

        [SerializeField]
        private TMP_Text pingNumberText;
#pragma warning restore 0649

        // UI State Objects
        [Header("UI State Objects")]

        [SerializeField]
        private GameObject ownState;

        [SerializeField]
        private GameObject giftedState;

        [SerializeField]
        private GameObject receivedState;

        [SerializeField]
        private GameObject openPingButton;

        [SerializeField]
        private GameObject viewPingButton;

        [SerializeField]
        private GameObject giftType;

        [SerializeField]
        private TMP_Text giftTypeText;


		// Delegate Actions
		public Action<string> OnSendPing;
        public Action<string> OnOpenPing;
        public Action<string, string, string, string> OnViewPing;

		private bool isCooldown;

		public void Init(object data)
        {
            itemData = (Brick)data;
            // Cleared so that a reused cell does not start with open taps blocked.
            isCooldown = false;

            if (BrickState == Status.GIFTED)
            {
                // A null recipient name shows as empty text; the date is formatted as abbreviated
                // month, two-digit day and four-digit year.
                pingCodeText.text = itemData.RecipientName == null ? "" : itemData.RecipientName;
                pingNumberText.text = "#" + itemData.Code;
                pingDateText.text = Utilities.ConvertIntoDateTime(itemData.SentDate).ToString("MMM dd, yyyy");
            }
            else if (BrickState == Status.RECEIVED)
            {
                pingCodeText.text = itemData.SenderName == null ? "" : itemData.SenderName;
                pingNumberText.text = "#" + itemData.Code;
                pingDateText.text = Utilities.ConvertIntoDateTime(itemData.ReceivedDate).ToString("MMM dd, yyyy");
            }
            else
            {
                // In the owned layout the code fills the name slot and pingNumberText is left as
                // it was.
                pingCodeText.text = "#" + itemData.Code;
                giftType.SetActive(false);
                // The gift badge appears only when BrickType is exactly "FREE".
                if (!string.IsNullOrEmpty(itemData.BrickType) && itemData.BrickType == "FREE")
                {
                    giftType.SetActive(true);
                }
                pingDateText.text = Utilities.ConvertIntoDateTime(itemData.CreateAt).ToString("MMM dd, yyyy");
            }

            ownState.SetActive(BrickState == Status.OWNED ? true : false);
            giftedState.SetActive(BrickState == Status.GIFTED ? true : false);
            receivedState.SetActive(BrickState == Status.RECEIVED ? true : false);

            if (BrickState == Status.RECEIVED)
            {
                // The open button is shown only when State is "can_open"; any other value, null
                // included, shows the view button instead.
                openPingButton.SetActive(itemData.State == "can_open" ? true : false);
                viewPingButton.SetActive(itemData.State != "can_open" ? true : false);
            }
            else 
            {
                openPingButton.SetActive(false);
                viewPingButton.SetActive(false);
            }
        }

        public Type GetDataType()
        {
            return typeof(Brick);
        }

        public void SendPingButtonTapped()
        {
            OnSendPing?.Invoke(itemData.Id);
        }

        public void OpenPingButtonTapped()
        {
			// The cooldown starts before the delegate runs, so a second tap within 0.5 s of an
			// accepted one is dropped.
			if (isCooldown) return;
			StartCoroutine(CooldownRoutine());

			OnOpenPing?.Invoke(itemData.Id);
        }
        
        /// <summary>
        /// If the object is disabled during the wait, Unity stops the coroutine and isCooldown
        /// stays true until the next Init.
        /// </summary>
        IEnumerator CooldownRoutine() 
		{
			isCooldown = true;

			yield return new WaitForSeconds(cooldown);

			isCooldown = false;
		}

		public void ViewPingButtonTapped()
        {
            OnViewPing?.Invoke(itemData.Id, itemData.Code, itemData.LabelId, itemData.OrganizationId);
        }
    }
}
