using UnityEngine;

namespace UI.Dates
{
    /// <summary>
    /// The date picker's control object in the picker popup.
    /// </summary>
    public class DatePickerControl : MonoBehaviour
    {
    }
}
