/*
 * Awake fills both dropdowns with two-digit labels, so the selected index is the number shown.
 * GetHour, GetMinute and SetCurrentTIme therefore read and write the dropdown indexes directly,
 * with no conversion or range check of their own.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace UI.Dates
{
    /// <summary>
    /// Picks a time of day with two dropdowns: hours 00-23 and minutes 00-59, each option's index
    /// being its value.
    /// </summary>
    public class DropdownTimePicker : MonoBehaviour
    {
        [SerializeField] private TMP_Dropdown hourDropdown;
        [SerializeField] private TMP_Dropdown minuteDropdown;

        private void Awake()
        {
            FillOptions(hourDropdown, 24);
            FillOptions(minuteDropdown, 60);
        }

        public int GetHour()
        {
            return hourDropdown.value;
        }

        public int GetMinute()
        {
            return minuteDropdown.value;
        }

        public void SetCurrentTIme(int hour, int minute)
        {
            // Values outside 0–23 or 0–59 are left to TMP_Dropdown's own handling.
            hourDropdown.value = hour;
            minuteDropdown.value = minute;
        }

        private static void FillOptions(TMP_Dropdown dropdown, int count)
        {
            var options = new List<string>();

            for (int i = 0; i < count; i++)
            {
                // The "00" format pads to two digits: 7 becomes "07", and 23 stays "23".
                options.Add(i.ToString("00"));
            }

            // Clearing first drops any options the dropdown already had, which would otherwise
            // come before these and shift each index away from its value.
            dropdown.ClearOptions();
            dropdown.AddOptions(options);
        }
    }
}
