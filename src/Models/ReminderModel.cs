/*
 * Keeps the user's reminder list loaded from APIModel and a single draft reminder that screens
 * edit and then save. InitSetReminder must come first: it creates the draft, either blank or
 * copied from a listed entry, and the Set* methods change it, each raising OnSetReminderUpdated.
 * AddReminder then sends the draft to the backend, and EndSetReminder drops it. Listeners get the
 * list through PopulateReminders, which only hands on what GetReminders last stored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WOK.Data;
using static WOK.Models.APIModel;

namespace WOK.Models
{
    public class ReminderModel : MonoBehaviour, IModel
    {
        public APIModel APIModel;
        public BricksModel BricksModel;

        /// <summary>
        /// Starts empty, so PopulateReminders before any fetch hands listeners an empty list.
        /// </summary>
        public List<ReminderData> Reminders = new List<ReminderData>();

        public Action<List<ReminderData>> OnLoadedReminders;
        public Action OnSetReminderInitialized { get; set; }
        public Action OnSetReminderUpdated { get; set; }
        public Action OnSetReminderCompleted { get; set; }

        /// <summary>
        /// The draft shared by InitSetReminder, the Set* methods, GetReminder, AddReminder and
        /// UpdateReminder; it is null before the first InitSetReminder and after EndSetReminder,
        /// and those calls would then throw.
        /// </summary>
        ReminderData reminder;

        public void Init(Action<IModel> OnInitCompleted, Action<IModel, string> OnInitFailed)
        {
            OnInitCompleted?.Invoke(this);
          
        }

        public void GetReminders(Action OnSuccess, Action<string> OnFailed)
        {
            APIModel.GetReminders((response) =>
            {
                // A response with a null list keeps the previous list rather than clearing it.
                if(response.ResponseData.Reminders!=null)
                {
                    Reminders = response.ResponseData.Reminders;
                }
                
                OnSuccess?.Invoke();

            }, (error) =>
            {

                OnFailed?.Invoke(error);
            });
        }
        public void PopulateReminders()
        {
            OnLoadedReminders?.Invoke(Reminders);
        }

        public void AddReminder(Action OnSuccess, Action<string> OnFailed)
        {
            // IsEdited is set only by InitSetReminder when it copies an existing entry, so an
            // edited draft goes to UpdateReminder with its Id and a blank draft is posted as new.
            if (reminder.IsEdited)
            {
                AddReminderRequest request = new AddReminderRequest()
                {
                    Label = reminder.Label,
                    Note = reminder.Note,
                    NotifyAt = reminder.NotifyTime,
                    TimeZone = reminder.TimeZone,
                };
                APIModel.UpdateReminder(reminder.Id, request, (response) =>
                {
                    OnSuccess?.Invoke();
                }, (error) =>
                {

                    OnFailed?.Invoke(error);
                });
            }
            else
            {

                AddReminderRequest request = new AddReminderRequest()
                {
                    Label = reminder.Label,
                    Note = reminder.Note,
                    NotifyAt = reminder.NotifyTime,
                    TimeZone = reminder?.TimeZone,
                };

                APIModel.AddReminder(request, (response) =>
                {
                    OnSuccess?.Invoke();
                }, (error) =>
                {

                    OnFailed?.Invoke(error);
                });
            }
        }
        public void UpdateReminder(Action OnSuccess, Action<string> OnFailed)
        {
            // Unlike the request in AddReminder, this one carries no TimeZone.
            AddReminderRequest request = new AddReminderRequest()
            {
                Label = reminder.Label,
                Note = reminder.Note,
                NotifyAt = reminder.NotifyTime,
              
            };

            APIModel.UpdateReminder(reminder.Id, request, (response) =>
            {
                OnSuccess?.Invoke();
            }, (error) =>
            {
                
                OnFailed?.Invoke(error);
            });
        }

        public void DeleteReminder(string id , Action OnSuccess, Action<string> OnFailed)
        {
            DeleteReminderRequest request = new DeleteReminderRequest()
            {
                Id = id,
            };

            APIModel.DeleteReminder(request, (response) =>
            {
                // On success the list is fetched again, so the caller's OnSuccess runs only after
                // Reminders no longer holds the deleted entry, and a failed refetch reaches
                // OnFailed.
                GetReminders(OnSuccess, OnFailed);
            }, (error) =>
            {

                OnFailed?.Invoke(error);
            });
        }

        /// <summary>
        /// The empty default id gives a blank draft. The callback replaces any earlier
        /// OnSetReminderInitialized and runs before this method returns.
        /// </summary>
        public void InitSetReminder(Action OnSuccess ,string id="")
        {
            OnSetReminderInitialized = OnSuccess;

            reminder = new ReminderData();

            if(!string.IsNullOrEmpty(id))
            {
                // The draft is a copy of the list entry, so Set* calls leave the list as the
                // backend has it until the edit is saved. An id not in the list makes Find return
                // null, and the copy then throws.
                ReminderData saved = Reminders.Find(x => x.Id == id);
                reminder = new ReminderData { Id = saved.Id, Label = saved.Label, Note = saved.Note, NotifyTime = saved.NotifyTime, TimeZone = saved.TimeZone };
                reminder.IsEdited = true;
            }

             

            OnSetReminderInitialized?.Invoke();
        }
        
        public void GetReminder(Action<ReminderData> OnSuccess)
        {
            OnSuccess?.Invoke(reminder);
        }

        public void SetReminderLabel(string label)
        {
            reminder.Label = label;
            OnSetReminderUpdated?.Invoke();
        }

        public void SetReminderNote(string note)
        {
            reminder.Note = note;
            OnSetReminderUpdated?.Invoke();
        }

        public void SetRemiderTimer(long dateTime , string timezone)
        {
            reminder.NotifyTime = dateTime;
            // Stores the name BricksModel.GetTimeZoneName returns for the given timezone, not the
            // raw argument.
            reminder.TimeZone = BricksModel.GetTimeZoneName(timezone);
            OnSetReminderUpdated?.Invoke();
        }


        public void EndSetReminder()
        {
            // Any Set* call or AddReminder made after this needs a new InitSetReminder first.
            reminder = null;
            OnSetReminderCompleted?.Invoke();
        }
    }
}
