/*
 * One time zone entry: a display name and the value sent back as input.
 */
using Newtonsoft.Json;

namespace WOK.Data
{
    public class TimeZonesData
    {
        [JsonProperty("display_name")]
        public string DisplayName;
        [JsonProperty("input_value")]
        public string InputValue;
    }
}
