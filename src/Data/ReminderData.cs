/*
 * One reminder: its label, note, notify_at time as a long, and time zone string.
 */
using System;
using Newtonsoft.Json;

namespace WOK.Data
{
    public class ReminderData
    {
        [JsonProperty("id")]
        public string Id;
        [JsonProperty("label")]
        public string Label;
        [JsonProperty("note")]
        public string Note;
        [JsonProperty("notify_at")]
        public long NotifyTime;
        [JsonProperty("timezone")]
        public string TimeZone;

        /// <summary>
        /// JsonIgnore keeps this flag out of both reading and writing, so it holds client-side
        /// state only.
        /// </summary>
        [JsonIgnore]
        public bool IsEdited;
    }
}
