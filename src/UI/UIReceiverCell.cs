/*
 * Shows one ReceiverData entry as a full name and an email address, and passes the whole entry
 * back through OnDeleteReceiverEvent when delete is tapped.
 */
using System;
using UnityEngine;
using TMPro;
using WOK.Data;

namespace WOK.UI
{
    public class UIReceiverCell : MonoBehaviour, IListCell
    {
        private ReceiverData itemData = null;

        // UI
        [Header("UI")]

        [SerializeField]
        private TMP_Text nameText;

        [SerializeField]
        private TMP_Text emailText;

        public Action<ReceiverData> OnDeleteReceiverEvent;

        public void Init(object data)
        {
            itemData = (ReceiverData)data;

            // The parts are joined with one space; a null part concatenates as empty, so a missing
            // last name leaves a trailing space.
            nameText.text = itemData.FirstName + " " + itemData.LastName;
            emailText.text = itemData.EmailAddress;
        }

        public Type GetDataType()
        {
            return typeof(ReceiverData);
        }

        public void DeleteButtonTapped()
        {
            OnDeleteReceiverEvent?.Invoke(itemData);
        }
    }
}
