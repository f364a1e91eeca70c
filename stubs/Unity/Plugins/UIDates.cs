// Stand-in for the UI.Dates date picker plug-in: DatePicker holds the selected date and its allowed range; no
// calendar is drawn. Not the vendor's code.
using System;
using UnityEngine;

namespace UI.Dates
{
    [Serializable]
    public class SerializableDate
    {
        public DateTime Date { get; set; }
        public SerializableDate() { }
        public SerializableDate(DateTime date) { Date = date; }
        public static implicit operator DateTime(SerializableDate date) => date?.Date ?? default;
        public static implicit operator SerializableDate(DateTime date) => new(date);
        public override string ToString() => Date.ToString("yyyy-MM-dd");
    }

    [Serializable]
    public class DatePickerDateRange
    {
        public SerializableDate FromDate = new(), ToDate = new();
        public bool RestrictFromDate, RestrictToDate;
    }

    [Serializable]
    public class DatePickerConfig
    {
        public DatePickerDateRange DateRange = new();
    }

    public class DatePicker : MonoBehaviour
    {
        public DatePickerConfig Config = new();
        public SerializableDate SelectedDate { get; set; } = new(DateTime.Today);
    }
}
