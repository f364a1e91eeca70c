/*
 * Carries the single is_valid flag from a business code check.
 */
using Newtonsoft.Json;

namespace WOK.Data
{
    public class BusinessCodeValidationData
    {
        [JsonProperty("is_valid")]
        public bool IsValid;
    }
}
