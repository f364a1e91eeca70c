/*
 * Summarises a bulk send: the brick's id and code, the recipient count, and how many recipients
 * are registered or non-registered users.
 */
using Newtonsoft.Json;

namespace WOK.Data
{
    public class SendBulkPingInfo
    {
        [JsonProperty("brick_id")]
        public string BrickId;
        [JsonProperty("brick_code")]
        public string BrickCode;
        [JsonProperty("recipients_count")]
        public int RecipientsCount;
        [JsonProperty("registered_users")]
        public int RegisteredUsers;
        [JsonProperty("non_registered")]
        public int NonRegistered;
    }
}
