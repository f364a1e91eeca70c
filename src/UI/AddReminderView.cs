/*
 * Drives a form for creating or editing a reminder, with title and note fields, a scheduled date
 * and time, and a set button. ViewWillAppear subscribes to model, menu and input-field events, and
 * ViewWillDissappear removes them and clears the form, so the two calls must stay paired. Each
 * text change validates its field and forwards the text to ReminderController, and the model's
 * update event turns the set button on or off. Tapping the button checks both fields again and
 * shows a loading overlay around AddReminder. On success it opens a confirmation popup; on failure
 * it prints the error.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using WOK.Controllers;
using WOK.Data;
using static WOK.Data.Menu;
using WOK.Models;
using UIToolkit.UI;

namespace WOK.UI
{
	public class AddReminderView : BaseView
	{
		[Header("Classes")]
		public ReminderController ReminderController;
		public ReminderModel ReminderModel;

		//UI
		[Header("UI")]
		[SerializeField] private TMP_Text titleText;
		[SerializeField] private UIInputField titleInputField;
		[SerializeField] private UIInputField noteInputField;
		[SerializeField] private TMP_Text scheduleDateTimeText;
		[SerializeField] private TMP_Text errorIndicatorText;
		[SerializeField] private Button SetReminderButton;

		[Header("Segues")]
		[SerializeField] private UISegue segueToReminderAddedPopupView;
		/// <summary>
		/// Only the confirmation popup opened by segueToReminderAddedPopupView is checked; this is
		/// true while that popup's target view is visible.
		/// </summary>
		private bool IsAnyPopupOpen
		{
			get
			{
				return segueToReminderAddedPopupView.targetView.IsVisible;
			}
		}

		private MenuType StateName
		{
			get { return MenuType.REMINDER; }
		}

		#region View Life Cycles
		public override void ViewWillAppear(UIView sourceView = null)
		{
			base.ViewWillAppear(sourceView);

			base.OnMenuChanged += OnMenuChanged;
			ReminderModel.OnSetReminderUpdated += OnSetReminderUpdated;
			ReminderModel.OnSetReminderCompleted += OnSetReminderCompleted;
			titleInputField.OnSetInputFieldText += SetRemiderTitle;
			noteInputField.OnSetInputFieldText += SetReminderNote;
			// The button starts disabled and is enabled only by OnSetReminderUpdated, once title,
			// note and schedule are all non-empty.
			SetReminderButton.interactable = false;

			currentMenu = StateName;
			titleInputField.Init(string.Empty, UIInputField.State.Normal);
			noteInputField.Init(string.Empty, UIInputField.State.Normal);
			titleText.text = "Add a New Reminder";
			// When the controller returns a reminder marked as edited, its label, note and notify
			// time fill the form and the heading switches to the edit wording; otherwise the empty
			// fields and add heading set above remain.
			ReminderController.GetReminder((reminder) =>
			{
				if (reminder.IsEdited)
				{
					titleInputField.SetText(reminder.Label, UIInputField.State.Validated, false);
					noteInputField.Init(reminder.Note, UIInputField.State.Validated);
					scheduleDateTimeText.text = Utilities.ConvertIntoDateTime((int)reminder.NotifyTime).ToString();
					titleText.text = "Edit Reminder";
				}
			});
		}

		public override void ViewWillDissappear()
		{
			base.ViewWillDissappear();

			base.OnMenuChanged -= OnMenuChanged;
			ReminderModel.OnSetReminderUpdated -= OnSetReminderUpdated;
			ReminderModel.OnSetReminderCompleted -= OnSetReminderCompleted;
			titleInputField.OnSetInputFieldText -= SetRemiderTitle;
			noteInputField.OnSetInputFieldText -= SetReminderNote;

			Reset();
		}
		#endregion

		private void OnSetReminderCompleted()
		{
			// Runs the same teardown as a normal disappearance, unsubscribing and clearing the
			// form, before hiding, so no handlers stay attached after the reminder is saved.
			ViewWillDissappear();
			SetVisible(false);
			ViewDisappeared();
		}

		private void OnMenuChanged(MenuType menuType)
		{
			// Any menu change while this view is shown ends the in-progress reminder in the
			// controller.
			ReminderController.EndSetReminder();
		}

		//Method to set reminder title
		private void SetRemiderTitle(string text)
		{
			// The error line is cleared first so an old message goes away as soon as the text
			// changes; the text still reaches the controller even when it is blank or invalid.
			LogErrorMessage(Constant.BLANK);

			if (string.IsNullOrWhiteSpace(text))
			{
				LogErrorMessage(Constant.CHECK_EMPTY_FIELD_LABEL);
			}
			else
			{

				if (Utilities.IsValidLable(text))
					titleInputField.SetState(UIInputField.State.Validated);
				else
					titleInputField.SetState(UIInputField.State.Normal);
			}
			ReminderController.SetReminderLabel(text);
		}

		//Method to set reminder notes
		private void SetReminderNote(string text)
		{
			LogErrorMessage(Constant.BLANK);

			if (string.IsNullOrWhiteSpace(text))
			{
				LogErrorMessage(Constant.CHECK_EMPTY_FIELD_NOTE);
			}
			else
			{
				if (Utilities.IsValidNote(text))
					noteInputField.SetState(UIInputField.State.Validated);
				else
					noteInputField.SetState(UIInputField.State.Normal);
			}
			ReminderController.SetReminderNote(text);
		}

		/// <summary>
		/// Method which checks validations of reminder parameters
		/// </summary>
		private bool IsAddReminderDataIsValid()
		{
			// The title is checked before the note, so only the first failing field is marked as
			// an error and reported.
			if (!titleInputField.IsValidated)
			{
				LogErrorMessage(Constant.CHECK_LABEL_MIN_MAX_LENGTH);
				titleInputField.SetState(UIInputField.State.Error);
				return false;
			}

			if (!noteInputField.IsValidated)
			{
				LogErrorMessage(Constant.CHECK_NOTE_MIN_MAX_LENGTH);
				noteInputField.SetState(UIInputField.State.Error);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Method for add the reminder
		/// </summary>
		public void SetReminderButtonTapped()
		{
			if (IsAddReminderDataIsValid())
			{
				LoadingView.Instance.Show();
				ReminderController.AddReminder(() =>
				{
					LoadingView.Instance.Hide();
					//Show alert popup.
					segueToReminderAddedPopupView.Perform();
				},
				 (error) =>
				 {
					 LoadingView.Instance.Hide();
					 LogErrorMessage("*" + error);
				 });
			}
		}

		/// <summary>
		/// Method to enable the set reminder button once all fields are filled
		/// </summary>
		public void OnSetReminderUpdated()
		{
			bool reminderSetFlag = !titleInputField.IsEmptied && !noteInputField.IsEmptied
				&& !string.IsNullOrEmpty(scheduleDateTimeText.text);
			SetReminderButton.interactable = reminderSetFlag;
		}

		/// <summary>
		/// Method to open date and time picker popup
		/// </summary>
		public void OpenDateAndTimePicker()
		{
			DateTimePickerPopupView.Instance.ShowAlert(
				(DateTime dateTime, string timezone) =>
				{
					scheduleDateTimeText.text = dateTime.ToString();
					// The picked date is shown as text and passed on as a timestamp, together with
					// the timezone string from the picker.
					ReminderController.SetRemiderTimer(Utilities.ConvertIntoTimeStamp(dateTime), timezone);
				}
			);
		}

		private void LogErrorMessage(string message)
		{
			errorIndicatorText.text = message;
		}

		public void BackButtonTapped()
		{
			segueToEventReminderView.Perform();
		}

		private void Reset()
		{
			titleInputField.Reset();
			noteInputField.Reset();
			scheduleDateTimeText.text = string.Empty;
			errorIndicatorText.text = string.Empty;
		}
	}
}
