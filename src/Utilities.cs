/*
 * Static checks for form input, plus Unix timestamp conversion. The plain validators test null and
 * length bounds, while the Length variants with an out parameter go through one private overload
 * that also returns the message from Constant for whichever bound failed. Email checking converts
 * a non-ASCII domain to ASCII before a loose structural match, and treats regex timeouts or a bad
 * domain as invalid.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Utilities : MonoBehaviour
{
    #region user defined validation
    // Username validation: Must be between 2 and 20 characters
    public static bool IsValidUserName(string username)
    {
        // Bounds are inclusive; only null is rejected, so a string of two spaces passes.
        return username != null && username.Length >= 2 && username.Length <= 20;
    }

    public static bool IsValidPhoneNumber(string phoneNumber)
    {
        // Length counts every character, so "+1 555 0100" (11 characters) passes.
        return !string.IsNullOrWhiteSpace(phoneNumber) && phoneNumber.Length >= 10 && phoneNumber.Length <= 15;
    }

    public static bool IsValidFirstName(string firstname)
    {
        // These bounds (2 to 10) differ from IsValidFirstNameLength (2 to 15).
        return firstname != null && firstname.Length >= 2 && firstname.Length <= 10;
    }

    public static bool IsValidLastName(string lastname)
    {
        return lastname != null && lastname.Length >= 2 && lastname.Length <= 10;
    }

    public static bool IsValidLable(string lable)
    {
        return lable != null && lable.Length >= 2 && lable.Length <= 30;
    }

    public static bool IsValidNote(string note)
    {
        return note != null && note.Length >= 2 && note.Length <= 200;
    }

    public static bool IsValidEmail(string email)
    {
        if (string.IsNullOrWhiteSpace(email))
            return false;

        try
        {
            // Normalize the domain
            email = Regex.Replace(email, @"(@)(.+)$", DomainMapper, RegexOptions.None, TimeSpan.FromMilliseconds(200));
        }
        catch (RegexMatchTimeoutException)
        {
            return false;
        }
        catch (ArgumentException)
        {
            // IdnMapping.GetAscii throws ArgumentException for a domain it cannot convert, which
            // is reported as invalid.
            return false;
        }

        try
        {
            // Validate basic structure: username@domain.tld
            return Regex.IsMatch(email,
                @"^[^@\s]+@[^@\s]+\.[^@\s]+$",
                RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
        }
        catch (RegexMatchTimeoutException)
        {
            return false;
        }

        string DomainMapper(Match match)
        {
            var idn = new System.Globalization.IdnMapping();
            string ascii = idn.GetAscii(match.Groups[2].Value);
            return match.Groups[1].Value + ascii;
        }
    }

    // Check for whitespace in all fields
    public static bool AreAllFieldsWithoutSpaces(params string[] fields)
    {
        foreach (var field in fields)
        {
            // A null field makes Regex.IsMatch throw ArgumentNullException instead of returning
            // false.
            if (Regex.IsMatch(field, @"\s"))
            {
                return false; // Return false if any field contains spaces
            }
        }
        return true; // Return true if no fields contain spaces
    }

    public static bool AreAllFieldsNonEmpty(params string[] fields)
    {
        foreach (var field in fields)
        {
            // Null, empty or whitespace-only fields fail; passing no fields returns true.
            if (string.IsNullOrWhiteSpace(field))
            {
                return false;
            }
        }
        return true;
    }

    public static bool AreValuesMatching(string firstValue, string secondValue)
    {
        // Ordinal and case-sensitive; two nulls count as matching.
        return firstValue == secondValue;
    }

    public static bool IsToggleOn(Toggle toggle)
    {
        return toggle != null && toggle.isOn;
    }

    public static bool IsValidPassword(string password)
    {
        if (string.IsNullOrEmpty(password))
            return false;

        // Needs at least one lowercase letter, one uppercase letter, one digit and one of @$!%*?&,
        // and allows only those characters, with eight or more in all: "Abcdef1!" passes,
        // "Abcdef1#" fails on '#'.
        return Regex.IsMatch( password,@"^(?=.*[a-z])(?=.*[A-Z])(?=.*\d)(?=.*[@$!%*?&])[A-Za-z\d@$!%*?&]{8,}$");
    }

    // Generic length validation
    public static bool IsValidLength(string value, int minLength, int maxLength)
    {
        // Whitespace-only input fails even when minLength is zero.
        if (string.IsNullOrWhiteSpace(value))
            return false;

        int length = value.Length;
        return length >= minLength && length <= maxLength;
    }

    private static bool IsValidLength(string value, int minLength, int maxLength, string minError, string maxError, out string errorMessage)
    {
        errorMessage = null;

        if (string.IsNullOrWhiteSpace(value))
        {
            // Whitespace-only input gets the too-short message rather than a separate one.
            errorMessage = minError; // Empty string treated as too short
            return false;
        }

        if (value.Length < minLength)
        {
            errorMessage = minError;
            return false;
        }
        if (value.Length > maxLength)
        {
            errorMessage = maxError;
            return false;
        }

        return true;
    }

    // -----------------------
    // Email
    // -----------------------
    public static bool IsValidEmailLength(string email, out string errorMessage)
    {
        // Bounds are inclusive: a 4-character email gets CHECK_EMAIL_MIN_LENGTH and a 41-character
        // one CHECK_EMAIL_MAX_LENGTH.
        return IsValidLength(email, 5, 40, Constant.CHECK_EMAIL_MIN_LENGTH, Constant.CHECK_EMAIL_MAX_LENGTH, out errorMessage);
    }

    // -----------------------
    // Password
    // -----------------------
    public static bool IsValidPasswordLength(string password, out string errorMessage)
    {
        return IsValidLength(password, 8, 20, Constant.CHECK_PASSWORD_MIN_LENGTH, Constant.CHECK_PASSWORD_MAX_LENGTH, out errorMessage);
    }

    // -----------------------
    // Phone
    // -----------------------
    public static bool IsValidPhoneLength(string phone, out string errorMessage)
    {
        // Accepts 8 to 15 characters, while IsValidPhoneNumber needs at least 10.
        return IsValidLength(phone, 8, 15, Constant.CHECK_PHONE_MIN_LENGTH, Constant.CHECK_PHONE_MAX_LENGTH, out errorMessage);
    }

    // -----------------------
    // Full Name
    // -----------------------
    public static bool IsValidFullNameLength(string fullName, out string errorMessage)
    {
        return IsValidLength(fullName, 2, 30, Constant.CHECK_FULLNAME_MIN_LENGTH, Constant.CHECK_FULLNAME_MAX_LENGTH, out errorMessage);
    }

    // -----------------------
    // First Name
    // -----------------------

    public static bool IsValidFirstNameLength(string firstName, out string errorMessage)
    {
        return IsValidLength(firstName, 2, 15, Constant.CHECK_FIRSTNAME_MIN_LENGTH, Constant.CHECK_FIRSTNAME_MAX_LENGTH, out errorMessage);
    }

    // -----------------------
    // Last Name
    // -----------------------
    public static bool IsValidLastNameLength(string lastName, out string errorMessage)
    {
        return IsValidLength(lastName, 2, 15, Constant.CHECK_LASTNAME_MIN_LENGTH, Constant.CHECK_LASTNAME_MAX_LENGTH, out errorMessage);
    }

    public static bool IsValidMessageLength(string message, out string errorMessage)
    {
        return IsValidLength(message, 5, 200, Constant.CHECK_MESSAGE_MIN_LENGTH, Constant.CHECK_MESSAGE_MAX_LENGTH, out errorMessage); 
    }

    public static bool IsValidMessageLength(string message)
    {
        // Same bounds as the overload above, but without a message.
        return IsValidLength(message, 5, 200);
    }

    #endregion

    public static long ConvertIntoTimeStamp(DateTime dateTime)
    {
        // The offset follows the DateTime's Kind: Utc uses offset zero, while Local and
        // Unspecified are read as local time.
        DateTimeOffset dateTimeOffset = new DateTimeOffset(dateTime);
        return dateTimeOffset.ToUnixTimeSeconds();
    }

    public static DateTime ConvertIntoDateTime(int timeStamp)
    {
        // The int parameter limits input to the Int32 range; 0 gives the Unix epoch, shifted to
        // the local time zone before it is returned.
        DateTime dateTime = new(1970, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc);
        dateTime = dateTime.AddSeconds(timeStamp);
        return dateTime.ToLocalTime();
    }
}
