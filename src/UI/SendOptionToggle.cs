/*
 * Keeps two toggles mutually exclusive between sending to oneself and sending to someone else,
 * shows the selected marker for whichever is on, and raises the matching callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;



namespace WOK.UI
{
    public class SendOptionToggle : MonoBehaviour
    {
        [Header("Panels & Toggles")]
        [SerializeField] private Toggle sendToMyselfToggle;
        [SerializeField] private Toggle sendToSomeoneToggle;

        [Header("Selected Image")]
        [SerializeField] private GameObject selectedImageMyself;
        [SerializeField] private GameObject selectedImageSomeone;

        // Delegates
        public Action OnSendToMyselfSelected;
        public Action OnSendToSomeoneSelected;



        /// <summary>
        /// Syncs the markers with the toggles' initial states without raising either callback.
        /// </summary>
        private void Awake()
        {
            UpdateUI();
        }

        /// <summary>
        /// Both toggles are set from one flag, so exactly one is on; then the markers are refreshed
        /// and the callback fires. For example, HandleToggle(false) turns on the someone toggle and
        /// invokes OnSendToSomeoneSelected if a handler is attached.
        /// </summary>
        public void HandleToggle(bool myselfSelected)
        {
            sendToMyselfToggle.isOn = myselfSelected;
            sendToSomeoneToggle.isOn = !myselfSelected;

            UpdateUI();

            if (myselfSelected)
            {
                OnSendToMyselfSelected?.Invoke();
            }
            else
            {
                OnSendToSomeoneSelected?.Invoke();
            }
        }

        private void UpdateUI()
        {
            selectedImageMyself.SetActive(sendToMyselfToggle.isOn);
            selectedImageSomeone.SetActive(sendToSomeoneToggle.isOn);
        }
    }
}
