/*
 * Lists the player's event reminders and routes edit, delete and add actions to
 * ReminderController. The list is drawn only by the model's OnLoadedReminders event, which this
 * view subscribes to while it is visible. On appear the view fetches reminders and then asks the
 * controller to populate them. Deleting asks for confirmation first and repopulates on success.
 * Editing and adding both prepare the controller with InitSetReminder and then open the
 * add-reminder view.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UIToolkit.UI;
using WOK.Controllers;
using WOK.Data;
using WOK.Models;
using static WOK.Data.Menu;

namespace WOK.UI
{
  public class EventReminderView : BaseView
  {
    #region Classes

    [Header(Constant.CLASSES)]
    public ReminderController ReminderController;
    public ReminderModel ReminderModel;

    #endregion

    #region UI

    [Header(Constant.UI)]
    [SerializeField]
    private UIList remindersList;
    [SerializeField]
    private TMP_Text remindersText;

    #endregion

    #region Segues

    [Header(Constant.SEGUES)]
    [SerializeField]
    private UISegue segueToAddReminderView;

    #endregion

    #region ViewEvents
    private MenuType StateName => MenuType.REMINDER;
    public override void ViewWillAppear(UIView sourceView = null)
    {
      base.ViewWillAppear(sourceView);

      // Subscribed before the fetch starts, so reminders delivered by the fetch are not missed.
      ReminderModel.OnLoadedReminders += PopulateReminders;

      ReminderController.GetReminders(
      OnSuccess: () =>
      {
        ReminderController.PopulateReminders();
      },
      OnFailed: (error) =>
      {
        Debug.Log(error);
      });
      currentMenu = StateName;
    }
    public override void ViewWillDissappear()
    {
      base.ViewWillDissappear();

      ReminderModel.OnLoadedReminders -= PopulateReminders;
    }
    #endregion

    #region DataPopulation
    /// <summary>
    /// Shows the "no reminders" text only for an empty list. It rebuilds the cells and then hooks
    /// each cell's edit and delete events to this view by reading the cells by index.
    /// </summary>
    public void PopulateReminders(List<ReminderData> reminders)
    {
      remindersText.gameObject.SetActive(reminders.Count <= 0);

      remindersList.Populate(new ArrayList(reminders), false);

      for (int i = 0; i < remindersList.Cells.Count; i++)
      {
        UIEventReminderCell cell = remindersList.Cells[i].GetComponent<UIEventReminderCell>();

        cell.OnEditReminder += EditReminder;
        cell.OnDeleteReminder += DeleteReminder;
      }
    }

    private void EditReminder(string id)
    {
      // Editing waits for the controller to finish preparing the reminder with this id before it
      // opens the add-reminder view.
      ReminderController.InitSetReminder(() =>
      {
        segueToAddReminderView.Perform();
      }, id);
    }

    private void DeleteReminder(string id)
    {
      ModalView.Instance.ShowAlert("Delete Reminder", "Are you sure you want to delete this reminder?", new string[] { "YES", "NO" },
      delegate (string buttonName)
      {
        // Only the "YES" button deletes; "NO" or any other button name closes the alert with no
        // action.
        if (buttonName == "YES")
        {
          LoadingView.Instance.Show();
          ReminderController.DeleteReminder(id,
          OnSuccess: () =>
          {
            LoadingView.Instance.Hide();
            ReminderController.PopulateReminders();
          },
          OnFailed: (error) =>
          {
            LoadingView.Instance.Hide();
            Debug.Log(error);
          });
        }
      },
      null);
    }


    #endregion

    #region ButtonEvents

    public void BackButtonTapped()
    {
      segueToMainView.Perform();
    }

    public void AddReminderButtonTapped()
    {
      // An empty id with no callback starts a new reminder, and the view switches straight away
      // instead of waiting.
      ReminderController.InitSetReminder(null, "");
      segueToAddReminderView.Perform();
    }

    #endregion
  }
}
