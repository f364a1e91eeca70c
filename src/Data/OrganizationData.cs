using Newtonsoft.Json;

namespace WOK.Data
{
    public class OrganizationData
    {
        [JsonProperty("id")]
        public string Id;
        [JsonProperty("full_name")]
        public string Name;
        [JsonProperty("profile_url")]
        public string Logo;
        /// <summary>
        /// Role holds the "role" value, and Logo holds "profile_url".
        /// </summary>
        [JsonProperty("role")]
        public string Role;
    }
}
