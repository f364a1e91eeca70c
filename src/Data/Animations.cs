/*
 * Plain data record that Newtonsoft.Json fills from JSON, mapping the id, type, name and tag_name
 * keys onto fields.
 */
using Newtonsoft.Json;

namespace WOK.Data
{
    public class Animations
    {
        [JsonProperty("id")]
        public string              Id;
        [JsonProperty("type")]
        public int                 Type;
        [JsonProperty("name")]
        public string                 Name;
        [JsonProperty("tag_name")]
        public string              TagName;
    }
}
