/*
 * A list cell that shows a ReminderData label with its scheduled time, time zone and note. It
 * reports the reminder Id through OnEditReminder or OnDeleteReminder when the matching button is
 * tapped.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WOK.Data;

namespace WOK.UI
{
    public class UIEventReminderCell : MonoBehaviour, IListCell
    {
        private ReminderData itemData;
        
        [Header("UI")]
        [SerializeField] private TMP_Text titleText;
        [SerializeField] private TMP_Text descriptionText;

        public Action<string> OnEditReminder;
        public Action<string> OnDeleteReminder;
        public void Init(object data)
        {
            itemData = (ReminderData)data;

            titleText.text = itemData.Label;
            // NotifyTime is cast to int before Utilities.ConvertIntoDateTime formats it. The text
            // reads "Scheduled: <time>(<zone>)", followed by a "Note:" line.
            descriptionText.text = "Scheduled: "+Utilities.ConvertIntoDateTime((int)itemData.NotifyTime)+"("+itemData.TimeZone+")\n"+ "Note: "+ itemData.Note;

        }
        
        public Type GetDataType()
        {
            return typeof(ReminderData);
        }

        public void EditButtonTapped()
        {
            OnEditReminder?.Invoke(itemData.Id);
        }

        public void DeleteButtonTapped()
        {
            OnDeleteReminder?.Invoke(itemData.Id);
        }
    }
}
