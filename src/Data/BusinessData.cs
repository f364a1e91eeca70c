/*
 * Describes one business: id, name, logo, distance and label id. Distance stays a string exactly
 * as received and is never parsed here.
 */
using Newtonsoft.Json;

namespace WOK.Data
{
    public class BusinessData
    {
        [JsonProperty("business_id")]
        public string Id;
        [JsonProperty("business_name")]
        public string Name;
        [JsonProperty("business_logo")]
        public string Logo;
        [JsonProperty("distance")]
        public string Distance;
        [JsonProperty("label_id")]
        public string LabelId;
    }
}
