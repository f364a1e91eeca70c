/*
 * Popup that lets the user pick a date, a time and a time zone and returns them through a
 * callback. It registers itself as the static Instance and hides itself in Awake. Callers fill the
 * time zone dropdown with SetTimeZones and open the popup with ShowAlert, passing the callback.
 * Opening resets the pickers to the current moment and limits dates to between now and one year
 * ahead. Done combines the picked values and invokes the callback before hiding.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UIToolkit.UI;
using UnityEngine;
using UI.Dates;
using WOK.Controllers;
using WOK.Data;
using WOK.Models;

namespace WOK.UI
{
   public class DateTimePickerPopupView : UIView
   {
      public static DateTimePickerPopupView Instance;

      [SerializeField] private DatePicker DatePicker;
      [SerializeField] private DatePickerControl DatePickerControl;
      [SerializeField] private DropdownTimePicker TimePicker;
      [SerializeField] private TMP_Dropdown timeZonesDropdown;

      public Action<DateTime, string> OnGetSelectedDateTime;

      private DateTime currentDateAndTime;

      // -- private parameter ---
      private List<string> TimeZones;

      public override void Awake()
      {
         base.Awake();

         Instance = this;

         ViewWillDissappear();
         SetVisible(false);
         ViewDisappeared();
      }

      public void SetTimeZones(List<TimeZonesData> timeZones)
      {
         var dropdownTimeZoneDate = new List<TMP_Dropdown.OptionData>();

         // Options follow the list order, so the dropdown's value index maps back to the same
         // entry; a null display name becomes an empty option.
         for (int i = 0; i < timeZones.Count; i++)
         {
            dropdownTimeZoneDate.Add(new TMP_Dropdown.OptionData(timeZones[i].DisplayName ?? ""));
         }

         timeZonesDropdown.options = dropdownTimeZoneDate;
      }

      public void ShowAlert(Action<DateTime, string> OnGetSelectedDateTime)
      {
         this.OnGetSelectedDateTime = OnGetSelectedDateTime;

         SetCurrentDateAndTime();

         ViewWillAppear();
         SetVisible(true);
         ViewAppeared();
      }

      public void Hide()
      {
         ViewWillDissappear();
         SetVisible(false);
         ViewDisappeared();

         OnGetSelectedDateTime = null;
      }

      public void DoneButtonTapped()
      {
         var selectedDate = DatePicker.SelectedDate;

         var date = selectedDate.Date;

         Debug.Log(date.ToString());

         var hour = TimePicker.GetHour();
         var minute = TimePicker.GetMinute();

         // Seconds are set to zero. For example, 5 March with hour 14 and minute 30 gives 14:30:00
         // on that day.
         var finalDateTime = new DateTime(date.Year, date.Month, date.Day, hour, minute, 0);

         Debug.Log(finalDateTime.ToString());

         currentDateAndTime = finalDateTime;

         // The time zone is returned as the selected option's display text, not as an index.
         var timeZone = timeZonesDropdown.options[timeZonesDropdown.value].text;

         Debug.Log(string.Format("finalDateTime : {0} - Time Zone {1}", currentDateAndTime, timeZone));

         OnGetSelectedDateTime?.Invoke(currentDateAndTime, timeZone);
         // The callback runs before Hide, because Hide clears OnGetSelectedDateTime.
         Hide();
      }

      public void BackButtonTapped()
      {
         Hide();
      }

      private void SetCurrentDateAndTime()
      {
         currentDateAndTime = DateTime.Now;

         var time = new TimerData();
         time.Hour = currentDateAndTime.Hour;
         time.Minute = currentDateAndTime.Minute;

         var date = new SerializableDate();

         date.Date = currentDateAndTime;

         DatePicker.Config.DateRange.FromDate = date;
         DatePicker.Config.DateRange.RestrictFromDate = true;

         // Dates are limited to the range from now to one year later, measured from the moment the
         // popup opens.
         DatePicker.Config.DateRange.ToDate = (SerializableDate)currentDateAndTime.AddYears(1);
         DatePicker.Config.DateRange.RestrictToDate = true;

         DatePicker.SelectedDate = date;

         TimePicker.SetCurrentTIme(currentDateAndTime.Hour, currentDateAndTime.Minute);
      }
   }
}
