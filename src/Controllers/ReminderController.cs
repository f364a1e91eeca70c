/*
 * Forwards reminder listing, editing and deletion to the assigned ReminderModel. An edit session
 * is opened with InitSetReminder, filled through the Set methods, saved with AddReminder or
 * UpdateReminder, and closed with EndSetReminder. Add and update take no data, so they use what
 * the Set methods stored in the model.
 */
using System;
using UnityEngine;
using WOK.Data;
using WOK.Models;

namespace WOK.Controllers
{
    public class ReminderController : MonoBehaviour
    {
        /// <summary>
        /// Must be assigned before use; no method checks it for null.
        /// </summary>
        public ReminderModel ReminderModel;

        public void GetReminders(Action OnSuccess, Action<string> OnFailed)
        {
            ReminderModel.GetReminders(OnSuccess, OnFailed);
        }

        public void PopulateReminders()
        {
            ReminderModel.PopulateReminders();
        }

        public void AddReminder(Action OnSuccess, Action<string> OnFailed)
        {
            ReminderModel.AddReminder(OnSuccess, OnFailed);
        }

        public void UpdateReminder(Action OnSuccess, Action<string> OnFailed)
        {
            ReminderModel.UpdateReminder(OnSuccess, OnFailed);
        }

        public void DeleteReminder(string id, Action OnSuccess, Action<string> OnFailed)
        {
            ReminderModel.DeleteReminder(id, OnSuccess, OnFailed);
        }

        /// <summary>
        /// id is optional and goes to the model unchanged, so the model decides what an omitted id
        /// means.
        /// </summary>
        public void InitSetReminder(Action OnSuccess, string id = "")
        {
            ReminderModel.InitSetReminder(OnSuccess, id);
        }

        /// <summary>
        /// The current reminder is returned through the callback, with no failure path.
        /// </summary>
        public void GetReminder(Action<ReminderData> OnSuccess)
        {
            ReminderModel.GetReminder(OnSuccess);
        }

        public void SetReminderLabel(string label)
        {
            ReminderModel.SetReminderLabel(label);
        }

        public void SetReminderNote(string note)
        {
            ReminderModel.SetReminderNote(note);
        }

        /// <summary>
        /// The time is a long and the timezone a separate string, and both go to the model
        /// unchanged.
        /// </summary>
        public void SetRemiderTimer(long dateTime, string timezone)
        {
            ReminderModel.SetRemiderTimer(dateTime, timezone);
        }

        public void EndSetReminder()
        {
            ReminderModel.EndSetReminder();
        }
    }
}
