/*
 * Maps one country entry: its name, two- and three-letter ISO codes, and dialing code. The dialing
 * code is kept as a string.
 */
using Newtonsoft.Json;

namespace WOK.Data
{
    public class CountryCode
    {
        [JsonProperty("country_name")]
        public string Name;
        [JsonProperty("iso_alpha2")]
        public string IsoAlpha2;
        [JsonProperty("iso_alpha3")]
        public string IsoAlpha3;
        [JsonProperty("dialing_code")]
        public string DialingCode;
    }
}
