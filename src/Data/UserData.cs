/*
 * Maps a user record from JSON: id, name, email, password, phone number, access token, profile
 * picture URL, OTP and notification setting. A client-side Sprite for the profile image sits
 * alongside.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace WOK.Data
{
    public class UserData
    {
        [JsonProperty("id")]
        public string Id;
        [JsonProperty("full_name")]
        public string Name;
        [JsonProperty("email")]
        public string Email;
        [JsonProperty("password")]
        public string Password;
        /// <summary>
        /// Only this field and ProfilePicture ignore nulls. When writing, a null phone number or
        /// profile URL is left out, while other null strings are written as null.
        /// </summary>
        [JsonProperty("phone_number", NullValueHandling = NullValueHandling.Ignore)]
        public string PhoneNumber;
        [JsonProperty("access_token")]
        public string AccessToken;
        [JsonProperty("profile_url", NullValueHandling = NullValueHandling.Ignore)]
        public string ProfilePicture;
        [JsonProperty("otp")]
        public string OTP;
        /// <summary>
        /// An int, not a bool, so callers must compare it with a number.
        /// </summary>
        [JsonProperty("notification_enabled")]
        public int IsNotificationEnabled;
        /// <summary>
        /// Has no JsonProperty attribute, so Json.NET would match it by its field name.
        /// </summary>
        public Sprite ProfileImage;
    }
}
