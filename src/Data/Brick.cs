/*
 * JSON data record for a single brick, read and written with Newtonsoft.Json. The first three
 * fields map plainly, while each later field ignores null values: a null in the incoming JSON
 * leaves the field at its initializer (0 or null) instead of overwriting it, and when serializing,
 * fields that hold null are left out of the output.
 */
using Newtonsoft.Json;

namespace WOK.Data
{
    public class Brick
    {
        [JsonProperty("id")]
        public string             Id;
        [JsonProperty("code")]
        public string             Code;
        /// <summary>
        /// created_at has no null handling, so in the JSON it must be an integer or absent; when it
        /// is absent the field stays 0.
        /// </summary>
        [JsonProperty("created_at")]
        public int                CreateAt;
        [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)]
        public int                Status = 0; // 0 - Inactive, 1 - Active
        [JsonProperty("state", NullValueHandling = NullValueHandling.Ignore)]
        public string             State = null; // null - Inactive, body_detected - Active
        [JsonProperty("img_2", NullValueHandling = NullValueHandling.Ignore)]
        public string             Image = null;
        [JsonProperty("animation_id", NullValueHandling = NullValueHandling.Ignore)]
        public string             AnimationId = null;
        [JsonProperty("recipient_name", NullValueHandling = NullValueHandling.Ignore)]
        public string             RecipientName = null;
        [JsonProperty("sender_name", NullValueHandling = NullValueHandling.Ignore)]
        public string             SenderName = null;
        [JsonProperty("brick_type", NullValueHandling = NullValueHandling.Ignore)]
        public string             BrickType = null; // unboxable | already_sent | dismantled;
        /// <summary>
        /// received_date and sent_date are integers like created_at, and each stays 0 when the key
        /// is absent or null.
        /// </summary>
        [JsonProperty("received_date", NullValueHandling = NullValueHandling.Ignore)]
        public int                ReceivedDate = 0;
        [JsonProperty("sent_date", NullValueHandling = NullValueHandling.Ignore)]
        public int                SentDate = 0;
        /// <summary>
        /// Held as a string, so any arithmetic on the offset needs a parse first.
        /// </summary>
        [JsonProperty("timezone", NullValueHandling = NullValueHandling.Ignore)]
        public string             Timezone = null; // note that this is the timezone offset in seconds
        [JsonProperty("label_id", NullValueHandling = NullValueHandling.Ignore)]
        public string             LabelId = null;
        [JsonProperty("organization_id", NullValueHandling = NullValueHandling.Ignore)]
        public string             OrganizationId = null;
    }
}
