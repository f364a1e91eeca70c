/*
 * Wraps a versioned HTTP JSON API for a Unity app. Each public call builds an endpoint URL under
 * BaseUrl and starts a coroutine on one of five private request helpers. On success the helper's
 * parsed JSON object is converted into that endpoint's nested response type and handed to the
 * caller's Response callback. The helpers share the AccessToken field, which LoginUser and
 * SocialLogin fill from their replies and which Post, PostWithFormData, Get and Delete send as a
 * bearer header, so a login has to finish before calls that need the token. Calls return at once,
 * callbacks run later on the main thread, and failures reach OnError as text. GetTimeZones is the
 * one data call that reads a bundled resource synchronously instead of going over the network.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
using WOK.Data;

namespace WOK.Models
{
    /// <summary>
    /// A MonoBehaviour so it can run its request coroutines with StartCoroutine. It must sit on an
    /// active GameObject for those coroutines to run, and a request still in flight stops when that
    /// GameObject is disabled or destroyed, in which case neither callback of that request runs.
    /// </summary>
    public class APIModel : MonoBehaviour, IModel
    {
        /// <summary>
        /// Starts empty, so requests made before any login send an Authorization header holding
        /// only "Bearer " and a space. Within this class only LoginUser and SocialLogin assign it,
        /// both from data.user of their replies; LogoutUser leaves it unchanged.
        /// </summary>
        public string AccessToken = "";
        public Texture2D ProfilePic;
        /// <summary>
        /// Recomputed on every read from Constant.BaseUrl, so every endpoint path appended below
        /// sits under the api/v2/ segment. For example, GetProfile requests Constant.BaseUrl
        /// followed by api/v2/auth/profile.
        /// </summary>
        public string BaseUrl => Constant.BaseUrl + "api/v2/";

        /// <summary>
        /// Calls exactly one of its callbacks, synchronously, before returning: OnInitFailed with a
        /// fixed message when BaseUrl is empty, and OnInitCompleted otherwise. Both callbacks
        /// receive this instance as the IModel, and no network request is made here.
        /// </summary>
        public void Init(Action<IModel> OnInitCompleted, Action<IModel, string> OnInitFailed)
        {
            if (string.IsNullOrEmpty(BaseUrl))
            {
                OnInitFailed?.Invoke(this, "Base url is empty");
                return;
            }

            OnInitCompleted?.Invoke(this);
        }

        /// <summary>
        /// This sends requestData as JSON with the access token. Errors reach OnError as one of
        /// three kinds: the transport error text, a fixed message for a body that is empty or not a
        /// JSON object, or the server's Message field.
        /// </summary>
        private IEnumerator Post(string url, RequestData requestData, Action<string, JObject> ResponseData, Action<string> OnError)
        {
            // Serialises the runtime type of requestData, so all fields of a derived request such
            // as LoginUserRequest are written even though the parameter is typed as the empty
            // base. No NullValueHandling is set, so unset string fields go out as JSON null rather
            // than being left out.
            var json = JsonConvert.SerializeObject(requestData);

            Debug.Log($"POST: {url}");

            // This overload sends json as the raw request body with an application/json
            // Content-Type. The using block disposes the request only after whichever callback
            // runs below has returned, so the downloaded text is still available while the
            // wrappers convert it.
            using (var request = UnityWebRequest.Post(url, json, "application/json"))
            {
                request.SetRequestHeader("Authorization", $"Bearer {AccessToken}");

                // Suspends the coroutine until the exchange completes. The public wrapper that
                // started it has already returned by then, so its caller learns the outcome only
                // through the callbacks.
                yield return request.SendWebRequest();

                // Only a completed exchange with a non-error HTTP status reaches this branch. A
                // connection failure, or an HTTP error status such as 401 or 500, goes to the else
                // branch instead, where the body is never read.
                if (request.result == UnityWebRequest.Result.Success)
                {
                    string text = request.downloadHandler.text;
                    // A body that is not a JSON object (an error page, for example) is reported
                    // like an empty one, so the caller always gets one of the callbacks.
                    if (string.IsNullOrEmpty(text) || !IsJsonObject(text, out JObject data))
                    {
                        Debug.LogError($"Unable to retrieve data from url: {url}");
                        OnError?.Invoke("Unable to retrieve data");
                    }
                    else
                    {
                        // The access_token value is blanked only in this log line. The callbacks
                        // below still receive the unmasked text and the unmasked parsed object.
                        Debug.Log("Response " + url + " " + WithoutToken(text));

                        // Reads only status and message, through the shared base type, to choose
                        // the callback. A body without a status field leaves Status at 0, so a
                        // reply of {"data":{}} is reported to OnError with a null message.
                        ResponseData response = data.ToObject<ResponseData>();
                        // The 401 tested here is a status field inside the body of a successful
                        // HTTP reply, not the HTTP status, which never gets this far. Any other
                        // value, such as 1 or even 500, counts as success and goes to
                        // ResponseData.
                        if (response.Status == 0 || response.Status == 401)
                        {
                            OnError?.Invoke(response.Message);
                        }
                        else
                        {
                            // Passes both the raw text and the already-parsed object, so the
                            // wrappers can call ToObject on it without parsing the body a second
                            // time.
                            ResponseData?.Invoke(text, data);
                        }
                    }
                }
                else
                {
                    // request.error is Unity's own description of the failure, not the server's
                    // message field. A server explanation sent in an error response body is
                    // therefore not passed on to the caller.
                    OnError?.Invoke(request.error);
                }
            }
        }

        /// <summary>
        /// Follows the same flow as Post but sends a WWWForm, which UnityWebRequest.Post encodes
        /// with its own form Content-Type, so no JSON serialisation happens here. SendPing and
        /// SendOrganizationPing use it to carry image bytes. Unlike Post, only a body status of 0
        /// becomes an error; a body status of 401 is passed on to ResponseData.
        /// </summary>
        private IEnumerator PostWithFormData(string url, WWWForm requestData, Action<string, JObject> ResponseData, Action<string> OnError)
        {
            using (var request = UnityWebRequest.Post(url, requestData))
            {
                request.SetRequestHeader("Authorization", $"Bearer {AccessToken}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    string text = request.downloadHandler.text;

                    if (string.IsNullOrEmpty(text) || !IsJsonObject(text, out JObject data))
                    {
                        Debug.LogError($"Unable to retrieve data from url: {url}");
                        OnError?.Invoke("Unable to retrieve data");
                    }
                    else
                    {
                        Debug.Log("Response " + url + " " + text);

                        ResponseData response = data.ToObject<ResponseData>();
                        if (response.Status == 0)
                        {
                            OnError?.Invoke(response.Message);
                        }
                        else
                        {
                            ResponseData?.Invoke(text, data);
                        }
                    }
                }
                else
                {
                    OnError?.Invoke(request.error);
                }
            }
        }

        /// <summary>
        /// Fetches url with no request body, so any endpoint parameters must already be in the URL.
        /// It never inspects the status field: any JSON object body, including one with status 0,
        /// goes to ResponseData. Callers of the GET-based wrappers must therefore check Status
        /// themselves.
        /// </summary>
        private IEnumerator Get(string url, Action<string, JObject> ResponseData, Action<string> OnError)
        {
            Debug.Log($"GET: {url}");

            using (var request = UnityWebRequest.Get(url))
            {
                request.SetRequestHeader("Authorization", $"Bearer {AccessToken}");
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    string text = request.downloadHandler.text;
                    if (string.IsNullOrEmpty(text) || !IsJsonObject(text, out JObject data))
                    {
                        Debug.LogError($"Unable to retrieve data from url: {url}");
                        OnError?.Invoke("Unable to retrieve data");
                    }
                    else
                    {
                        Debug.Log("Response " + url + " " + WithoutToken(text));

                        ResponseData?.Invoke(text, data);
                    }
                }
                else
                {
                    OnError?.Invoke(request.error);
                }
            }
        }

        /// <summary>
        /// Issues an HTTP DELETE, attaching a JSON body only when requestData is non-null. Like
        /// Get, it never looks at the status field, so a JSON object body with any status reaches
        /// ResponseData.
        /// </summary>
        private IEnumerator Delete(string url, RequestData requestData, Action<string, JObject> ResponseData, Action<string> OnError)
        {
            Debug.Log($"DELETE: {url}");
            using (var request = UnityWebRequest.Delete(url))
            {
                request.SetRequestHeader("Authorization", $"Bearer {AccessToken}");

                // The JSON Content-Type is set even when no body is attached. DeleteReminder is
                // such a case: it passes null and puts the id in the path instead.
                request.SetRequestHeader("Content-Type", "application/json");
                // UnityWebRequest.Delete creates the request without a download handler. Without
                // this buffer, downloadHandler would be null, reading its text below would throw,
                // and the response body could never be read.
                request.downloadHandler = new DownloadHandlerBuffer();

                if (requestData != null)
                {
                    // Encodes the serialised runtime type of requestData as UTF-8 bytes.
                    // DeleteNotification relies on this to send its id in the body rather than in
                    // the URL.
                    request.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(requestData)));
                }

                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    string text = request.downloadHandler.text;
                    if (string.IsNullOrEmpty(text) || !IsJsonObject(text, out JObject data))
                    {
                        Debug.LogError($"Unable to retrieve data from url: {url}");
                        OnError?.Invoke("Unable to retrieve data");
                    }
                    else
                    {
                        Debug.Log("Response " + url + " " + text);

                        ResponseData?.Invoke(text, data);
                    }
                }
                else
                {
                    OnError?.Invoke(request.error);
                }
            }
        }

        /// <summary>
        /// Posts the bytes as one multipart file part named file, with a fixed file name and MIME
        /// type. It then applies the same status 0 rule as PostWithFormData. Within this class only
        /// UploadProfilePic calls it.
        /// </summary>
        private IEnumerator Upload(string url, byte[] data, Action<string, JObject> ResponseData, Action<string> OnError)
        {
            // data must be non-null, because its Length is read for this log line before anything
            // is sent.
            Debug.Log($"UPLOAD: {url} with data: {data.Length}");

            var form = new WWWForm();

            form.AddBinaryData("file", data, "image.jpg", "image/png");

            using (var request = UnityWebRequest.Post(url, form))
            {
                yield return request.SendWebRequest();

                if (request.result == UnityWebRequest.Result.Success)
                {
                    string text = request.downloadHandler.text;
                    if (string.IsNullOrEmpty(text) || !IsJsonObject(text, out JObject result))
                    {
                        Debug.LogError($"Unable to retrieve data from url: {url}");
                        OnError?.Invoke("Unable to retrieve data");
                    }
                    else
                    {
                        Debug.Log("Response " + url + " " + text);

                        ResponseData response = result.ToObject<ResponseData>();
                        if (response.Status == 0)
                        {
                            OnError?.Invoke(response.Message);
                        }
                        else
                        {
                            ResponseData?.Invoke(text, result);
                        }

                    }
                }
                else
                {
                    OnError?.Invoke(request.error);
                }
            }
        }

        /// <summary>
        /// True when text is a JSON object, which data then holds; false for any other body.
        /// </summary>
        private static bool IsJsonObject(string text, out JObject data)
        {
            // Only JsonException and its subclasses are caught here, which covers malformed text
            // such as an HTML page. A body made of the literal null parses without error to a null
            // JObject, and the return line rejects it.
            try { data = JsonConvert.DeserializeObject<JObject>(text); }
            catch (JsonException) { data = null; }
            return data != null;
        }

        /// <summary>
        /// The response text as it is logged: the value of any access token in it is left out.
        /// </summary>
        private static string WithoutToken(string text)
        {
            // Group 1 keeps the key, the surrounding whitespace and the colon, and only the quoted
            // value is replaced. For example, "access_token" : "abc" becomes "access_token" : "".
            // A value that is not a quoted string, such as null, is left as it is.
            return Regex.Replace(text, "(\"access_token\"\\s*:\\s*)\"[^\"]*\"", "$1\"\"");
        }

        #region Authentication
        /// <summary>
        /// Empty base for every request body, so Post and Delete can accept the request of any
        /// endpoint. Serialising an instance writes the fields of its actual subclass. GetWallPings
        /// and GetOrganizationPings take this base type directly so that either of two request
        /// shapes can be passed to them.
        /// </summary>
        public class RequestData
        {
        }


        /// <summary>
        /// Base for every response type. Post, PostWithFormData and Upload read Status and Message
        /// from it to choose the callback. A missing status leaves 0 and a missing message leaves
        /// null, and the endpoint types that derive from it get both fields filled by the same
        /// ToObject call that fills their data.
        /// </summary>
        public class ResponseData
        {
            [JsonProperty("status")]
            public int Status;

            [JsonProperty("message")]
            public string Message;
        }

        #region SignUp
        /// <summary>
        /// Body for SignUpUser. Each field goes out under the snake_case name in its attribute, and
        /// any field left unset is written as null rather than omitted.
        /// </summary>
        public class SignUpUserRequest : RequestData
        {
            [JsonProperty("email")]
            public string Email;

            [JsonProperty("full_name")]
            public string FullName;

            [JsonProperty("phone_number")]
            public string PhoneNumber;

            [JsonProperty("password")]
            public string Password;

            [JsonProperty("profile_url")]
            public string ProfileUrl;

            [JsonProperty("role")]
            public string Role;

        }
        /// <summary>
        /// The nested Data class has no members, so whatever the server puts under data is dropped
        /// when ToObject builds this object; only Status and Message carry information. The same
        /// holds for every response type below whose Data class is empty.
        /// </summary>
        public class SignUpUserResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
            }
        }

        #endregion

        #region Resend OTP
        /// <summary>
        /// Body for ResendOTP; it carries only the email address the code was sent to.
        /// </summary>
        public class ResendOTPRequest : RequestData
        {
            [JsonProperty("email")]
            public string Email;

        }
        public class ResendOTPResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
            }
        }
        #endregion

        #region VarifyOTP
        /// <summary>
        /// OTP is a string, so a code typed with leading zeros, such as 0042, is sent unchanged
        /// rather than as the number 42.
        /// </summary>
        public class VarifyOTPRequest : RequestData
        {
            [JsonProperty("email")]
            public string Email;

            [JsonProperty("otp")]
            public string OTP;
        }
        public class VarifyOTPResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
            }
        }

        #endregion

        #region LoginUser
        /// <summary>
        /// Body for LoginUser. Platform is serialised as a plain integer whose meaning this class
        /// does not define, and Role is sent alongside the credentials as it is in
        /// SignUpUserRequest.
        /// </summary>
        public class LoginUserRequest : RequestData
        {
            [JsonProperty("email")]
            public string Email;

            [JsonProperty("password")]
            public string Password;

            [JsonProperty("firebase_token")]
            public string FirebaseToken;

            [JsonProperty("device_id")]
            public string DeviceId;

            [JsonProperty("platform")]
            public int Platform;

            [JsonProperty("role")]
            public string Role;

        }
        /// <summary>
        /// LoginUser reads User.AccessToken from data.user in this response to fill AccessToken, so
        /// a successful reply must carry data.user for that call to complete.
        /// </summary>
        public class LoginUserResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
                [JsonProperty("user")]
                public UserData User;
            }
        }

        #endregion

        #region LogoutUser
        /// <summary>
        /// Has no fields, so Post sends the body {} and the bearer header is the only data the
        /// logout request carries.
        /// </summary>
        public class LogoutUserRequest : RequestData
        {
        }
        public class LogoutUserResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
            }
        }

        #endregion

        #region ForgotPassword
        /// <summary>
        /// Body for ForgotPassword; it carries only the email address.
        /// </summary>
        public class ForgotPasswordRequest : RequestData
        {
            [JsonProperty("email")]
            public string Email;

        }
        public class ForgotPasswordResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
            }
        }
        #endregion

        #region VarifyResetOTP
        /// <summary>
        /// Body for VarifyResetOTP: the same email and otp pair as VarifyOTPRequest, posted to the
        /// reset-specific endpoint.
        /// </summary>
        public class VarifyResetOTPRequest : RequestData
        {
            [JsonProperty("email")]
            public string Email;

            [JsonProperty("otp")]
            public string OTP;

        }
        public class VarifyResetOTPResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
            }
        }

        #endregion

        #region ResetPassword
        /// <summary>
        /// Repeats the email and otp of VarifyResetOTPRequest and adds the new password under
        /// new_password.
        /// </summary>
        public class ResetPasswordRequest : RequestData
        {
            [JsonProperty("email")]
            public string Email;

            [JsonProperty("otp")]
            public string OTP;

            [JsonProperty("new_password")]
            public string NewPassword;

        }
        public class ResetPasswordResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
            }
        }

        #endregion

        #region ChangePassword
        /// <summary>
        /// Carries no email; the two passwords are sent together with the bearer header set by an
        /// earlier login.
        /// </summary>
        public class ChangePasswordRequest : RequestData
        {

            [JsonProperty("current_password")]
            public string CurrentPassword;

            [JsonProperty("new_password")]
            public string NewPassword;

        }

        public class ChangePasswordResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
            }
        }

        #endregion

        #region UpdateProfile

        /// <summary>
        /// Body for UpdateProfile; like SignUpUserRequest it includes a password, and any field
        /// left unset is written as null.
        /// </summary>
        public class UpdateProfileRequest : RequestData
        {
            [JsonProperty("email")]
            public string Email;

            [JsonProperty("full_name")]
            public string FullName;

            [JsonProperty("profile_url")]
            public string ProfileUrl;

            [JsonProperty("phone_number")]
            public string PhoneNumber;

            [JsonProperty("password")]
            public string Password;

        }
        /// <summary>
        /// Profile.OTPSent is the only value read from data. It stays false when the server omits
        /// otp_sent, so a false value does not tell the two cases apart.
        /// </summary>
        public class UpdateProfileResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {

                [JsonProperty("profile")]
                public Profile Profile;
            }

            public class Profile
            {
                [JsonProperty("otp_sent")]
                public bool OTPSent;
            }
        }

        #endregion

        #region UpdateProfileSendOTP
        /// <summary>
        /// Repeats the profile fields of UpdateProfileRequest, without the password, together with
        /// the otp. UpdateProfileSendOTP posts it to auth/verify-change-email-otp.
        /// </summary>
        public class UpdateProfileSendOTPRequest : RequestData
        {
            [JsonProperty("email")]
            public string Email;

            [JsonProperty("full_name")]
            public string FullName;

            [JsonProperty("profile_url")]
            public string ProfileUrl;

            [JsonProperty("otp")]
            public string OTP;

            [JsonProperty("phone_number")]
            public string PhoneNumber;

        }
        public class UpdateProfileSendOTPResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
            }
        }

        #endregion

        #region UpdateProfileResendOTP
        /// <summary>
        /// Email is written under the key new_email here, unlike the other requests, which use
        /// email.
        /// </summary>
        public class UpdateProfileResendOTPRequest : RequestData
        {
            [JsonProperty("new_email")]
            public string Email;

        }
        public class UpdateProfileResendOTPResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
            }
        }

        #endregion

        #region GetProfile
        /// <summary>
        /// Shares the data.user shape of the login responses. GetProfile reads it through Get, so
        /// Status is not checked before Response runs.
        /// </summary>
        public class GetProfileResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
                [JsonProperty("user")]
                public UserData User;
            }
        }

        #endregion

        #region DeleteAccountSendOTP
        /// <summary>
        /// Has no fields, so the send-otp request body is {}.
        /// </summary>
        public class DeleteAccountSendOTPRequest : RequestData
        {
        }
        public class DeleteAccountSendOTPResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
            }
        }

        #endregion

        #region DeleteAccount
        /// <summary>
        /// Only the otp is sent; the account is not named in the body, only the bearer header
        /// accompanies it.
        /// </summary>
        public class DeleteAccountRequest : RequestData
        {
            [JsonProperty("otp")]
            public string OTP;
        }
        public class DeleteAccountResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
            }
        }

        #endregion

        #region SocialLogin

        /// <summary>
        /// Name goes out as full_name, the same key SignUpUserRequest uses for FullName. SocialType
        /// and Platform are plain integers.
        /// </summary>
        public class SocialLoginRequest : RequestData
        {
            [JsonProperty("social_id")]
            public string SocialId;

            [JsonProperty("social_type")]
            public int SocialType;

            [JsonProperty("email")]
            public string Email;

            [JsonProperty("full_name")]
            public string Name;

            [JsonProperty("firebase_token")]
            public string FirebaseToken;

            [JsonProperty("device_id")]
            public string DeviceId;

            [JsonProperty("platform")]
            public int Platform;
        }

        /// <summary>
        /// Same data.user shape as LoginUserResponse; SocialLogin also takes AccessToken from it.
        /// </summary>
        public class SocialLoginResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
                [JsonProperty("user")]
                public UserData User;
            }
        }

        #endregion

        #endregion

        #region UploadProfilePic

        /// <summary>
        /// Posts the bytes to the upload endpoint and converts the reply. Response receives the
        /// uploaded file's details from data.uploads, and this method does not store the returned
        /// Url anywhere.
        /// </summary>
        public void UploadProfilePic(byte[] data, Action<UploadProfilePicResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "upload";

            StartCoroutine(Upload(url, data, (rawText, aResponseData) =>
            {
                UploadProfilePicResponse r = aResponseData.ToObject<UploadProfilePicResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// data.uploads holds a single object, not a list, and Name is read from the camelCase key
        /// originalName rather than a snake_case one.
        /// </summary>
        public class UploadProfilePicResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
                [JsonProperty("uploads")]
                public Upload Upload;
            }

            public class Upload
            {
                [JsonProperty("url")]
                public string Url;

                [JsonProperty("originalName")]
                public string Name;
            }
        }

        #endregion

        #region Reminder

        #region AddReminder
        /// <summary>
        /// Used by both AddReminder and UpdateReminder. NotifyAt is a 64-bit number sent with
        /// TimeZone as a separate string; neither value is converted or checked here.
        /// </summary>
        public class AddReminderRequest : RequestData
        {
            [JsonProperty("label")]
            public string Label;

            [JsonProperty("note")]
            public string Note;

            [JsonProperty("notify_at")]
            public long NotifyAt;

            [JsonProperty("timezone")]
            public string TimeZone;
        }
        public class AddReminderResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
            }
        }

        #endregion

        #region GetReminder
        /// <summary>
        /// The reminders list is read through Get, so it arrives without a status check; it is null
        /// when data has no reminders key.
        /// </summary>
        public class GetRemindersResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
                [JsonProperty("reminders")]
                public List<ReminderData> Reminders;
            }
        }

        #endregion

        #region DeleteReminder
        /// <summary>
        /// Id is never serialised: DeleteReminder puts it in the URL path and sends no body.
        /// </summary>
        public class DeleteReminderRequest : RequestData
        {
            [JsonProperty("id")]
            public string Id;

        }
        public class DeleteReminderResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
            }
        }

        #endregion

        #endregion

        #region Notification

        #region GetNotification
        /// <summary>
        /// Read through Get, so a reply with status 0 still reaches Response with this list as
        /// sent.
        /// </summary>
        public class GetNotificationsResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
                [JsonProperty("notifications")]
                public List<NotificationData> Notifications;
            }
        }

        #endregion

        #region ReadNotification
        /// <summary>
        /// Unlike the delete case, the id goes in the POST body to notifications/mark-read, not in
        /// the path.
        /// </summary>
        public class ReadNotificationRequest : RequestData
        {
            [JsonProperty("id")]
            public string Id;
        }

        public class ReadNotificationResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
            }
        }

        #endregion

        #region DeleteNotification
        /// <summary>
        /// This request goes out as the JSON body of the DELETE, so the id is sent in the body and
        /// the notifications URL carries no id.
        /// </summary>
        public class DeleteNotificationRequest : RequestData
        {
            [JsonProperty("id")]
            public string Id;

        }
        public class DeleteNotificationResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
            }
        }

        #endregion

        #endregion

        #region Organization

        #region GetAnimationsType
        /// <summary>
        /// Read through Get from the animation endpoint; the list is null when data has no
        /// animations key.
        /// </summary>
        public class GetAnimationsTypeResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
                [JsonProperty("animations")]
                public List<Animations> Animations;
            }
        }

        #endregion

        #region GetOccasionsType
        /// <summary>
        /// Occasions is read from the categories key. Both GetOccasionsType and
        /// GetBusinessOccasionsType produce this type.
        /// </summary>
        public class GetOccasionsTypeResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
                [JsonProperty("categories")]
                public List<Occasion> Occasions;
            }
        }

        #endregion

        #region GetOccasionsTypeImages
        /// <summary>
        /// data maps straight onto GalleryData, with no wrapper object around it.
        /// </summary>
        public class GetOccasionsTypeImagesResponse : ResponseData
        {
            [JsonProperty("data")]
            public GalleryData ResponseData;
        }

        #endregion

        #endregion

        #region Bricks

        #region GetWallPings
        /// <summary>
        /// GetWallPings accepts the RequestData base, so either this or GetFindPingsRequest can be
        /// passed, and whichever is passed is serialised with its own fields.
        /// </summary>
        public class GetWallPingsRequest : RequestData
        {
            [JsonProperty("page")]
            public int Page;

            [JsonProperty("limit")]
            public int Limit;

            [JsonProperty("sort_by")]
            public string SortBy;

            [JsonProperty("sort_order")]
            public string SortOrder;
        }

        /// <summary>
        /// Carries last_brick_codes, a list of the same type as the one GetWallPingsResponse
        /// returns inside data.
        /// </summary>
        public class GetFindPingsRequest : RequestData
        {
            [JsonProperty("type")]
            public int Type;

            [JsonProperty("search")]
            public string Search;

            [JsonProperty("page")]
            public int Page;

            [JsonProperty("limit")]
            public int Limit;

            [JsonProperty("last_brick_codes")]
            public List<string> LastBrickCodes;
        }

        /// <summary>
        /// pagination is a sibling of data at the top level of the body, not nested inside data.
        /// </summary>
        public class GetWallPingsResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            [JsonProperty("pagination")]
            public Pagination Pagination;

            public class Data
            {
                [JsonProperty("bricks")]
                public List<BrickData> Bricks;

                [JsonProperty("last_brick_codes")]
                public List<string> LastBrickCodes;
            }
        }
        #endregion

        #region GetWallBricks
        /// <summary>
        /// Same bricks and pagination layout as GetWallPingsResponse, but without last_brick_codes;
        /// it is read through Get, so Status is not checked.
        /// </summary>
        public class GetWallBricksResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            [JsonProperty("pagination")]
            public Pagination Pagination;

            public class Data
            {
                [JsonProperty("bricks")]
                public List<BrickData> Bricks;
            }
        }

        #endregion

        #region GetBrickDetails
        public class GetBrickDetailsRequest : RequestData
        {
            [JsonProperty("id")]
            public string Id;
        }

        /// <summary>
        /// The single brick is read from a key named bricks, whereas
        /// GetOrganizationBrickDetailsResponse reads its brick from brick.
        /// </summary>
        public class GetBrickDetailsResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
                [JsonProperty("bricks")]
                public BrickData Brick;
            }
        }

        #endregion

        #region GetBrickDetails - V2 API
        /// <summary>
        /// Looks bricks up by code with page and limit, through POST bricks/by-code, instead of by
        /// an id in the path as GetBrickDetails does.
        /// </summary>
        public class GetBrickDetailsV2Request : RequestData
        {
            [JsonProperty("code")]
            public string Code;

            [JsonProperty("page")]
            public int Page;

            [JsonProperty("limit")]
            public int Limit;
        }

        /// <summary>
        /// Unlike the V1 details reply, bricks here is a list, with pagination beside data.
        /// </summary>
        public class GetBrickDetailsV2Response : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            [JsonProperty("pagination")]
            public Pagination Pagination;

            public class Data
            {
                [JsonProperty("bricks")]
                public List<BrickData> Bricks;

            }
        }

        #endregion


        #region GetBricks

        /// <summary>
        /// Holds Brick items rather than BrickData, together with the BrickStats read from stats.
        /// </summary>
        public class GetBricksResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
                [JsonProperty("bricks")]
                public List<Brick> Bricks;

                [JsonProperty("stats")]
                public BrickStats Stats;

                /// <summary>
                /// NullValueHandling.Ignore makes a JSON null for is_unlimited be skipped, which
                /// leaves IsUnlimited false. Without it, Json.NET would fail to put null into a
                /// bool and the whole conversion would throw.
                /// </summary>
                [JsonProperty("is_unlimited", NullValueHandling = NullValueHandling.Ignore)]
                public bool IsUnlimited;
            }
        }

        #endregion

        #region SendPing

        /// <summary>
        /// SendPing copies these fields into a WWWForm by hand rather than serialising this object,
        /// so the attribute names only document the keys. A field added here is not sent unless
        /// SendPing also adds it to the form.
        /// </summary>
        public class SendPingRequest : RequestData
        {
            [JsonProperty("id")]
            public string Id;

            [JsonProperty("first_name")]
            public string FirstName;

            [JsonProperty("last_name")]
            public string LastName;

            [JsonProperty("email")]
            public string Email;

            [JsonProperty("delivery_method")]
            public string DeliveryMethod;

            [JsonProperty("phone_no")]
            public string PhoneNo;

            [JsonProperty("message")]
            public string Message;

            /// <summary>
            /// 0 means not scheduled: SendPing then leaves out both schedule_date and timezone.
            /// </summary>
            [JsonProperty("schedule_date")]
            public long ScheduleDate;

            [JsonProperty("category_id")]
            public string CategoryId;

            [JsonProperty("animation_id")]
            public string AnimationId;

            /// <summary>
            /// Raw image bytes that SendPing sends as the form file parts img and img_1.
            /// </summary>
            [JsonProperty("img")]
            public byte[] FullImage;

            [JsonProperty("img_1")]
            public byte[] ThumbnailImage;

            [JsonProperty("receiver_id")]
            public string ReceiverId;

            [JsonProperty("timezone")]
            public string TimeZone;
        }
        /// <summary>
        /// The send result is read from data.send_ping_info. The call goes through
        /// PostWithFormData, so only status 0 is routed to OnError.
        /// </summary>
        public class SendPingResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
                [JsonProperty("send_ping_info")]
                public SendPingInfo sendPingInfo;
            }
        }

        /// <summary>
        /// Posts the message text alone so the server can answer with is_allowed.
        /// </summary>
        public class CheckModerateContentRequest : RequestData
        {
            [JsonProperty("message")]
            public string Message;

        }

        /// <summary>
        /// IsAllowed stays false when is_allowed is missing from data, so a missing flag reads the
        /// same as a refusal.
        /// </summary>
        public class CheckModerateContentResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
                [JsonProperty("is_allowed")]
                public bool IsAllowed;
            }
        }

        #endregion

        #region UnboxBrick

        /// <summary>
        /// The brick id travels in the URL built by UnboxBrick; this body holds only the is_private
        /// flag.
        /// </summary>
        public class UnboxBrickRequest : RequestData
        {
            [JsonProperty("is_private")]
            public bool IsPrivate;

        }
        /// <summary>
        /// The single brick comes back under the key bricks, as in GetBrickDetailsResponse.
        /// </summary>
        public class UnboxBrickResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
                [JsonProperty("bricks")]
                public BrickData brick;
            }
        }

        #endregion

        #region SendBrickReaction

        /// <summary>
        /// Reaction is a plain integer whose meaning this class does not define.
        /// </summary>
        public class SendBrickReactionRequest : RequestData
        {
            [JsonProperty("id")]
            public string Id;

            [JsonProperty("reaction")]
            public int Reaction;
        }
        public class SendBrickReactionResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
            }
        }
        #endregion

        #region UpdateBrickVisibilityStatus

        /// <summary>
        /// Same pattern as UnboxBrickRequest: the id is in the URL and only is_private is in the
        /// body.
        /// </summary>
        public class UpdateBrickVisibilityStatusRequest : RequestData
        {
            [JsonProperty("is_private")]
            public bool IsPrivate;
        }

        /// <summary>
        /// data echoes the brick's id, code and new is_private value, along with a
        /// visibility_message for the user.
        /// </summary>
        public class UpdateBrickVisibilityStatusResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
                [JsonProperty("id")]
                public string Id;

                [JsonProperty("code")]
                public string Code;

                [JsonProperty("is_private")]
                public bool IsPrivate;

                [JsonProperty("visibility_message")]
                public string VisibilityMessage;
            }
        }

        #endregion

        #region ReportBrick

        /// <summary>
        /// Id is written under the key brick_id, not id.
        /// </summary>
        public class ReportBrickRequest : RequestData
        {
            [JsonProperty("brick_id")]
            public string Id;
        }

        public class ReportBrickResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
            }
        }

        #endregion

        #region FindBrick

        /// <summary>
        /// Has the same fields and JSON keys as GetFindPingsRequest; FindBrick posts it to
        /// bricks/search.
        /// </summary>
        public class FindBrickRequest : RequestData
        {
            [JsonProperty("type")]
            public int Type;

            [JsonProperty("search")]
            public string Search;

            [JsonProperty("page")]
            public int Page;

            [JsonProperty("limit")]
            public int Limit;

            [JsonProperty("last_brick_codes")]
            public List<string> LastBrickCodes;
        }

        /// <summary>
        /// Same data shape as GetWallPingsResponse, but without pagination.
        /// </summary>
        public class FindBrickResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
                [JsonProperty("bricks")]
                public List<BrickData> Bricks;

                [JsonProperty("last_brick_codes")]
                public List<string> LastBrickCodes;
            }
        }

        #endregion

        #endregion

        #region Product
        #region GetPayAsYouGoPackages

        /// <summary>
        /// The list is read from the camelCase key brickPackage.
        /// </summary>
        public class GetPayAsYouGoPackagesResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
                [JsonProperty("brickPackage")]
                public List<PayAsYouGoPackageData> PayAsYouGoPackageData;

            }
        }
        #endregion

        #region GetSubscriptionPackages

        /// <summary>
        /// Read through Get, so the subscriptions list reaches Response without a status check.
        /// </summary>
        public class GetSubscriptionPackagesResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
                [JsonProperty("subscriptions")]
                public List<SubscriptionPackageData> SubscriptionPackageData;
            }
        }
        #endregion

        #region PurchaseBricks

        /// <summary>
        /// BricksQty goes out as quantity and Receipt as receipt_data. OrganizationCode is written
        /// as null when it is not set.
        /// </summary>
        public class PurchaseBricksRequest : RequestData
        {
            [JsonProperty("quantity")]
            public int BricksQty;

            [JsonProperty("product_id")]
            public string ProductId;

            [JsonProperty("platform")]
            public int Platform;

            [JsonProperty("receipt_data")]
            public string Receipt;

            [JsonProperty("organization_code")]
            public string OrganizationCode;
        }

        /// <summary>
        /// The new balance is read from data.credit_info.current_balance and is 0 when that key is
        /// absent.
        /// </summary>
        public class PurchaseBricksResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
                [JsonProperty("credit_info")]
                public CreditInfo info;
            }

            public class CreditInfo
            {
                [JsonProperty("current_balance")]
                public int CurrentBalance;
            }
        }
        #endregion

        #region PurchaseSubscribtion

        /// <summary>
        /// Carries the receipt with an is_trial flag; the reply's data is dropped.
        /// </summary>
        public class PurchaseSubscribtionRequest : RequestData
        {
            [JsonProperty("is_trial")]
            public bool IsTrial;

            [JsonProperty("platform")]
            public int Platform;

            [JsonProperty("receipt_data")]
            public string Receipt;
        }
        public class PurchaseSubscribtionResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
            }
        }
        #endregion

        #region ActiveSubscription
        /// <summary>
        /// Has no fields, so ActiveSubscription posts {} to the activate-trial endpoint.
        /// </summary>
        public class ActiveSubscriptionRequest : RequestData
        {
        }
        public class ActiveSubscriptionResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
            }
        }

        #endregion

        #region CancelSubscribtion
        /// <summary>
        /// Filled through Get, so a status of 0 in the body is not turned into an error.
        /// </summary>
        public class CancelSubscribtionResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {

            }
        }

        #endregion

        #region GetSubscribtionStatus
        /// <summary>
        /// The status object is read from data.subscription_status.
        /// </summary>
        public class GetSubscriptionStatusResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
                [JsonProperty("subscription_status")]
                public SubscriptionStatusData SubscriptionStatusData;

            }
        }

        #endregion

        #region ChangeSubscribtion
        /// <summary>
        /// Carries only the platform and the receipt for the subscription change.
        /// </summary>
        public class ChangeSubscriptionRequest : RequestData
        {
            [JsonProperty("platform")]
            public int Platform;

            [JsonProperty("receipt_data")]
            public string Receipt;
        }

        public class ChangeSubscriptionResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
            }
        }

        #endregion

        #region DowngradeSubscribtion
        /// <summary>
        /// Carries only the product_id; DowngradeSubscription posts it to the downgrade-android
        /// endpoint.
        /// </summary>
        public class DowngradeSubscriptionRequest : RequestData
        {
            [JsonProperty("product_id")]
            public string ProductId;
        }
        public class DowngradeSubscriptionResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
            }
        }
        #endregion

        #region CheckTrialStatus

        /// <summary>
        /// IsEligible stays false when trial or is_eligible is missing, and it is read through Get,
        /// so Status is not checked.
        /// </summary>
        public class CheckTrialStatusResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
                [JsonProperty("trial")]
                public TrialInfo info;
            }

            public class TrialInfo
            {
                [JsonProperty("is_eligible")]
                public bool IsEligible;
            }
        }
        #endregion

        #region GeneratePaymentURL

        /// <summary>
        /// Uses the same quantity, product_id, platform and organization_code keys as
        /// PurchaseBricksRequest, but carries no receipt.
        /// </summary>
        public class GeneratePaymentURLRequest : RequestData
        {
            [JsonProperty("quantity")]
            public int BricksQty;

            [JsonProperty("product_id")]
            public string ProductId;

            [JsonProperty("platform")]
            public int Platform;

            [JsonProperty("organization_code")]
            public string OrganizationCode;
        }

        /// <summary>
        /// The checkout address is read from the camelCase key checkoutUrl.
        /// </summary>
        public class GeneratePaymentURLResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
                [JsonProperty("checkoutUrl")]
                public string CheckOutURL;
            }
        }
        #endregion

        #region GenerateSubscriptionPaymentURL
        /// <summary>
        /// Same as GeneratePaymentURLRequest without organization_code.
        /// </summary>
        public class GenerateSubscriptionPaymentURLRequest : RequestData
        {
            [JsonProperty("quantity")]
            public int BricksQty;

            [JsonProperty("product_id")]
            public string ProductId;

            [JsonProperty("platform")]
            public int Platform;
        }

        /// <summary>
        /// Same checkoutUrl shape as GeneratePaymentURLResponse.
        /// </summary>
        public class GenerateSubscriptionPaymentURLResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
                [JsonProperty("checkoutUrl")]
                public string CheckOutURL;
            }
        }
        #endregion

        #region ChangeStripeSubscription
        /// <summary>
        /// Here the quantity field is named Quantity, though it is sent under the same quantity key
        /// as BricksQty elsewhere.
        /// </summary>
        public class ChangeStripeSubscriptionRequest : RequestData
        {
            [JsonProperty("quantity")]
            public int Quantity;

            [JsonProperty("platform")]
            public int Platform;

            [JsonProperty("product_id")]
            public string ProductId;
        }

        public class ChangeStripeSubscriptionResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
            }
        }
        #endregion

        #region DeactivateStripeTrialSubscription
        /// <summary>
        /// Filled through Get, so only the HTTP result decides which callback runs.
        /// </summary>
        public class DeactivateStripeTrialSubscriptionResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
            }
        }
        #endregion
        #endregion

        #region Settings

        #region GetTimeZones
        /// <summary>
        /// Filled only by GetTimeZones from the bundled TimeZones text asset. The list is read from
        /// the key Time-zones, written with a capital T and a hyphen.
        /// </summary>
        public class GetTimeZonesResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
                [JsonProperty("Time-zones")]
                public List<TimeZonesData> Timezones;

            }
        }
        /// <summary>
        /// Runs synchronously: Resources.Load reads the TimeZones text asset bundled with the app,
        /// and one of the callbacks runs before this method returns. The text is parsed without the
        /// IsJsonObject guard and without any status check, so malformed JSON in the asset throws
        /// to the caller instead of reaching OnError.
        /// </summary>
        public void GetTimeZones(Action<GetTimeZonesResponse> Response, Action<string> OnError)
        {
            TextAsset textAsset = Resources.Load<TextAsset>("TimeZones");
            // Resources.Load returns null when no TextAsset named TimeZones is found, and that is
            // the only case routed to OnError.
            if (textAsset != null)
            {
                JObject data = JsonConvert.DeserializeObject<JObject>(textAsset.text);
                GetTimeZonesResponse r = data.ToObject<GetTimeZonesResponse>();
                Response?.Invoke(r);
            }
            else
            {
                OnError?.Invoke("Failed to load text asset from Resources folder.");
            }
        }

        #endregion

        #region ManagePushNotification

        /// <summary>
        /// The flag is an int, not a bool, so it goes out as a number rather than as true or false.
        /// </summary>
        public class ManagePushNotificationRequest : RequestData
        {
            [JsonProperty("notification_enabled")]
            public int NotificationEnabled;

        }
        public class ManagePushNotificationResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
            }
        }

        #endregion

        #endregion

        #region Organization

        #region VerifyQRCode

        /// <summary>
        /// QRCodeValue is sent under the key qr_code.
        /// </summary>
        public class VerifyQRCodeRequest : RequestData
        {
            [JsonProperty("qr_code")]
            public string QRCodeValue;
        }
        /// <summary>
        /// IsValid defaults to false when it is absent, and the label details are read from
        /// data.label.
        /// </summary>
        public class VerifyQRCodeResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
                [JsonProperty("is_valid")]
                public bool IsValid;

                [JsonProperty("label")]
                public QRLabelData QRLabelData;
            }
        }

        #endregion

        #region SendOrganizationPing

        /// <summary>
        /// Like SendPingRequest, this is copied into a form by SendOrganizationPing rather than
        /// serialised. Recipients is a single string, sent as one form value.
        /// </summary>
        public class SendOrganizationPingRequest : RequestData
        {
            [JsonProperty("recipients")]
            public string Recipients;

            [JsonProperty("message")]
            public string Message;

            [JsonProperty("category_id")]
            public string CategoryId;

            /// <summary>
            /// LableId is written as label_id, both in the attribute and in the form field name.
            /// </summary>
            [JsonProperty("label_id")]
            public string LableId;

            [JsonProperty("animation_id")]
            public string AnimationId;

            [JsonProperty("img")]
            public byte[] FullImage;
        }
        public class SendOrganizationPingResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
                [JsonProperty("bulk_send_info")]
                public SendBulkPingInfo sendBulkPingInfo;
            }
        }

        #endregion

        #region GetNearByBusinessDetails
        /// <summary>
        /// Never serialised: GetNearByBusinessDetails reads these fields into a query string.
        /// </summary>
        public class GetNearByBusinessDetailsRequest : RequestData
        {
            [JsonProperty("latitude")]
            public double Latitude;

            [JsonProperty("longitude")]
            public double Longitude;

            [JsonProperty("filter")]
            public string Filter;

        }
        public class GetNearByBusinessDetailsResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
                [JsonProperty("businesses")]
                public List<BusinessData> Businesses;


            }
        }
        public void GetNearByBusinessDetails(GetNearByBusinessDetailsRequest Request, Action<GetNearByBusinessDetailsResponse> Response, Action<string> OnError)
        {
            // FormattableString.Invariant writes the doubles with a dot as the decimal separator
            // whatever the device culture, so 51.5 is written as 51.5 and not 51,5. Filter is
            // inserted without escaping, so it must already be URL-safe.
            string url = FormattableString.Invariant($"{BaseUrl}nearby-businesses?latitude={Request.Latitude}&longitude={Request.Longitude}&filter={Request.Filter}");

            StartCoroutine(Get(url, (rawText, aResponseData) =>
            {
                GetNearByBusinessDetailsResponse r = aResponseData.ToObject<GetNearByBusinessDetailsResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        #endregion

        #region GetOrganizationPings
        /// <summary>
        /// Adds organization_id to the page and limit paging of GetWallPingsRequest.
        /// GetOrganizationPings takes the RequestData base, so this or
        /// GetOrganizationFindPingsRequest may be passed.
        /// </summary>
        public class GetOrganizationPingsRequest : RequestData
        {
            [JsonProperty("page")]
            public int Page;

            [JsonProperty("limit")]
            public int Limit;

            [JsonProperty("organization_id")]
            public string OrganizationId;
        }

        /// <summary>
        /// Like GetFindPingsRequest but scoped by organization_id, and with no last_brick_codes.
        /// </summary>
        public class GetOrganizationFindPingsRequest : RequestData
        {
            [JsonProperty("type")]
            public int Type;

            [JsonProperty("search")]
            public string Search;

            [JsonProperty("page")]
            public int Page;

            [JsonProperty("limit")]
            public int Limit;

            [JsonProperty("organization_id")]
            public string OrganizationId;
        }

        /// <summary>
        /// pagination sits beside data at the top level, as in GetWallPingsResponse.
        /// </summary>
        public class GetOrganizationPingsResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            [JsonProperty("pagination")]
            public Pagination Pagination;

            public class Data
            {
                [JsonProperty("bricks")]
                public List<BrickData> Bricks;
            }
        }

        #endregion

        #region GetOrganizationBrickDetails

        /// <summary>
        /// Id is used only in the URL path by GetOrganizationBrickDetails and is never serialised.
        /// </summary>
        public class GetOrganizationBrickDetailsRequest : RequestData
        {
            [JsonProperty("id")]
            public string Id;
        }

        public class GetOrganizationBrickDetailsResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
                [JsonProperty("brick")]
                public BrickData Brick;
            }
        }

        #endregion

        #region Validatecode

        /// <summary>
        /// Carries only the code; the validation result comes back under data.validation.
        /// </summary>
        public class ValidateCodeRequest : RequestData
        {
            [JsonProperty("code")]
            public string Code;
        }

        public class ValidateCodeResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
                [JsonProperty("validation")]
                public BusinessCodeValidationData Validation;

            }
        }

        #endregion

        #region GetOrganizationBrickDetails - V2 API

        /// <summary>
        /// OrgnizationId is sent under the key organization_id.
        /// </summary>
        public class GetOrganizationBrickDetailsV2Request : RequestData
        {
            [JsonProperty("code")]
            public string Code;

            [JsonProperty("organization_id")]
            public string OrgnizationId;

            [JsonProperty("page")]
            public int Page;

            [JsonProperty("limit")]
            public int Limit;
        }

        /// <summary>
        /// Same layout as GetBrickDetailsV2Response: a bricks list inside data, with pagination
        /// beside it.
        /// </summary>
        public class GetOrganizationBrickDetailsV2Response : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            [JsonProperty("pagination")]
            public Pagination Pagination;

            public class Data
            {
                [JsonProperty("bricks")]
                public List<BrickData> Bricks;

            }
        }

        #endregion

        #region GetOrganizationGallery

        /// <summary>
        /// data is a JSON array here, so ResponseData is a list rather than a nested Data object. A
        /// reply whose data is an object would fail this conversion.
        /// </summary>
        public class GetOrganizationGalleryResponse : ResponseData
        {
            [JsonProperty("data")]
            public List<BusinessGalleryData> ResponseData;

        }

        #endregion
        #endregion

        /// <summary>
        /// Every Post-based wrapper below follows this shape: build the URL, start Post, and in its
        /// success callback convert the already-parsed object to the endpoint's response type. The
        /// conversion runs inside the coroutine, after Post's status 0 and 401 checks.
        /// </summary>
        public void SignUpUser(SignUpUserRequest requestData, Action<SignUpUserResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "auth/signup-with-otp";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                SignUpUserResponse r = data.ToObject<SignUpUserResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// Posts the email to auth/resend-otp; only Status and Message of the reply carry data.
        /// </summary>
        public void ResendOTP(ResendOTPRequest requestData, Action<ResendOTPResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "auth/resend-otp";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                ResendOTPResponse r = data.ToObject<ResendOTPResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// Posts the email and code to auth/verify-otp; only Status and Message of the reply carry
        /// data.
        /// </summary>
        public void VarifyOTP(VarifyOTPRequest requestData, Action<VarifyOTPResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "auth/verify-otp";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                VarifyOTPResponse r = data.ToObject<VarifyOTPResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// Sets AccessToken before invoking Response, so requests started from inside the callback
        /// already carry the new token.
        /// </summary>
        public void LoginUser(LoginUserRequest requestData, Action<LoginUserResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "auth/login";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                LoginUserResponse r = data.ToObject<LoginUserResponse>();
                // Assumes data.user is present in a successful reply; Post's status check has
                // already passed by the time this line runs.
                AccessToken = r.ResponseData.User.AccessToken;
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// Sends {} with the current token; AccessToken keeps its value after this call.
        /// </summary>
        public void LogoutUser(LogoutUserRequest requestData, Action<LogoutUserResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "auth/logout";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                LogoutUserResponse r = data.ToObject<LogoutUserResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        public void ForgotPassword(ForgotPasswordRequest requestData, Action<ForgotPasswordResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "auth/forgot-password";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                ForgotPasswordResponse r = data.ToObject<ForgotPasswordResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        public void VarifyResetOTP(VarifyResetOTPRequest requestData, Action<VarifyResetOTPResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "auth/verify-reset-otp";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                VarifyResetOTPResponse r = data.ToObject<VarifyResetOTPResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        public void ResetPassword(ResetPasswordRequest requestData, Action<ResetPasswordResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "auth/reset-password";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                ResetPasswordResponse r = data.ToObject<ResetPasswordResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        public void ChangePassword(ChangePasswordRequest requestData, Action<ChangePasswordResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "auth/change-password";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                ChangePasswordResponse r = data.ToObject<ChangePasswordResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        public void UpdateProfile(UpdateProfileRequest requestData, Action<UpdateProfileResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "auth/update-profile";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                UpdateProfileResponse r = data.ToObject<UpdateProfileResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// Despite the SendOTP in its name, this posts to auth/verify-change-email-otp.
        /// </summary>
        public void UpdateProfileSendOTP(UpdateProfileSendOTPRequest requestData, Action<UpdateProfileSendOTPResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "auth/verify-change-email-otp";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                UpdateProfileSendOTPResponse r = data.ToObject<UpdateProfileSendOTPResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        public void UpdateProfileResendOTP(UpdateProfileResendOTPRequest requestData, Action<UpdateProfileResendOTPResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "auth/resend-change-email-otp";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                UpdateProfileResendOTPResponse r = data.ToObject<UpdateProfileResendOTPResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// Uses Get, so Response is also called for a reply with status 0.
        /// </summary>
        public void GetProfile(Action<GetProfileResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "auth/profile";

            StartCoroutine(Get(url, (rawText, data) =>
            {
                GetProfileResponse r = data.ToObject<GetProfileResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        public void DeleteAccountSendOTP(DeleteAccountSendOTPRequest requestData, Action<DeleteAccountSendOTPResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "auth/delete-account/send-otp";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                DeleteAccountSendOTPResponse r = data.ToObject<DeleteAccountSendOTPResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        public void DeleteAccount(DeleteAccountRequest requestData, Action<DeleteAccountResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "auth/delete-account";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                DeleteAccountResponse r = data.ToObject<DeleteAccountResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// Stores the token from data.user before Response runs, exactly as LoginUser does.
        /// </summary>
        public void SocialLogin(SocialLoginRequest requestData, Action<SocialLoginResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "auth/social-signin";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                SocialLoginResponse r = data.ToObject<SocialLoginResponse>();
                AccessToken = r.ResponseData.User.AccessToken;
                Response?.Invoke(r);
            }, OnError));
        }

        #region Reminders

        public void AddReminder(AddReminderRequest requestData, Action<AddReminderResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "reminders";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                AddReminderResponse r = data.ToObject<AddReminderResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// Create and update share AddReminderRequest and AddReminderResponse; only the URL
        /// differs. The id is appended unescaped as a path segment, so id 42 gives reminders/42.
        /// </summary>
        public void UpdateReminder(string id, AddReminderRequest requestData, Action<AddReminderResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "reminders/" + id;

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                AddReminderResponse r = data.ToObject<AddReminderResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// Uses Get, so Status is not checked before Response.
        /// </summary>
        public void GetReminders(Action<GetRemindersResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "reminders";

            StartCoroutine(Get(url, (rawText, data) =>
            {
                GetRemindersResponse r = data.ToObject<GetRemindersResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// Passes null to Delete, so no body is sent; requestData.Id is the only field used.
        /// </summary>
        public void DeleteReminder(DeleteReminderRequest requestData, Action<DeleteReminderResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "reminders/" + requestData.Id;

            StartCoroutine(Delete(url, null, (rawText, data) =>
            {
                DeleteReminderResponse r = data.ToObject<DeleteReminderResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        #endregion

        #region Notifications

        /// <summary>
        /// Uses Get, so Status is not checked before Response.
        /// </summary>
        public void GetNotifications(Action<GetNotificationsResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "notifications";

            StartCoroutine(Get(url, (rawText, data) =>
            {
                GetNotificationsResponse r = data.ToObject<GetNotificationsResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// POSTs the id in the body to notifications/mark-read.
        /// </summary>
        public void ReadNotification(ReadNotificationRequest requestData, Action<ReadNotificationResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "notifications/mark-read";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                ReadNotificationResponse r = data.ToObject<ReadNotificationResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// Sends the id in the DELETE body against the collection URL notifications.
        /// </summary>
        public void DeleteNotification(DeleteNotificationRequest requestData, Action<DeleteNotificationResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "notifications";

            StartCoroutine(Delete(url, requestData, (rawText, data) =>
            {
                DeleteNotificationResponse r = data.ToObject<DeleteNotificationResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        #endregion

        #region Organization

        /// <summary>
        /// Uses Get, so the list arrives without a status check.
        /// </summary>
        public void GetAnimationsType(Action<GetAnimationsTypeResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "animation";

            StartCoroutine(Get(url, (rawText, data) =>
            {
                GetAnimationsTypeResponse r = data.ToObject<GetAnimationsTypeResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// Uses Get on the category endpoint with no label filter.
        /// </summary>
        public void GetOccasionsType(Action<GetOccasionsTypeResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "category";

            StartCoroutine(Get(url, (rawText, data) =>
            {
                GetOccasionsTypeResponse r = data.ToObject<GetOccasionsTypeResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// Same endpoint and response type as GetOccasionsType, with a label_id query added.
        /// labelId is appended unescaped, and a null labelId leaves the query as label_id= with no
        /// value.
        /// </summary>
        public void GetBusinessOccasionsType(string labelId, Action<GetOccasionsTypeResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "category?label_id=" + labelId;

            StartCoroutine(Get(url, (rawText, data) =>
            {
                GetOccasionsTypeResponse r = data.ToObject<GetOccasionsTypeResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// The id is placed between category-gallery/ and /images in the path.
        /// </summary>
        public void GetOccasionsTypeImages(string id, Action<GetOccasionsTypeImagesResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "category-gallery/" + id + "/images";

            StartCoroutine(Get(url, (rawText, data) =>
            {
                GetOccasionsTypeImagesResponse r = data.ToObject<GetOccasionsTypeImagesResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// POSTs the paging body to bricks/wall-v2, so Post's status 0 and 401 checks apply here.
        /// </summary>
        public void GetWallPings(RequestData requestData, Action<GetWallPingsResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "bricks/wall-v2";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                GetWallPingsResponse r = data.ToObject<GetWallPingsResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// Builds the paging query itself; for example limit 20 and page 2 give
        /// bricks/wall?limit=20&amp;page=2. It uses Get, so Status is not checked.
        /// </summary>
        public void GetWallBricks(int limit, int page, Action<GetWallBricksResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "bricks/wall?limit=" + limit + "&page=" + page;

            StartCoroutine(Get(url, (rawText, data) =>
            {
                GetWallBricksResponse r = data.ToObject<GetWallBricksResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// GET with the id as a path segment, for example bricks/7 for id 7.
        /// </summary>
        public void GetBrickDetails(GetBrickDetailsRequest Request, Action<GetBrickDetailsResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "bricks/" + Request.Id;

            StartCoroutine(Get(url, (rawText, data) =>
            {
                GetBrickDetailsResponse r = data.ToObject<GetBrickDetailsResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// Sends the code and paging in a POST body instead of in the path.
        /// </summary>
        public void GetBrickDetailsV2(GetBrickDetailsV2Request Request, Action<GetBrickDetailsV2Response> Response, Action<string> OnError)
        {
            string url = BaseUrl + "bricks/by-code";

            StartCoroutine(Post(url, Request, (rawText, data) =>
            {
                GetBrickDetailsV2Response r = data.ToObject<GetBrickDetailsV2Response>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// type is the only part the caller supplies; sorting is fixed to created_at in ascending
        /// order.
        /// </summary>
        public void GetBricks(string type, Action<GetBricksResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "bricks?type=" + type + "&sort_by=created_at&sort_order=asc";

            StartCoroutine(Get(url, (rawText, data) =>
            {
                GetBricksResponse r = data.ToObject<GetBricksResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// Builds the multipart form by hand from requestData instead of serialising it, then posts
        /// it through PostWithFormData, so only status 0 is treated as an error.
        /// </summary>
        public void SendPing(SendPingRequest requestData, Action<SendPingResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "bricks/send";

            var form = new WWWForm();
            form.AddField("id", requestData.Id);
            form.AddField("first_name", requestData.FirstName);
            form.AddField("last_name", requestData.LastName);
            form.AddField("email", requestData.Email);
            form.AddField("delivery_method", requestData.DeliveryMethod);
            form.AddField("phone_no", requestData.PhoneNo);
            form.AddField("message", requestData.Message);
            form.AddField("category_id", requestData.CategoryId);
            form.AddField("animation_id", requestData.AnimationId);

            // Both image parts are added on every call with the same file name and MIME type; only
            // the field names img and img_1 tell them apart.
            form.AddBinaryData("img", requestData.FullImage, "image.jpg", "image/png");
            form.AddBinaryData("img_1", requestData.ThumbnailImage, "image.jpg", "image/png");

            // receiver_id is left out when it is null or empty, rather than being sent as an empty
            // field.
            if (!string.IsNullOrEmpty(requestData.ReceiverId))
                form.AddField("receiver_id", requestData.ReceiverId);

            // schedule_date and timezone are added together or not at all. A non-zero ScheduleDate
            // such as 12345 is sent as its decimal digits, and TimeZone must then be non-null,
            // since ToString is called on it.
            if (requestData.ScheduleDate != 0)
            {
                form.AddField("schedule_date", requestData.ScheduleDate.ToString());
                form.AddField("timezone", requestData.TimeZone.ToString());
            }

            StartCoroutine(PostWithFormData(url, form, (rawText, data) =>
            {
                SendPingResponse r = data.ToObject<SendPingResponse>();
                Response?.Invoke(r);
            }, OnError));
        }


        /// <summary>
        /// POSTs the message so the reply's is_allowed can be checked before a ping is sent.
        /// </summary>
        public void CheckModerateContent(CheckModerateContentRequest requestData, Action<CheckModerateContentResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "bricks/moderate-content";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                CheckModerateContentResponse r = data.ToObject<CheckModerateContentResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// The id goes into the path bricks/{id}/pin-to-wall, and the body carries only is_private.
        /// </summary>
        public void UnboxBrick(string id, UnboxBrickRequest requestData, Action<UnboxBrickResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "bricks/" + id + "/pin-to-wall";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                UnboxBrickResponse r = data.ToObject<UnboxBrickResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        public void SendBrickReaction(SendBrickReactionRequest requestData, Action<SendBrickReactionResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "bricks/reaction";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                SendBrickReactionResponse r = data.ToObject<SendBrickReactionResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// The id goes into the path bricks/{id}/visibility, and the body carries only is_private.
        /// </summary>
        public void UpdateBrickVisibilityStatus(string id, UpdateBrickVisibilityStatusRequest requestData, Action<UpdateBrickVisibilityStatusResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "bricks/" + id + "/visibility";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                UpdateBrickVisibilityStatusResponse r = data.ToObject<UpdateBrickVisibilityStatusResponse>();
                Response?.Invoke(r);
            }, OnError));
        }
        /// <summary>
        /// POSTs the brick id, under brick_id, to brick-reports.
        /// </summary>
        public void ReportBrick(ReportBrickRequest requestData, Action<ReportBrickResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "brick-reports";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                ReportBrickResponse r = data.ToObject<ReportBrickResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// POSTs the search, type and paging to bricks/search; Post's status checks apply.
        /// </summary>
        public void FindBrick(FindBrickRequest requestData, Action<FindBrickResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "bricks/search";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                FindBrickResponse r = data.ToObject<FindBrickResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        #region PayAsYouGoSettings
     
        /// <summary>
        /// Uses Get, so the package list reaches Response without a status check.
        /// </summary>
        public void GetPayAsYouGoPackages(Action<GetPayAsYouGoPackagesResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "brick-package";
            StartCoroutine(Get(url, (rawText, data) =>
            {
                GetPayAsYouGoPackagesResponse r = data.ToObject<GetPayAsYouGoPackagesResponse>();
                Response?.Invoke(r);
            }, OnError));
        }
        #endregion


        #region SubscriptionSettings
        /// <summary>
        /// Uses Get, so the subscription list reaches Response without a status check.
        /// </summary>
        public void GetSubscriptionPackages(Action<GetSubscriptionPackagesResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "subscription";
            StartCoroutine(Get(url, (rawText, data) =>
            {
                GetSubscriptionPackagesResponse r = data.ToObject<GetSubscriptionPackagesResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// POSTs the receipt; on success the new balance is in data.credit_info.current_balance.
        /// </summary>
        public void PurchaseBricks(PurchaseBricksRequest requestData, Action<PurchaseBricksResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "subscription-purchase/one-time-pings";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                PurchaseBricksResponse r = data.ToObject<PurchaseBricksResponse>();
                Response?.Invoke(r);
            }, OnError));
        }        
        
        /// <summary>
        /// POSTs the receipt and trial flag to subscription-purchase/subscribe.
        /// </summary>
        public void PurchaseSubscribtion(PurchaseSubscribtionRequest requestData, Action<PurchaseSubscribtionResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "subscription-purchase/subscribe";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                PurchaseSubscribtionResponse r = data.ToObject<PurchaseSubscribtionResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// POSTs the empty body {} to subscription-purchase/activate-trial.
        /// </summary>
        public void ActiveSubscription(ActiveSubscriptionRequest requestData, Action<ActiveSubscriptionResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "subscription-purchase/activate-trial";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                ActiveSubscriptionResponse r = data.ToObject<ActiveSubscriptionResponse>();
                Response?.Invoke(r);
            }, OnError));
        }
        
        /// <summary>
        /// Uses GET with no body on an in_app_purchase path, so the status field is not checked
        /// before Response.
        /// </summary>
        public void CancelSubscribtion(Action<CancelSubscribtionResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "in_app_purchase/cancel_stripe_subscription";

            StartCoroutine(Get(url, (rawText, data) =>
            {
                CancelSubscribtionResponse r = data.ToObject<CancelSubscribtionResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// Uses Get, so Status is not checked before Response.
        /// </summary>
        public void GetSubscriptionStatus(Action<GetSubscriptionStatusResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "subscription-purchase/status";

            StartCoroutine(Get(url, (rawText, data) =>
            {
                GetSubscriptionStatusResponse r = data.ToObject<GetSubscriptionStatusResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// POSTs the platform and receipt to subscription-purchase/change.
        /// </summary>
        public void ChangeSubscription(ChangeSubscriptionRequest requestData, Action<ChangeSubscriptionResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "subscription-purchase/change";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                ChangeSubscriptionResponse r = data.ToObject<ChangeSubscriptionResponse>();
                Response?.Invoke(r);
            }, OnError));
        }
        /// <summary>
        /// POSTs only the product_id to the downgrade-android endpoint.
        /// </summary>
        public void DowngradeSubscription(DowngradeSubscriptionRequest requestData, Action<DowngradeSubscriptionResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "subscription-purchase/downgrade-android";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                DowngradeSubscriptionResponse r = data.ToObject<DowngradeSubscriptionResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// Uses Get, so an eligibility reply with status 0 still reaches Response.
        /// </summary>
        public void CheckTrialStatus(Action<CheckTrialStatusResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "subscription-purchase/trial/eligibility";

            StartCoroutine(Get(url, (rawText, data) =>
            {
                CheckTrialStatusResponse r = data.ToObject<CheckTrialStatusResponse>();
                Response?.Invoke(r);
            }, OnError));
        }


        /// <summary>
        /// POSTs to generate_payment_url; on success the checkout address is in data.checkoutUrl.
        /// </summary>
        public void GeneratePaymentURL(GeneratePaymentURLRequest requestData, Action<GeneratePaymentURLResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "in_app_purchase/generate_payment_url";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                GeneratePaymentURLResponse r = data.ToObject<GeneratePaymentURLResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// Same flow as GeneratePaymentURL, against the subscription variant of the endpoint.
        /// </summary>
        public void GenerateSubscriptionPaymentURL(GenerateSubscriptionPaymentURLRequest requestData, Action<GenerateSubscriptionPaymentURLResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "in_app_purchase/generate_subscription_payment_url";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                GenerateSubscriptionPaymentURLResponse r = data.ToObject<GenerateSubscriptionPaymentURLResponse>();
                Response?.Invoke(r);
            }, OnError));
        }
        /// <summary>
        /// POSTs quantity, platform and product_id; only Status and Message of the reply carry
        /// data.
        /// </summary>
        public void ChangeStripeSubscription(ChangeStripeSubscriptionRequest requestData, Action<ChangeStripeSubscriptionResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "in_app_purchase/change_stripe_subscription";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                ChangeStripeSubscriptionResponse r = data.ToObject<ChangeStripeSubscriptionResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// Uses GET with no body, so Status is not checked before Response.
        /// </summary>
        public void DeactivateStripeTrialSubscription(Action<DeactivateStripeTrialSubscriptionResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "in_app_purchase/deactivate_stripe_subscription_trial";

            StartCoroutine(Get(url, (rawText, data) =>
            {
                DeactivateStripeTrialSubscriptionResponse r = data.ToObject<DeactivateStripeTrialSubscriptionResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        #endregion

        /// <summary>
        /// POSTs the integer flag to user-setting/notification.
        /// </summary>
        public void ManagePushNotification(ManagePushNotificationRequest requestData, Action<ManagePushNotificationResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "user-setting/notification";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                ManagePushNotificationResponse r = data.ToObject<ManagePushNotificationResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// POSTs the scanned value to labels/verify-code; the reply's is_valid and label are read
        /// from data.
        /// </summary>
        public void VerifyQRCode(VerifyQRCodeRequest requestData, Action<VerifyQRCodeResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "labels/verify-code";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                VerifyQRCodeResponse r = data.ToObject<VerifyQRCodeResponse>();
                Response?.Invoke(r);
            }, OnError));
        }
        /// <summary>
        /// Like SendPing, this builds the form by hand; every field is always added, and the single
        /// image goes under img.
        /// </summary>
        public void SendOrganizationPing(SendOrganizationPingRequest requestData, Action<SendOrganizationPingResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "bricks/send-organization-bulk";

            var form = new WWWForm();
            form.AddField("recipients", requestData.Recipients);
            form.AddField("message", requestData.Message);
            form.AddField("category_id", requestData.CategoryId);
            form.AddField("animation_id", requestData.AnimationId);
            form.AddField("label_id", requestData.LableId);
            form.AddBinaryData("img", requestData.FullImage, "image.jpg", "image/png");

            // Logs each form value before sending, with the key and the value run together without
            // a separator.
            Debug.Log("recipients" + requestData.Recipients);
            Debug.Log("message" + requestData.Message);
            Debug.Log("category_id" + requestData.CategoryId);
            Debug.Log("animation_id" + requestData.AnimationId);
            Debug.Log("label_id" + requestData.LableId);

            StartCoroutine(PostWithFormData(url, form, (rawText, data) =>
            {
                SendOrganizationPingResponse r = data.ToObject<SendOrganizationPingResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// POSTs whichever request subclass is passed to organization/bricks/wall-v2, so Post's
        /// status checks apply.
        /// </summary>
        public void GetOrganizationPings(RequestData requestData, Action<GetOrganizationPingsResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "organization/bricks/wall-v2";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                GetOrganizationPingsResponse r = data.ToObject<GetOrganizationPingsResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// GET with the id as a path segment under organization/bricks/.
        /// </summary>
        public void GetOrganizationBrickDetails(GetOrganizationBrickDetailsRequest Request, Action<GetOrganizationBrickDetailsResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "organization/bricks/" + Request.Id;

            StartCoroutine(Get(url, (rawText, data) =>
            {
                GetOrganizationBrickDetailsResponse r = data.ToObject<GetOrganizationBrickDetailsResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// POSTs the code to organization/codes/validate.
        /// </summary>
        public void ValidateCode(ValidateCodeRequest requestData, Action<ValidateCodeResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "organization/codes/validate";

            StartCoroutine(Post(url, requestData, (rawText, data) =>
            {
                ValidateCodeResponse r = data.ToObject<ValidateCodeResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// Sends the code, organization and paging in a POST body to organization/bricks/by-code.
        /// </summary>
        public void GetOrganizationBrickDetailsV2(GetOrganizationBrickDetailsV2Request Request, Action<GetOrganizationBrickDetailsV2Response> Response, Action<string> OnError)
        {
            string url = BaseUrl + "organization/bricks/by-code";

            StartCoroutine(Post(url, Request, (rawText, data) =>
            {
                GetOrganizationBrickDetailsV2Response r = data.ToObject<GetOrganizationBrickDetailsV2Response>();
                Response?.Invoke(r);
            }, OnError));
        }

        /// <summary>
        /// labelId is appended unescaped, and the reply's data is read as an array; Get does not
        /// check Status.
        /// </summary>
        public void GetOrganizationGallery(string labelId, Action<GetOrganizationGalleryResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "bespoke-gallery" + "?label_id=" + labelId;

            StartCoroutine(Get(url, (rawText, data) =>
            {
                GetOrganizationGalleryResponse r = data.ToObject<GetOrganizationGalleryResponse>();
                Response?.Invoke(r);
            }, OnError));
        }

        #endregion

        #region Settings
        /// <summary>
        /// Holds the policy links and the app version entries read from data.
        /// </summary>
        public class GetSettingsResponse : ResponseData
        {
            [JsonProperty("data")]
            public Data ResponseData;

            public class Data
            {
                [JsonProperty("privacy_policy_url")]
                public string PrivacyPolicyURL;

                [JsonProperty("terms_url")]
                public string TermsURL;

                [JsonProperty("cookie_policy_url")]
                public string CookiePolicyURL;

                [JsonProperty("accessibility_policy_url")]
                public string AccessibilityPolicyURL;

                /// <summary>
                /// Starts as an empty list, so a reply without app_version leaves an empty list
                /// rather than null; by default Json.NET adds deserialised items to this existing
                /// list.
                /// </summary>
                [JsonProperty("app_version")]
                public List<VersionGate> VersionGate = new List<VersionGate>();
            }
        }
        /// <summary>
        /// Uses Get, so Response receives these links even when the body's status is 0.
        /// </summary>
        public void GetSettings(Action<GetSettingsResponse> Response, Action<string> OnError)
        {
            string url = BaseUrl + "settings/urls";

            StartCoroutine(Get(url, (rawText, data) =>
            {
                GetSettingsResponse r = data.ToObject<GetSettingsResponse>();
                Response?.Invoke(r);
            }, OnError));
        }
        #endregion

    }

}
